using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The graphical file type a study printout is written as.
    /// </summary>
    public static class EPrintToGraphicalFileType
    {
        public enum Enum
        {
            PDF
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
            }

            return Enum.PDF;
        }
    }
}
