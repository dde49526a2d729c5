/*
 * Turns a name and an IL type into a symbol-table entry. It picks a plain variable definition or a
 * loop variable definition from a definition kind that the caller passes, or that falls back to
 * DefaultVarDefType.
 */
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CSymbolTableBuilder
    {
        public enum EnumVarDefType
        {
            VDT_UNDEFINED,
            VDT_VAR_DEF,
            VDT_LOOP_VAR_DEF
        };

        public CSymbolTable SymbolTable { get; set; }
        public List<int> MaxDotNotation { get; set; }
        public EnumVarDefType DefaultVarDefType { get; set; }

        /// <summary>
        /// Uses DefaultVarDefType, which starts as VDT_UNDEFINED because that is the enum's first
        /// member, so until the property is set this overload adds nothing.
        /// </summary>
        public void AddVarDef(string strName, EIlType.Enum enumILType)
        {
            AddVarDef(strName, enumILType, DefaultVarDefType);
        }

        public void AddVarDef(string strName, EIlType.Enum enumILType, EnumVarDefType enumVarDefType)
        {
            // SymbolTable must be assigned before a defined kind arrives, or Add is called on
            // null; VDT_UNDEFINED matches no case and leaves the table untouched.
            switch (enumVarDefType)
            {
                case EnumVarDefType.VDT_VAR_DEF:
                    {
                        CVariableDefinition oVarDef = new CVariableDefinition(strName, enumILType);
                        SymbolTable.Add(oVarDef);
                    }
                    break;
                case EnumVarDefType.VDT_LOOP_VAR_DEF:
                    {
                        // Only loop definitions receive MaxDotNotation, passed as whatever list
                        // the builder holds at the moment of the call.
                        CLoopVariableDefinition oLoopVarDef = new CLoopVariableDefinition(strName, enumILType, MaxDotNotation);
                        SymbolTable.Add(oLoopVarDef);
                    }
                    break;
            }
        }
    }
}
