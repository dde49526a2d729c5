namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// An empty instance of <see cref="ICreateExportSymbols"/>. Used as a
    /// default variable.
    /// </summary>
    public class EmptyCreateExportSymbols : ICreateExportSymbols
    {
        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of an EmptyCreateExportSymbols.
        /// </summary>
        public EmptyCreateExportSymbols()
        {
            // These defaults make the export produce no fixed widths, no HTML stripping, no SPSS
            // label source and checked/unchecked multi-response output.
            FixedWidths = false;
            StripHtmlFromLabels = false;
            // NONE leaves SPSS variable labels without a source unless a caller sets one
            // afterwards.
            SPSSVariableLabelSource = EExportVariableLabelSource.Enum.NONE;
            MultipleResponseFormat = EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED;
        }

        #endregion

        #region ICreateExportSymbols members

        /// <summary>
        /// No fixed widths.
        /// </summary>
        public bool FixedWidths
        {
            // Private setter keeps FixedWidths false for every instance; the other three
            // properties remain settable by callers.
            get;
            private set;
        }

        /// <summary>
        /// Specify whether to use the CheckedUnchecked or Checked9 format for
        /// Multiple Response lists.
        /// </summary>
        public EExportMultipleResponseFormat.Enum MultipleResponseFormat
        {
            get;
            set;
        }

        /// <summary>
        /// Specify source for variable labels in SPSS exports.
        /// </summary>
        public EExportVariableLabelSource.Enum SPSSVariableLabelSource
        {
            get;
            set;
        }

        /// <summary>
        /// Do not strip HTML from labels.
        /// </summary>
        public bool StripHtmlFromLabels
        {
            get;
            set;
        }

        #endregion
    }
}
