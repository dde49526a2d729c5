using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Creates the free-format variable of a type, as the free-format question reads its variables from the
    /// study file (type line, then the variable's own content) and from the clipboard (element name).
    /// </summary>
    public static class CFreeFormatVariableFactory
    {
        /// <summary>
        /// A new variable of the type; null for UNDEFINED.
        /// </summary>
        public static IFreeFormatVariable EnumToVariable(EFreeFormatVariableType.Enum enumType)
        {
            switch (enumType)
            {
                case EFreeFormatVariableType.Enum.COMBO: return new CFFVarComboBox();
                case EFreeFormatVariableType.Enum.TEXT_AREA: return new CFFVarTextArea();
                case EFreeFormatVariableType.Enum.TEXT: return new CFFVarText();
                case EFreeFormatVariableType.Enum.NUMERIC: return new CFFVarNumeric();
                case EFreeFormatVariableType.Enum.CHECK_BOX: return new CFFVarCheckBox();
                case EFreeFormatVariableType.Enum.RADIO: return new CFFVarRadio();
                case EFreeFormatVariableType.Enum.HIDDEN: return new CFFVarHidden();
            }

            return null;
        }

        /// <summary>
        /// A new variable of the type whose clipboard element has that name; null for an unknown name.
        /// </summary>
        public static IFreeFormatVariable ElementNameToVariable(string strElementName)
        {
            foreach (EFreeFormatVariableType.Enum enumType in Enum.GetValues(typeof(EFreeFormatVariableType.Enum)))
            {
                IFreeFormatVariable oVariable = EnumToVariable(enumType);
                if (oVariable != null && oVariable.ElementName == strElementName)
                {
                    return oVariable;
                }
            }

            return null;
        }
    }
}
