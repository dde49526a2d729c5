using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Ends an analysis or a build that the user canceled, or that already told the user why it cannot go
    /// on: callers stop without reporting it as an error.
    /// </summary>
    [Serializable]
    public class CIgnoredException : Exception
    {
        public CIgnoredException(string strMessage)
            : base(strMessage)
        {
        }
    }
}
