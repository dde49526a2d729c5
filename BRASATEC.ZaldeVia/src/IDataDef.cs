using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Holds an item in a study's collection of data definition objects.
    /// </summary>
    public interface IDataDef : IDataOwner
    {
        /// <summary>Gets or sets the type of the data definition.</summary>
        EDataDefType.Enum DataDefType { get; set; }

        /// <summary>Gets or sets the type of the data.</summary>
        EDataType.Enum DataType { get; set; }
        
        /// <summary>Gets or sets the data definition's name.</summary>
        string Name { get; set; }
        
        /// <summary>Creates an exact copy of the data definition object.</summary>
        /// <returns>The created clone</returns>
        IDataDef Clone();

        /// <summary>Gets the data definition object for questionnaire preview.</summary>
        /// <param name="oSymbolTables">CSymbolTables</param>
        /// <returns>An object that implements the IQstItem interface</returns>
        IQstItem GetQstObject(CSymbolTables oSymbolTables);
        
        /// <summary>Adds data definition symbols to a symbol table.</summary>
        /// <param name="oSymbolTable">The symbol table</param>
        /// <param name="oCallback">A reference to a callback object</param>
        /// <param name="enumType">A value of the ESymbolUse enumerator indicating how the symbols are used</param>
        void LoadUploadSymbols(System.Collections.Generic.IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType);
        
        /// <summary>Loads a data definition from a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);
        
        /// <summary>Saves a data definition to a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);
    }
}
