/*
 * Exports one named ACBC exercise's respondent data to a single .cho file, and stores that
 * export's settings three ways: binary serialization, the line-based study file, and a versioned
 * XML element. DoExport looks up the exercise and its analysis through the global event manager
 * and turns the selected fields into BYO exclusions and section switches. It then resets the
 * attribute settings, verifies the analysis, flags each data column as included or not, and hands
 * everything to CAcbcBuild. Success and failure are reported only through the IReporter callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using BRASATEC.ZaldeVia.Data;
using BRASATEC.Application;
using BRASATEC.Data;

namespace BRASATEC.ZaldeVia
{ 
    [Serializable] 
    public class CAcbcChoExport : CExportType
    { 
        /// <summary>
        /// Used to find the exercise in the manager and as the name prefix that selects data
        /// columns.
        /// </summary>
        public string ExerciseName { get; set; }
		/// <summary>
		/// Study-file format version written by Save; Load accepts only this value.
		/// </summary>
		private const int CurrentVersion = 1;

		#region CExportType overrides
		public override EExportJobType.Enum Type { get { return EExportJobType.Enum.ACBC; } }
		public override int ExportFileCount { get { return 1; } }

		public CAcbcChoExport()
		{ 
			Init();
			ExerciseName = ""; 
		}

		/// <summary>
		/// Deserialization constructor paired with GetObjectData, so the three key names must match
		/// there. Unlike the default constructor, it does not call Init.
		/// </summary>
		public CAcbcChoExport(SerializationInfo info, StreamingContext context)
		{
			ExerciseName = info.GetString("ExerciseName");
			ExportName = info.GetString("ExportName");
            ExportFields = (List<string>)info.GetValue("ExportFields", typeof(List<string>));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("ExerciseName", ExerciseName);
            info.AddValue("ExportName", ExportName);
            info.AddValue("ExportFields", ExportFields);
		}

		/// <summary>
		/// ExportFields is copied into a new list, so adding or removing fields on the clone leaves
		/// this instance's list unchanged.
		/// </summary>
		public override CExportType Clone()
		{ 
			return new CAcbcChoExport() 
			{ 
				ExerciseName = ExerciseName, 
                ExportName = this.ExportName, ExportFields = new List<string>(ExportFields)
			}; 
		}

		public override void DoExport(CExportJob oJob, RespondentsDataView oDataTable, IReporter oCallback)
		{
			string strPath = CGlobalVariables.Singleton.Study.Path;

			// strPath is passed by ref and comes back as the job's output folder. A non-null
			// return is an error message, and the export stops before any file is written.
			string strError = CreateExportPathFolders(oJob.JobName, ref strPath);
			if (strError != null)
			{
				oCallback.Failed = true;
                oCallback.SendMessage(strError);
				return;
			}

			var oManager = (CAcbcManager)CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager");
			CAcbcExercise oExercise = oManager.ExerciseByName(ExerciseName);
			// Uses the stored analysis for the exercise if there is one, otherwise a newly created
			// one. The exclusions and flags below are applied to the Clone result, not to the
			// instance returned by the manager.
			var oExerciseAna = ((CAcbcExerciseAna)(oManager.ExerciseAnaById(oExercise.ExerciseId) ?? oExercise.CreateExerciseAna())).Clone(); //  The clone is unnecessary currently, but it insulates this analysis from future modifications

			var oHelper = new CAcbcRespRecHelper { ExerciseName = oExercise.Name };
			// BYO exclusions are rebuilt from scratch: each attribute index whose BYO key is not
			// in ExportFields is excluded. With three attributes and only index 1's key selected,
			// indices 0 and 2 are added.
			oExerciseAna.ByoExcludedAtts.RemoveAll();
			for (int i = 0; i < oExerciseAna.AttListAnaManager.AttListMemberAna.Count; i++)
			{
				if (ExportFields.FindIndex(x => x == oHelper.GetByoKey(i)) == -1)
				{
					oExerciseAna.ByoExcludedAtts.Add(i);
				}
			}
            // A section is enabled when any selected field starts with the exercise name plus that
            // section's prefix, so one selected field turns on the whole section.
            oExerciseAna.IncludeByo = ExportFields.Exists(x => x.StartsWith(oExercise.Name + "_BYO"));
            oExerciseAna.IncludeScreener = ExportFields.Exists(x => x.StartsWith(oExercise.Name + "_Screener"));
            oExerciseAna.IncludeTournament = ExportFields.Exists(x => x.StartsWith(oExercise.Name + "_ChoiceTask"));
            


			string strReason = "";
			// A fresh analysis supplies the attribute list. Only each attribute's MissingLevels is
			// carried over from the stored analysis, and every other per-attribute setting comes
			// from the fresh one.
			var oNewAna = (CAcbcExerciseAna)oExercise.CreateExerciseAna();
			for (int i = 0; i <= oExerciseAna.AttListAnaManager.AttListMemberAna.Count - 1; i++)
				oNewAna.AttListAnaManager.AttListMemberAna[i].MissingLevels = oExerciseAna.AttListAnaManager.AttListMemberAna[i].MissingLevels;
			int nSummedPriceIdx = oExercise.AttributeListManager.Attributes.GetFirstIdxOfType(EAttributeType.Enum.SUMMED_PRICE);
			// GetFirstIdxOfType gives a negative index when there is no summed-price attribute.
			// When there is one, its Values are cleared before the list replaces the analysis's
			// own.
			if (nSummedPriceIdx >= 0)
				oNewAna.AttListAnaManager.AttListMemberAna[nSummedPriceIdx].Values.RemoveAll();
			oExerciseAna.AttListAnaManager.AttListMemberAna = oNewAna.AttListAnaManager.AttListMemberAna.Clone();

			// Verification runs after the attribute list is replaced, so it checks the reset
			// settings. On failure, strReason holds the message.
			if (!oExercise.VerifyForAnalysis(EAnalysisSettings.Enum.ACBC_CHO, oExerciseAna, ref strReason))
			{
				oCallback.Failed = true;
                oCallback.SendMessage("Failed.  " + strReason);
				return;
			}

			string strFile = Path.Combine(strPath, ExportName);
			// ExportName is placed under the output folder with its extension swapped, so
			// "Run1.txt" becomes "Run1.cho". The build receives the path without the swap.
			string strChoFile = Path.ChangeExtension(strFile, ".cho");

			var oCbcBuild = new CAcbcBuild { BaseName = strFile };
			try
			{
				// A refusal to overwrite is thrown, so it is reported through the same catch as
				// build errors.
				if (!CGlobalVariables.Singleton.Study.ExportManager.ShouldOverwriteFile(strChoFile, out strReason))
					throw new Exception(strReason);

				// Starts from the user's fields and, for each enabled section, adds every column
				// whose name starts with ExerciseName and whose owner's category matches. Column
				// info comes from DataColumnInfo when set, otherwise from the active respondents
				// table.
				var exportFields = new HashSet<string>(ExportFields);
				var categories = new HashSet<EDataCategory.Enum>();
				if (oExerciseAna.IncludeByo) categories.Add(EDataCategory.Enum.ACBC_BYO);
				if (oExerciseAna.IncludeScreener) categories.Add(EDataCategory.Enum.ACBC_SCREENING);
				if (oExerciseAna.IncludeTournament) categories.Add(EDataCategory.Enum.ACBC_CHOICE_TASK);
				if (categories.Count > 0)
				{
					foreach (var column in (DataColumnInfo ?? RespondentsDataTable.ActiveRespondentsDataTable.GetDataInfo()).Where(i => i.Key.StartsWith(ExerciseName) &&
					                                                 i.Value.Owner != null &&
					                                                 categories.Contains(i.Value.Owner.Category)))
					{
						exportFields.Add(column.Key);
					}
				}

				// Every column gets an explicit true or false, so no column keeps an "Included"
				// value from an earlier export.
				foreach (var currentColumn in oDataTable.Columns.Cast<DataColumn>())
				{
					currentColumn.ExtendedProperties["Included"] = exportFields.Contains(currentColumn.ColumnName);
				}

				oCbcBuild.Build(EAnalysisSettings.Enum.ACBC_CHO, oExercise, oExerciseAna, oDataTable, oCallback);

				// The build reports failure through oCallback.Failed. Either way the build report
				// is sent, followed by a note about user-specified coding in the .cho file.
				if (oCallback.Failed)
					oCallback.SendMessage("Failed.\r\n\r\n" + oCbcBuild.BuildReport + Environment.NewLine + "NOTE: SMRT does not support user-specified coding and will not read this .cho file properly.");
				else
					oCallback.SendMessage("Success.\r\n\r\n" + oCbcBuild.BuildReport + Environment.NewLine + "NOTE: SMRT does not support user-specified coding and will not read this .cho file properly.");
			}
			catch (Exception e)
			{
				oCallback.Failed = true;
				// A line feed without a carriage return before it becomes CRLF, so "a\nb\r\nc"
				// becomes "a\r\nb\r\nc" and existing pairs are left alone.
				oCallback.SendMessage("Failed.\r\n\r\n" + Regex.Replace(e.Message, @"(?<!\r)\n", "\r\n"));
			}
		}

        /// <summary>
        /// The first line is the format version. Any version other than CurrentVersion throws and
        /// names the stream's current line.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            //read the file version number
            int version = oStudyFile.Stream.ReadLineInt32();

            //read variable version data
            Action<CStudyFile> methPtr = null;
            bool mayNeedConversion = true;
            if (version == CurrentVersion)
            {
                methPtr = this.ReadStudyFileCurrentVersion;
                mayNeedConversion = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (mayNeedConversion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            //read the file data
            methPtr(oStudyFile);
        }

        /// <summary>
        /// The field order here must match ReadStudyFileCurrentVersion exactly: version, export
        /// name, field list, exercise name.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            //Always save in the current format
            oStudyFile.Stream.WriteLine(CurrentVersion); //CStudyFile save format version
            oStudyFile.Stream.WriteLine(ExportName);
            oStudyFile.Stream.WriteLineList(ExportFields);

            oStudyFile.Stream.WriteLine(ExerciseName);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            ExportName = oStudyFile.Stream.ReadLine();
            ExportFields = oStudyFile.Stream.ReadLineList();

            ExerciseName = oStudyFile.Stream.ReadLine();
        }

        #endregion

        #region XElement export and import

        private const string m_strClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "cacbcchoexport";

		public override string ElementName { get { return CAcbcChoExport.ClipboardXmlElementName; } }
		/// <summary>
		/// The version attribute is checked by SetElement when the element is read back.
		/// </summary>
		public override XElement GetElement()
		{
			var xml = new XElement(CAcbcChoExport.ClipboardXmlElementName,
								new XAttribute("version", m_strClipboardXmlCurrentVersion),

								new XElement("exportname", ExportName),
								new XElement("exercisename", ExerciseName),
								new XElement("exportfields", ExportFields.Select(x => new XElement("exportfield", x))));

			return xml;
			}

		/// <summary>
		/// An element with another name or version is silently ignored, and the object stays
		/// unchanged. Otherwise ExportFields is replaced by a new list of the exportfield children
		/// in document order.
		/// </summary>
		public override void SetElement(XElement xml)
		{
			if (xml.Name != CAcbcChoExport.ClipboardXmlElementName)
				return;
			if (xml.Attribute("version").Value != m_strClipboardXmlCurrentVersion)
				return;

			ExportName = xml.Element("exportname").Text();
			ExerciseName = xml.Element("exercisename").Text();
			ExportFields = new List<string>();
			foreach (var element in xml.Element("exportfields").Elements("exportfield"))
			{
				ExportFields.Add(element.Text());
			}
		}

		#endregion
	} 
} 
