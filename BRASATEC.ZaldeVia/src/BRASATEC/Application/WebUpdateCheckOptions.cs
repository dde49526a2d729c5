namespace BRASATEC.Application
{
    /// <summary>
    /// When the program checks for updates on its own. Stored as an int in the form settings
    /// (BRASATEC_Web_Settings.AutoCheckForUpdates), so the values must not change.
    /// </summary>
    public enum WebUpdateCheckOptions
    {
        /// <summary>Never check at startup; only a check from the menu runs.</summary>
        Never = 0,
        /// <summary>Report only a newer update of the installed release (major.minor.patch).</summary>
        MajorMinorPatch = 1,
        /// <summary>Report any newer release.</summary>
        AllVersions = 2,
    }
}
