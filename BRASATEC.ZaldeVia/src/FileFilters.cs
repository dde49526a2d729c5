namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Filters of the file dialogs ("description|pattern").
    /// </summary>
    public static class FileFilters
    {
        public const string STR_FILE_FILTER_ALL = "All Files (*.*)|*.*";
        public const string STR_FILE_FILTER_CSV = "CSV Files (*.csv)|*.csv";
        public const string STR_FILE_FILTER_TEXT = "Text Files (*.txt)|*.txt";
        public const string STR_FILE_FILTER_XLF = "XLIFF Files (*.xlf)|*.xlf";

        /// <summary>
        /// Joins filters into one dialog filter, offered in the order given.
        /// </summary>
        public static string BuildFilter(params string[] astrFilters)
        {
            return string.Join("|", astrFilters);
        }
    }
}
