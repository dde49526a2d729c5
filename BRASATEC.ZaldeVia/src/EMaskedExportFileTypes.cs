using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The file types a standard export writes. A flags value (CExportStandard tests it with HasFlag), so one job writes several types.
    /// </summary>
    public static class EMaskedExportFileTypes
    {
        public enum Enum
        {
            NONE = 0,
            CSV = 1,
            TAB = 2,
            SPSS = 4,
            EXCEL = 8,
            EXCEL2007 = 16
        };
    }
}
