/*
 * Holds a study's export settings and reads and writes them as one value per line in a study file
 * stream. Save always writes the layout for version 3: the version number, two flags, the item
 * count and the items, then the file type, filter, filename, other-specify flag, multiple response
 * format, HTML flag and label source. Load reads the version line first and picks a matching
 * reader. Versions 1 and 2 are read only after oStudyFile.ShouldConvert() agrees. After a load,
 * ConvertPwdFieldNames and ConvertQuotaName can swap placeholder items for real names taken from
 * the study file's conversion cache.
 */
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This class stores all of the export settings. This is in a separate
    /// class because it needs to be saveable, and be able to know the class fields
    /// and their types.
    /// </summary>
    public class CExportSettings
    {
        #region Constructors

        /// <summary>
        /// Constructor. Assigns defaults.
        /// </summary>
        public CExportSettings()
        {
            // These defaults also apply to every field that Clone does not copy, and to every
            // field a version 1 or 2 reader neither reads nor sets.
            ExportItems = new List<string>();
            ExportFilename = "";
			ExportCSVLabelsFile = true;
			ExportFixedWidths = false;
            ExportOtherSpecifyText = true;
            StripHtmlFromLabels = true;
			MultipleResponseFormat = EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED;
			ExportFileType = EExportFileTypes.Enum.CSV;
			ExportFilter = EExportFilter.Enum.COMPLETES_ONLY;
            VariableLabelSource = EExportVariableLabelSource.Enum.NONE;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Save writes this value as the first line, and Load uses it to select the reader that
        /// needs no conversion. If the layout changes, this value and a reader for the old layout
        /// must change together.
        /// </summary>
        private const int CurrentVersion = 3;

		public bool ExportCSVLabelsFile { get; set; }
		public bool ExportFixedWidths { get; set; }
        public bool ExportOtherSpecifyText { get; set; }
		public EExportMultipleResponseFormat.Enum MultipleResponseFormat { get; set; }
        public bool StripHtmlFromLabels { get; set; }
		public EExportVariableLabelSource.Enum  VariableLabelSource { get; set; }
		public string ExportFilename { get; set; }
		public EExportFilter.Enum ExportFilter { get; set; }
		public EExportFileTypes.Enum ExportFileType { get; set; }

        /// <summary>
        /// Gets the export item specified
        /// </summary>
        /// <param name="lIndex"></param>
        /// <returns></returns>
        public string GetExportItem(int lIndex)
        {
            // The index is not checked here, so a value outside 0..ExportItemCount-1 throws from
            // the List indexer.
            return ExportItems[lIndex];
        }

        /// <summary>
        /// Returns the number of export items
        /// </summary>
        /// <returns></returns>
		public int ExportItemCount
		{
			get { return ExportItems.Count; }
		}
		
		/// <summary>
		/// Callers get the live list, so changes made through it change these settings. Only the
		/// readers and Clone replace the list.
		/// </summary>
		public List<string> ExportItems { get; private set; }

        #endregion

        #region Methods

		public void Load(CStudyFile oStudyFile)
		{
		    // The version line must come first, and it is consumed here before any reader runs.
		    var lVersionNumber = oStudyFile.Stream.ReadLineInt32();

            System.Action<CStudyFile> loader;
            var needsConversion = true;
            switch (lVersionNumber)
            {
                case CurrentVersion:
                    loader = ReadStudyFileCurrentVersion;
                    needsConversion = false;
                    break;

                case 2:
                    loader = ReadStudyFileVersion2;
                    break;

                case 1:
                    loader = ReadStudyFileVersion1;
                    break;

                default:
                    // An unknown version, such as 0 or a value above 3, throws before any setting
                    // is changed.
                    throw new System.Exception(string.Format("Invalid study file version on line {0}.",
                                                             oStudyFile.Stream.Line));
            }

            if (needsConversion)
            {
                // If the user declines to convert an old file, StudyConversionCancelException is
                // thrown and the current settings stay as they were.
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }
            loader(oStudyFile);
		}

        /// <summary>
        /// This starts at the current stream position with no version line and no ShouldConvert
        /// check, so the caller must already have read past the version line.
        /// </summary>
        public void LoadVersion2(CStudyFile oStudyFile)
        {
            ReadStudyFileVersion2(oStudyFile);
        }

	    /// <summary>
	    /// Like LoadVersion2, this expects the stream to be positioned at the item count.
	    /// </summary>
	    public void LoadVersion1(CStudyFile oStudyFile)
	    {
	        ReadStudyFileVersion1(oStudyFile);
	    }

        /// <summary>
        /// Saves to a study file
        /// </summary>
        /// <param name="oStudyFile"></param>
		public void Save(CStudyFile oStudyFile)
		{
            // The write order must match ReadStudyFileCurrentVersion line for line. For example,
            // with 2 items the record is 13 lines: 1 version, 2 flags, 1 count, 2 items and 7
            // trailing values.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExportCSVLabelsFile);
            oStudyFile.Stream.WriteLine(ExportFixedWidths);
			oStudyFile.Stream.WriteLine(ExportItems.Count);
			for (var I = 0; I < ExportItems.Count; I++)
				oStudyFile.Stream.WriteLine(ExportItems[I]);
			// Enums are stored as ints, and the readers cast them back without any range check.
			oStudyFile.Stream.WriteLine((int)ExportFileType);
			oStudyFile.Stream.WriteLine((int)ExportFilter);
			oStudyFile.Stream.WriteLine(ExportFilename);
			oStudyFile.Stream.WriteLine(ExportOtherSpecifyText);
			oStudyFile.Stream.WriteLine((int)MultipleResponseFormat);
            oStudyFile.Stream.WriteLine(StripHtmlFromLabels);
            oStudyFile.Stream.WriteLine((int)VariableLabelSource);
		}

	    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
	    {
	        ExportCSVLabelsFile = oStudyFile.Stream.ReadLineBoolean();
	        ExportFixedWidths = oStudyFile.Stream.ReadLineBoolean();
	        // A new list is created rather than clearing the old one, so a list handed out earlier
	        // keeps its old items.
	        ExportItems = new List<string>();
	        var lCount = oStudyFile.Stream.ReadLineInt32();
	        for (var I = 0; I < lCount; I++)
	            ExportItems.Add(oStudyFile.Stream.ReadLine());
	        ExportFileType = (EExportFileTypes.Enum) oStudyFile.Stream.ReadLineInt32();
	        ExportFilter = (EExportFilter.Enum) oStudyFile.Stream.ReadLineInt32();
	        ExportFilename = oStudyFile.Stream.ReadLine();
	        ExportOtherSpecifyText = oStudyFile.Stream.ReadLineBoolean();
	        MultipleResponseFormat = (EExportMultipleResponseFormat.Enum) oStudyFile.Stream.ReadLineInt32();
	        StripHtmlFromLabels = oStudyFile.Stream.ReadLineBoolean();
	        VariableLabelSource = (EExportVariableLabelSource.Enum) oStudyFile.Stream.ReadLineInt32();
	    }

	    private void ReadStudyFileVersion2(CStudyFile oStudyFile)
	    {
	        // Version 2 files lack the two leading flags, so these take the constructor defaults.
	        // The rest of the layout matches version 3.
	        ExportCSVLabelsFile = true;
	        ExportFixedWidths = false;
	        ExportItems = new List<string>();
	        var lCount = oStudyFile.Stream.ReadLineInt32();
	        for (var I = 0; I < lCount; I++)
	            ExportItems.Add(oStudyFile.Stream.ReadLine());
	        ExportFileType = (EExportFileTypes.Enum)oStudyFile.Stream.ReadLineInt32();
	        ExportFilter = (EExportFilter.Enum)oStudyFile.Stream.ReadLineInt32();
	        ExportFilename = oStudyFile.Stream.ReadLine();
	        ExportOtherSpecifyText = oStudyFile.Stream.ReadLineBoolean();
	        MultipleResponseFormat = (EExportMultipleResponseFormat.Enum)oStudyFile.Stream.ReadLineInt32();
	        StripHtmlFromLabels = oStudyFile.Stream.ReadLineBoolean();
	        VariableLabelSource = (EExportVariableLabelSource.Enum)oStudyFile.Stream.ReadLineInt32();
        }

	    private void ReadStudyFileVersion1(CStudyFile oStudyFile)
	    {
            // Version 1 files also lack the other-specify flag, the multiple response format, the
            // HTML flag and the label source. StripHtmlFromLabels and VariableLabelSource are not
            // touched, so they keep their prior values.
            ExportCSVLabelsFile = true;
            ExportFixedWidths = false;
            ExportItems = new List<string>();
            var lCount = oStudyFile.Stream.ReadLineInt32();
            for (var I = 0; I < lCount; I++)
                ExportItems.Add(oStudyFile.Stream.ReadLine());
            ExportFileType = (EExportFileTypes.Enum)oStudyFile.Stream.ReadLineInt32();
            ExportFilter = (EExportFilter.Enum)oStudyFile.Stream.ReadLineInt32();
            ExportFilename = oStudyFile.Stream.ReadLine();
            // Since we are not getting 'Export Other Specify Text' info, assume 'yes'.
            ExportOtherSpecifyText = true;
            // Since we do not know what the CheckBox.ExportFormat is, assume 'C:U'.
            MultipleResponseFormat = EExportMultipleResponseFormat.Enum.CHECKED_UNCHECKED;

            // A stored file type of 0 is mapped to CSV.
            if ((int)ExportFileType == 0)
                ExportFileType = EExportFileTypes.Enum.CSV;
	    }

        /// <summary>
        /// Adds an export item
        /// </summary>
        /// <param name="strItem"></param>
		public void AddExportItem(string strItem)
		{
			ExportItems.Add(strItem);
		}

        /// <summary>
        /// Returns a clone of these settings
        /// </summary>
        /// <returns></returns>
        public CExportSettings Clone()
		{
			// Only the filename, file type, filter and items are copied. Everything else takes the
			// constructor defaults, so a source with ExportFixedWidths true yields a clone with
			// false. The item list is copied, so adding items to the clone leaves the original
			// unchanged.
			var lResult = new CExportSettings {ExportFilename = ExportFilename,
												ExportFileType = ExportFileType,
												ExportFilter = ExportFilter, 
												ExportItems = new List<string>(ExportItems)};
		    return lResult;
		}

        /// <summary>
        /// Converts the username and password placeholders to actual
        /// export item names in the case where there wasn't sufficient
        /// information to do so during the study load.
        /// </summary>
        /// <param name="oStudyFile"></param>
		public void ConvertPwdFieldNames(CStudyFile oStudyFile)
		{
			int I;

			// The user name placeholder is replaced only when the cache holds that key. The match
			// ignores case, and the break stops after the first match, so a second copy of the
			// placeholder stays as it is.
			if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_NAME))
			{
				for (I = 0; I <= ExportItems.Count - 1; I++)
					if (string.Compare(ExportItems[I], StudyConversionStrings.ASTERISK_USER_NAME, System.StringComparison.OrdinalIgnoreCase) == 0)
					{
						ExportItems[I] = System.Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME));
						break;
					}
			}

			// The password placeholder follows the same rule: it is replaced only if the cache has
			// the entry, and only the first match is changed.
			if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_NAME))
			{
				for (I = 0; I <= ExportItems.Count - 1; I++)
					if (string.Compare(ExportItems[I], StudyConversionStrings.ASTERISK_PASSWORD, System.StringComparison.OrdinalIgnoreCase) == 0)
					{
						ExportItems[I] = System.Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME));
						break;
					}
			}
		}

        /// <summary>
        /// Converts the quota name placeholder to an actual
        /// export item name in the case where there wasn't sufficient
        /// information to do so during the study load.
        /// </summary>
        /// <param name="oStudyFile"></param>
        public void ConvertQuotaName(CStudyFile oStudyFile)
        {
            // The quota placeholder follows the same rule. With no cache entry the items are left
            // unchanged.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_QUOTA_NAME))
            {
                for (var I = 0; I <= ExportItems.Count - 1; I++)
                    if (string.Compare(ExportItems[I], StudyConversionStrings.ASTERISK_QUOTA, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        ExportItems[I] = System.Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_NAME));
                        break;
                    }
            }
        }

        /// <summary>
        /// Removes all export items
        /// </summary>
		public void RemoveAllExportItems()
		{
	        // The list is cleared in place, so any caller holding ExportItems also sees it empty.
	        ExportItems.Clear();
		}

        #endregion
	}
}
