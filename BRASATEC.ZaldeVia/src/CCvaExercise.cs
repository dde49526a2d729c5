/*
 * Holds the settings of one CVA exercise and keeps them in step with the rest of the study. The
 * settings are attributes and levels, design parameters, a task template, an optional analysis and
 * four print settings. Edits arrive as event messages. HandleQueryMessage runs first and can
 * cancel a change, mostly by asking the user to delete existing design files. HandleActionMessage
 * then applies the change and resets the design ID and the analysis. The same fields are saved as
 * a versioned line-based study file, serialized, cloned, printed, verified and exported for
 * translation, while SetQuestions keeps the Name_1..Name_n questions matched to the requested task
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
	[Serializable()]
	public class CCvaExercise : StorableModel<CCvaExercise>, IAttributesUIUser, IExercise, ICloneable, ICondRelUIUser, IPrintStudy, ITranslatable, IManageExportSymbols, IDataOwner
	{
		#region DATA

		/// <summary>
		/// Numeric exercise ID; it feeds ExerciseKey and the design file name, so changing it
		/// changes which messages and which file this exercise matches.
		/// </summary>
		private int m_lExerciseId;
		/// <summary>
		/// Written first by Save; Load accepts this value and version 1, and throws on any other.
		/// </summary>
		private const int CurrentVersion = 2;

		#endregion

		#region PROPERTIES

		public string HelpIdEditAttribute => "HID_WEB_CBC_ATTRIBUTE_TEXT";

		public string HelpIdEditLevel => "HID_WEB_LEVEL_TEXT_2";

		public string HelpId => "HID_WEB_CBC_CR";

		/// <summary>
		/// Converts the template flag to -1 when attribute labels are included and 0 when they are
		/// not.
		/// </summary>
		public int AttributeLabelEnabled => TaskTemplate.IncludeAttLabels ? -1 : 0;

		int IExercise.ExerciseId => ExerciseId;
		string IExercise.Name => Name;
		public EExerciseType.Enum AnalysisType => EExerciseType.Enum.CVA;

		public CCvaExerciseAna Analysis { get; set; }
		public CAttributeManager AttManager { get; set; }
		public CPrintSettings AttributesPS { get; set; }
		public CPrintSettings CvaSectionPS { get; set; }
		public String DesignFileNameSuffix => "_CVA" + m_lExerciseId + "_" + DesignParams.DesignId + ".cgi"; // NO HARDCODING OF SUFFIXES, those must match CGlobalVariables suffix stems.
		public CCVADesignParams DesignParams { get; set; }
		public CPrintSettings DesignSettingsPS { get; set; }
		public int ExerciseId { get { return m_lExerciseId; } set { m_lExerciseId = value; } }
		/// <summary>
		/// Key compared with the first message argument in both message handlers, e.g. ID 3 gives
		/// "CVA3"; messages for other exercises are ignored.
		/// </summary>
		public String ExerciseKey => "CVA" + ExerciseId;
		public String Name { get; set; }
		/// <summary>
		/// Concepts shown per task: SINGLE tasks give 1 and every other task type gives 2;
		/// StudyVerify compares between-concept prohibitions against this count.
		/// </summary>
		public int NumConcepts
		{
			get
			{
				if (DesignParams.TaskType == ECvaWebTaskType.Enum.SINGLE)
				{
					return 1;
				}
				else
				{
					return 2;
				}
			}
		}
		public CPrintSettings ProhibitionsPS { get; set; }
		public CCVATaskTemplate TaskTemplate { get; set; }

		#endregion
		#region METHODS

		/// <summary>
		/// A new exercise starts with ID 0, an empty name, fresh sub-objects and no analysis;
		/// Initialize or the ExerciseId setter assigns the real ID afterwards.
		/// </summary>
		public CCvaExercise() : base()
		{
			Name = "";
			m_lExerciseId = 0;
			AttManager = new CAttributeManager();
			DesignParams = new CCVADesignParams();
			TaskTemplate = new CCVATaskTemplate();
			Analysis = null;
			CvaSectionPS = new CPrintSettings();
			DesignSettingsPS = new CPrintSettings();
			AttributesPS = new CPrintSettings();
			ProhibitionsPS = new CPrintSettings();
		}

		#region Serialization

		/// <summary>
		/// Reads back exactly the keys that GetObjectData writes; a renamed key on either side
		/// breaks deserialization of stored objects.
		/// </summary>
		public CCvaExercise(SerializationInfo info, StreamingContext context)
		{
			Name = info.GetString("Name");
			m_lExerciseId = info.GetInt32("m_lExerciseId");
			AttManager = (CAttributeManager)info.GetValue("AttManager", typeof(CAttributeManager));
			DesignParams = (CCVADesignParams)info.GetValue("DesignParams", typeof(CCVADesignParams));
			TaskTemplate = (CCVATaskTemplate)info.GetValue("TaskTemplate", typeof(CCVATaskTemplate));
			Analysis = (CCvaExerciseAna)info.GetValue("Analysis", typeof(CCvaExerciseAna));
			CvaSectionPS = (CPrintSettings)info.GetValue("CvaSectionPS", typeof(CPrintSettings));
			DesignSettingsPS = (CPrintSettings)info.GetValue("DesignSettingsPS", typeof(CPrintSettings));
			AttributesPS = (CPrintSettings)info.GetValue("AttributesPS", typeof(CPrintSettings));
			ProhibitionsPS = (CPrintSettings)info.GetValue("ProhibitionsPS", typeof(CPrintSettings));
		}

		/// <summary>
		/// Stores every field under its own name, including a null Analysis; the key strings must
		/// match the serialization constructor.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", Name);
			info.AddValue("m_lExerciseId", m_lExerciseId);
			info.AddValue("AttManager", AttManager);
			info.AddValue("DesignParams", DesignParams);
			info.AddValue("TaskTemplate", TaskTemplate);
			info.AddValue("Analysis", Analysis);
			info.AddValue("CvaSectionPS", CvaSectionPS);
			info.AddValue("DesignSettingsPS", DesignSettingsPS);
			info.AddValue("AttributesPS", AttributesPS);
			info.AddValue("ProhibitionsPS", ProhibitionsPS);
		}

		#endregion

		/// <summary>
		/// Conditional-relationship edits use the same design-file warning as other
		/// data-invalidating edits.
		/// </summary>
		public bool WarnCondRelInvalidateData()
		{
			return WarnInvalidateData();
		}

		/// <summary>
		/// Builds an empty analysis tied to this exercise's ID, with a scale range from
		/// GetScaleMinMax, e.g. 1 to 7 for a pairwise task with seven anchors.
		/// </summary>
		public IExerciseAna CreateExerciseAna()
		{
			CCvaExerciseAna oCvaExerciseAna = new CCvaExerciseAna();

			oCvaExerciseAna.ExerciseId = ((IExercise)this).ExerciseId;
			GetScaleMinMax(out double dMin, out double dMax);
			oCvaExerciseAna.ScaleMin = dMin;
			oCvaExerciseAna.ScaleMax = dMax;
			return oCvaExerciseAna;
		}

		bool IExercise.IsLicenseExceeded(ref bool bError, ref string strError)
		{
			// Passes bError by value and sends the message back through strError; the ref on
			// bError never changes it here.
			return IsLicenseExceeded(bError, out strError);
		}

		public bool VerifyForAnalysis(EAnalysisSettings.Enum enumSettings, IExerciseAna oExerciseAna, ref string strError)
		{
			return true;
		}

		/// <summary>
		/// Builds one checkable print node for the exercise with three fixed children (design
		/// settings, attributes, prohibitions) followed by the conditional-relationship nodes;
		/// SetTreeViewNodes relies on this order. Other print methods add nothing.
		/// </summary>
		public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				CCheckTreeViewNode oNode = CvaSectionPS.GetCheckTreeViewNode();
				oNode.Name = Name;
				colTreeViewNodes.Add(oNode);
				CCheckTreeViewNode oChild = DesignSettingsPS.GetCheckTreeViewNode();
				oChild.Name = "Design Settings";
				oNode.Children.Add(oChild);
				oChild = AttributesPS.GetCheckTreeViewNode();
				oChild.Name = "Attributes and Levels";
				oNode.Children.Add(oChild);
				oChild = ProhibitionsPS.GetCheckTreeViewNode();
				oChild.Name = "Prohibitions";
				oNode.Children.Add(oChild);
				((IPrintStudy)AttManager.CondRelManager).GetTreeViewNodes(oNode.Children, enumMethod);
			}
		}

		/// <summary>
		/// Writes the exercise's printable sections; bForce prints every section whatever its check
		/// state. The temporary dictSettings keys are added with Hashtable.Add, which throws if a
		/// key is already present, and are removed after each use so later printers see the
		/// dictionary as it was passed in.
		/// </summary>
		public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
		{
			if (!CvaSectionPS.Checked && !bForce)
			{
				return;
			}
			oFile.Header2(Name + " Exercise");
			// Non-short-circuit OR: both operands are bools, so the result is the same as with ||.
			if (DesignSettingsPS.Checked | bForce)
			{
				oFile.Header2("Design Settings");
				// The question manager is fetched from the event manager's listeners to count the
				// exercise's Name_ questions, which is the number of tasks printed.
				CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
				oFile.Label2("Number of Tasks");
				oFile.WriteLine(oQuestionManager.GetNumQuestionsWithPrefix(Name + "_").ToString());
				oFile.Label2("Task Type");
				if (DesignParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE)
				{
					oFile.WriteLine("Pairwise Comparison Tasks");
				}
				else
				{
					oFile.WriteLine("Single Concept Tasks");
				}
				oFile.WriteLine();
				oFile.Label2("Number of Questionnaire Versions");
				oFile.WriteLine(DesignParams.NumVersions.ToString());
				oFile.Label2("Design Seed");
				oFile.WriteLine(DesignParams.DesignSeed.ToString());
				oFile.WriteLine();
				oFile.Label2("Attribute Randomization");
				if (TaskTemplate.RandomizeAttributes == ERandType.Enum.NONE)
				{
					oFile.WriteLine("Not Randomized");
				}
				else if (TaskTemplate.RandomizeAttributes == ERandType.Enum.ALL)
				{
					oFile.WriteLine("All Randomized");
				}
				else if (TaskTemplate.RandomizeAttributes == ERandType.Enum.RANGE)
				{
					// Attribute indices are stored zero-based and printed one-based, e.g. stored 0
					// and 2 print as "1 to 3".
					oFile.WriteLine((TaskTemplate.FirstRandomAttribute + 1) + " to " + (TaskTemplate.LastRandomAttribute + 1));
				}
			}
			if (AttributesPS.Checked | bForce)
			{
				oFile.Header2("Attributes and Levels");
				oFile.Header3("Display Text");
				// The attribute manager is printed twice: once without the label key for display
				// text, then with it for internal labels.
				AttManager.PrintToFile(oFile, dictSettings, bForce);
				oFile.Header3("Internal Labels");
				// The key's presence, not its null value, selects internal labels in the attribute
				// manager's output.
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS, null);
				AttManager.PrintToFile(oFile, dictSettings, bForce);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTES_AND_LEVELS_LABELS);
			}
			if (ProhibitionsPS.Checked | bForce)
			{
				// Tells the prohibition printer to use level-2 headers for its section.
				dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE, 2);
				AttManager.ProhibitionManager.PrintToFile(oFile, dictSettings, bForce);
				dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_PROHIBITIONS_HEADER_SIZE);
			}

			// Conditional relationships are printed even when the exercise section was skipped by
			// the check below only if this point is reached; the early return above still stops
			// everything when the section is unchecked and not forced.
			dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE, 2);
			dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER, AttManager);
			((IPrintStudy)AttManager.CondRelManager).PrintToFile(oFile, dictSettings, bForce);
			dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_ATTRIBUTE_MANAGER);
			dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_COND_REL_HEADER_SIZE);
		}

		/// <summary>
		/// Reads user choices back from nodes in the exact order GetTreeViewNodes built them,
		/// removing each consumed node so the next owner, and the conditional-relationship manager,
		/// find their own nodes at index 0. Returns true if any print setting changed.
		/// </summary>
		public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
		{
			bool bChanged = false;
			if (enumMethod == EPrintMethod.Enum.TEXT)
			{
				CCheckTreeViewNode oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
				colTreeViewNodes.RemoveAt(0);
				bChanged |= CvaSectionPS.SetCheckTreeViewNode(oNode);
				CCheckTreeViewNode oChild = (CCheckTreeViewNode)oNode.Children[0];
				oNode.Children.RemoveAt(0);
				bChanged |= DesignSettingsPS.SetCheckTreeViewNode(oChild);
				oChild = (CCheckTreeViewNode)oNode.Children[0];
				oNode.Children.RemoveAt(0);
				bChanged |= AttributesPS.SetCheckTreeViewNode(oChild);
				oChild = (CCheckTreeViewNode)oNode.Children[0];
				oNode.Children.RemoveAt(0);
				bChanged |= ProhibitionsPS.SetCheckTreeViewNode(oChild);
				// The remaining children of the exercise node belong to the
				// conditional-relationship manager.
				IPrintStudy oCondRel = AttManager.CondRelManager;
				bChanged |= oCondRel.SetTreeViewNodes(oNode.Children, enumMethod);
			}
			return bChanged;
		}

		#region Study File

		/// <summary>
		/// Reads the version line, then picks a reader; older versions need the user's consent to
		/// convert, and a refusal throws StudyConversionCancelException before anything else is
		/// read.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> loadAction;
			bool bCheckForConversion = true;
			switch (lVersion)
			{
				case 1:
					loadAction = ReadStudyFileVersion1;
					break;
				case CurrentVersion:
					loadAction = ReadStudyFileCurrentVersion;
					bCheckForConversion = false;
					break;
				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// The current version skips the conversion prompt because bCheckForConversion was
			// cleared for it.
			if (bCheckForConversion && !oStudyFile.ShouldConvert())
			{
				//User cancelled the load.
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			loadAction(oStudyFile);
		}

		/// <summary>
		/// Version 1 layout: design params, task template, a conditional-relationship block, then
		/// the four print settings; name, ID and analysis are not read here.
		/// </summary>
		public void ReadStudyFileVersion1(CStudyFile oStudyFile)
		{
			DesignParams.Load(oStudyFile);
			TaskTemplate.Load(oStudyFile);
			// The version 1 conditional relationships are loaded into a separate manager and
			// handed to the study file's conversion cache under a fixed key instead of being
			// stored on this exercise.
			CCondRelManager oCondRelManager = new CCondRelManager(null);
			oCondRelManager.Load(oStudyFile, AttManager);
			oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_COND_REL_MGR, oCondRelManager);
			CvaSectionPS.Load(oStudyFile);
			DesignSettingsPS.Load(oStudyFile);
			AttributesPS.Load(oStudyFile);
			ProhibitionsPS.Load(oStudyFile);
		}

		/// <summary>
		/// Writes the current-version layout; the order of lines must stay identical to
		/// ReadStudyFileCurrentVersion or later fields are read from the wrong lines.
		/// </summary>
		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(Name);
			oStudyFile.Stream.WriteLine(m_lExerciseId);
			// A boolean line records whether an analysis follows, so the reader knows whether to
			// create and load one.
			if (Analysis == null)
			{
				oStudyFile.Stream.WriteLine(false);
			}
			else
			{
				oStudyFile.Stream.WriteLine(true);
				((IExerciseAna)Analysis).Save(oStudyFile);
			}
			DesignParams.Save(oStudyFile);
			TaskTemplate.Save(oStudyFile);
			AttManager.Save(oStudyFile);
			CvaSectionPS.Save(oStudyFile);
			DesignSettingsPS.Save(oStudyFile);
			AttributesPS.Save(oStudyFile);
			ProhibitionsPS.Save(oStudyFile);
		}

		/// <summary>
		/// Mirror of Save: name, ID, analysis flag and optional analysis, then the sub-objects and
		/// print settings in the same order.
		/// </summary>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Name = oStudyFile.Stream.ReadLine();
			m_lExerciseId = oStudyFile.Stream.ReadLineInt32();
			bool bAnalysisExists = oStudyFile.Stream.ReadLineBoolean();
			if (bAnalysisExists)
			{
				Analysis = new CCvaExerciseAna();
				((IExerciseAna)Analysis).Load(oStudyFile);
			}
			else
			{
				// Clears any earlier analysis when the file records none.
				Analysis = null;
			}

			DesignParams.Load(oStudyFile);
			TaskTemplate.Load(oStudyFile);
			AttManager.Load(oStudyFile);
			CvaSectionPS.Load(oStudyFile);
			DesignSettingsPS.Load(oStudyFile);
			AttributesPS.Load(oStudyFile);
			ProhibitionsPS.Load(oStudyFile);
		}

		#endregion

		#region VERIFY

		/// <summary>
		/// Adds verification errors to oResults rather than throwing; every message is prefixed
		/// with the exercise name so the user can find its source. Checks cover template text,
		/// attribute and level limits, prohibitions, conditional relationships, task-type-specific
		/// text, page placement, random blocks and loops.
		/// </summary>
		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
		{
			CVerifyResult oRes;

			string strPrefix = "CVA Exercise '" + Name + "' - ";

			TaskTemplate.Header1.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
			TaskTemplate.Header2.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
			TaskTemplate.OrText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Or Text - ");
			TaskTemplate.Footer.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
			// Attribute and level counts are checked against the licensed CVA maximums.
			AttManager.StudyVerify(oStudy, oSymbolTables, CGlobalVariables.Singleton.LicenseManager.MaxCvaAtts, CGlobalVariables.Singleton.LicenseManager.MaxCvaLevs, oResults, strPrefix);
			CProhibitionManager oProhibitionManager = AttManager.ProhibitionManager;
			// Reports the conflict between showing attribute labels and null levels that are not
			// aligned on common rows, since both cannot be displayed together.
			if (oProhibitionManager.UseNullLevels && !oProhibitionManager.NullLevelsAlignCommonAttribs && TaskTemplate.IncludeAttLabels)
			{
				oRes = new CVerifyResult();
				oRes.ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR;
				oRes.ErrorMessage = strPrefix + "The CVA question template indicates attribute labels should be shown, yet the Null Level Prohibition Settings indicate common attributes will not be aligned on the same row.  This is not possible to display.  To prevent attribute labels from being shown, edit a CVA question, select the \"Format\" tab, and uncheck \"Include Attribute Labels in Tasks\".  Alternatively, common attributes may be aligned on the same row.  To do this, edit the Prohibitions, select the \"Null Levels\" tab, and check \"Align Common Attributes on the Same Row.\"";
				oResults.Add(oRes);
			}
			IEnumerator oEnum = oProhibitionManager.GetEnumerator();
			while (oEnum.MoveNext())
			{
				CProhibition oProhibition = (CProhibition)oEnum.Current;
				for (int j = 0; j < oProhibition.Count; j++)
				{
					// A level of -1 in a prohibition entry stands for all levels of that
					// attribute, which is reported as an error; attributes are shown one-based,
					// e.g. attribute index 4 is reported as attribute 5.
					oProhibition.GetAttLev(j, out int lAtt, out int lLev);
					if (lLev == -1)
					{
						oRes = new CVerifyResult();
						oRes.ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR;
						oRes.ErrorMessage = strPrefix + "Prohibitions - " + string.Format("It is not valid to prohibit all levels of an attribute in a CVA exercise.  All levels of attribute {0} are involved in a prohibition.  Please modify or delete this prohibition.", lAtt + 1);
						oResults.Add(oRes);
					}
				}
			}
			// For SINGLE tasks NumConcepts is 1, so any between-concept prohibition spanning 2
			// concepts is reported.
			if (oProhibitionManager.GetMaxConcepts() > NumConcepts)
			{
				oRes = new CVerifyResult();
				oRes.ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR;
				oRes.ErrorMessage = strPrefix + "Prohibitions - A between-concept prohibition exists with more concepts than exist in this exercise.  Please modify or delete this prohibition.";
				oResults.Add(oRes);
			}
			AttManager.CondRelManager.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
			// Only the text fields that the chosen task type uses are verified: the numeric label
			// or single anchors for SINGLE, the pairwise anchors otherwise.
			if (DesignParams.TaskType == ECvaWebTaskType.Enum.SINGLE)
			{
				if (TaskTemplate.SingleInputType == EInputType.Enum.NUMERIC)
				{
					ScriptMethods.VerifyScriptInText(TaskTemplate.SingleInputLabel, oSymbolTables, oResults, strPrefix + "Single Concept Numeric Input Label - ");
				}
				else
				{
					TaskTemplate.SingleAnchors.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Single Concept Anchor Text - ");
				}
			}
			else
			{
				TaskTemplate.PairwiseAnchors.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Pairwise Comparison Anchor Text - ");
			}
			ScriptMethods.VerifyScriptInText(TaskTemplate.ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
			// The first-page check is skipped for preview studies.
			if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
			{
				int lQuestionIdx = oStudy.QuestionManager.GetFirstIdxOfPrefix(Name + "_");
				// GetFirstIdxOfPrefix gives a negative index when the exercise has no questions,
				// so nothing is checked in that case.
				if (lQuestionIdx >= 0 && oStudy.QuestionManager.GetPageNum(lQuestionIdx) == 1)
				{
					oResults.Add(new CVerifyResult
					{
						ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR,
						ErrorMessage = strPrefix + "Question '" + oStudy.QuestionManager[lQuestionIdx].Name + "' - " + string.Format("{0} questions are not allowed on the first page.", EQuestionType.EnumToString(EQuestionType.Enum.CVA))
					});
				}
			}

			VerifyBlockRandomization(oStudy, oResults, strPrefix);
			VerifyNoLoop(oStudy, oResults, strPrefix);
		}

		/// <summary>
		/// Reports an error when only part of the exercise's questions sit in a randomized block;
		/// the set number is shown one-based.
		/// </summary>
		private void VerifyBlockRandomization(CStudy oStudy, CVerifyResultCollection oResults, String strPrefix)
		{
			int lSetIdx = 0;
			if (oStudy.QuestionManager.IsPrefixPartiallyInRandomBlock(Name + "_", ref lSetIdx))
			{
				CVerifyResult oRes = new CVerifyResult();
				oRes.ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR;
				oRes.ErrorMessage = strPrefix + string.Format("The exercise is partially in a random block of Randomized Blocks Set {0}.  The entire exercise must be contained in a single block.", lSetIdx + 1);
				oResults.Add(oRes);
			}
		}

		/// <summary>
		/// Scans every CVA question in the study, not just this exercise's, and prefixes each loop
		/// error with this exercise's name.
		/// </summary>
		private static void VerifyNoLoop(CStudy oStudy, CVerifyResultCollection oResults, string strPrefix)
		{
			IEnumerator oEnum = oStudy.QuestionManager.GetEnumerator();
			while (oEnum.MoveNext())
			{
				IQuestion oQuestion = (IQuestion)oEnum.Current;
				CVerifyResult oRes;
				if (oQuestion.QuestionType == EQuestionType.Enum.CVA && !GlobalMethods.VerifyQuestionNotInLoop(oStudy, oQuestion, "The {0} question '{1}' is involved in a loop.  {0} questions may not be included in a loop.", out oRes))
				{
					oRes.ErrorMessage = strPrefix + oRes.ErrorMessage;
					oResults.Add(oRes);
				}
			}
		}

		#endregion

		/// <summary>
		/// Asks before each of three deletions: the design file, the paper-and-pencil files and the
		/// CAPI package files. Each prompt appears only when those files exist, and a No answer
		/// returns false at once. A new design ID is made only when the design file was deleted and
		/// every later prompt was accepted; true means the caller may go ahead with the change.
		/// </summary>
		public bool AllowInvalidateDesignFile()
		{
			// Design file path is study folder + study name + suffix, e.g. exercise ID 2 and
			// design ID 7 give "<study>_CVA2_7.cgi".
			String strDesignFile = CGlobalVariables.Singleton.Study.Path + @"\" + CGlobalVariables.Singleton.Study.Name + DesignFileNameSuffix;
			bool bDeleteUnattempted = false;

			if (File.Exists(strDesignFile) == true)
			{
				String strMessage = "Making this change will invalidate the current CVA design file for the CVA exercise named '" + Name + "'.  If you are currently fielding your survey or have already collected data using this design, we recommend that you NOT make this change.  If you proceed with this change your current design file will be deleted!\n\nWould you like to continue and delete the design file for the CVA exercise named '" + Name + "'?";
				if (MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return false;
				}
				File.Delete(strDesignFile);
				// Marks that the design file was deleted so a fresh design ID is created at the
				// end.
				bDeleteUnattempted = true;
			}
			if (GlobalMethods.PaperAndPencilFilesExist(Name) == true)
			{
				string strMessage = "Making this change will invalidate your current CVA paper-and-pencil files.  If you are currently fielding your survey or have already collected data using these files, we recommend that you NOT make this change.  If you proceed with this change your current paper-and-Pencil files will be deleted and any data that may have been collected with the current paper-and-Pencil files will not be valid!\n\nWould you like to continue and delete all paper-and-pencil files?";
				if (MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return false;
				}
				GlobalMethods.DeletePaperAndPencilFiles(Name);
			}
			if (GlobalMethods.CapiPackageFilesExist() == true)
			{
				string strMessage = "Making this change will invalidate your current CVA CAPI package files.  If you are currently fielding your survey or have already collected data using these files, we recommend that you NOT make this change.  If you proceed with this change your current CAPI package files will be deleted and any data that may have been collected with the current CAPI package files will not be valid!\n\nWould you like to continue and delete all CAPI package files?";
				if (MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return false;
				}
				GlobalMethods.DeleteCapiPackageFiles();
			}
			if (bDeleteUnattempted)
			{
				DesignParams.NewDesignID();
			}
			return true;
		}

		/// <summary>
		/// Prompts only when the new parameters differ from the current ones; equal parameters are
		/// accepted without asking.
		/// </summary>
		public bool AllowSetDesignParams(CCVADesignParams oDesignParams)
		{
			if (!DesignParams.Equals(oDesignParams))
			{
				if (!AllowInvalidateDesignFile())
				{
					return false;
				}
			}
			return true;
		}

		// This method will create a deep copy of the CVA exercise
		public override CCvaExercise Clone()
		{
			// Builds the copy from the default constructor, then replaces each sub-object with its
			// own clone so the two exercises share no mutable parts; Analysis stays null when the
			// source has none.
			CCvaExercise oNewExercise = new CCvaExercise();
			oNewExercise.Name = Name;
			oNewExercise.ExerciseId = m_lExerciseId;
			oNewExercise.AttManager = AttManager.Clone();
			oNewExercise.DesignParams = DesignParams.Clone();
			oNewExercise.TaskTemplate = TaskTemplate.Clone();
			if (Analysis != null)
			{
				oNewExercise.Analysis = Analysis.Clone();
			}
			oNewExercise.CvaSectionPS = CvaSectionPS.Clone();
			oNewExercise.DesignSettingsPS = DesignSettingsPS.Clone();
			oNewExercise.AttributesPS = AttributesPS.Clone();
			oNewExercise.ProhibitionsPS = ProhibitionsPS.Clone();
			return oNewExercise;
		}

		/// <summary>
		/// Response scale for analysis: a numeric SINGLE task uses the template's min and max, an
		/// anchor-based SINGLE task uses 1 to the single anchor count, and every other task type
		/// uses 1 to the pairwise anchor count.
		/// </summary>
		public void GetScaleMinMax(out double dMin, out double dMax)
		{
			if (DesignParams.TaskType == ECvaWebTaskType.Enum.SINGLE)
			{
				if (TaskTemplate.SingleInputType == EInputType.Enum.NUMERIC)
				{
					dMin = TaskTemplate.SingleMin;
					dMax = TaskTemplate.SingleMax;
				}
				else
				{
					dMin = 1;
					dMax = TaskTemplate.SingleAnchors.Count;
				}
			}
			else
			{
				dMin = 1;
				dMax = TaskTemplate.PairwiseAnchors.Count;
			}
		}

		/// <summary>
		/// Applies a change that the query phase allowed. Attribute and level messages act only
		/// when the first argument equals ExerciseKey; RENAME_QUESTION is handled for every
		/// exercise and checked by name inside HandleRenameQuestion.
		/// </summary>
		public void HandleActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
		{
			switch (enumMessage)
			{
				case EEventMessage.Enum.ADD_ATTRIBUTES:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleAddAttributes(varArgs);
					}
					break;
				case EEventMessage.Enum.ADD_LEVELS:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						// ADD_LEVELS arguments are key, attribute index, insert index and the
						// level array, in that order.
						CLevel[] aoLevels = (CLevel[])varArgs[3];
						HandleAddLevels(Convert.ToInt32(varArgs[1]), Convert.ToInt32(varArgs[2]), aoLevels);
					}
					break;
				case EEventMessage.Enum.DELETE_ATTRIBUTES:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleDeleteAttributes((IList<int>)varArgs[1]);
					}
					break;
				case EEventMessage.Enum.DELETE_LEVELS:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleDeleteLevels(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
					}
					break;
				case EEventMessage.Enum.MOVE_ATTRIBUTES_DOWN:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleMoveAttsDown((IList<int>)varArgs[1]);
					}
					break;
				case EEventMessage.Enum.MOVE_ATTRIBUTES_UP:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleMoveAttsUp((IList<int>)varArgs[1]);
					}
					break;
				case EEventMessage.Enum.MOVE_LEVELS_DOWN:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleMoveLevsDown(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
					}
					break;
				case EEventMessage.Enum.MOVE_LEVELS_UP:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						HandleMoveLevsUp(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2]);
					}
					break;
				case EEventMessage.Enum.APRIORI_ATTRIBUTES:
					// An a priori attribute change matters only when obvious tasks are thrown out
					// of the design, so only then are the design ID and analysis reset.
					if (Convert.ToString(varArgs[0]) == ExerciseKey && DesignParams.ThrowOutObviousTasks)
					{
						DesignParams.NewDesignID();
						Analysis = null;
					}
					break;
				case EEventMessage.Enum.RENAME_QUESTION:
					HandleRenameQuestion(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
					break;
			}
		}

		/// <summary>
		/// Runs before a change is applied and sets bCancel to veto it, with strError holding the
		/// reason when one is given. Checks are limited to messages for this exercise, except
		/// DELETE_QUESTIONS, which inspects the question names itself.
		/// </summary>
		public void HandleQueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
		{
			switch (enumMessage)
			{
				case EEventMessage.Enum.ADD_ATTRIBUTES:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						QueryAddAttributes((CAttribute[])varArgs[2], ref bCancel, ref strError);
					}
					break;
				case EEventMessage.Enum.ADD_LEVELS:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						CLevel[] aoLevels = (CLevel[])varArgs[3];
						QueryAddLevels(Convert.ToInt32(varArgs[1]), aoLevels, ref bCancel, ref strError);
					}
					break;
				case EEventMessage.Enum.DELETE_ATTRIBUTES:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						QueryDeleteAttributes((IList<int>)varArgs[1], ref bCancel, ref strError);
					}
					break;
				case EEventMessage.Enum.DELETE_LEVELS:
					if (Convert.ToString(varArgs[0]) == ExerciseKey)
					{
						QueryDeleteLevels(Convert.ToInt32(varArgs[1]), (IList<int>)varArgs[2], ref bCancel, ref strError);
					}
					break;
				// Moves need no license check; they only require consent to invalidate the design
				// files.
				case EEventMessage.Enum.MOVE_ATTRIBUTES_DOWN:
				case EEventMessage.Enum.MOVE_ATTRIBUTES_UP:
				case EEventMessage.Enum.MOVE_LEVELS_DOWN:
				case EEventMessage.Enum.MOVE_LEVELS_UP:
					if (Convert.ToString(varArgs[0]) == ExerciseKey && !AllowInvalidateDesignFile())
					{
						bCancel = true;
					}
					break;
				case EEventMessage.Enum.APRIORI_ATTRIBUTES:
					if (Convert.ToString(varArgs[0]) == ExerciseKey && DesignParams.ThrowOutObviousTasks && !AllowInvalidateDesignFile())
					{
						bCancel = true;
					}
					break;
				case EEventMessage.Enum.DELETE_QUESTIONS:
					QueryDeleteQuestions((ArrayList)varArgs[0], ref bCancel);
					break;
			}
		}

		/// <summary>
		/// Only sets the ID; no other state is reset.
		/// </summary>
		public void Initialize(int lExerciseId)
		{
			m_lExerciseId = lExerciseId;
		}

		/// <summary>
		/// Checks the attribute count against the licensed CVA maximum; levels are not checked
		/// here. strError is empty unless the limit is exceeded, e.g. 12 attributes with a maximum
		/// of 10 returns true with a message quoting both numbers.
		/// </summary>
		public bool IsLicenseExceeded(bool bError, out string strError)
		{
			int lNumAttributes = AttManager.Count;
			int lMaxAttributes = CGlobalVariables.Singleton.LicenseManager.MaxCvaAtts;
			bool bExceeded = false;
			strError = "";
			if (lNumAttributes > lMaxAttributes)
			{
				bExceeded = true;
				strError = "CVA excercise '" + Name + "' - " + string.Format("The number of attributes ({0}) in the exercise exceeds the licensed number of attributes ({1}).  Please reduce the number of attributes or contact Northwind Labs to upgrade the system size.", lNumAttributes, lMaxAttributes);
			}
			return bExceeded;
		}

		/// <summary>
		/// Clears this exercise's error text; neither study argument is read.
		/// </summary>
		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			TaskTemplate.ErrorString = "";
			//none of the other attributes for a CVA exercise
			//is relevant to the runtime preview version of the exercise.
		}

		/// <summary>
		/// Grows or shrinks the exercise's Name_1..Name_n questions to lNumQuestions and gives the
		/// design a new ID whenever the count changes; an equal count does nothing. Added questions
		/// go right after the highest-numbered one, or at lPreferredIdx (or the end of the list)
		/// when the exercise has none.
		/// </summary>
		public void SetQuestions(int lNumQuestions, int lPreferredIdx)
		{
			int lNextNum;
			string strMangledName = "";
			string strPageBreakName = "";
			CQuestionManager oQuestionManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
			CNameManager oNameManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
			string strPrefix = Name + "_";
			int lCurNumQ = oQuestionManager.GetNumQuestionsWithPrefix(strPrefix);
			if (lNumQuestions > lCurNumQ)
			{
				int lCurFinalQIdx = -1;
				// Highest existing number, e.g. 2 when X_1 and X_2 exist, or 0 when there are
				// none; new questions are numbered from one past it, here X_3 and up.
				lNextNum = oQuestionManager.GetMaxQuestionNumFromPrefix(strPrefix);
				if (lNextNum > 0)
				{
					lCurFinalQIdx = oQuestionManager.GetQuestionIndex(strPrefix + lNextNum);
				}
				int lActiveIdx;
				if (lNextNum == 0)
				{
					if (lPreferredIdx >= 0)
					{
						lActiveIdx = lPreferredIdx;
					}
					else
					{
						lActiveIdx = oQuestionManager.Count;
					}
				}
				else
				{
					lActiveIdx = lCurFinalQIdx + 1;
				}
				lNextNum++;
				int lNumNewQ = lNumQuestions - lCurNumQ;
				// Each new question gets a page break in front of it unless the item before it is
				// already a page break or it is at index 0, so every CVA question sits on its own
				// page.
				for (int i = 0; i < lNumNewQ; i++)
				{
					if (lActiveIdx != 0 && oQuestionManager[lActiveIdx - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
					{
						oNameManager.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strPageBreakName, ref strMangledName);
						CQuestion oPageBreakQuestion = new CQuestion
						{
							Name = strMangledName,
							QuestionType = EQuestionType.Enum.PAGE_BREAK
						};
						oQuestionManager.Insert(oPageBreakQuestion, lActiveIdx);
						lActiveIdx++;
					}
					CQuestion oQuestion = new CCvaQuestion();
					oQuestion.Name = strPrefix + (lNextNum + i);
					oQuestion.QuestionType = EQuestionType.Enum.CVA;
					oQuestionManager.Insert(oQuestion, lActiveIdx);
					lActiveIdx++;
				}
				// Closes the last new question's page with a page break unless one already follows
				// it or it ends the list.
				if (lActiveIdx < oQuestionManager.Count && oQuestionManager[lActiveIdx].QuestionType != EQuestionType.Enum.PAGE_BREAK)
				{
					oNameManager.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strPageBreakName, ref strMangledName);
					CQuestion oPageBreakQuestion = new CQuestion();
					oPageBreakQuestion.Name = strMangledName;
					oPageBreakQuestion.QuestionType = EQuestionType.Enum.PAGE_BREAK;
					oQuestionManager.Insert(oPageBreakQuestion, lActiveIdx);
				}
				DesignParams.NewDesignID();
			}
			else if (lNumQuestions < lCurNumQ)
			{
				// Removes the highest-numbered question, with its page break, one at a time until
				// the count fits, e.g. X_1..X_5 down to 3 removes X_5 and then X_4.
				while (oQuestionManager.GetNumQuestionsWithPrefix(strPrefix) > lNumQuestions)
				{
					lNextNum = oQuestionManager.GetMaxQuestionNumFromPrefix(strPrefix);
					string strRemoveQuestName = strPrefix + lNextNum;
					oQuestionManager.RemoveIncludingPageBreak(oQuestionManager.GetQuestionIndex(strRemoveQuestName));
					((IEventListener)oQuestionManager).ActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, new object[] { new ArrayList { EQuestionType.Enum.CVA, strRemoveQuestName } });
				}
				DesignParams.NewDesignID();
			}
		}

		/// <summary>
		/// Warns only when the design file exists; unlike AllowInvalidateDesignFile it deletes
		/// nothing and keeps the design ID. Returns false if the user answers No.
		/// </summary>
		public bool WarnInvalidateData()
		{
			String strDesignFile = CGlobalVariables.Singleton.Study.Path + @"\" + CGlobalVariables.Singleton.Study.Name + DesignFileNameSuffix;
			if (File.Exists(strDesignFile) == true)
			{
				String strMessage = "Although making this change does not require you to generate a new CVA Design, it may invalidate data already collected prior to the change.  If you are currently fielding your survey, we recommend that you NOT make this change.  If you must make this change, press the Help button for more instructions.  If you proceed with this change you will still need to update your survey files in the field (web-based, CAPI, and/or paper-and-pencil).\n\nWould you like to continue and make this change that may invalidate data already collected?";
				if (MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
				{
					return false;
				}
			}
			return true;
		}

		#region HANDLE ACTIONS

		/// <summary>
		/// Add the attributes to each concept.
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, INSERT_IDX, CAttribute[]}</param>
		private void HandleAddAttributes(object[] varArgs)
		{
			// Attributes are inserted at consecutive positions from the insert index, so the
			// array's order is kept, e.g. index 2 with three attributes fills positions 2, 3 and
			// 4.
			int lIdx = Convert.ToInt32(varArgs[1]);
			CAttribute[] aoAttributes = (CAttribute[])varArgs[2];
			for (int i = 0; i < aoAttributes.Length; i++)
			{
				AttManager.HandleInsertAtt(aoAttributes[i], lIdx + i);
			}
			// Any structural change to attributes or levels makes the design and any analysis
			// stale, so every handler below ends by resetting both.
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Add the levels to each concept
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, ATT_IDX, INSERT_IDX, CLevel[]}</param>
		private void HandleAddLevels(int lAttributeIdx, int lInsertIdx, CLevel[] aoLevels)
		{
			// Levels are inserted at consecutive positions from lInsertIdx within one attribute.
			for (int i = 0; i <= aoLevels.GetUpperBound(0); i++)
			{
				AttManager.HandleInsertLev(aoLevels[i], lAttributeIdx, lInsertIdx + i);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Remove the attributes from every concept
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, IList<int> SORTED}</param>
		private void HandleDeleteAttributes(IList<int> oAttIndices)
		{
			// Walks the list from its last entry to its first; when the indices are ascending,
			// higher ones are removed first so the lower ones still point at the same attributes,
			// e.g. {1, 3} removes 3 and then 1.
			for (int i = oAttIndices.Count - 1; i >= 0; i--)
			{
				AttManager.HandleRemoveAtt(oAttIndices[i]);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Remove the levels from every concept
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, iAtt, IList<int> DescendingLevIndices }</param>
		private void HandleDeleteLevels(int lAttIdx, IList<int> oLevIndices)
		{
			// Same last-to-first walk as attribute deletion, applied to the levels of one
			// attribute.
			for (int i = oLevIndices.Count - 1; i >= 0; i--)
			{
				AttManager.HandleRemoveLev(lAttIdx, oLevIndices[i]);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Move the attributes down by 1
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, IList<int> DescendingAttIndices }</param>
		private void HandleMoveAttsDown(IList<int> oAttIndices)
		{
			// Walks from the last entry to the first; with ascending indices the lower attribute
			// moves down only after the one below it has moved, e.g. {2, 3} moves 3 to 4 and then
			// 2 to 3.
			for (int i = oAttIndices.Count - 1; i >= 0; i--)
			{
				AttManager.HandleMoveAttDown(oAttIndices[i]);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Move the attributes up by 1
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, IList<int> AscendingAttIndices }</param>
		private void HandleMoveAttsUp(IEnumerable<int> oAttIndices)
		{
			// Processed in list order; with ascending indices the upper attribute moves up before
			// the next one follows, e.g. {2, 3} moves 2 to 1 and then 3 to 2.
			foreach (int lAtt in oAttIndices)
			{
				AttManager.HandleMoveAttUp(lAtt);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Move the levels down by 1
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, IList<int> DescendingLevIndices }</param>
		private void HandleMoveLevsDown(int lAttIdx, IList<int> oLevIndices)
		{
			// Last-to-first walk, as for moving attributes down, within one attribute's levels.
			for (int i = oLevIndices.Count - 1; i >= 0; i--)
			{
				AttManager.HandleMoveLevDown(lAttIdx, oLevIndices[i]);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// Move the levels up by 1
		/// </summary>
		/// <param name="varArgs">varArgs = {EXERCISE_KEY, iAtt, IList<int> AscendingLevIndices }</param>
		private void HandleMoveLevsUp(int lAttIdx, IEnumerable<int> oLevIndices)
		{
			// List-order walk, as for moving attributes up, within one attribute's levels.
			foreach (int lLev in oLevIndices)
			{
				AttManager.HandleMoveLevUp(lAttIdx, lLev);
			}
			DesignParams.NewDesignID();
			Analysis = null;
		}

		/// <summary>
		/// When the renamed question is this exercise's name, adopts the new name and sends a
		/// rename for each question whose name starts with the old prefix, case-insensitively,
		/// keeping the suffix, e.g. Old_3 becomes New_3.
		/// </summary>
		private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
		{
			if (Name == strOldQuestionName)
			{
				this.Name = strNewQuestionName;
				string strOldPrefix = strOldQuestionName + "_";
				CQuestionManager oQuestMan = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
				int lOldPrefixLen = strOldPrefix.Length;
				foreach (IQuestion oQuestion in oQuestMan)
				{
					// The length check keeps Substring from throwing on names shorter than the
					// prefix.
					if (oQuestion.Name.Length >= strOldPrefix.Length && String.Compare(oQuestion.Name.Substring(0, lOldPrefixLen), strOldPrefix, StringComparison.OrdinalIgnoreCase) == 0)
					{
						CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.RENAME_QUESTION, new object[] { oQuestion.Name, strNewQuestionName + "_" + oQuestion.Name.Substring(lOldPrefixLen) });
					}
				}
			}
		}

		#endregion

		#region HANDLE QUERIES

		/// <summary>
		/// Ensure that the number of attributes in the exercise will not go over their max, and if not, query the invalidation of the design file.
		/// </summary>
		/// <param name="aoAttributes">aoAttributes = {EXERCISE_KEY, INSERT_IDX, CAttribute[]}</param>
		/// <param name="bCancel">Should the attribute changes be cancelled?</param>
		private void QueryAddAttributes(CAttribute[] aoAttributes, ref bool bCancel, ref string strError)
		{
			// Rejects the addition with an explanatory error if the licensed maximum would be
			// passed, e.g. 8 attributes plus 3 new against a maximum of 10; the user is prompted
			// only when the count fits.
			int lNumNewAtts = aoAttributes.Length;
			if (AttManager.Count + lNumNewAtts > CGlobalVariables.Singleton.LicenseManager.MaxCvaAtts)
			{
				bCancel = true;
				strError = "The number of attributes would exceed the maximum number of attributes.  (The maximum number of attributes permitted by the CVA license size is " + CGlobalVariables.Singleton.LicenseManager.MaxCvaAtts + ".)";
				return;
			}
			else
			{
				if (!AllowInvalidateDesignFile())
				{
					bCancel = true;
				}
			}
		}

		private void QueryAddLevels(int lAttIdx, ICollection<CLevel> aoLevels, ref bool bCancel, ref string strError)
		{
			int lNumNewLevs = aoLevels.Count;
			// Counts levels of the target attribute only, against the per-attribute license
			// maximum.
			if (AttManager[lAttIdx].LevelCount + lNumNewLevs > CGlobalVariables.Singleton.LicenseManager.MaxCvaLevs)
			{
				bCancel = true;
				strError = "The number of levels would exceed the maximum number of levels per attribute.  (The maximum number of levels permitted per attribute by the CVA license size is " + CGlobalVariables.Singleton.LicenseManager.MaxCvaLevs + ".)";
				return;
			}
			else
			{
				// The attribute manager may veto the addition; its cancel clears strError and
				// skips the design file prompt.
				AttManager.QueryAddLevels(lAttIdx, ref bCancel);
				if (bCancel)
				{
					strError = "";
					return;
				}
				if (!AllowInvalidateDesignFile())
				{
					bCancel = true;
				}
			}
		}

		private void QueryDeleteAttributes(IList<int> oAttIdxs, ref bool bCancel, ref string strError)
		{
			// The attribute manager's own checks run first; the design file prompt appears only if
			// they pass.
			AttManager.QueryDeleteAttributes(oAttIdxs, ref bCancel, ref strError);
			if (bCancel)
			{
				return;
			}
			if (!AllowInvalidateDesignFile())
			{
				bCancel = true;
			}
		}

		private void QueryDeleteLevels(int lAttIdx, IList<int> oLevIdxs, ref bool bCancel, ref string strError)
		{
			// Same order as attribute deletion: the manager's checks first, then the design file
			// prompt.
			AttManager.QueryDeleteLevels(lAttIdx, oLevIdxs, ref bCancel, ref strError);
			if (bCancel)
			{
				return;
			}
			if (!AllowInvalidateDesignFile())
			{
				bCancel = true;
			}
		}

		/// <summary>
		/// colQuestTypeName holds pairs of question type and question name, so j steps by 2. Only
		/// the first CVA question belonging to this exercise triggers the prompts, and the method
		/// returns after it whatever the answer.
		/// </summary>
		private void QueryDeleteQuestions(ArrayList colQuestTypeName, ref bool bCancel)
		{
			for (int j = 0; j < colQuestTypeName.Count; j += 2)
			{
				EQuestionType.Enum enumType = (EQuestionType.Enum)Convert.ToInt32(colQuestTypeName[j]);
				if (enumType == EQuestionType.Enum.CVA)
				{
					// The exercise name is derived from the question name, so only this exercise's
					// questions match.
					string strExerciseName = GlobalMethods.ExerciseNameFromQName(Convert.ToString(colQuestTypeName[j + 1]));
					if (Name == strExerciseName)
					{
						string strSingularType = EQuestionType.EnumToString(enumType);
						string strMessage = strSingularType + " questions should be removed individually by editing the " + strSingularType + " question and modifying the design settings.  If you delete one " + strSingularType + " question in a CVA exercise you must delete the entire exercise, including ALL associated " + strSingularType + " questions.\n\nAre you sure you want to continue and delete the " + strExerciseName + " exercise?";
						if (MessageBox.Show(strMessage, "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
						{
							bCancel = true;
							return;
						}
						if (!AllowInvalidateDesignFile())
						{
							bCancel = true;
							return;
						}
						return;
					}
				}
			}
		}

		#endregion

		#region ILanguageExport

		/// <summary>
		/// Imports translations into the fields SaveToLangFile exports, using the same IDs built
		/// from prefix + exercise name + "_" + item. strHrPrefix only labels progress and error
		/// messages. Only the anchors of the current task type are imported, and the loop bounds
		/// use the current anchor counts.
		/// </summary>
		public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
		{
			strHrPrefix = strHrPrefix + "CVA Exercise '" + Name + "' - ";
			//start the transid with <studyname>_<exercisename>_
			strPrefix = strPrefix + Name + "_";
			AttManager.LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix, strHrPrefix);
			TaskTemplate.Header1.Text = GlobalMethods.ImportLanguage(strPrefix + "Header1", TaskTemplate.Header1.Text, strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
			TaskTemplate.Header2.Text = GlobalMethods.ImportLanguage(strPrefix + "Header2", TaskTemplate.Header2.Text, strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
			TaskTemplate.Footer.Text = GlobalMethods.ImportLanguage(strPrefix + "Footer", TaskTemplate.Footer.Text, strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
			TaskTemplate.ErrorString = GlobalMethods.ImportLanguage(strPrefix + "Error", TaskTemplate.ErrorString, strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
			TaskTemplate.AttLabels.Text = GlobalMethods.ImportLanguage(strPrefix + "AttLabels", TaskTemplate.AttLabels.Text, strHrPrefix + " Attribute Labels Text - ", oLangFile, dictUnusedTransIds, oCallback);
			TaskTemplate.LevelText.Text = GlobalMethods.ImportLanguage(strPrefix + "Level", TaskTemplate.LevelText.Text, strHrPrefix + " Level Text - ", oLangFile, dictUnusedTransIds, oCallback);
			switch (DesignParams.TaskType)
			{
				case ECvaWebTaskType.Enum.PAIRWISE:
					TaskTemplate.OrText.Text = GlobalMethods.ImportLanguage(strPrefix + "Or", TaskTemplate.OrText.Text, strHrPrefix + " Or Text - ", oLangFile, dictUnusedTransIds, oCallback);
					TaskTemplate.PairwiseAnchorText.Text = GlobalMethods.ImportLanguage(strPrefix + "PairwiseAnchor", TaskTemplate.PairwiseAnchorText.Text, strHrPrefix + " Pairwise Anchor Text - ", oLangFile, dictUnusedTransIds, oCallback);
					for (int lAnchor = 0; lAnchor < TaskTemplate.PairwiseAnchors.Count; lAnchor++)
					{
						// Anchor IDs are numbered from 1, e.g. the first pairwise anchor is
						// <prefix>PairwiseAnchor_1.
						TaskTemplate.PairwiseAnchors[lAnchor].Text = GlobalMethods.ImportLanguage(strPrefix + "PairwiseAnchor_" + (lAnchor + 1), TaskTemplate.PairwiseAnchors[lAnchor].Text, strHrPrefix + " Pairwise Anchor " + (lAnchor + 1) + " Text - ", oLangFile, dictUnusedTransIds, oCallback);
					}
					break;
				case ECvaWebTaskType.Enum.SINGLE:
					TaskTemplate.SingleInputLabel = GlobalMethods.ImportLanguage(strPrefix + "SingleInputLabel", TaskTemplate.SingleInputLabel, strHrPrefix + " Single Input Label Text - ", oLangFile, dictUnusedTransIds, oCallback);
					TaskTemplate.SingleAnchorText.Text = GlobalMethods.ImportLanguage(strPrefix + "SingleAnchor", TaskTemplate.SingleAnchorText.Text, strHrPrefix + " Single Anchor Text - ", oLangFile, dictUnusedTransIds, oCallback);
					for (int lAnchor = 0; lAnchor < TaskTemplate.SingleAnchors.Count; lAnchor++)
					{
						TaskTemplate.SingleAnchors[lAnchor].Text = GlobalMethods.ImportLanguage(strPrefix + "SingleAnchor_" + (lAnchor + 1), TaskTemplate.SingleAnchors[lAnchor].Text, strHrPrefix + " Single Anchor " + (lAnchor + 1) + " Text - ", oLangFile, dictUnusedTransIds, oCallback);
					}
					break;
			}
		}

		/// <summary>
		/// Exports the attribute text through the attribute manager, then the shared template
		/// texts, then only the texts of the current task type. The IDs must match LoadFromLangFile
		/// exactly or imports will not find them.
		/// </summary>
		public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
		{
			//start the transid with <studyname>_<exercisename>_
			strPrefix = strPrefix + Name + "_";
			oCallback.SendMessage("Exporting exercise " + Name + " attribute text");
			AttManager.SaveToLangFile(oLangFile, oCallback, strPrefix);
			oCallback.SendMessage("Exporting exercise " + Name + " task text");
			oLangFile.AddTransUnit(strPrefix + "Header1", TaskTemplate.Header1.Text);
			oLangFile.AddTransUnit(strPrefix + "Header2", TaskTemplate.Header2.Text);
			oLangFile.AddTransUnit(strPrefix + "Footer", TaskTemplate.Footer.Text);
			oLangFile.AddTransUnit(strPrefix + "Error", TaskTemplate.ErrorString);
			oLangFile.AddTransUnit(strPrefix + "AttLabels", TaskTemplate.AttLabels.Text);
			oLangFile.AddTransUnit(strPrefix + "Level", TaskTemplate.LevelText.Text);
			switch (DesignParams.TaskType)
			{
				case ECvaWebTaskType.Enum.PAIRWISE:
					oLangFile.AddTransUnit(strPrefix + "Or", TaskTemplate.OrText.Text);
					oLangFile.AddTransUnit(strPrefix + "PairwiseAnchor", TaskTemplate.PairwiseAnchorText.Text);
					for (int lAnchor = 0; lAnchor < TaskTemplate.PairwiseAnchors.Count; lAnchor++)
					{
						oLangFile.AddTransUnit(strPrefix + "PairwiseAnchor_" + (lAnchor + 1), TaskTemplate.PairwiseAnchors[lAnchor].Text);
					}
					break;
				case ECvaWebTaskType.Enum.SINGLE:
					oLangFile.AddTransUnit(strPrefix + "SingleInputLabel", TaskTemplate.SingleInputLabel);
					oLangFile.AddTransUnit(strPrefix + "SingleAnchor", TaskTemplate.SingleAnchorText.Text);
					for (int lAnchor = 0; lAnchor < TaskTemplate.SingleAnchors.Count; lAnchor++)
					{
						oLangFile.AddTransUnit(strPrefix + "SingleAnchor_" + (lAnchor + 1), TaskTemplate.SingleAnchors[lAnchor].Text);
					}
					break;
			}
		}

		#endregion

		#region IManageExportSymbols
		#region IGetFriendlyItems

		public void GetFriendlyItems(List<string> oItems)
		{
		}

		#endregion
		#region IGetUploadSymbols

		/// <summary>
		/// Adds two upload symbols per exercise, a numeric version seen and a text design ID, both
		/// named with the exercise name and owned by this exercise. Each carries a delegate that
		/// builds its single export symbol later; the symbol name is fixed now in
		/// ToExportSymbolArgs, while the label reads Name when the delegate runs.
		/// </summary>
		public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
		{
			//CVA Version will be useful for analysis
			CUploadSymbol oCvaVersion = new CUploadSymbol();
			oCvaVersion.SymbolUse = enumType;
			oCvaVersion.Name = "sys_CVAVersion_" + Name;
			oCvaVersion.UploadType = "int";
			oCvaVersion.Owner = this;
			oCallback.SendMessage("Loading upload symbols " + oCvaVersion.Name);
			oCvaVersion.ToExportSymbolArgs = new object[] { oCvaVersion.Name };
			oCvaVersion.ToExportSymbol = delegate (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
			{
				string strExportName = (string)oValues[0];
				CExportSymbol oSymbol = new CExportSymbol();
				oSymbol.Name = strExportName;
				oSymbol.ExportType = EExportType.Enum.NUMERIC;
				oSymbol.VariableLabel = Name + " CVA Version seen";
				if (oJob.FixedWidths)
				{
					// Fixed width is the length of "10", i.e. 2 characters.
					oSymbol.Width = (10).ToString().Length;
				}
				oSymbol.DataTags.Add(strExportName);
				return new List<CExportSymbol>(new CExportSymbol[] { oSymbol });
			};
			oSymbolTable.Add(oCvaVersion);
			//CVA Design ID allows analysis to prevent combining different designs into a single analysis
			CUploadSymbol oDesignId = new CUploadSymbol();
			oDesignId.SymbolUse = enumType;
			oDesignId.Name = "sys_CVADesignID_" + Name;
			oDesignId.UploadType = "text";
			oDesignId.Owner = this;
			oCallback.SendMessage("Loading upload symbols " + oDesignId.Name);
			oDesignId.ToExportSymbolArgs = new object[] { oDesignId.Name };
			oDesignId.ToExportSymbol = delegate (ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oValues)
			{
				string strExportName = (string)oValues[0];
				CExportSymbol oSymbol = new CExportSymbol();
				oSymbol.Name = strExportName;
				oSymbol.ExportType = EExportType.Enum.STRING;
				oSymbol.VariableLabel = Name + " CVA Design Id";
				if (oJob.FixedWidths)
				{
					oSymbol.Width = 24 + "sys_CVAVersion_".Length;
				}
				oSymbol.DataTags.Add(strExportName);
				return new List<CExportSymbol>(new CExportSymbol[] { oSymbol });
			};
			oSymbolTable.Add(oDesignId);
		}

		#endregion
		#region IGetExportSymbols

		public void GetAllSymbolNames(List<string> oNames)
		{
		}
		public EDataCategory.Enum Category => EDataCategory.Enum.CVA_SYSTEM;
		/// <summary>
		/// Creates the export symbol of one of this owner's upload symbols, the same one its
		/// ToExportSymbol delegate creates.
		/// </summary>
		public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
		{
			var oSymbols = new List<CUploadSymbol>();
			LoadUploadSymbols(oSymbols, new CoReportProgress(), ESymbolUse.Enum.EXPORT);
			CUploadSymbol oSymbol = oSymbols.Find(s => string.Equals(s.Name, strSymbolName, StringComparison.OrdinalIgnoreCase));
			return oSymbol.ToExportSymbol(oExportType, oRecodeMap, oSymbol.ToExportSymbolArgs)[0];
		}

		public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
		{
			return null;
		}
		#endregion
		#endregion
		#endregion
	}
}
