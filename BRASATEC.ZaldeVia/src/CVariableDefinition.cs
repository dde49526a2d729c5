/*
 * Pairs a variable name with its intermediate-language type as an ISymbol; both are set only
 * through a constructor, and the parameterless one gives an empty name and an UNDEFINED type.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CVariableDefinition : ISymbol
    {
        #region ISymbol Members

        public EIlType.Enum ILType { get; private set; }

        public String Name { get; private set; }

        #endregion

        public CVariableDefinition()
        {
            this.Name = "";
            this.ILType = EIlType.Enum.UNDEFINED;
        }

        public CVariableDefinition(String strName, EIlType.Enum enumILType)
        {
            this.Name = strName;
            this.ILType = enumILType;
        }
    }
}
