/*
 * Describes which kinds of value an interview-element type exposes, as a combinable bit set with
 * display text. IlTypeToQuickInfo maps an EIlType member to one or more flags, and EnumToString
 * turns any flag set into a comma-separated list of the set flags' ToDescription texts, so the two
 * are used in that order to produce readable type info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

using BRASATEC;

namespace BRASATEC.ZaldeVia {
    public static class EIlQuickInfoType {
        /// <summary>
        /// Each member holds one distinct bit (1 &lt;&lt; n), so values can be OR-combined;
        /// UNDEFINED is zero and stands for no flags set.
        /// </summary>
        [Flags]
        public enum Enum {
            [Description("")]
            UNDEFINED       = 0,

            [Description("Numeric")]
            NUMERIC         = 1 << 0,

            [Description("String")]
            STRING          = 1 << 1,

            [Description("Boolean")]
            BOOLEAN         = 1 << 2,

            [Description("List")]
            LIST            = 1 << 3,

            [Description("Loop")]
            LOOP            = 1 << 4,

            [Description("Acbc Exercise")]
            ACBC_EXERCISE   = 1 << 5,

            [Description("Aca Exercise")]
            ACA_EXERCISE    = 1 << 6,
            
            [Description("MaxDiff Exercise")]
            MAXDIFF_EXERCISE            = 1 << 7,
            
            [Description("Text Question")]
            TEXT_QUESTION               = 1 << 8,

            [Description("Grid Question")]
            GRID_QUESTION               = 1 << 9,

            [Description("Free Format Question")]
            FREEFORMAT_QUESTION         = 1 << 10,
        }

        public static Enum IlTypeToQuickInfo(EIlType.Enum enumValue) {
            switch (enumValue) {
                case EIlType.Enum.TEXT_QUESTION: return Enum.TEXT_QUESTION;
                case EIlType.Enum.GRID_QUESTION: return Enum.GRID_QUESTION;
                case EIlType.Enum.FREEFORMAT_QUESTION: return Enum.FREEFORMAT_QUESTION;

                // CHECK and MULTI_SELECT report two kinds at once: NUMERIC | BOOLEAN is 1 + 4 = 5.
                case EIlType.Enum.CHECK: 
                case EIlType.Enum.MULTI_SELECT: return Enum.NUMERIC | Enum.BOOLEAN;

                case EIlType.Enum.NUMBER_TYPE: 
                case EIlType.Enum.NUMERIC: 
                case EIlType.Enum.SINGLE_SELECT:
                case EIlType.Enum.MULTI_NUMERIC:
                case EIlType.Enum.GRID_RADIO: 
                case EIlType.Enum.CBC_TASK:
                case EIlType.Enum.FF_SINGLE_SELECT_NUMBER: 
                case EIlType.Enum.FF_MULTI_SELECT: 
                case EIlType.Enum.FF_RADIO_NUMBER: 
                case EIlType.Enum.FF_HIDDEN_NUMBER: 
                case EIlType.Enum.MAXDIFF_SET: 
                case EIlType.Enum.QUOTA: return Enum.NUMERIC;

                case EIlType.Enum.STRING_TYPE: 
                case EIlType.Enum.OPEN_END: 
                case EIlType.Enum.FF_SINGLE_SELECT_STRING: 
                case EIlType.Enum.FF_RADIO_STRING: 
                case EIlType.Enum.FF_HIDDEN_STRING: return Enum.STRING;
                
                case EIlType.Enum.BOOLEAN_TYPE: return Enum.BOOLEAN;
                
                case EIlType.Enum.LIST: return Enum.LIST;
                
                case EIlType.Enum.ACBC_EXERCISE: return Enum.ACBC_EXERCISE;

                case EIlType.Enum.ACA_EXERCISE: return Enum.ACA_EXERCISE;

                case EIlType.Enum.MAXDIFF_EXERCISE: return Enum.MAXDIFF_EXERCISE;
                
                case EIlType.Enum.LOOP: return Enum.LOOP;
            }
            // EIlType members without a case here, such as VOID, DATA_DEF_NUMBER, DATA_DEF_STRING
            // and ACBC_BYO through ACBC_CALIBRATION, yield UNDEFINED.
            return Enum.UNDEFINED;
        }

        public static string EnumToString(Enum enumValue) {
            StringBuilder stringBuilder = new StringBuilder("");
            String comma = "";
            // GetValues lists members in ascending value order, so texts come out in bit order: 5
            // yields the NUMERIC text, then ", ", then the BOOLEAN text.
            foreach(Enum eachEnumValue in System.Enum.GetValues(typeof(Enum))) {
                // The zero test is needed because HasFlag(UNDEFINED) is true for every value;
                // without it UNDEFINED would be listed in every result.
                if(enumValue.HasFlag(eachEnumValue) && eachEnumValue != 0) {
                    // The separator is empty before the first match and ", " afterwards, so no
                    // leading or trailing comma appears; an UNDEFINED input matches nothing and
                    // returns an empty string.
                    stringBuilder.Append(comma);
                    stringBuilder.Append(((EIlQuickInfoType.Enum)eachEnumValue).ToDescription());
                    comma = ", ";
                }
            }
            return stringBuilder.ToString();
        }
    }
}
