using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Where a skip goes: to the question named in SkipTo (NAMED_QUESTION, also called QUESTION) or to a place relative to the skip. The study file stores the member as an Int32; EnumToString is the printed name.
    /// </summary>
    public static class ESkipToType
    {
        public enum Enum
        {
            UNDEFINED = -1,
            NAMED_QUESTION = 0,
            QUESTION = NAMED_QUESTION,
            NEXT_QUESTION = 1,
            END_OF_BLOCK = 2,
            NEXT_LOOP_ITERATION = 3,
            END_OF_LOOP = 4
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.NAMED_QUESTION: return "Question";
                case Enum.NEXT_QUESTION: return "Next Question";
                case Enum.END_OF_BLOCK: return "End of Block";
                case Enum.NEXT_LOOP_ITERATION: return "Next Loop Iteration";
                case Enum.END_OF_LOOP: return "End of Loop";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "QUESTION": return Enum.NAMED_QUESTION;
                case "NEXT QUESTION": return Enum.NEXT_QUESTION;
                case "END OF BLOCK": return Enum.END_OF_BLOCK;
                case "NEXT LOOP ITERATION": return Enum.NEXT_LOOP_ITERATION;
                case "END OF LOOP": return Enum.END_OF_LOOP;
            }

            return Enum.UNDEFINED;
        }
    }
}
