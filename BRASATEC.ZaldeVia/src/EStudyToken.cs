using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Study-file conversion tokens that readers put in the conversion cache (keyed by the member's Int32 as a string). The values start at 1000 so they never equal an EEventMessage key that CStudyFile.Save turns into a conversion event.
    /// </summary>
    public static class EStudyToken
    {
        public enum Enum
        {
            QUOTA_MANAGER = 1000,
            ACCESS_METHOD,
            COOKIE_NAME,
            ADD_START_LINK
        };
    }
}
