/*
 * Handles the study form's Languages, File, Help and Test menu commands, double-clicks and mouse
 * clicks in the study tree view, and helpers for paper-and-pencil interview creation and analysis
 * license checks. Most menu handlers only forward to static GlobalMethods helpers or to the
 * application form in CGlobalVariables.Singleton.FrmApp. The shared state is
 * CGlobalVariables.Singleton.Study, which several paths save through a new CStudyFile after a
 * modal dialog closes. The paper-and-pencil helpers copy one exercise and its prefixed questions
 * into a preview clone, verify that clone, and then open the creation dialog on it.
 * CheckDataAndLimits reports refusals by throwing exceptions whose messages are written for the
 * user.
 */
using BRASATEC.Data.Legacy;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	public partial class frmStudy : System.Windows.Forms.Form, IEventListener, IRecentlyUsedMenu
	{
		#region Implemented Events, Event Handlers, and Controls

		// Implemented GUI Event Handlers

		#region Languages: Export (for external translation), Import

		/*===========================================*/
		/*           Languages Menu Commands         */
		/*	   - Translation Export/Import           */
		/*===========================================*/
		/// <summary>
		/// Exports the current study such that it can be translated into a selected language.
		/// </summary>
		public void mnuFileTranslationExport_Click(Object sender, System.EventArgs e)
		{
			// Wraps the dialog and the save, so any failure is shown as a warning box and not
			// passed up to the menu system.
			try
			{
				// Preloads the study's current source and target languages so the user edits the
				// existing pair; the using block disposes the dialog after it closes.
				using (LanguagesForm dlg = new LanguagesForm { SourceLanguage = CGlobalVariables.Singleton.Study.Languages.Source, TargetLanguage = CGlobalVariables.Singleton.Study.Languages.Target })
				{
					// Modal, owned by the application form, so control stays here until the user
					// closes it.
					dlg.ShowDialog(CGlobalVariables.Singleton.FrmApp);

					// Languages are written back and the study saved only on OK; any other result
					// leaves the study untouched.
					if (dlg.DialogResult == System.Windows.Forms.DialogResult.OK)
					{
						// Both languages are assigned before saving, so the file always holds the
						// pair chosen together in the dialog.
						CGlobalVariables.Singleton.Study.Languages.Source = dlg.SourceLanguage;
						CGlobalVariables.Singleton.Study.Languages.Target = dlg.TargetLanguage;

						// Saves the whole study to its current filename, so the new language pair
						// is stored with it.
						CStudyFile oStudyFile = new CStudyFile();
						oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
					}
				}
			}
			catch (Exception ex)
			{
				// Puts back the default cursor before the message box, so the pointer is not left
				// busy if code called above had changed it.
				Cursor = Cursors.Default;
				MessageBox.Show("The following error occurred while exporting text for translation:\n\n" + ex.Message,
					GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Imports an external translation back into the current study.
		/// </summary>
		public void mnuFileTranslationImport_Click(Object sender, System.EventArgs e)
		{
			// Select and import a translated .xlf file
			OpenFileDialog dlgOpen = new OpenFileDialog();

			// The try/finally makes sure the open dialog is disposed on every path: cancel,
			// success or error.
			try
			{
				// Browsing starts in the application's current directory.
				dlgOpen.InitialDirectory = CGlobalVariables.Singleton.CurrentDirectory;
				dlgOpen.Title = "Import language file";
				// Limits the file list to the XLF filter built by FileFilters.
				dlgOpen.Filter = FileFilters.BuildFilter(FileFilters.STR_FILE_FILTER_XLF);

				// On Cancel nothing is imported; the return still runs the finally block.
				if (dlgOpen.ShowDialog(this) == DialogResult.Cancel)
				{
					return;
				}

				// The selected path goes to the import report form, which does the import when
				// shown.
				ImportLanguageReportForm dlgImport = new ImportLanguageReportForm
				{
					FilterIndex = 1,
					FullPath = dlgOpen.FileName
				};
				// Modal, owned by this form, so the menu handler ends only after the import form
				// closes.
				dlgImport.ShowDialog(this);
			}
			catch (Exception ex)
			{
				// The message names the selected file and the exception text, so the user can see
				// which file failed.
				MessageBox.Show(string.Format("The following error occurred while importing \n\n{0}\n\n{1}", dlgOpen.FileName, ex.Message),
					GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			finally
			{
				// Runs after both the early return and the catch block.
				dlgOpen.Dispose();
			}
		}
		#endregion

		#region File Menu Commands

		/*===========================================*/
		/*             FILE MENU COMMANDS            */
		/*===========================================*/

		/// <summary>
		/// Create a New study.
		/// </summary>
		public void mnuFileNewStudy_Click(Object sender, System.EventArgs e)
		{
			// Hands the work to the application form's handler, with this form as sender and empty
			// event args.
			CGlobalVariables.Singleton.FrmApp.mnuFileNewStudy_Click(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Open an existing study.
		/// </summary>
		public void mnuFileOpenStudy_Click(Object sender, System.EventArgs e)
		{
			// Same forwarding as New Study, so opening a study is handled only by the application
			// form.
			CGlobalVariables.Singleton.FrmApp.mnuFileOpenStudy_Click(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Open the data management dialog.
		/// </summary>
		private void mnuFileDataManagement_Click(object sender, EventArgs e)
		{
			// Both optional arguments stay at -1, which the dialog receives as SelectedTab and
			// AccumulateMethod.
			OpenDataManagementDialog();
		}

		#endregion //File Menu Commands

		#region Help Menu Commands
		/*===========================================*/
		/*              HELP MENU COMMANDS           */
		/*===========================================*/

		/// <summary>
		/// About BRASATEC Web command.
		/// </summary>
		public void mnuHelpAbout_Click(Object sender, System.EventArgs e)
		{
			// Each Help handler below calls one static GlobalMethods routine and adds no logic of
			// its own.
			GlobalMethods.HelpAboutMenu_Click();
		}

		/// <summary>
		/// Academic Restrictions help.
		/// </summary>
		public void mnuHelpAcademicRestriction_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpAcademicRestriction_Click();
		}

		/// <summary>
		/// ACA Tutorial command.
		/// </summary>
		public void mnuHelpACATutorial_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpACATutorialMenu_Click();
		}

		/// <summary>
		/// ACBC Tutorial command.
		/// </summary>
		public void mnuHelpACBCTutorial_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpACBCTutorialMenu_Click();
		}

		/// <summary>
		/// CBC Tutorial command.
		/// </summary>
		public void mnuHelpCBCTutorial_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpCBCTutorialMenu_Click();
		}

		/// <summary>
		/// Automatic update command.
		/// </summary>
		public void mnuHelpCheckForNewerVersion_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpCheckForNewerVersionMenu_Click();
		}

		/// <summary>
		/// Online Help command.
		/// </summary>
		public void mnuHelpContents_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpContentsMenu_Click();
		}

		/// <summary>
		/// CVA Tutorial command.
		/// </summary>
		public void mnuHelpCVATutorial_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpCVATutorialMenu_Click();
		}

		/// <summary>
		/// Online Manual command.
		/// </summary>
		public void mnuHelpManual_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpManualMenu_Click();
		}

		/// <summary>
		/// MaxDiff tutorial.
		/// </summary>
		public void mnuHelpMaxDiffTutorial_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpMaxDiffTutorialMenu_Click();
		}

		/// <summary>
		/// Online Getting Started command.
		/// </summary>
		public void mnuHelpOnlineGettingStarted_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpOnlineGettingStartedMenu_Click();
		}

		/// <summary>
		/// Unlike the File handlers, the sample handlers pass the original sender and event args
		/// through to the application form unchanged.
		/// </summary>
		public void mnuHelpSamplesACA_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesACA_Click(sender, e);
		}

		public void mnuHelpSamplesACBC_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesACBC_Click(sender, e);
		}

		public void mnuHelpSamplesCBC_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesCBC_Click(sender, e);
		}

		public void mnuHelpSamplesCIW_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesCIW_Click(sender, e);
		}

		public void mnuHelpSamplesCVA_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesCVA_Click(sender, e);
		}

		public void mnuHelpSamplesMaxDiff_Click(Object sender, System.EventArgs e)
		{
			CGlobalVariables.Singleton.FrmApp.mnuHelpSamplesMaxDiff_Click(sender, e);
		}

		/// <summary>
		/// Help -> Valletec Software On-the-Web -> BRASATEC Blog.
		/// </summary>
		private void mnuHelpProductBlog_Click(object sender, EventArgs e)
		{
			GlobalMethods.HelpProductBlog_Click();
		}

		/// <summary>
		/// BRASATEC Web on the Web command.
		/// </summary>
		public void mnuHelpZaldeViaOnTheWeb_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpZaldeViaOnTheWebMenu_Click();
		}

		/// <summary>
		/// What's New command.
		/// </summary>
		public void mnuHelpWhatsNew_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.HelpWhatsNewMenu_Click();
		}
		#endregion // Help Menu Commands
		#region Test Menu Commands
		/*===========================================*/
		/*             TEST MENU COMMANDS            */
		/*===========================================*/
		/// <summary>
		/// Test the administrative module.  Used for rapid administrative module testing.
		/// </summary>
		public void mnuTestAdminModule_Click(Object sender, System.EventArgs e)
		{
			// Passes false, the same flag value the plain Test Survey command sends to its helper.
			GlobalMethods.MenuTestAdminModule(false);
		}

		/// <summary>
		/// Test Download Data
		/// </summary>
		public void mnuTestDownloadData_Click(Object sender, System.EventArgs e)
		{
			// Passes this form to the helper; the Settings, Reset and Generate Data commands below
			// do the same.
			GlobalMethods.MenuTestDownloadData(this);
		}

		/// <summary>
		/// Test Settings.
		/// </summary>
		public void mnuTestSettings_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.MenuTestSettings(this);
		}

		public void mnuTestReset_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.MenuTestReset(this);
		}

		/// <summary>
		/// Test the current survey on the current PC.  Used for rapid survey testing.
		/// </summary>
		public void mnuTestTestSurvey_Click(Object sender, System.EventArgs e)
		{
			// Runs the test survey without the settings step; the "with options" command below
			// also passes false but adds this form.
			GlobalMethods.MenuTestTestSurvey(false);
		}

		/// <summary>
		/// Test the current survey on the current PC.  
		/// In this form, the user can edit how the test survey is generated with 
		/// Test Survey Settings.  If the user cancels out of Test Survey Settings,
		/// then the test survey is not run.
		/// </summary>
		public void mnuTestTestSurveyWithOptions_Click(Object sender, System.EventArgs e)
		{
			GlobalMethods.MenuTestTestSurveyWithOptions(this, false);
		}

		/// <summary>
		/// Test data generation for CVA, ACA, CBC, and ACBC.
		/// </summary>
		private void mnuTestGenerateDataLocal_Click(object sender, EventArgs e)
		{
			GlobalMethods.MenuTestGenerateData(this);
		}

		#endregion // Test Menu Commands

		/// <summary>
		/// Double-clicking a node dispatches on its Name key: fixed keys call the matching menu
		/// handler with that menu item as sender, and exercise keys open the settings dialog of the
		/// matching exercise.
		/// </summary>
		private void tvStudy_DoubleClick(object sender, EventArgs e)
		{
			// No selected node means nothing happens; MouseDown sets the selection first, so a
			// click on empty space reaches here with a null node.
			if (tvStudy.SelectedNode != null)
			{
				// Case labels must be constants, so the node keys compared here are constant
				// fields of the form.
				switch (tvStudy.SelectedNode.Name)
				{
					case m_strStudyNotesKey:
						mnuFileStudyNotes_Click(mnuFileStudyNotes, System.EventArgs.Empty);
						break;

					case m_strQuestionsKey:
						mnuComposeWriteQuestionnaire_Click(mnuComposeWriteQuestionnaire, System.EventArgs.Empty);
						break;

					case m_strListsKey:
						mnuComposeLists_Click(mnuComposeLists, System.EventArgs.Empty);
						break;

					default:
						// The strict length test requires at least one character after the prefix;
						// for a prefix of 3 characters and a name of 5, the exercise key is the
						// last 2 characters.
						if (tvStudy.SelectedNode.Name.Length > m_strExerciseKeyPrefix.Length &&
							tvStudy.SelectedNode.Name.Substring(0, m_strExerciseKeyPrefix.Length) == m_strExerciseKeyPrefix)
						{
							string strExerciseKey = tvStudy.SelectedNode.Name.Substring(m_strExerciseKeyPrefix.Length);

							// Exercise types are searched in order ACA, ACBC, CBC, CVA, MaxDiff.
							// Because of the short-circuit &&, a settings dialog opens only for an
							// exercise whose key matches. If that dialog is cancelled, the search
							// goes on through the remaining exercises and managers.
							for (int i = 0; i < CGlobalVariables.Singleton.Study.ACAManager.Count; i++)
							{
								if (strExerciseKey == CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseKey &&
									GlobalMethods.ShowACASettingsDlg(CGlobalVariables.Singleton.Study.ACAManager[i].ExerciseId) == System.Windows.Forms.DialogResult.OK)
								{
									// After OK, the study is saved first, then the tree is rebuilt
									// and the language authoring variables are refreshed so both
									// show the edited settings.
									CStudyFile oStudyFile = new CStudyFile();
									oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

									CGlobalVariables.Singleton.Study.UpdateTreeView();
									CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
									// Returning stops the search, so at most one settings dialog
									// that ended with OK leads to a save.
									return;
								}
							}

							// ACBC, CBC, CVA and MaxDiff exercises are read through
							// GetExercise(i), not an indexer, but each loop follows the same
							// match, save and refresh pattern as the ACA loop.
							for (int i = 0; i < CGlobalVariables.Singleton.Study.AcbcManager.Count; i++)
							{
								if (strExerciseKey == CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseKey &&
									GlobalMethods.ShowAcbcSettingsDlg(CGlobalVariables.Singleton.Study.AcbcManager.GetExercise(i).ExerciseId) == System.Windows.Forms.DialogResult.OK)
								{
									CStudyFile oStudyFile = new CStudyFile();
									oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

									CGlobalVariables.Singleton.Study.UpdateTreeView();
									CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
									return;
								}
							}

							for (int i = 0; i < CGlobalVariables.Singleton.Study.CBCManager.Count; i++)
							{
								if (strExerciseKey == CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseKey &&
									GlobalMethods.ShowCbcSettingsDlg(CGlobalVariables.Singleton.Study.CBCManager.GetExercise(i).ExerciseId) == System.Windows.Forms.DialogResult.OK)
								{
									CStudyFile oStudyFile = new CStudyFile();
									oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

									CGlobalVariables.Singleton.Study.UpdateTreeView();
									CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
									return;
								}
							}

							for (int i = 0; i < CGlobalVariables.Singleton.Study.CVAManager.Count; i++)
							{
								if (strExerciseKey == CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseKey &&
									GlobalMethods.ShowCvaSettingsDlg(CGlobalVariables.Singleton.Study.CVAManager.GetExercise(i).ExerciseId) == System.Windows.Forms.DialogResult.OK)
								{
									CStudyFile oStudyFile = new CStudyFile();
									oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

									CGlobalVariables.Singleton.Study.UpdateTreeView();
									CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
									return;
								}
							}

							for (int i = 0; i < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; i++)
							{
								if (strExerciseKey == CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseKey &&
									GlobalMethods.ShowMaxDiffSettingsDlg(CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i).ExerciseId) == System.Windows.Forms.DialogResult.OK)
								{
									CStudyFile oStudyFile = new CStudyFile();
									oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

									CGlobalVariables.Singleton.Study.UpdateTreeView();
									CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
									return;
								}
							}
						}
						else
						{
							// Names without the exercise prefix open the QA settings only for the
							// QA settings key; any other name does nothing.
							if (tvStudy.SelectedNode.Name == m_strQASettingsKey)
							{
								mnuComposeQASettings_Click(mnuComposeQASettings, System.EventArgs.Empty);
							}
						}
						break;
				}
			}
		}

		#endregion

		#region Tree View Node Callbacks

		/// <summary>
		/// Selects the node under the pointer on any mouse button, so double-click and context
		/// actions work on that node; over empty space GetNodeAt returns null and the selection is
		/// cleared.
		/// </summary>
		private void tvStudy_MouseDown(object sender, MouseEventArgs e)
		{
			tvStudy.SelectedNode = tvStudy.GetNodeAt(e.X, e.Y);
		}

		/// <summary>
		/// Opens the dialog modally with the given tab and accumulate method, where -1 is passed
		/// through unchanged. It disposes the dialog afterwards and then saves the study whatever
		/// the dialog result was.
		/// </summary>
		private static void OpenDataManagementDialog(int iSelectedTab = -1, int iAccumulateMethod = -1)
		{
			DataManagementForm frm = new DataManagementForm
			{
				SelectedTab = iSelectedTab,
				AccumulateMethod = iAccumulateMethod,
			};

			frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);

			frm.Dispose();

			CStudyFile oStudyFile = new CStudyFile();
			oStudyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true only when the custom message box returns 1; any other result stops the
		/// paper-and-pencil run.
		/// </summary>
		private static bool ContinuePnp()
		{
			return GlobalMethods.MsgBoxCustom("The previous exercise was not successfully created.\n\nWould you like to continue creating paper-and-pencil interviews for the remaining exercises?",
				MessageBoxIcon.Question, "Continue", "Do not continue", "", 2, "Create Paper-and-Pencil") == 1;
		}

		/// <summary>
		/// Returns false on a missing design, failed verification or a declined verify form, and
		/// otherwise returns the creation dialog's Created_Renamed flag. The concept-sorting check
		/// is made only for CBC.
		/// </summary>
		private bool CreateCbcPnpInterviews(CCbcExercise oExercise, int lCurExercise, int lMaxExercise)
		{
			// The design path is the study folder, a backslash, the study name and the exercise
			// suffix; for folder C:\S and name Demo it is C:\S\Demo followed by the suffix.
			string strDesignFullPath = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + oExercise.DesignFileNameSuffix;
			// A design file is required only when the exercise has random choice tasks; an
			// exercise without them passes even if the file is missing.
			if (oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, CGlobalVariables.Singleton.Study.QuestionManager) > 0 && !File.Exists(strDesignFullPath))
			{
				MessageBox.Show("Paper-and-Pencil interviews cannot be created for exercise '" + oExercise.Name +
				"' until a design file has been created for the exercise.\n\nPlease generate a design for exercise '" + oExercise.Name + "' and try again.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}

			// Only a warning; creation goes on without concept sorting.
			if (oExercise.ConceptSort != EConceptSortType.Enum.SORT_NONE)
			{
				MessageBox.Show("The CBC Settings for exercise '" + oExercise.Name + "' indicate that concept sorting is turned on.  Paper-and-Pencil interviews WILL NOT use concept sorting.\n\nThis will not impact surveys running on a server or in CAPI mode, which will continue to use concept sorting.",
					GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

			// A wait cursor covers the cloning and verification below.
			Cursor = Cursors.WaitCursor;

			// The preview clone keeps the study's name and receives only a clone of this exercise
			// and clones of its questions, so verification and the dialog see a one-exercise
			// study.
			CStudy oSubset = CGlobalVariables.Singleton.Study.GetPreviewClone();
			oSubset.Name = CGlobalVariables.Singleton.Study.Name;

			oSubset.CBCManager.Add(oExercise.Clone());
			// Walks the questions whose names start with the exercise name and an underscore. A
			// negative index ends the loop. Between two matching questions, the first page break
			// after the current one is also copied if it lies strictly between them. For matches
			// at 4 and 7 with a page break at 5, questions 4, 5 and 7 are copied.
			for (int lNextQ = Convert.ToInt32(CGlobalVariables.Singleton.Study.QuestionManager.GetFirstIdxOfPrefix(oExercise.Name + "_")); lNextQ >= 0; )
			{
				IQuestion oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[lNextQ];
				oSubset.QuestionManager.Add(oQuestion.Clone());
				int nextIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(oExercise.Name + "_", lNextQ);
				// Page breaks are looked for only when a later matching question exists at a
				// positive index; after the last match, none is copied.
				if (nextIdx > 0)
				{
					// Is there a PAGE_BREAK between lNextQ and nextIdx?
					int numQIdxWithName = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lNextQ);
					if (numQIdxWithName > lNextQ && numQIdxWithName < nextIdx)
					{
						oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[numQIdxWithName];
						oSubset.QuestionManager.Add(oQuestion.Clone());
					}
				}
				lNextQ = nextIdx;
			}

			// The clone is prepared against the full study, which is passed in as the source.
			oSubset.PreparePreviewStudy(CGlobalVariables.Singleton.Study);

			CVerifyResultCollection oVerifyResults;

			// A false result ends creation at once with false.
			bool ret = oSubset.StudyVerify(out oVerifyResults);

			if (!ret)
				return false;

			Cursor = Cursors.Default;

			// Any error or warning shows the verify form; creation goes on only if it returns Yes.
			if (oVerifyResults.ErrorCount > 0 || oVerifyResults.WarningCount > 0)
			{
				if (CGlobalVariables.Singleton.Study.ShowVerifyForm(oVerifyResults, true, true,
					"There are warnings in the questionnaire for exercise '" + oExercise.Name + "'.  Are you sure you want to continue?", 
					"Unable to create Paper-and-Pencil interviews for exercise '" + oExercise.Name + "' due to errors in the questionnaire.  Please fix the errors and try again.") != System.Windows.Forms.DialogResult.Yes)
					return false;
			}

			// The dialog uses the CBC DesignSeed and NumDesigns, and writes to
			// Paper-and-Pencil\<exercise name>\ under the study folder.
			dlgCreatePaperAndPencilInterviews frm = new dlgCreatePaperAndPencilInterviews
			{
				HelpContextId = "HID_WEB_CBCPP",
				DesignSeed = oExercise.DesignSeed,
				NumberOfVersions = oExercise.NumDesigns,
				OutputFolder = CGlobalVariables.Singleton.Study.Path + "\\Paper-and-Pencil\\" + oExercise.Name + "\\",
				ExerciseName = oExercise.Name,
				CurExercise = lCurExercise,
				MaxExercise = lMaxExercise,
				StudyName = CGlobalVariables.Singleton.Study.Name,
				Study = oSubset
			};

			frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
			frm.Dispose();

			return frm.Created_Renamed;
		}

		/// <summary>
		/// Same flow as the CBC version, with two differences. A design file is required whenever
		/// any question carries the exercise prefix, and there is no concept-sorting check.
		/// </summary>
		private bool CreateCvaPnpInterviews(CCvaExercise oExercise, int lCurExercise, int lMaxExercise)
		{
			if (CGlobalVariables.Singleton.Study.QuestionManager.GetNumQuestionsWithPrefix(oExercise.Name + "_") > 0)
			{
				if (!File.Exists(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + oExercise.DesignFileNameSuffix))
				{
					MessageBox.Show("Paper-and-Pencil interviews cannot be created for exercise '" + oExercise.Name +
					"' until a design file has been created for the exercise.\n\nPlease generate a design for exercise '" + oExercise.Name + "' and try again.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			Cursor = Cursors.WaitCursor;

			CStudy oSubset = CGlobalVariables.Singleton.Study.GetPreviewClone();
			oSubset.Name = CGlobalVariables.Singleton.Study.Name;
			oSubset.CVAManager.Add(oExercise.Clone());

			for (int lNextQ = Convert.ToInt32(CGlobalVariables.Singleton.Study.QuestionManager.GetFirstIdxOfPrefix(oExercise.Name + "_")); lNextQ >= 0; )
			{
				IQuestion oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[lNextQ];
				oSubset.QuestionManager.Add(oQuestion.Clone());
				int nextIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(oExercise.Name + "_", lNextQ);
				if (nextIdx > 0)
				{
					// Is there a PAGE_BREAK between lNextQ and nextIdx?
					int numQIdxWithName = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lNextQ);
					if (numQIdxWithName > lNextQ && numQIdxWithName < nextIdx)
					{
						oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[numQIdxWithName];
						oSubset.QuestionManager.Add(oQuestion.Clone());
					}
				}
				lNextQ = nextIdx;
			}

			oSubset.PreparePreviewStudy(CGlobalVariables.Singleton.Study);

			CVerifyResultCollection oVerifyResults;

			bool ret = oSubset.StudyVerify(out oVerifyResults);

			if (!ret)
				return false;

			Cursor = Cursors.Default;

			if (oVerifyResults.ErrorCount > 0 || oVerifyResults.WarningCount > 0)
			{
				if (CGlobalVariables.Singleton.Study.ShowVerifyForm(oVerifyResults, true, true,
				"There are warnings in the questionnaire for exercise '" + oExercise.Name + "'.  Are you sure you want to continue?",
				"Unable to create Paper-and-Pencil interviews for exercise '" + oExercise.Name + "' due to errors in the questionnaire.  Please fix the errors and try again.") != System.Windows.Forms.DialogResult.Yes)
					return false;
			}

			// CVA reads the seed and number of versions from DesignParams, not from fields on the
			// exercise.
			dlgCreatePaperAndPencilInterviews frm = new dlgCreatePaperAndPencilInterviews
			{
				HelpContextId = "ID_CVAFIELD",
				DesignSeed = oExercise.DesignParams.DesignSeed,
				NumberOfVersions = oExercise.DesignParams.NumVersions,
				OutputFolder = CGlobalVariables.Singleton.Study.Path + "\\Paper-and-Pencil\\" + oExercise.Name + "\\",
				ExerciseName = oExercise.Name,
				CurExercise = lCurExercise,
				MaxExercise = lMaxExercise,
				StudyName = CGlobalVariables.Singleton.Study.Name,
				Study = oSubset
			};
			frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
			return frm.Created_Renamed;
		}

		/// <summary>
		/// Matches the CVA flow, with MaxDiff design parameters and its own help context.
		/// </summary>
		private bool CreateMaxDiffPnpInterviews(CMaxDiffExercise oExercise, int lCurExercise, int lMaxExercise)
		{
			if (CGlobalVariables.Singleton.Study.QuestionManager.GetNumQuestionsWithPrefix(oExercise.Name + "_") > 0)
			{
				if (!File.Exists(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + oExercise.DesignFileNameSuffix))
				{
					MessageBox.Show("Paper-and-Pencil interviews cannot be created for exercise '" + oExercise.Name +
					"' until a design file has been created for the exercise.\n\nPlease generate a design for exercise '" + oExercise.Name + "' and try again.", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return false;
				}
			}

			Cursor = Cursors.WaitCursor;

			CStudy oSubset = CGlobalVariables.Singleton.Study.GetPreviewClone();
			oSubset.Name = CGlobalVariables.Singleton.Study.Name;
			oSubset.MaxDiffManager.Add(oExercise.Clone());

			for (int lNextQ = Convert.ToInt32(CGlobalVariables.Singleton.Study.QuestionManager.GetFirstIdxOfPrefix(oExercise.Name + "_")); lNextQ >= 0; )
			{
				IQuestion oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[lNextQ];
				oSubset.QuestionManager.Add(oQuestion.Clone());
				int nextIdx = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionWithPrefix(oExercise.Name + "_", lNextQ);
				if (nextIdx > 0)
				{
					// Is there a PAGE_BREAK between lNextQ and nextIdx?
					int numQIdxWithName = CGlobalVariables.Singleton.Study.QuestionManager.GetNextQuestionOfType(EQuestionType.Enum.PAGE_BREAK, lNextQ);
					if (numQIdxWithName > lNextQ && numQIdxWithName < nextIdx)
					{
						oQuestion = CGlobalVariables.Singleton.Study.QuestionManager[numQIdxWithName];
						oSubset.QuestionManager.Add(oQuestion.Clone());
					}
				}
				lNextQ = nextIdx;
			}

			oSubset.PreparePreviewStudy(CGlobalVariables.Singleton.Study);

			CVerifyResultCollection oVerifyResults;

			bool ret = oSubset.StudyVerify(out oVerifyResults);

			if (!ret)
				return false;

			Cursor = Cursors.Default;

			if (oVerifyResults.ErrorCount > 0 || oVerifyResults.WarningCount > 0)
			{
				if (CGlobalVariables.Singleton.Study.ShowVerifyForm(oVerifyResults, true, true,
					"There are warnings in the questionnaire for exercise '" + oExercise.Name + "'.  Are you sure you want to continue?",
					"Unable to create Paper-and-Pencil interviews for exercise '" + oExercise.Name + "' due to errors in the questionnaire.  Please fix the errors and try again.") != System.Windows.Forms.DialogResult.Yes)
					return false;
			}

			dlgCreatePaperAndPencilInterviews frm = new dlgCreatePaperAndPencilInterviews
			{
				HelpContextId = "HID_WEB_GEN_PP",
				DesignSeed = oExercise.DesignParams.DesignSeed,
				NumberOfVersions = oExercise.DesignParams.NumVersions,
				OutputFolder = CGlobalVariables.Singleton.Study.Path + "\\Paper-and-Pencil\\" + oExercise.Name + "\\",
				ExerciseName = oExercise.Name,
				CurExercise = lCurExercise,
				MaxExercise = lMaxExercise,
				StudyName = CGlobalVariables.Singleton.Study.Name,
				Study = oSubset
			};
			frm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
			frm.Dispose();

			return frm.Created_Renamed;
		}

		/// <summary>
		/// Looks up the root study node by key in the top-level nodes only.
		/// </summary>
		private TreeNode GetStudyNode()
		{
			return tvStudy.Nodes[m_strStudyKey];
		}

		/// <summary>
		/// Scans only the direct children of the parent in order and returns the first whose Name
		/// equals the key, or null if none matches.
		/// </summary>
		private static TreeNode GetChildNode(TreeNode oParentNode, string strKey)
		{
			TreeNode oChildNode = oParentNode.FirstNode;
			while (oChildNode != null)
			{
				if (oChildNode.Name == strKey)
				{
					break;
				}
				oChildNode = oChildNode.NextNode;
			}

			return oChildNode;
		}

		/// <summary>
		/// Handler for updated license info.
		/// </summary>
		private void HandleUpdatedLicenseInfo()
		{
			// Rebuilds the tree with the current CIW size, so nodes that depend on the license are
			// shown or hidden again.
			UpdateTreeView(CGlobalVariables.Singleton.Study.QuestionManager.GetCiwSize());
		}

		/// <summary>
		/// Keys are compared by the integer after their first three characters, so int.Parse throws
		/// if a sibling name or the new key does not follow that form. The walk stops at the first
		/// child whose number is not smaller; for new key number 4 among children numbered 2 and 5,
		/// it stops at 5.
		/// </summary>
		private TreeNode InsertNewNode(string strKey)
		{
			TreeNode oFirstChildNode = tvStudy.Nodes[m_strStudyKey].FirstNode;
			while (oFirstChildNode != null && int.Parse(oFirstChildNode.Name.Substring(3)) < int.Parse(strKey.Substring(3)))
			{
				oFirstChildNode = oFirstChildNode.NextNode;
			}

			TreeNode oFoundNode;
			if (oFirstChildNode == null)
			{
				// When no child has a number at least as large, the new node is appended as the
				// study node's last child.
				oFoundNode = tvStudy.Nodes.Find(tvStudy.Nodes[m_strStudyKey].Name, true)[0];
				return oFoundNode.Nodes.Add(strKey, "");
			}
			else
			{
				// Finds the stopping node by name across all levels and inserts the new node into
				// that node's parent at its index minus one.
				oFoundNode = tvStudy.Nodes.Find(oFirstChildNode.Name, true)[0];
				return oFoundNode.Parent.Nodes.Insert(oFoundNode.Index - 1, strKey, "");
			}
		}

		private void RemoveTreeNode(string strKey)
		{
			// Checks direct children of the study node only; a missing key is ignored, not treated
			// as an error.
			if (GetStudyNode().Nodes.ContainsKey(strKey))
			{
				GetStudyNode().Nodes.RemoveByKey(strKey);
			}
		}

		#endregion

		#region private helpers
		/// <summary>
		/// Verify that the user has a data record before continuing
		/// </summary>
		private void CheckDataAndLimits(EAnalysisSettings.Enum enumSettingsUI)
		{
			// If there is no data, tell the user.
			long lDataRecords = Data.RespondentsDataTable.GetRespondentRowCount();
			// With zero respondent rows the analysis cannot run; the exception message is meant to
			// be shown to the user by the caller.
			if (lDataRecords == 0)
			{
				throw new Exception("There is no respondent data to analyze. Please accumulate respondent data.");
			}

			// Flags are set per analysis type. An analysis not listed in the switch leaves all
			// three false, so it can run only as a demo sample.
			bool isLicensed = false;
			bool licenseAllowsMonotonicOrAggregateLogit = false;
			bool isAlwaysAllowedInDemo = false;

			switch (enumSettingsUI)
			{
				case EAnalysisSettings.Enum.CVA_OLS:
				case EAnalysisSettings.Enum.CVA_MONOREG:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsCvaLicensed;
					licenseAllowsMonotonicOrAggregateLogit = true;
					isAlwaysAllowedInDemo = true;
					break;
				case EAnalysisSettings.Enum.CVA_HB:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsCvaLicensed;
					licenseAllowsMonotonicOrAggregateLogit = CGlobalVariables.Singleton.LicenseManager.IsCvaHbLicensed;
					break;
				case EAnalysisSettings.Enum.ACA_OLS:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsAcaLicensed;
					licenseAllowsMonotonicOrAggregateLogit = true;
					break;
				case EAnalysisSettings.Enum.ACA_HB:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsAcaLicensed;
					licenseAllowsMonotonicOrAggregateLogit = CGlobalVariables.Singleton.LicenseManager.IsAcaHbLicensed;
					break;
				case EAnalysisSettings.Enum.CBC_COUNTS:
				case EAnalysisSettings.Enum.CBC_LOGIT:
				case EAnalysisSettings.Enum.CBC_INTERACTION_SEARCH:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed;
					licenseAllowsMonotonicOrAggregateLogit = true;
					isAlwaysAllowedInDemo = true;
					break;
				case EAnalysisSettings.Enum.CBC_LATENTCLASS:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed;
					licenseAllowsMonotonicOrAggregateLogit = CGlobalVariables.Singleton.LicenseManager.IsCbcLcLicensed;
					isAlwaysAllowedInDemo = true;
					break;
				case EAnalysisSettings.Enum.CBC_HB:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsCbcLicensed;
					licenseAllowsMonotonicOrAggregateLogit = CGlobalVariables.Singleton.LicenseManager.IsCbcHbLicensed;
					isAlwaysAllowedInDemo = true;
					break;
				case EAnalysisSettings.Enum.MAXDIFF_HB:
				case EAnalysisSettings.Enum.MAXDIFF_COUNTS:
				case EAnalysisSettings.Enum.MAXDIFF_LOGIT:
				case EAnalysisSettings.Enum.MAXDIFF_LATENTCLASS:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsMaxDiffLicensed;
					licenseAllowsMonotonicOrAggregateLogit = true;
					isAlwaysAllowedInDemo = true;
					break;
				case EAnalysisSettings.Enum.ACBC_HB:
				case EAnalysisSettings.Enum.ACBC_MONOREG:
				case EAnalysisSettings.Enum.ACBC_NONE_THRESHOLD:
				case EAnalysisSettings.Enum.ACBC_COUNTS_REPORT:
				case EAnalysisSettings.Enum.ACBC_INTERACTION_SEARCH:
					isLicensed = CGlobalVariables.Singleton.LicenseManager.IsAcbcLicensed;
					licenseAllowsMonotonicOrAggregateLogit = true;
					isAlwaysAllowedInDemo = true;
					break;
			}

			bool isDemoSample = false;

			// If it is a demo, tell the user that only limited data will ne used.
			if (!isLicensed)
			{
				// Called only when the product is not licensed; for licensed users isDemoSample
				// stays false.
				CheckForSample(enumSettingsUI, out isDemoSample);
				// Unlicensed analyses that are neither a demo sample nor always allowed in demo
				// are refused.
				if ((!isDemoSample) && (!isAlwaysAllowedInDemo))
				{
					throw new Exception(string.Format(GlobalStrings.STR_FEATURE_NOT_ALLOWED_IN_DEMO, GetAnalysisCaption(enumSettingsUI)));
				}
				else if ((!isDemoSample) && (lDataRecords > 5))
				{
					// Only informs the user and does not stop; with 12 records the message reports
					// 12 and says only 5 will be used.
					MessageBox.Show(this, String.Format("The number of current respondent data records ({0}) is greater than the number a demo study permits ({1}).  Only {1} data records will be used for {2}.", lDataRecords, 5, GetAnalysisCaption(enumSettingsUI)), GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}

			// Also applies when licensed. For example, a licensed CBC user without the HB add-on
			// is refused CBC_HB unless the study is a demo sample.
			if (!licenseAllowsMonotonicOrAggregateLogit && !isDemoSample)
			{
				throw new Exception("This feature (" + GetAnalysisCaption(enumSettingsUI) + ") is not available because a license does not exist.  Please enter the license, or contact Valletec Software to purchase a license.");
			}
		}
		#endregion // private helpers
	}
}
