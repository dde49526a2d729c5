using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The question texts an export joins into a variable label. A flags value (exports test it with HasFlag), so several sources combine.
    /// </summary>
    public static class EExportVariableLabelSource
    {
        public enum Enum
        {
            NONE = 0,
            HEADER1 = 1,
            HEADER2 = 2,
            QUESTION = 4,
            ADDITIONAL = 8
        };
    }
}
