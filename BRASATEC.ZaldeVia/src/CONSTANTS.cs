namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Constants specific to the ZaldeVia project.
    /// </summary>
    internal static class CONSTANTS
    {
        /// <summary>
        /// Ports from 49152 through 65535 inclusive, giving 16384 usable values.
        /// </summary>
        internal static readonly int MinPort = 49152;
        internal static readonly int MaxPort = 65535;
    }

}
