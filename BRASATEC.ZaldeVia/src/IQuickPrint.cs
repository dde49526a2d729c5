namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Functionality for Quick Print to file functionality.
    /// </summary>
    public interface IQuickPrint
    {
        /// <summary>Prints the contents of an object to a print to file item.</summary>
        /// <param name="oFile">The print to file item</param>
        /// <param name="dictSettings">The dictionary of printing settings</param>
        void QuickPrint(IPrintToFile oFile, System.Collections.Hashtable dictSettings);
    }
}
