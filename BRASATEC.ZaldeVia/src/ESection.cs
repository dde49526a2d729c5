using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Sections of the old study files that readers note in the conversion cache (keyed by the member's Int32 as a string); the values lie outside the EEventMessage keys CStudyFile.Save turns into conversion events.
    /// </summary>
    public static class ESection
    {
        public enum Enum
        {
            ANA = 3000
        };
    }
}
