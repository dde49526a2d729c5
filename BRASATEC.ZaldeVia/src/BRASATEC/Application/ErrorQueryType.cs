namespace BRASATEC.Application
{
    /// <summary>
    /// How serious a reported setting problem is. An Error blocks the analysis; warnings,
    /// information and log lines are only shown. The upper-case names are the same values.
    /// </summary>
    public enum ErrorQueryType
    {
        Error = 0,
        ERROR = 0,
        Warning = 1,
        WARNING = 1,
        Information = 2,
        INFORMATION = 2,
        Log = 3,
        LOG = 3
    }
}
