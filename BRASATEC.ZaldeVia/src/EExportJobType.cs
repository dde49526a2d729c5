/*
 * Maps each export job kind to an upper-case name and back again. RAWDATA has no name:
 * EnumToString gives an empty string for it, and StringToEnum turns the empty string, or any
 * unknown name, into RAWDATA. The pair therefore round-trips every member.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The kind of an export job; CExportJob reads the member back as an Int32 to create the job of that kind.
    /// </summary>
    public static class EExportJobType
    {
        /// <summary>
        /// RAWDATA is 0 and MXD is 6 in declaration order, and inserting or reordering members
        /// changes those numbers.
        /// </summary>
        public enum Enum
        {
            RAWDATA,
            OPENEND,
            LOOP,
            CBC,
            ACBC,
            ACA,
            MXD
        };

        public static string EnumToString(Enum enumValue)
        {
            switch (enumValue)
            {
                case Enum.OPENEND: return "OPENEND";
                case Enum.LOOP: return "LOOP";
                case Enum.CBC: return "CBC";
                case Enum.ACBC: return "ACBC";
                case Enum.ACA: return "ACA";
                case Enum.MXD: return "MXD";
            }

            return "";
        }

        public static Enum StringToEnum(string strValue)
        {
            switch (strValue.ToUpper())
            {
                case "OPENEND": return Enum.OPENEND;
                case "LOOP": return Enum.LOOP;
                case "CBC": return Enum.CBC;
                case "ACBC": return Enum.ACBC;
                case "ACA": return Enum.ACA;
                case "MXD": return Enum.MXD;
            }

            return Enum.RAWDATA;
        }
    }
}
