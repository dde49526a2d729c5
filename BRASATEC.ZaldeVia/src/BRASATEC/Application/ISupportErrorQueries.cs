using System.Collections.Generic;

namespace BRASATEC.Application
{
    /// <summary>
    /// A settings object that can list its own problems (values out of range, missing parts)
    /// before an analysis runs.
    /// </summary>
    public interface ISupportErrorQueries
    {
        IEnumerable<ErrorQueryInfo> QueryErrors(object obj = null);
    }
}
