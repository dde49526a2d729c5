using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// How a loop export lays out looped data: every loop instance on the respondent's line, one line a loop instance, or one line a loop instance with column sets.
    /// </summary>
    public static class ELoopExportFileType
    {
        public enum Enum
        {
            ALL_ONE_LINE,
            ONE_LINE_PER_LOOP,
            ONE_LINE_PER_LOOP_WITH_COLUMN_SET
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.ONE_LINE_PER_LOOP: return "ONE_LINE_PER_LOOP";
                case Enum.ONE_LINE_PER_LOOP_WITH_COLUMN_SET: return "ONE_LINE_PER_LOOP_WITH_COLUMN_SET";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "ONE_LINE_PER_LOOP": return Enum.ONE_LINE_PER_LOOP;
                case "ONE_LINE_PER_LOOP_WITH_COLUMN_SET": return Enum.ONE_LINE_PER_LOOP_WITH_COLUMN_SET;
            }

            return Enum.ALL_ONE_LINE;
        }
    }
}
