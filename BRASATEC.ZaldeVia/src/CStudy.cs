/*
 * Holds one survey study's parts, which are its question, list, exercise, password, field, export,
 * filter and settings managers, and ties them to the global event manager, the study forms and the
 * study file. Setup must run before almost anything else, because the constructor leaves every
 * manager null. Save writes the parts as a line-oriented stream in one fixed order, and Load reads
 * the version number first and dispatches to a reader for that file layout. Readers for older
 * layouts park the old-format objects they read in the study file's conversion cache, and
 * ActionMessage later takes them from there when the CONVERT_PWD_FIELD_NAMES message arrives.
 * Printing, verification, translation and preview or test cloning all fan out to the managers in a
 * fixed order, and the matching Get and Set pairs must keep that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Linq;

using BRASATEC.Data.CBC;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Application;
using BRASATEC.Analysis.CBC;
using CoCBCHBEngineLib;
using CoLClassEngineLib;
using CoLegacyFileLib;
using BRASATEC.Analysis.MaxDiff;
using BRASATEC.ZaldeVia;

namespace BRASATEC.ZaldeVia
{
	using Application = System.Windows.Forms.Application;
	public class CStudy : IEventListener, IPrintStudy, ITranslatable
	{
		/// <summary>
		/// Save writes this number as the first line of the file. Load's switch must have a case
		/// for it that reads back everything Save writes, in the same order, so raising it means
		/// adding a reader for the previous number.
		/// </summary>
		private const int CurrentVersion = 11;
		private string m_strName = "";
		private string m_strPath = "";
		private CPrintSettings m_oSettingsPS; // print settings for the study - no the StudyNotes or individual questions
		/// <summary>
		/// When Checked is true, PrintToFile keeps HTML tags in the printed text, because
		/// RemoveHtml is set to its negation.
		/// </summary>
		private CPrintSettings m_oSettingsHtmlPS;
		/// <summary>
		/// When Checked is true, the study notes are printed; bForce prints them even when it is
		/// false.
		/// </summary>
		private CPrintSettings m_oStudyNotesPS;
		/// <summary>
		/// RegisterAsListener fills this through ref, and Unregister hands it back through ref.
		/// Setup resets it to 0.
		/// </summary>
		private int m_lEventListenerId;
		#region Public Member Functions
		/// <summary>
		/// Every manager is left null and StudyMode is UNDEFINED, so any method that touches a
		/// manager throws until Setup has run. NextCapiIndexNum is 0 here, but Setup sets it to 1.
		/// </summary>
		public CStudy()
		{
			Weights = null;
			StudyVerifyForm = null;
			StudyNotes = "";
			StudyMode = EStudyMode.Enum.UNDEFINED;
			StudyForm = null;
			ServerSettings = null;
			QuestionManager = null;
			RunSurveyOptions = null;
			RecodeManager = null;
			PrintSettings = null;
			PasswordManager = null;
			MergedFieldManager = null;
			PassInFieldManager = null;
			NextCapiIndexNum = 0;
			NameManager = null;
			MaxDiffManager = null;
			MaxDiffAnaManager = null;
			ListManager = null;
			Languages = null;
			FormatSettings = null;
			FilterManager = null;
			ExportManager = null;
			DownloadData = null;
			CVAManager = null;
			AppExiting = false;
			CBCManager = null;
			AcbcManager = null;
			ACAManager = null;
			AllowCookieRestart = false;
		}

		/// <summary>
		/// Reacts only to CONVERT_PWD_FIELD_NAMES, and expects varArgs[0] to be the CStudyFile
		/// being converted. Any other message is ignored.
		/// </summary>
		public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
		{
			if (enumMessage == EEventMessage.Enum.CONVERT_PWD_FIELD_NAMES)
			{
				CStudyFile oStudyFile = (CStudyFile)varArgs[0];

				// The ACA analysis manager is in the cache only when a version 4 to 8 reader found
				// an ACA study and stored it there.
				if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_ACA_ANA_MGR))
				{
					((CAnaManager)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR)).ConvertPwdFieldNames((CStudyFile)varArgs[0]);
				}

				// I do this regardless to ensure the conversion cache will get updated if required
				// See CAggregateInterface.ConvertPwdFieldNames for additional information
				MaxDiffAnaManager.ConvertPwdFieldNames((CStudyFile)varArgs[0]);

				// The export settings are looked up under the message's integer value written as a
				// string and then handed to ExportManager.ConvertManager together with the file.
				CExportSettings oExportSettings = (CExportSettings)oStudyFile.GetConversionCacheItem(((int)enumMessage).ToString());
				ExportManager.ConvertManager(oExportSettings, oStudyFile);
			}
		}

		/// <summary>
		/// Empty body, so this listener never sets bCancel or strError.
		/// </summary>
		public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
		{
		}

		/// <summary>
		/// Must be paired with Unregister; the id written into m_lEventListenerId is what
		/// Unregister uses to find this listener.
		/// </summary>
		public void Register()
		{
			CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
			return;
		}

		public void Unregister()
		{
			CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
			return;
		}

		/// <summary>
		/// For the TEXT method this adds a "Settings" root with an "Include HTML Tags" child, and
		/// then a separate "Study Notes" node. After that each manager appends its own nodes in a
		/// fixed order. SetTreeViewNodes takes nodes off the front of the list in exactly this
		/// order, so the two lists must stay in step.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				CCheckTreeViewNode oTVRoot = m_oSettingsPS.GetCheckTreeViewNode();
				oTVRoot.Name = "Settings";
				// The root gets no check box; only its HTML child and the Study Notes node can be
				// ticked.
				oTVRoot.CheckBox = false;
				colTreeViewNodes.Add(oTVRoot);
				CCheckTreeViewNode oTVNode = m_oSettingsHtmlPS.GetCheckTreeViewNode();
				oTVNode.Name = "Include HTML Tags";
				oTVRoot.Children.Add(oTVNode);
				oTVNode = m_oStudyNotesPS.GetCheckTreeViewNode();
				oTVNode.Name = "Study Notes";
				colTreeViewNodes.Add(oTVNode);
			}
			QuestionManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			ListManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			FormatSettings.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			ACAManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			AcbcManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			CBCManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			CVAManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			MaxDiffManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			PasswordManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			MergedFieldManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			PassInFieldManager.GetTreeViewNodes(colTreeViewNodes, enumMethod);
			return;
		}

		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			dictSettings = new Hashtable();
			// RemoveHtml is set before anything is written, so it applies to the notes and to
			// every manager's output.
			oFile.RemoveHtml = !m_oSettingsHtmlPS.Checked;
			// The single | evaluates both sides but gives the same result as ||; notes print when
			// ticked or when forced.
			if (m_oStudyNotesPS.Checked | bForce)
			{
				oFile.Header1("Study Notes");
				oFile.WriteText(StudyNotes);
			}
			// The managers print in the same order GetTreeViewNodes lists them, and bForce is
			// passed on to each one.
			QuestionManager.PrintToFile(oFile, dictSettings, bForce);
			ListManager.PrintToFile(oFile, dictSettings, bForce);
			FormatSettings.PrintToFile(oFile, dictSettings, bForce);
			ACAManager.PrintToFile(oFile, dictSettings, bForce);
			AcbcManager.PrintToFile(oFile, dictSettings, bForce);
			CBCManager.PrintToFile(oFile, dictSettings, bForce);
			CVAManager.PrintToFile(oFile, dictSettings, bForce);
			MaxDiffManager.PrintToFile(oFile, dictSettings, bForce);
			PasswordManager.PrintToFile(oFile, dictSettings, bForce);
			MergedFieldManager.PrintToFile(oFile, dictSettings, bForce);
			PassInFieldManager.PrintToFile(oFile, dictSettings, bForce);
			return;
		}

		/// <summary>
		/// Consumes nodes from the head of colTreeViewNodes in the order GetTreeViewNodes produced
		/// them. Each manager removes what it owns before the next manager reads. The result is
		/// true when any setting changed, and |= still calls every remaining manager after a
		/// change. For example, if only the HTML box changed, bChanged becomes true at the second
		/// step and stays true through the rest.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				// The root is applied before its child is removed, so SetCheckTreeViewNode on it
				// still sees the HTML child in its Children.
				CCheckTreeViewNode oTVRoot = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				bChanged |= m_oSettingsPS.SetCheckTreeViewNode(oTVRoot);
				CCheckTreeViewNode oTVNode = (CCheckTreeViewNode)oTVRoot.Children[0];
				oTVRoot.Children.RemoveAt(0);
				bChanged |= m_oSettingsHtmlPS.SetCheckTreeViewNode(oTVNode);
				// After the root is removed, the Study Notes node is now at index 0.
				oTVNode = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				bChanged |= m_oStudyNotesPS.SetCheckTreeViewNode(oTVNode);
			}
			bChanged |= QuestionManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= ListManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= FormatSettings.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= ACAManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= AcbcManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= CBCManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= CVAManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= MaxDiffManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= PasswordManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= MergedFieldManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			bChanged |= PassInFieldManager.SetTreeViewNodes(colTreeViewNodes, enumMethod);
			return bChanged;
		}

		/// <summary>
		/// Reads the version line and picks the matching reader. Any version other than 11 needs
		/// oStudyFile.ShouldConvert() to be true before any further reading. Unknown numbers throw
		/// and report the stream's current line.
		/// </summary>
		public void Load(CStudyFile oStudyFile)
		{
			int curVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> fnDoLoad;
			bool bShouldConvert = true;
			switch (curVersion)
			{
				case 11:
					fnDoLoad = ReadStudyFileCurrentVersion;
					bShouldConvert = false; // StudyFile is already an expected version (11)
					break;
				case 10:
					fnDoLoad = ReadStudyFileVersion10;
					break;
				case 9:
					fnDoLoad = ReadStudyFileVersion9;
					break;
				case 8:
					fnDoLoad = ReadStudyFileVersion8;
					break;
				case 7:
					fnDoLoad = ReadStudyFileVersion7;
					break;
				case 6:
					fnDoLoad = ReadStudyFileVersion6;
					break;
				case 5:
					fnDoLoad = ReadStudyFileVersion5;
					break;
				case 4:
					fnDoLoad = ReadStudyFileVersion4;
					break;
				case 3:
					fnDoLoad = ReadStudyFileVersion3;
					break;
				case 2:
					fnDoLoad = ReadStudyFileVersion2;
					break;
				case 1:
					fnDoLoad = ReadStudyFileVersion1;
					break;
				default:
					throw new Exception("Invalid study file version on line " + oStudyFile.Stream.Line + ".");
			}
			// Example: a version 9 file selects ReadStudyFileVersion9 and keeps bShouldConvert
			// true. If ShouldConvert returns false, StudyConversionCancelException is thrown and
			// nothing after the version line has been read.
			if (bShouldConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			fnDoLoad(oStudyFile);

			return;
		}

		/// <summary>
		/// Writes the version and then every part in an order that ReadStudyFileCurrentVersion
		/// mirrors exactly. A part added here must be read at the same position there, and
		/// CurrentVersion must be raised, with a reader for the old layout kept under the old
		/// number.
		/// </summary>
		public void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
			ListManager.Save(oStudyFile);
			ACAManager.Save(oStudyFile);
			CBCManager.Save(oStudyFile);
			CVAManager.Save(oStudyFile);
			FormatSettings.Save(oStudyFile);
			ServerSettings.Save(oStudyFile);
			QuestionManager.Save(oStudyFile);
			MaxDiffManager.Save(oStudyFile);
			MaxDiffAnaManager.Save(oStudyFile);
			AcbcManager.Save(oStudyFile);
			PasswordManager.Save(oStudyFile);
			MergedFieldManager.Save(oStudyFile);
			PassInFieldManager.Save(oStudyFile);
			// These two are bare lines between manager blocks; the reader reads them back with
			// ReadLineBoolean and ReadLineInt32 at this exact spot.
			oStudyFile.Stream.WriteLine(AllowCookieRestart);
			oStudyFile.Stream.WriteLine(NextCapiIndexNum.ToString());
			DownloadData.Save(oStudyFile);
			RunSurveyOptions.Save(oStudyFile);
			Languages.Save(oStudyFile);
			ExportManager.Save(oStudyFile);
			FilterManager.Save(oStudyFile);
			// StudyNotes is written as a text block, so it can span several lines; ReadTextBlock
			// reads it back.
			oStudyFile.Stream.WriteTextBlock(StudyNotes);
			PrintSettings.Save(oStudyFile);
			m_oSettingsPS.Save(oStudyFile);
			m_oSettingsHtmlPS.Save(oStudyFile);
			m_oStudyNotesPS.Save(oStudyFile);
			RecodeManager.Save(oStudyFile);
			Weights.Save(oStudyFile);
			DataGeneratorSettings.Save(oStudyFile);
			return;
		}

		/// <summary>
		/// Mirrors Save step for step; swapping any two calls here or there misaligns every part
		/// that follows.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			ListManager.Load(oStudyFile);
			ACAManager.Load(oStudyFile);
			CBCManager.Load(oStudyFile);
			CVAManager.Load(oStudyFile);
			FormatSettings.Load(oStudyFile);
			ServerSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			AcbcManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			DownloadData.Load(oStudyFile);
			RunSurveyOptions.Load(oStudyFile);
			Languages.Load(oStudyFile);
			ExportManager.Load(oStudyFile);
			FilterManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			RecodeManager.Load(oStudyFile);
			Weights.Load(oStudyFile);
			DataGeneratorSettings.Load(oStudyFile);
			return;
		}

		/// <summary>
		/// Same layout as version 11, except that the file ends after Weights.
		/// DataGeneratorSettings keeps the empty object Setup created.
		/// </summary>
		private void ReadStudyFileVersion10(CStudyFile oStudyFile)
		{
			ListManager.Load(oStudyFile);
			ACAManager.Load(oStudyFile);
			CBCManager.Load(oStudyFile);
			CVAManager.Load(oStudyFile);
			FormatSettings.Load(oStudyFile);
			ServerSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			AcbcManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			DownloadData.Load(oStudyFile);
			RunSurveyOptions.Load(oStudyFile);
			Languages.Load(oStudyFile);
			ExportManager.Load(oStudyFile);
			FilterManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			RecodeManager.Load(oStudyFile);
			Weights.Load(oStudyFile);
		}

		/// <summary>
		/// Compared with version 10 there is no ServerSettings block after FormatSettings, and no
		/// FilterManager, RecodeManager, Weights or DataGeneratorSettings blocks. Those parts keep
		/// their Setup defaults, and the server details come from a legacy upload block read after
		/// DownloadData.
		/// </summary>
		private void ReadStudyFileVersion9(CStudyFile oStudyFile)
		{
			ListManager.Load(oStudyFile);
			ACAManager.Load(oStudyFile);
			CBCManager.Load(oStudyFile);
			CVAManager.Load(oStudyFile);
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			AcbcManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			DownloadData.Load(oStudyFile);
			// The legacy upload block is read only to advance the stream and to move its values
			// into ServerSettings; the CUploadData object itself is then dropped.
			CUploadData oUploadData = new CUploadData();
			oUploadData.Load(oStudyFile);
			// The one stored remote path fills both the self-host path and the hosted path, and
			// the selected configuration becomes the self-host account.
			ServerSettings.SelfHostRemoteStudyPath = oUploadData.RemotePath;
			ServerSettings.SelfHostSelectedAccount = oUploadData.SelectedConfiguration;
			ServerSettings.BrasatecHostRemoteStudyPath = oUploadData.RemotePath;
			RunSurveyOptions.Load(oStudyFile);
			Languages.Load(oStudyFile);
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			// Versions 5 to 9 all end by adding a null-valued conversion cache entry under "42",
			// whereas versions 1 to 4 add one under "32".
			oStudyFile.AddConversionCacheItem("42", null);
		}

		/// <summary>
		/// Starting with this version and going back, an integer study type comes first, and only
		/// the blocks for that type are present. ACA has its manager plus an ACA analysis manager,
		/// ACA, CBC and CVA each have a shared attribute manager, CBC has its manager, and CVA has
		/// its manager plus a CVA analysis manager. Old-format analysis and attribute managers go
		/// into the conversion cache instead of the study. Server paths and admin credentials are
		/// stored as loose lines rather than as a ServerSettings block.
		/// </summary>
		private void ReadStudyFileVersion8(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			ListManager.Load(oStudyFile);
			// Example: for a CBC study the stream after the lists holds the attribute block and
			// then the CBC block. No ACA or CVA blocks exist, so ACAManager and CVAManager stay as
			// Setup created them.
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.ACA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR, oManager);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC ||
				enumStudyType == EStudyType.Enum.CVA)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.CVA)
			{
				CVAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.CVA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_ANA_MGR, oManager);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			AcbcManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			// Server paths come first (five lines), then the admin credentials (three lines),
			// matching the file layout of this version.
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem("42", null);
		}
		/// <summary>
		/// Same layout as version 8, except for an extra ACBC analysis manager block right after
		/// AcbcManager.
		/// </summary>
		private void ReadStudyFileVersion7(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.ACA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR, oManager);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC ||
				enumStudyType == EStudyType.Enum.CVA)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.CVA)
			{
				CVAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.CVA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_ANA_MGR, oManager);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			AcbcManager.Load(oStudyFile);
			// This block is read only so the stream moves past it; the object is thrown away,
			// which is why the settings are reset.
			CAnaManager oAnaManager = new CAnaManager();
			oAnaManager.AnalysisType = EAnalysisType.Enum.ACBC;
			oAnaManager.Load(oStudyFile);
			// The note is added only when the discarded block held at least one entry, so an empty
			// block converts silently.
			if (oAnaManager.Count > 0)
			{
				oStudyFile.AddConversionNote("The analysis settings for ACBC Exercises have been reset.  We are sorry for the inconvenience.  Please review the new settings carefully during ACBC Analysis and Cho Export.");
			}
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem("42", null);
		}
		/// <summary>
		/// Same layout as version 7, but with no AcbcManager block and no ACBC analysis block, so
		/// AcbcManager stays empty.
		/// </summary>
		private void ReadStudyFileVersion6(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.ACA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR, oManager);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC ||
				enumStudyType == EStudyType.Enum.CVA)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.CVA)
			{
				CVAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.CVA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CVA_ANA_MGR, oManager);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem("42", null);
		}

		/// <summary>
		/// Same layout as version 6, except that CVA is not a recognised type: the attribute block
		/// is read only for ACA and CBC, and no CVA blocks exist.
		/// </summary>
		private void ReadStudyFileVersion5(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();

			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.ACA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR, oManager);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			PasswordManager.Load(oStudyFile);
			MergedFieldManager.Load(oStudyFile);
			PassInFieldManager.Load(oStudyFile);
			AllowCookieRestart = oStudyFile.Stream.ReadLineBoolean();
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem("42", null);
		}

		/// <summary>
		/// Same layout as version 5 with several differences. An extra integer follows the study
		/// type and is skipped. A quota question block after QuestionManager is cached. There are
		/// no password, merged-field, pass-in-field or cookie-restart entries. Two loose flags for
		/// user names and passwords are cached instead, the file ends after the print settings, and
		/// the cache key added is "32" rather than "42".
		/// </summary>
		private void ReadStudyFileVersion4(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // ReadLineInt32 number of randomly generated passwords
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
				CAnaManager oManager = new CAnaManager();
				oManager.AnalysisType = EAnalysisType.Enum.ACA;
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_ACA_ANA_MGR, oManager);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			// The quota question is loaded through the IQuestion interface into a standalone
			// object and cached for conversion, so it never enters QuestionManager.
			IQuestion oQuestion = new CQuotaQuestion();
			oQuestion.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_QUESTION, oQuestion);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			// The user-name flag is stored before the password flag, and they must be read in that
			// order.
			bool bUseUserNames = oStudyFile.Stream.ReadLineBoolean();
			bool bUsePasswords = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_USER_NAMES, bUseUserNames);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_PASSWORDS, bUsePasswords);
			oStudyFile.AddConversionCacheItem("32", null);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
			StudyNotes = oStudyFile.Stream.ReadTextBlock();
			PrintSettings.Load(oStudyFile);
			m_oSettingsPS.Load(oStudyFile);
			m_oSettingsHtmlPS.Load(oStudyFile);
			m_oStudyNotesPS.Load(oStudyFile);
		}

		/// <summary>
		/// Same layout as version 4, except that the ACA branch reads only ACAManager, with no
		/// analysis manager, and the file ends after ExportManager. StudyNotes and all print
		/// settings keep their existing values.
		/// </summary>
		private void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // ReadLineInt32 number of randomly generated passwords
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			IQuestion oQuestion = new CQuotaQuestion();
			oQuestion.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_QUESTION, oQuestion);
			MaxDiffManager.Load(oStudyFile);
			MaxDiffAnaManager.Load(oStudyFile);
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			bool bUseUserNames = oStudyFile.Stream.ReadLineBoolean();
			bool bUsePasswords = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_USER_NAMES, bUseUserNames);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_PASSWORDS, bUsePasswords);
			oStudyFile.AddConversionCacheItem("32", null);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
		}

		/// <summary>
		/// Same layout as version 3 but with no MaxDiff or MaxDiff analysis blocks, so those
		/// managers stay as Setup created them.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // ReadLineInt32 number of randomly generated passwords
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			IQuestion oQuestion = new CQuotaQuestion();
			oQuestion.Load(oStudyFile);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_QUESTION, oQuestion);
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			bool bUseUserNames = oStudyFile.Stream.ReadLineBoolean();
			bool bUsePasswords = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_USER_NAMES, bUseUserNames);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_PASSWORDS, bUsePasswords);
			oStudyFile.AddConversionCacheItem("32", null);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
		}

		/// <summary>
		/// Same layout as version 2 but with no quota question block, so nothing is cached under
		/// the quota-question key.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			EStudyType.Enum enumStudyType = (EStudyType.Enum)oStudyFile.Stream.ReadLineInt32();
			oStudyFile.Stream.ReadLineInt32(); // ReadLineInt32 number of randomly generated passwords
			ListManager.Load(oStudyFile);
			if (enumStudyType == EStudyType.Enum.ACA)
			{
				ACAManager.Load(oStudyFile);
			}
			if (enumStudyType == EStudyType.Enum.ACA ||
				enumStudyType == EStudyType.Enum.CBC)
			{
				CAttributeManager oManager = new CAttributeManager();
				oManager.Load(oStudyFile);
				oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ATTRIBUTES, oManager);
			}
			if (enumStudyType == EStudyType.Enum.CBC)
			{
				CBCManager.Load(oStudyFile);
			}
			FormatSettings.Load(oStudyFile);
			QuestionManager.Load(oStudyFile);
			LoadServerPaths(oStudyFile);
			LoadAdminModuleAccess(oStudyFile);
			bool bUseUserNames = oStudyFile.Stream.ReadLineBoolean();
			bool bUsePasswords = oStudyFile.Stream.ReadLineBoolean();
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_USER_NAMES, bUseUserNames);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_USE_PASSWORDS, bUsePasswords);
			oStudyFile.AddConversionCacheItem("32", null);
			NextCapiIndexNum = oStudyFile.Stream.ReadLineInt32();
			ExportManager.Load(oStudyFile);
		}

		/// <summary>
		/// Only CloseStudy reads this; while it is true, closing leaves the remembered last study
		/// path and name alone.
		/// </summary>
		public bool AppExiting { private get; set; }

		public bool AllowCookieRestart { get; set; }

		public CPrintStudySettings PrintSettings { get; set; }

		public CListManager ListManager { get; set; }

		public CACAManager ACAManager { get; set; }

		public CAcbcManager AcbcManager { get; set; }

		public CCBCManager CBCManager { get; set; }

		public CCVAManager CVAManager { get; set; }

		public CMaxDiffManager MaxDiffManager { get; set; }

		public CAnaManager MaxDiffAnaManager { get; set; }

		public CNameManager NameManager { get; set; }

		public CPassInFieldManager PassInFieldManager { get; set; }

		public CMergedFieldManager MergedFieldManager { get; set; }

		public CPasswordManager PasswordManager { get; set; }

		public CQuestionManager QuestionManager { get; set; }

		/// <summary>
		/// Set only by Setup and TearDown. In PREVIEW mode managers are not registered, and name or
		/// path changes send no NEW_STUDY_NAME message.
		/// </summary>
		public EStudyMode.Enum StudyMode { get; private set; }

		/// <summary>
		/// Each change of Name or Path sends NEW_STUDY_NAME with the current path and name, so
		/// changing both sends two messages. For example, in GetTestClone the Name assignment goes
		/// out with the empty path Setup left, and the Path assignment follows with both values
		/// filled in.
		/// </summary>
		public string Name
		{
			get
			{
				return m_strName;
			}
			set
			{
				m_strName = value;
				if (StudyMode != EStudyMode.Enum.PREVIEW)
				{
					CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_STUDY_NAME, new object[] { m_strPath, m_strName });
				}
			}
		}

		/// <summary>
		/// Builds the path as folder, backslash, name and extension. For example, path C:\Studies
		/// with name Cola gives C:\Studies\Cola.brasatec. SetStudyPathAndName trims any trailing
		/// separator so the backslash is not doubled.
		/// </summary>
		public string Filename
		{
			get
			{
				return m_strPath + @"\" + m_strName + ".brasatec";
			}
		}

		public string Path
		{
			get
			{
				return m_strPath;
			}
			set
			{
				m_strPath = value;
				if (StudyMode != EStudyMode.Enum.PREVIEW)
				{
					CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_STUDY_NAME, new object[] { m_strPath, m_strName });
				}
			}
		}

		public CServerSettings ServerSettings { get; set; }

		public CFormatSettings FormatSettings { get; set; }

		public CExportManager ExportManager { get; set; }

		public CFilterManager FilterManager { get; set; }

		public CRunSurveyOptions RunSurveyOptions { get; set; }

		public string StudyNotes { get; set; }

		public CDownloadData DownloadData { get; set; }

		public CLanguages Languages { get; set; }

		public int NextCapiIndexNum { get; set; }

		/// <summary>
		/// Set by Show, shared with test clones by GetTestClone, and cleared by CloseStudy and
		/// TearDown.
		/// </summary>
		public frmStudy StudyForm { get; private set; }

		public frmVerifyLog StudyVerifyForm { get; set; }

		public CRecodeManager RecodeManager { get; set; }

		//This is a 6.3 variable. It was easier to implement it in C# than propagate through all of the levels. I.E. passing it into the CQuestion object.
		// This is now a CWeightSettings array
		public CWeights Weights { get; set; }

		/// <summary>
		/// The study's accumulated respondent data, as the analysis settings query it.
		/// </summary>
		public CAccumulatedDataManager AccumulatedDataManager { get; } = new CAccumulatedDataManager();

		/// <summary>
		/// Present only in version 11 files; older readers leave the Setup object untouched.
		/// </summary>
		public CDataGeneratorSettings DataGeneratorSettings { get; set; }

		/// <summary>
		/// Closes the verify form before the study form, then tells the main form through
		/// CLOSE_STUDY, and only then destroys the global study, so the listeners still see a live
		/// study during the close.
		/// </summary>
		public void CloseStudy()
		{
			if (StudyVerifyForm != null)
			{
				StudyVerifyForm.Close();
				StudyVerifyForm = null;
			}
			if (StudyForm != null)
			{
				StudyForm.Close();
				StudyForm = null;
			}
			if (CGlobalVariables.Singleton.FrmApp != null)
			{
				CGlobalVariables.Singleton.FrmApp.ActionMessage(EEventMessage.Enum.CLOSE_STUDY, null);
			}
			if (!AppExiting)
			{
				// Clearing the stored path and name happens only when the user closes the study
				// while the application keeps running; on exit the values written by NewStudy or
				// OpenStudy stay.
				SaveLastStudyPathAndName("", "");
			}
			GlobalMethods.DestroyGlobalStudy();
		}

		/// <summary>
		/// Builds a PREVIEW study, which registers nothing and sends no name messages, with a
		/// cloned FormatSettings, the name "Temp" and this study's folder. Its other managers are
		/// the empty ones Setup created.
		/// </summary>
		public CStudy GetPreviewClone()
		{
			CStudy oStudy = new CStudy();
			oStudy.Setup(EStudyMode.Enum.PREVIEW);
			oStudy.FormatSettings = FormatSettings.GetPreviewClone();
			oStudy.Name = "Temp";
			oStudy.Path = m_strPath;
			return oStudy;
		}

		/// <summary>
		/// Builds a TEST-mode study, whose managers do register, and which shares this study's
		/// form. Its folder is the local web folder plus Name followed by "TestStudy"; for example,
		/// name Cola gives ...\ColaTestStudy. It is seeded with a start question and a page break,
		/// and several data-capture and browser-side options are switched off.
		/// </summary>
		public CStudy GetTestClone()
		{
			CStudy oStudy = new CStudy();
			oStudy.Setup(EStudyMode.Enum.TEST);
			oStudy.StudyForm = StudyForm;
			oStudy.FormatSettings = FormatSettings.GetTestClone();
			oStudy.Name = Name;
			oStudy.Path = System.IO.Path.Combine(GlobalMethods.GetLocalWebFolderLoc(), Name + "TestStudy");

			CStartQuestion oQuestion1 = new CStartQuestion();
			CQuestion oQuestion2 = new CQuestion();
			oQuestion2.QuestionType = EQuestionType.Enum.PAGE_BREAK;
			oStudy.QuestionManager.Add(oQuestion1);
			oStudy.QuestionManager.Add(oQuestion2);
			oStudy.FormatSettings.SaveTimePerPage = false;
			oStudy.FormatSettings.SaveIpAddress = false;
			oStudy.FormatSettings.SaveUserAgent = false;
            oStudy.FormatSettings.UseGraphicalSelect = false;
            oStudy.FormatSettings.RequireJavaScript = false;
			return oStudy;
		}

		/// <summary>
		/// Gives the study a fresh set of managers and clears its name, path and listener id.
		/// Outside PREVIEW it registers eleven managers: lists, ACA, ACBC, CBC, CVA, MaxDiff,
		/// names, pass-in fields, merged fields, passwords and questions. TearDown unregisters the
		/// same eleven. The objects created after the registration block are never registered here.
		/// </summary>
		public void Setup(EStudyMode.Enum enumStudyMode)
		{
			StudyMode = enumStudyMode;
			AllowCookieRestart = false;
			AppExiting = false;
			m_lEventListenerId = 0;
			// A new study starts counting at 1; Load replaces this with the stored value.
			NextCapiIndexNum = 1;
			m_strName = "";
			m_strPath = "";
			ListManager = new CListManager();
			MaxDiffManager = new CMaxDiffManager();
			MaxDiffAnaManager = new CAnaManager();
			// The MaxDiff analysis manager has its analysis type fixed here, because Load reads
			// its block without setting the type.
			MaxDiffAnaManager.AnalysisType = EAnalysisType.Enum.MAXDIFF;
			ACAManager = new CACAManager();
			AcbcManager = new CAcbcManager();
			CBCManager = new CCBCManager();
			CVAManager = new CCVAManager();
			NameManager = new CNameManager();
			PassInFieldManager = new CPassInFieldManager();
			MergedFieldManager = new CMergedFieldManager();
			PasswordManager = new CPasswordManager();
			QuestionManager = new CQuestionManager();
			DownloadData = new CDownloadData();
			RunSurveyOptions = new CRunSurveyOptions();
			Languages = new CLanguages();
			RecodeManager = new CRecodeManager();
			Weights = new CWeights();
			DataGeneratorSettings = new CDataGeneratorSettings();
			if (enumStudyMode != EStudyMode.Enum.PREVIEW)
			{
				ListManager.Register();
				ACAManager.Register();
				AcbcManager.Register();
				CBCManager.Register();
				CVAManager.Register();
				MaxDiffManager.Register();
				NameManager.Register();
				PassInFieldManager.Register();
				MergedFieldManager.Register();
				PasswordManager.Register();
				QuestionManager.Register();
				//
				// Do not register the DownloadData.
				//	This is because this object is only used by the studies and exists for 
				//	the our menu system.  The actual data for the downloads exist 
				//	as part of the CStudy and all of the CUploadData objects are created from these.
				//
				// Do not register the RunSurveyOptions	 
			}
			FormatSettings = new CFormatSettings();
			ServerSettings = new CServerSettings();
			StudyForm = null;
			StudyVerifyForm = null;
			ExportManager = new CExportManager();
			FilterManager = new CFilterManager();
			PrintSettings = new CPrintStudySettings();
			m_oSettingsPS = new CPrintSettings();
			m_oSettingsHtmlPS = new CPrintSettings();
			m_oStudyNotesPS = new CPrintSettings();
		}

		/// <summary>
		/// Requires the base licence first. After that, each exercise type needs its own licence
		/// only when the study actually contains exercises of that type. For example, a base
		/// licence with no CBC licence and CBCManager.Count equal to 2 gives false, while a Count
		/// of 0 passes that check.
		/// </summary>
		public bool IsLicensed()
		{
			if (!CGlobalVariables.Singleton.LicenseManager.IsLicensed)
			{
				return false;
			}
			if (!CGlobalVariables.Singleton.LicenseManager.IsAcaLicensed && ACAManager.Count > 0)
			{
				return false;
			}
			if (!CGlobalVariables.Singleton.LicenseManager.IsAcbcLicensed && AcbcManager.Count > 0)
			{
				return false;
			}
			if (!CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed && CBCManager.Count > 0)
			{
				return false;
			}
			if (!CGlobalVariables.Singleton.LicenseManager.IsCvaLicensed && CVAManager.Count > 0)
			{
				return false;
			}
			if (!CGlobalVariables.Singleton.LicenseManager.IsMaxDiffLicensed && MaxDiffManager.Count > 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// This expects the full path of the .brasatec file to create. Its folder must already
		/// exist.
		/// </summary>
		public void NewStudy(string strStudyFilename)
		{
			// Takes its name and folder from the full file path and requires the folder to exist.
			// It seeds a start question, a page break and three default filters, copies the system
			// graphics, saves at once, and records the study as the last and most recent file.
			string strMangledName = "";
			string strOld = "";

			SetStudyPathAndName(strStudyFilename);

			if (!Directory.Exists(m_strPath))
			{
				throw new Exception("Invalid study location.\n\n" + m_strPath); ;
			}

			QuestionManager.Add(new CStartQuestion());
			// auto add "pagebreak" question into the newly created study automatically
			NameManager.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strOld, ref strMangledName);
			CQuestion page = new CQuestion { Name = strMangledName, QuestionType = EQuestionType.Enum.PAGE_BREAK };
			QuestionManager.Add(page);

			// Each filter pairs a name, an expression over system fields and a display label. All
			// three expressions exclude records whose sys_DataSource is 4 or higher.
			FilterManager.Filters.Add(new CFilter("IncompleteFieldOnly", "sys_RespStatus = 2 AND sys_DataSource < 4", "Incomplete (test data removed)"));
			FilterManager.Filters.Add(new CFilter("DisqualifiedFieldOnly", "sys_RespStatus = 4 AND sys_DataSource < 4", "Disqualified (test data removed)"));
			FilterManager.Filters.Add(new CFilter("CompleteFieldOnly", "sys_RespStatus = 5 AND sys_DataSource < 4", "Qualified / Complete (test data removed)"));

			// The application's Server\system folder is merged into the study's graphics\system
			// folder; OpenStudy does the same after every load.
			FileMethods.MergeFolders(CGlobalVariables.Singleton.ApplicationPath + @"\Server\system", m_strPath + @"\graphics\system");

			CStudyFile oStudyFile = new CStudyFile();
			oStudyFile.Save(m_strPath + @"\" + m_strName + ".brasatec", this);
			SaveLastStudyPathAndName(m_strPath, m_strName);
			CGlobalVariables.Singleton.RecentlyUsedMenuManager.SetRecentFile(Filename);
		}

		public void OpenStudy(string strStudyFilename)
		{
			// The file's existence is checked before SetStudyPathAndName, so a missing file leaves
			// the name and path unchanged and sends no message.
			if (!File.Exists(strStudyFilename))
			{
				throw new Exception("Could not find the study file '" + strStudyFilename + "'.");
			}
			SetStudyPathAndName(strStudyFilename);
			// Names left from any earlier study are cleared before the file is loaded.
			NameManager.RemoveAllNames();
			CStudyFile oStudyFile = new CStudyFile();
			oStudyFile.Load((string)Filename, this);
			FileMethods.MergeFolders(CGlobalVariables.Singleton.ApplicationPath + @"\Server\system",
							  m_strPath + @"\graphics\system");
			SaveLastStudyPathAndName(m_strPath, m_strName);
			CGlobalVariables.Singleton.RecentlyUsedMenuManager.SetRecentFile(Filename);

			GlobalMethods.SaveCurDirFromFilename(strStudyFilename);
			// The current graphics folder comes from the stored form setting, with an empty string
			// when none is stored.
			CGlobalVariables.Singleton.CurrentGraphicsDirectory = CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.GraphicsLibraryFolder", "");

		}

		public void PreparePreviewStudy(CStudy oOrigStudy)
		{
			/* This is a global catch-all for all the pieces/parts to
			 * prepare the study for preview. It seems OK having it all
			 * in the one place for ease of debugging/review/update.
			 */

			QuestionManager.PreparePreviewStudy(oOrigStudy, this);
			// Called on a preview clone with the original study; QuestionManager goes first and
			// ListManager last.
			ACAManager.PreparePreviewStudy(oOrigStudy, this);
			AcbcManager.PreparePreviewStudy(oOrigStudy, this);
			CBCManager.PreparePreviewStudy(oOrigStudy, this);
			CVAManager.PreparePreviewStudy(oOrigStudy, this);
			MaxDiffManager.PreparePreviewStudy(oOrigStudy, this);
			ListManager.PreparePreviewStudy(oOrigStudy, this);
			return;
		}

		public void PrepareTestStudy(CStudy oOrigStudy)
		{
			/* This is a global catch-all for all the pieces/parts to
			 * prepare the study for testing. It seems OK having it all
			 * in the one place for ease of debugging/review/update.
			 */

			QuestionManager.PrepareTestStudy(oOrigStudy, this);
			// Only the question and ACBC managers take part in test preparation.
			AcbcManager.PrepareTestStudy(oOrigStudy, this);
		}

		public void SaveLastStudyPathAndName(string strPath, string strName)
		{
			// The store is reloaded before the two keys are set and saved, so the write goes on
			// top of the settings as they currently stand.
			CGlobalVariables.Singleton.FormSettings.Load();
			CGlobalVariables.Singleton.FormSettings.SetSetting<string>("Last_Settings.StudyPath", strPath);
			CGlobalVariables.Singleton.FormSettings.SetSetting<string>("Last_Settings.StudyName", strName);
			CGlobalVariables.Singleton.FormSettings.Save();
		}

		public void Show()
		{
			// StudyForm must be assigned before UpdateTreeView, which does nothing while the form
			// is null.
			StudyForm = new frmStudy();
			StudyForm.Show();
			CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_STUDY, new object[] { m_strPath, m_strName });
			UpdateTreeView();
		}

		/// <summary>
		/// In modal mode (bModal, or any preview study) a new dialog is built each time, prompt
		/// buttons appear only when bPrompt is set, and the dialog's own result is returned.
		/// Otherwise the study's verify form is reused unless it is missing or not loaded; its log
		/// is cleared, and the method returns Cancel when there are errors and strErrorMessage is
		/// set, or Yes otherwise.
		/// </summary>
		public DialogResult ShowVerifyForm(CVerifyResultCollection oVerifyResults, bool bModal = false, bool bPrompt = false, string strWarningMessage = null, string strErrorMessage = null)
		{
			IVerifyResultsLog oVerifyResultsLog;
			dlgVerifyLog oVerifyLog = null;
			if (bModal || StudyMode == EStudyMode.Enum.PREVIEW)
			{
				oVerifyLog = new dlgVerifyLog();
				oVerifyLog.WarningMessage = strWarningMessage;
				oVerifyLog.ErrorMessage = strErrorMessage;
				oVerifyLog.ShowWarningButtons = bPrompt;
				oVerifyResultsLog = oVerifyLog as IVerifyResultsLog;
			}
			else
			{
				if (StudyVerifyForm == null)
				{
					StudyVerifyForm = new frmVerifyLog();
					StudyVerifyForm.StudyForm = StudyForm;
				}
				else if (!StudyVerifyForm.IsLoaded)
				{
					StudyVerifyForm = new frmVerifyLog();
					StudyVerifyForm.StudyForm = StudyForm;
				}
				oVerifyResultsLog = StudyVerifyForm as IVerifyResultsLog;
				oVerifyResultsLog.ClearLog();
			}
			// The first log line is the long date, two spaces and the long time, followed by a
			// blank line.
			oVerifyResultsLog.AppendVerifyMessage(DateTime.Now.ToString("D") + "  " + DateTime.Now.ToString("T"));
			oVerifyResultsLog.AppendVerifyMessage("");
			// The demo notice wins over the academic notice; at most one of the two is written.
			if ((IsLicensed() == false))
			{
				oVerifyResultsLog.AppendVerifyMessage("This demo study is for non-commercial demonstration purposes only.");
				oVerifyResultsLog.AppendVerifyMessage("");
			}
			else if (CGlobalVariables.Singleton.LicenseManager.IsLab || CGlobalVariables.Singleton.LicenseManager.IsAcademic)
			{
				oVerifyResultsLog.AppendVerifyMessage("This software is licensed for academic, non-commercial use only.");
				oVerifyResultsLog.AppendVerifyMessage("");
			}

			if (oVerifyResults.Count == 0)
			{
				oVerifyResultsLog.AppendVerifyMessage("No errors or warnings were found in the questionnaire.");
			}
			else
			{
				for (int i = 0; i < oVerifyResults.Count; i++)
				{
					// Results are numbered from 1, each followed by a blank line; three results
					// give "1. ", "2. " and "3. " entries.
					oVerifyResultsLog.AppendVerifyMessage(i + 1 + ". " + oVerifyResults[i].ErrorMessage);
					oVerifyResultsLog.AppendVerifyMessage("");
				}
			}
			var result = DialogResult.Cancel;
			if (bModal || StudyMode == EStudyMode.Enum.PREVIEW)
			{
				// Errors take precedence over warnings when choosing the log mode; with neither,
				// the mode is left as the dialog created it.
				if (oVerifyResults.ErrorCount > 0)
				{
					oVerifyLog.VerifyLogMode = EVerifyLogMode.Enum.ERROR;
				}
				else if (oVerifyResults.WarningCount > 0)
				{
					oVerifyLog.VerifyLogMode = EVerifyLogMode.Enum.WARNING;
				}
				result = oVerifyLog.ShowDialog();
				oVerifyLog.Dispose();
			}
			else
			{
				// Example: ErrorCount 2 with strErrorMessage null skips the message box and
				// returns Yes, the same as a run with no errors.
				if (oVerifyResults.ErrorCount > 0 && strErrorMessage != null)
				{
					MessageBox.Show(strErrorMessage, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					result = DialogResult.Yes;
				}
				StudyVerifyForm.Show();
				StudyVerifyForm.Activate();
				// DoEvents lets the form paint and activate before control returns to the caller.
				Application.DoEvents();
			}
			return result;
		}

		/// <summary>
		/// Runs every component's check inside a cancellable progress dialog and collects the
		/// results in one collection. It returns true with the results only when the dialog ends
		/// with OK; otherwise oVerifyResults is null and the method returns false.
		/// </summary>
		public bool StudyVerify(out CVerifyResultCollection oVerifyResults)
		{
			/* This function calls all of the VERIFY functions for all of the study's sub-components. */

			Cursor enumCurPointer = null;
			CVerifyResultCollection oResults = new CVerifyResultCollection();
			using (TextProgressForm oForm = new TextProgressForm() { Text = "Verifying Study", CancelEnable = true })
			{
				oForm.Action = () =>
					{
						try
						{
							// The cursor saved here is restored on the normal path and in the
							// catch, so a failing check does not leave the wait cursor showing.
							enumCurPointer = Cursor.Current;
							Cursor.Current = Cursors.WaitCursor;
							// An active symbol table is reused; when there is none, a fresh
							// authoring table is built for this run only.
							CSymbolTables oSymbolTables = CSymbolTables.ActiveSymbolTable;
							if (oSymbolTables == null)
							{
								oSymbolTables = new CSymbolTables(CSymbolTables.SymbolTypes.AUTHORING);
							}
							string strError = "";
							// Preview studies skip the name check; other studies get an
							// error-level 2 result for an invalid name.
							if (StudyMode != EStudyMode.Enum.PREVIEW)
							{
								if (!GlobalMethods.IsValidStudyName(m_strName, ref strError))
								{
									CVerifyResult oResult = new CVerifyResult();
									oResult.ErrorLevel = 2;
									oResult.ErrorMessage = strError;
									oResults.Add(oResult);
								}
							}
							// Each entry is called through dynamic, so it needs a
							// StudyVerify(CStudy, CSymbolTables, CVerifyResultCollection) method
							// at run time. A cancel request stops the loop before the next
							// component, and the results gathered so far are kept.
							foreach (dynamic oVerifyable in new object[] { NameManager, ACAManager, AcbcManager, CBCManager, CVAManager, MaxDiffManager, FormatSettings, ServerSettings, ListManager, QuestionManager, PasswordManager, MergedFieldManager, PassInFieldManager })
							{
								if (oForm.CheckForCancel())
								{
									break;
								}
								oVerifyable.StudyVerify(this, oSymbolTables, oResults);
							}
							Cursor.Current = enumCurPointer;
						}
						catch (Exception ex)
						{
							Cursor.Current = enumCurPointer;
							// Any exception, including a failed dynamic call, becomes one
							// error-level 2 result, so the dialog still closes normally.
							CVerifyResult oResult = new CVerifyResult();
							oResult.ErrorLevel = 2;
							oResult.ErrorMessage = "Unexpected Error - " + ex.Message + " - Please contact Valletec Software for help";
							oResults.Add(oResult);
						}
					};
				if (oForm.ShowDialog(CGlobalVariables.Singleton.FrmApp) == DialogResult.OK)
				{
					oVerifyResults = oResults;
					return true;
				}
				else
				{
					oVerifyResults = null;
					return false;
				}
			}
		}
		/* Ideally, you don't want to ever re-write the whole tree, just change what you need to. It is expensive.
		 * However, there are a few occasions where is needs to happen - one is when changing a password, another
		 * is when the ciw size changes, which sometimes occurs when exiting a question. 
		 */

		public void UpdateTreeView()
		{
			// Passes the current CIW size from QuestionManager; without a study form this does
			// nothing.
			if (StudyForm != null)
			{
				StudyForm.UpdateTreeView(QuestionManager.GetCiwSize());
			}
		}

		/// <summary>
		/// Nine components are cloned and translated first, so a failure part-way leaves the live
		/// study untouched. Each clone then replaces its original, with the old object unregistered
		/// and the new one registered so that only one copy listens. FormatSettings is swapped
		/// without registration, as in Setup. The result is saved right away.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			// Proper way is to clone all objects, then open the study and move the cloned objects directly into the study.
			ITranslatable[] arrObjects = new ITranslatable[] {
				QuestionManager.Clone(), 
				FormatSettings.Clone(), 
				ListManager.Clone(),
				ACAManager.Clone(),
				AcbcManager.Clone(),
				CBCManager.Clone(),
				CVAManager.Clone(),
				MaxDiffManager.Clone(),
				PasswordManager.Clone()
			};
			foreach (ITranslatable oObject in arrObjects)
			{
				oObject.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
			}
			QuestionManager.Unregister();
			// These indices must match the order of the array built above.
			QuestionManager = (CQuestionManager)arrObjects[0];
			QuestionManager.Register();
			FormatSettings = (CFormatSettings)arrObjects[1];
			ListManager.Unregister();
			ListManager = (CListManager)arrObjects[2];
			ListManager.Register();
			ACAManager.Unregister();
			ACAManager = (CACAManager)arrObjects[3];
			ACAManager.Register();
			AcbcManager.Unregister();
			AcbcManager = (CAcbcManager)arrObjects[4];
			AcbcManager.Register();
			CBCManager.Unregister();
			CBCManager = (CCBCManager)arrObjects[5];
			CBCManager.Register();
			CVAManager.Unregister();
			CVAManager = (CCVAManager)arrObjects[6];
			CVAManager.Register();
			MaxDiffManager.Unregister();
			MaxDiffManager = (CMaxDiffManager)arrObjects[7];
			MaxDiffManager.Register();
			PasswordManager.Unregister();
			PasswordManager = (CPasswordManager)arrObjects[8];
			PasswordManager.Register();

			// The translated study is saved right away to its own .brasatec file.
			CStudyFile oStudyFile = new CStudyFile();
			oStudyFile.Save(m_strPath + @"\" + m_strName + ".brasatec", this);
		}

		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			// The same nine components are written, but in a different order from the one
			// LoadFromLangFile uses, starting with the lists.
			ITranslatable[] arrObjects = new ITranslatable[] {
				ListManager, CVAManager, ACAManager, CBCManager, MaxDiffManager, AcbcManager, FormatSettings, QuestionManager, PasswordManager
			};
			for (int i = 0; i < arrObjects.Length; i++)
			{
				arrObjects[i].SaveToLangFile(oLangFile, oCallback, strPrefix);
			}
		}

		/// <summary>
		/// Example: "C:\Studies\Cola.brasatec" gives the name "Cola" and the path "C:\Studies". For
		/// a file in a drive root, GetDirectoryName returns "C:\", which trims to "C:", so Filename
		/// rebuilds "C:\Cola.brasatec".
		/// </summary>
		private void SetStudyPathAndName(string strStudy)
		{
			m_strName = System.IO.Path.GetFileNameWithoutExtension(strStudy);
			m_strPath = System.IO.Path.GetDirectoryName(strStudy).TrimEnd(System.IO.Path.DirectorySeparatorChar);
			if (StudyMode != EStudyMode.Enum.PREVIEW)
			{
				CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_STUDY_NAME, new object[] { m_strPath, m_strName });
			}
		}

		public void TearDown()
		{
			// Outside PREVIEW this unregisters the same eleven managers Setup registered, plus the
			// study form. Each one is null-checked, because TearDown can run on a study whose
			// Setup never ran.
			if (StudyMode != EStudyMode.Enum.PREVIEW)
			{
				if (ListManager != null) ListManager.Unregister();
				if (NameManager != null) NameManager.Unregister();
				if (PasswordManager != null) PasswordManager.Unregister();
				if (MergedFieldManager != null) MergedFieldManager.Unregister();
				if (PassInFieldManager != null) PassInFieldManager.Unregister();
				if (QuestionManager != null) QuestionManager.Unregister();
				if (ACAManager != null) ACAManager.Unregister();
				if (AcbcManager != null) AcbcManager.Unregister();
				if (CBCManager != null) CBCManager.Unregister();
				if (CVAManager != null) CVAManager.Unregister();
				if (MaxDiffManager != null) MaxDiffManager.Unregister();
				if (StudyForm != null) StudyForm.Unregister();
			}
			PrintSettings = null;
			ExportManager = null;
			FilterManager = null;
			FormatSettings = null;
			ListManager = null;
			NameManager = null;
			PassInFieldManager = null;
			MergedFieldManager = null;
			PasswordManager = null;
			QuestionManager = null;
			ACAManager = null;
			AcbcManager = null;
			CBCManager = null;
			CVAManager = null;
			MaxDiffManager = null;
			MaxDiffAnaManager = null;
			StudyForm = null;
			StudyVerifyForm = null;
			RecodeManager = null;
			Weights = null;
			DataGeneratorSettings = null;
			// With the mode back to UNDEFINED, a later Setup call starts the study from scratch.
			StudyMode = EStudyMode.Enum.UNDEFINED;
		}

		#endregion
		#region Private Member Functions

		/// <summary>
		/// Reads three consecutive lines (user name, read password, modify password) into
		/// ServerSettings; only the readers for versions 1 to 8 call this.
		/// </summary>
		private void LoadAdminModuleAccess(CStudyFile oStudyFile)
		{
			ServerSettings.AdminUserName = oStudyFile.Stream.ReadLine();
			ServerSettings.AdminReadPassword = oStudyFile.Stream.ReadLine();
			ServerSettings.AdminModifyPassword = oStudyFile.Stream.ReadLine();
			return;
		}

		/// <summary>
		/// Reads five path lines and keeps three of them as a new remote account in the global data
		/// settings, which are saved at once. Because it is static it changes no study state, and
		/// every load of an old file adds another account.
		/// </summary>
		private static void LoadServerPaths(CStudyFile oStudyFile)
		{
			// The settings are reloaded first, so the uniqueness check runs against the stored
			// account list.
			CGlobalVariables.Singleton.DataSettings.Load();

			CRemoteAccount newAcct = new CRemoteAccount();
			newAcct.AdminPath = oStudyFile.Stream.ReadLine();
			newAcct.CgiBinPath = oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine(); // CDataPath
			newAcct.GraphicsPath = oStudyFile.Stream.ReadLine();
			oStudyFile.Stream.ReadLine(); // CSendPath

			HashSet<string> acctNames = new HashSet<string>(CGlobalVariables.Singleton.DataSettings.RemoteAccounts.Select(ra => ra.Name));
			int uniqueIdx = 1;
			// HashSet.Add returns false for a name already present, so this finds the smallest
			// free number. For example, with ConvertedAccount1 and ConvertedAccount2 already
			// taken, uniqueIdx ends at 3.
			while (!acctNames.Add("ConvertedAccount" + uniqueIdx))
			{
				++uniqueIdx;
			}
			newAcct.Name = "ConvertedAccount" + uniqueIdx;
			CGlobalVariables.Singleton.DataSettings.RemoteAccounts.Add(newAcct);
			CGlobalVariables.Singleton.DataSettings.Save();
		}
		#endregion

	}
}
