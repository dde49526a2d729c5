namespace BRASATEC.Application
{
    /// <summary>
    /// One release as the update service describes it.
    /// </summary>
    public class WebUpdateVersionInfo
    {
        /// <summary>Version text, e.g. "8.4.9" or "8.5.0-Beta2".</summary>
        public string Version { get; set; }

        /// <summary>Where the release can be downloaded.</summary>
        public string Url { get; set; }

        /// <summary>What the release changes, as plain text.</summary>
        public string Notes { get; set; }
    }
}
