using System;
using System.Collections;

using BRASATEC.ZaldeVia;
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// CSymbolTables stores symbol tables and related data
    /// for parser engine and engine analysis
    /// </summary>
    public class CSymbolTables
    {
        #region Enum

        /// <summary>
        /// the context in which a parser engine or script call is running
        /// </summary>
        public enum SymbolTypes
        {
            /// <summary>
            /// The numeric values are fixed explicitly; any other value passed to the constructor
            /// falls to the analysis branch.
            /// </summary>
            AUTHORING = 0,
            ANALYSIS = 1
        }
        #endregion

        #region Auto-Properties

        /// <summary>
        /// A static shared by every caller; nothing here sets it, and it stays null until assigned.
        /// </summary>
        public static CSymbolTables ActiveSymbolTable
        {
            get;
            set;
        }
        #endregion

        #region Members

        private readonly Lazy<CSymbolTable> m_variableSymbolTable;
        private readonly Lazy<CSymbolTable> m_functionSymbolTable;
        private readonly Lazy<Hashtable> m_constantSymbolTable;

        #endregion

        #region Constructor 

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="enumSymbolTypes"></param>
        public CSymbolTables(SymbolTypes enumSymbolTypes)
        {
            switch (enumSymbolTypes)
            {
                case SymbolTypes.AUTHORING:
                    // Each table is built only on first access to its property; Lazy's default
                    // mode runs the factory at most once even across threads, and later reads
                    // return the same instance.
                    m_constantSymbolTable = new Lazy<Hashtable>(() => ScriptMethods.GetAuthoringConstantSymbolTable());
                    m_functionSymbolTable = new Lazy<CSymbolTable>(() => ScriptMethods.GetAuthoringFunctionSymbolTable());
                    m_variableSymbolTable = new Lazy<CSymbolTable>(() => ScriptMethods.GetAuthoringVariableSymbolTable());
                    break; 
                case SymbolTypes.ANALYSIS:
                default:
                    // Analysis gets an empty, non-null constants table so callers can look up
                    // without a null check.
                    m_constantSymbolTable = new Lazy<Hashtable>(() => new Hashtable()); // does not need for table for analysis
                    m_functionSymbolTable = new Lazy<CSymbolTable>(() => ScriptMethods.GetAnalysisFunctionSymbolTable());
                    // The argument passed for analysis variables is null here.
                    m_variableSymbolTable = new Lazy<CSymbolTable>(() => ScriptMethods.GetAnalysisVariableSymbolTable());
                    break;
            }            
        }

        public CSymbolTables(Hashtable oConstantTable, CSymbolTable oFunctionTable, CSymbolTable oVariableTable)
        {
            // The supplied tables are returned as given, including null; Value only wraps them,
            // keeping the property interface the same as the built-in tables.
            m_constantSymbolTable = new Lazy<Hashtable>(() => oConstantTable);
            m_functionSymbolTable = new Lazy<CSymbolTable>(() => oFunctionTable);
            m_variableSymbolTable = new Lazy<CSymbolTable>(() => oVariableTable);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Return the table of constants.
        /// </summary>
        public Hashtable ConstantSymbolTable
        {
            get
            {
                return this.m_constantSymbolTable.Value;
            }
        }

        /// <summary>
        /// Return the table of functions.
        /// </summary>
        public CSymbolTable FunctionSymbolTable
        {
            get
            {
                return this.m_functionSymbolTable.Value;
            }
        }

        /// <summary>
        /// Return the table of variables.
        /// </summary>
        public CSymbolTable VariableSymbolTable
        {
            get
            {
                return this.m_variableSymbolTable.Value;
            }
        }

        #endregion
    }
}
