/*
 * Defines four enumerations, each wrapped in a static class with text conversions in both
 * directions. EnumToString maps each defined member to a fixed label and returns an empty string
 * for UNDEFINED or any other value. StringToEnum upper-cases its input and matches it against the
 * upper-cased labels, returning UNDEFINED when nothing matches. Every label therefore round-trips:
 * "Pass-In" becomes "PASS-IN", which gives PASS_IN. A null argument to StringToEnum throws,
 * because ToUpper is called on it.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The enum is nested in a static class of the same role, so callers write EDataDefType.Enum
    /// and reach the converters through the same name.
    /// </summary>
    public static class EDataDefType
    {        
        public enum Enum
        {
            /// <summary>
            /// Zero makes UNDEFINED the default value of the enum, and StringToEnum returns it for
            /// unrecognised text.
            /// </summary>
            UNDEFINED = 0,
            PASS_IN,
            PASSWORD,
            MERGED
        }


        public static string EnumToString( EDataDefType.Enum enumValue )
        {
            switch( enumValue )
            {
                case Enum.PASS_IN    : return "Pass-In";
                case Enum.PASSWORD   : return "Password";
                case Enum.MERGED     : return "Merged";
                default              : return "";
            }            
        }

        public static EDataDefType.Enum StringToEnum( string strValue )
        {
            // ToUpper without arguments follows the current culture, and matching is
            // case-insensitive only through this call: "pass-in" and "PASS-IN" both give PASS_IN.
            switch( strValue.ToUpper() )
            {
                case "PASS-IN"    : return Enum.PASS_IN;
                case "PASSWORD"   : return Enum.PASSWORD;
                case "MERGED"     : return Enum.MERGED;
                default           : return Enum.UNDEFINED;
            }
        }
    }
	
    public static class EExportFilter
    {        
        public enum Enum
        {
            UNDEFINED = 0,
            ALL,
            COMPLETES_ONLY,
            INCOMPLETES_ONLY
        }


	    public static string EnumToString( EExportFilter.Enum enumValue )
	    {
	        switch( enumValue )
	        {
	            case Enum.ALL              : return "All";
	            case Enum.COMPLETES_ONLY   : return "Completes";
                // This label does not follow the member name, so the upper-cased literal in
                // StringToEnum must be changed together with it or the round trip breaks.
                case Enum.INCOMPLETES_ONLY : return "Disqualified and Incompletes";
                default                    : return "";
	        }            
	    }	

        public static EExportFilter.Enum StringToEnum( string strValue )
        {
            switch( strValue.ToUpper() )
            {
                // For example, "completes" becomes "COMPLETES" and gives COMPLETES_ONLY, while
                // "Completes Only" matches nothing and gives UNDEFINED.
                case "ALL"                    : return Enum.ALL;               
                case "COMPLETES"              : return Enum.COMPLETES_ONLY;
                case "DISQUALIFIED AND INCOMPLETES" : return Enum.INCOMPLETES_ONLY;
                default                       : return Enum.UNDEFINED;
            }
        }
    }
	
  
    public static class EExportType
    {        
        public enum Enum
        {
            UNDEFINED = 0,
            NUMERIC,
            STRING,
            DATE_TIME,
            LIST_ITEM,
        }
        
    
        /// <summary>
        /// Here the labels are the member names themselves, so the output of this method parses
        /// back to the same member.
        /// </summary>
        public static string EnumToString( EExportType.Enum enumValue )
        {
            switch( enumValue )
            {
                case Enum.NUMERIC   : return "NUMERIC";
                case Enum.STRING    : return "STRING";
                case Enum.DATE_TIME : return "DATE_TIME";
                case Enum.LIST_ITEM : return "LIST_ITEM";
                default             : return "";
            }            
        }

        
        public static EExportType.Enum StringToEnum( string strValue )
        {
            // The trailing comma after LIST_ITEM adds no member, so these four cases cover every
            // value except UNDEFINED.
            switch( strValue.ToUpper() )
            {
                case "NUMERIC"   : return Enum.NUMERIC;
                case "STRING"    : return Enum.STRING;
                case "DATE_TIME" : return Enum.DATE_TIME;
                case "LIST_ITEM" : return Enum.LIST_ITEM;
                default          : return Enum.UNDEFINED;
            }
        }
    }
	

    public static class EGridVariableType
    {        
        public enum Enum
        {
            UNDEFINED = 0,
            SELECT,
            NUMERIC,
            OPEN_END,
            CONSTANT_SUM,
            RANKING
        }
    
        
        public static string EnumToString( EGridVariableType.Enum enumValue )
        {
            switch( enumValue )
            {
                case Enum.SELECT       : return "SELECT";
                case Enum.NUMERIC      : return "NUMERIC";
                case Enum.OPEN_END     : return "OPEN_END";
                case Enum.CONSTANT_SUM : return "CONSTANT_SUM";
                case Enum.RANKING      : return "RANKING";
                default                : return "";
            }            
        }


        /// <summary>
        /// Text that is not one of these five names, such as "GRID", yields UNDEFINED rather than
        /// an error.
        /// </summary>
        public static EGridVariableType.Enum StringToEnum( string strValue )
        {
            switch( strValue.ToUpper() )
            {
                case "SELECT"       : return Enum.SELECT;
                case "NUMERIC"      : return Enum.NUMERIC;
                case "OPEN_END"     : return Enum.OPEN_END;
                case "CONSTANT_SUM" : return Enum.CONSTANT_SUM;
                case "RANKING"      : return Enum.RANKING;
                default             : return Enum.UNDEFINED;
            }
        }
    }

}
