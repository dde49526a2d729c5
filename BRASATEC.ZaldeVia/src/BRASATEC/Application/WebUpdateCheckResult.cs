namespace BRASATEC.Application
{
    /// <summary>
    /// The answer of the update service: Latest is the newest release of the product, Update the
    /// newest release that is an update of the version that asked (same major and minor).
    /// </summary>
    public class WebUpdateCheckResult
    {
        public WebUpdateVersionInfo Latest { get; set; }

        public WebUpdateVersionInfo Update { get; set; }
    }
}
