using BRASATEC;
using BRASATEC.Data.Conjoint;
using BRASATEC.Data;


namespace BRASATEC.Analysis.ACBC
{
    /// <summary>
    /// Provides methods to convert an ACBC project into a format that is 
    /// suitable for exporting.
    /// </summary>
    public static class ExportExtensions
    {
        
    }
}
