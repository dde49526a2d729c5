/*
 * Holds the menu click handlers of the study window for composing, fielding and file handling, all
 * working on the open study held in CGlobalVariables.Singleton. Most handlers follow one pattern:
 * copy or clone part of the study into a modal dialog owned by the main application form, copy the
 * result back, then write the whole study to its current filename with a new CStudyFile. Handlers
 * that upload, package or generate data first run StudyVerify and, if it reports errors or
 * warnings, let ShowVerifyForm decide whether to go on. The upload handlers set a global authoring
 * symbol table for their whole run and clear it in finally. The rename and save-as handlers build
 * every study file path from the study path, the study name and each exercise's design file
 * suffix, walking the CBC, CVA and MaxDiff managers in that order.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;

using Microsoft.Win32;

using BRASATEC.ZaldeVia.Data;
using CoCBCHBEngineLib;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
	using Application = System.Windows.Forms.Application;
	public partial class frmStudy : System.Windows.Forms.Form, IEventListener, IRecentlyUsedMenu
	{
        /// <summary>
        /// Opens the global settings dialog on clones of the study's format and server settings, so
        /// edits stay inside the dialog until OK; only then are they assigned back and the study
        /// file saved. Cancel leaves the study untouched.
        /// </summary>
        public void mnuComposeSurveySettings_Click(object sender, System.EventArgs eventArgs)
        {
            // The user styles folder comes from form settings with "" as the default, so an unset
            // value simply means no user styles.
            string stylesLibraryFolder = CGlobalVariables.Singleton.FormSettings.GetSetting("BRASATEC_Web_Settings.StylesLibraryFolder", "");
            string systemFolder = CGlobalVariables.Singleton.ApplicationPath + @"\Styles";

            // A missing bundled Styles folder is handed to the dialog as "" rather than as a path
            // that does not exist.
            if(System.IO.Directory.Exists(systemFolder) == false)
            {
                systemFolder = "";
            }

            // Only a folder that is set but missing triggers the message; an unset one ("") is
            // skipped silently. Both cases end with "" passed on as the user styles folder.
            if((stylesLibraryFolder != "") && (System.IO.Directory.Exists(stylesLibraryFolder) == false))
            {
                System.Windows.Forms.MessageBox.Show("The specified styles library folder does not exist.  Styles will not be available.  Please specify the correct location of the styles library by choosing \"BRASATEC Web Settings...\" from the \"File\" menu.", "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                stylesLibraryFolder = "";
            }

            // Runs on every open, before the dialog is created.
            CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();

            GlobalSettingsForm globalSettingsForm = new GlobalSettingsForm();

            // Clone is used for both settings objects, so the study keeps its own copies while the
            // dialog works on separate ones.
            globalSettingsForm.FormatSettings = CGlobalVariables.Singleton.Study.FormatSettings.Clone();
            globalSettingsForm.SystemStylesFolder = systemFolder;
            globalSettingsForm.UserStylesFolder = stylesLibraryFolder;
            globalSettingsForm.ServerSettings = CGlobalVariables.Singleton.Study.ServerSettings.Clone();

            // Modal and owned by the main application form; DialogResult is read once the dialog
            // closes.
            globalSettingsForm.ShowDialog(CGlobalVariables.Singleton.FrmApp);

            if(globalSettingsForm.DialogResult == DialogResult.OK)
            {
                CGlobalVariables.Singleton.Study.FormatSettings = globalSettingsForm.FormatSettings;
                CGlobalVariables.Singleton.Study.ServerSettings = globalSettingsForm.ServerSettings;

                // Save writes the whole study to its current filename, so the accepted settings
                // are stored on disk right away.
                CStudyFile studyFile = new CStudyFile();
                studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            }

            globalSettingsForm.Dispose();
        }

        /// <summary>
        /// Checks the study and shows the results. When StudyVerify returns false nothing is shown.
        /// Otherwise the design file check is added to the results, and the verify form opens with
        /// both flags false and no prompt texts.
        /// </summary>
        public void mnuComposeVerify_Click(object sender, System.EventArgs eventArgs)
        {
            CVerifyResultCollection verifyResults;

            // StudyVerify fills verifyResults through the out parameter and reports through its
            // return value whether the results should be shown.
            if(CGlobalVariables.Singleton.Study.StudyVerify(out verifyResults) == true)
            {
                GlobalMethods.CheckDesignFileExists(verifyResults);
                CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResults, false, false, null, null);
            }
        }
        
        /// <summary>
        /// Hands the live Study object to the questionnaire writer rather than a clone, so changes
        /// made there apply directly. Once the dialog closes, however it closes, the menu state,
        /// tree view and authoring variables are refreshed. This handler does not save the study
        /// file.
        /// </summary>
        public void mnuComposeWriteQuestionnaire_Click(object sender, System.EventArgs eventArgs)
        {
            frmWriteQuest writeQuestionnaire = new frmWriteQuest();

            writeQuestionnaire.Study = CGlobalVariables.Singleton.Study;

            writeQuestionnaire.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            UpdateMenuStatus();
            CGlobalVariables.Singleton.Study.UpdateTreeView();
            CGlobalVariables.Singleton.LanguageAuthoringVariables.RefreshVariables();
            writeQuestionnaire.Dispose();
        }

        /// <summary>
        /// Differs from the other data-management menu entries only in the second argument it
        /// passes to OpenDataManagementDialog.
        /// </summary>
        public void mnuFieldAccumulateCapiData_Click(object sender, System.EventArgs eventArgs)
        {
            OpenDataManagementDialog(0, 1);
        }
        
        /// <summary>
        /// Same dialog as the other data-management entries, opened with 3 as the second argument.
        /// </summary>
        public void mnuFieldAccumulatePnpData_Click(object sender, System.EventArgs eventArgs)
        {
            OpenDataManagementDialog(0, 3);
        }
     
        /// <summary>
        /// Lets the user edit the admin module URL. Cancel returns before anything changes. OK
        /// stores the URL, saves the study file and then logs in with the admin user name and
        /// modify password from the study's server settings.
        /// </summary>
        public void mnuFieldAdminModule_Click(object sender, System.EventArgs eventArgs)
        {
            using(AdminModuleForm dlgAdminModule = new AdminModuleForm())
            {
                dlgAdminModule.URL = CGlobalVariables.Singleton.Study.DownloadData.AdminModuleURL;
                
                if(dlgAdminModule.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                CGlobalVariables.Singleton.Study.DownloadData.AdminModuleURL = dlgAdminModule.URL;

                // The study file is saved before the login call, so the new URL is on disk
                // whatever the login does.
                CStudyFile studyFile = new CStudyFile();
                studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
                GlobalMethods.AutoAdminModuleLogin(this, dlgAdminModule.URL, CGlobalVariables.Singleton.Study.ServerSettings.AdminUserName, CGlobalVariables.Singleton.Study.ServerSettings.AdminModifyPassword);
            }
        }

        /// <summary>
        /// Opens the data-management dialog with both arguments 0.
        /// </summary>
        void mnuGetData_Click(object sender, System.EventArgs e)
        {
            OpenDataManagementDialog(0, 0);
        }
        
        /// <summary>
        /// Writes a CSV file that holds only a header row: "sys_RespNum" followed by every column
        /// name that each exercise reports, in the order CBC, CVA, MaxDiff. For example, one CBC
        /// exercise naming A and B plus one MaxDiff exercise naming C gives "sys_RespNum,A,B,C". No
        /// data rows are written.
        /// </summary>
        public void mnuFieldCreateAccumulatedDataTemplateFile_Click(object sender, System.EventArgs eventArgs)
        {
            try
            {
                // Starts the save dialog in the study's "Paper-and-Pencil" subfolder when it
                // exists, and in the study folder otherwise.
                string pnpPath = System.IO.Path.Combine(CGlobalVariables.Singleton.Study.Path, "Paper-and-Pencil");

                if(System.IO.Directory.Exists(pnpPath) == false)
                {
                    pnpPath = CGlobalVariables.Singleton.Study.Path;
                }

                System.Windows.Forms.SaveFileDialog fileDlg = new System.Windows.Forms.SaveFileDialog();
                fileDlg.FileName = "Accumulated Data.csv";
                fileDlg.InitialDirectory = pnpPath;
                fileDlg.Title = "Create Accumulated Data Template File";
                fileDlg.Filter = FileFilters.STR_FILE_FILTER_CSV;
                // The built-in overwrite prompt is turned off because the handler asks for itself
                // below, which lets it also reject read-only files and delete the old file first.
                fileDlg.OverwritePrompt = false;

                // The using block disposes the dialog on every exit path, including the early
                // returns for Cancel and No.
                using(fileDlg)
                {
                    if(fileDlg.ShowDialog(this) == DialogResult.Cancel)
                    {
                        return;
                    }

                    // Remembers the chosen folder as the current directory.
                    GlobalMethods.SaveCurDirFromPath(System.IO.Path.GetDirectoryName(fileDlg.FileName));
                    
                    // For an existing file: No keeps it and returns, a read-only file throws into
                    // the catch below where the message is shown, and anything else is deleted
                    // before the new file is written.
                    if(System.IO.File.Exists(fileDlg.FileName))
                    {
                        if(MessageBox.Show("The following file already exists on your computer:\n\n" + fileDlg.FileName + "\n\nWould you like to overwrite this file?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                        {
                            return;
                        }
                        
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(fileDlg.FileName);
                        
                        if(fileInfo.IsReadOnly == true)
                        {
                            throw new Exception("The following file is currently a read-only file:\n\n" + fileDlg.FileName + "\n\nPlease make the file writable, or choose another file.");
                        }
                        
                        fileInfo.Delete();
                    }

                    // Opened with append false, so the file is created fresh and its content
                    // replaced.
                    using(StreamWriter textWriter = new StreamWriter(fileDlg.FileName, false))
                    {
                        //Set a wait cursor
                        Cursor = System.Windows.Forms.Cursors.WaitCursor;
                        //Add RECORD_ID
                        textWriter.Write("sys_RespNum");
                        
                        //Loop through every CBC-family exercise
                        for(int index = 0; index < CGlobalVariables.Singleton.Study.CBCManager.Count; index++)
                        {
                            // A new accumulator is made for each exercise; NamesInAccumulateFile
                            // is reached through the IProvidePnpData interface and lists that
                            // exercise's columns.
                            CAccumulateCbcPnpData cbcData = new CAccumulateCbcPnpData();
                            
                            //Set the exercise for this instance
                            cbcData.Exercise = CGlobalVariables.Singleton.Study.CBCManager.GetExercise(index);
                            
                            //Loop through all the names in the accumulate file and write out the results
                            foreach(string name in ((IProvidePnpData)cbcData).NamesInAccumulateFile())
                            {
                                // A comma goes before each name, and sys_RespNum is already
                                // written, so no leading or trailing comma appears.
                                textWriter.Write("," + name);
                            }
                        }

                        //Loop through every CVA exercise
                        for(int index = 0; index < CGlobalVariables.Singleton.Study.CVAManager.Count; index++)
                        {
                            CAccumulateCvaPnpData cvaData = new CAccumulateCvaPnpData();
                            
                            //Set the exercise for this instance
                            cvaData.Exercise = CGlobalVariables.Singleton.Study.CVAManager.GetExercise(index);
                            
                            //Loop through all the names in the accumulate file and write out the results
                            foreach(string name in ((IProvidePnpData)cvaData).NamesInAccumulateFile())
                            {
                                textWriter.Write("," + name);
                            }
                        }

                        for(int i=0; i < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; i++)
                        {
                            // Same pattern as the CBC and CVA loops, for MaxDiff exercises.
                            CAccumulateMaxDiffPnpData maxDiffData = new CAccumulateMaxDiffPnpData();

                            //Set the exercise for this instance
                            maxDiffData.Exercise = CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(i);
                            
                            //Loop through all the names in the accumulate file and write out the results
                            foreach(string name in ((IProvidePnpData)maxDiffData).NamesInAccumulateFile())
                            {
                                textWriter.Write("," + name);
                            }
                        }
                        
                        // Ends the single header line. If the study has no exercises the file
                        // holds only "sys_RespNum".
                        textWriter.WriteLine();
                        //Set the cursor back to default
                        Cursor = System.Windows.Forms.Cursors.Default;
                    }

                    //Prompt the user about where the file was written, and offer to open it
                    if(MessageBox.Show("The accumulated data template file was successfully created in the following location:\n\n" + fileDlg.FileName + "\n\nWould you like to open the file now?", Application.ProductName, MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // ShellExecute returns error text, and an empty string means the file
                        // opened.
                        string error = GlobalMethods.ShellExecute("Open", fileDlg.FileName, ProcessWindowStyle.Normal, "", "");
                        
                        if(error.Length > 0)
                        {
                            MessageBox.Show(string.Format(GlobalStrings.STR_SHELL_EXEC_FAILED, fileDlg.FileName, error), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                //Set the cursor back to default
                this.Cursor = System.Windows.Forms.Cursors.Default;
                // Catches read-only rejections and I/O failures alike. The cursor is reset first
                // because the exception may come while the wait cursor is showing.
                MessageBox.Show("The following error occurred while creating the accumulated data template file:\n\n" + exc.Message, Application.ProductName);
            }
        }

        /// <summary>
        /// Generates interviews for every exercise, family by family (CBC, CVA, then MaxDiff).
        /// progressBarMax is the total exercise count and the counter goes up before each call, so
        /// each generator gets its 1-based position: with 2 CBC, 1 CVA and 0 MaxDiff exercises the
        /// calls receive 1/3, 2/3 and 3/3. Once a generator returns false, the next exercise asks
        /// ContinuePnp first, and a refusal skips every remaining exercise in all families.
        /// </summary>
        public void mnuFieldCreatePnpInterviews_Click(object sender, System.EventArgs eventArgs)
        {
            int progressBarCounter = 0;
            int progressBarMax = CGlobalVariables.Singleton.Study.CBCManager.Count +
                                 CGlobalVariables.Singleton.Study.CVAManager.Count +
                                 CGlobalVariables.Singleton.Study.MaxDiffManager.Count;
            // Starts true so the first exercise never triggers the continue prompt.
            bool exercisesGenerated = true;
            bool continuePnp = true;

            for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.CBCManager.Count; exerciseIndex++)
            {
                ++progressBarCounter;
                                
                // Short-circuit: ContinuePnp is called only when the previous exercise's
                // generation returned false.
                if(exercisesGenerated == false && (ContinuePnp() == false))
                {
                    continuePnp = false;
                    break;
                }

                // Whatever the generator returns becomes the flag tested before the next exercise,
                // even when that exercise belongs to the next family.
                exercisesGenerated = CreateCbcPnpInterviews(CGlobalVariables.Singleton.Study.CBCManager.GetExercise(exerciseIndex), progressBarCounter, progressBarMax);

            }

            // continuePnp stays true unless the user declined, so a refusal in an earlier family
            // skips the later ones entirely.
            if(continuePnp == true)
            {
                for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.CVAManager.Count; exerciseIndex++)
                {
                    ++progressBarCounter;
                                
                    if(exercisesGenerated == false && (ContinuePnp() == false))
                    {
                        continuePnp = false;
                        break;
                    }

                    exercisesGenerated = CreateCvaPnpInterviews(CGlobalVariables.Singleton.Study.CVAManager.GetExercise(exerciseIndex), progressBarCounter, progressBarMax);
                }
            }

            // Same gate for MaxDiff: it runs only if no earlier prompt was declined.
            if(continuePnp == true)
            {
                for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; exerciseIndex++)
                {
                    ++progressBarCounter;
                                
                    if(exercisesGenerated == false && (ContinuePnp() == false))
                    {
                        continuePnp = false;
                        break;
                    }

                    exercisesGenerated = CreateMaxDiffPnpInterviews(CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(exerciseIndex), progressBarCounter, progressBarMax);
                }
            }

            // Runs after every path through the loops, including an early stop or a study with no
            // exercises.
            GlobalMethods.CreateRecoveryBackup();
        }

        /// <summary>
        /// Builds a CAPI package after two checks: the study must pass verification, or the user
        /// must accept its warnings; and each ACA exercise using group-means importances must be
        /// confirmed. Any No stops before the package dialog opens. Exceptions are caught and shown
        /// as warnings.
        /// </summary>
        public void mnuFieldMakeCAPI_Click(object sender, System.EventArgs eventArgs)
        {
            try
            {
                CVerifyResultCollection verifyResults;

                // A false return ends the handler with no message here.
                if(CGlobalVariables.Singleton.Study.StudyVerify(out verifyResults) == false)
                {
                    return;
                }

                GlobalMethods.CheckDesignFileExists(verifyResults);
                // With zero errors and zero warnings the verify form is not shown and the handler
                // goes straight on.
                if(verifyResults.ErrorCount > 0 || verifyResults.WarningCount > 0)
                {
                   // Anything other than Yes stops. The verify form gets two message texts, one
                   // asking to continue past warnings and one refusing because of errors. Here
                   // both flags are true, while the upload and generate handlers pass false, true.
                   if(DialogResult.Yes != CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResults, true, true, "There are warnings in the questionnaire.  Are you sure you want to continue?", "Unable to make CAPI due to errors in the questionnaire.  Please fix the errors and try again."))
                   {
                       return;
                   }
                }

                CACAManager acaManager = CGlobalVariables.Singleton.Study.ACAManager;

                for(int i=0; i < acaManager.Count; i++)
                {
                    // Only exercises with UseDefaultImportances false and GROUP_MEANS as
                    // importances source are warned about. Each such exercise gets its own prompt,
                    // and No on any of them aborts.
                    if(acaManager[i].UseDefaultImportances == false && acaManager[i].ImportancesSource == EAcaImportancesSource.Enum.GROUP_MEANS)
                    {
                        // The message shows that exercise's current ImpGroupMeansPrelimResps
                        // value.
                        if(MessageBox.Show("Exercise '" + acaManager[i].Name + "' Warning: When using Group Means for Prior Importances, it is important to have an adequate number of respondents on each CAPI station for the Importance Seeding algorithm to work properly.  The \"Number of Preliminary Respondents before Using Group Means\" is currently set to " + acaManager[i].ImpGroupMeansPrelimResps + ".\n\nAre you sure you want to continue?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
                        {
                            return;
                        }
                    }
                }

                // The dialog's result is not read, and the study is not saved afterwards.
                using(CreateCAPIPackageForm dlgCAPI = new CreateCAPIPackageForm())
                {
                    dlgCAPI.ShowDialog(CGlobalVariables.Singleton.FrmApp);
                }

            }
            catch(System.Exception exc)
            {
                MessageBox.Show(exc.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Prepares a folder of survey files for manual upload. A fresh AUTHORING symbol table is
        /// active for the whole run, and the finally block sets it back to null on every exit,
        /// including the early returns. This handler has no catch, so exceptions pass to the caller
        /// once finally has run.
        /// </summary>
        public void mnuFieldManualUpload_Click(object sender, System.EventArgs eventArgs)
        {
            try
            {
                // Set before StudyVerify, so verification runs with the authoring symbol table in
                // place.
                CSymbolTables.ActiveSymbolTable = new CSymbolTables(CSymbolTables.SymbolTypes.AUTHORING);

                CVerifyResultCollection verifyResults;

                if(CGlobalVariables.Singleton.Study.StudyVerify(out verifyResults) == false)
                {
                    return;
                }

                GlobalMethods.CheckDesignFileExists(verifyResults);

                if(verifyResults.ErrorCount > 0 || verifyResults.WarningCount > 0)
                {
                    if(DialogResult.Yes != CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResults, false, true, "There are warnings in the questionnaire.  Are you sure you want to continue?", "Unable to Upload Survey Files due to errors in the questionnaire.  Please fix the errors and try again."))
                    {
                        return;
                    }
                }

                // Data settings are reloaded before they are cloned, so the dialog starts from the
                // stored values.
                CGlobalVariables.Singleton.DataSettings.Load();

                DialogResult retVal;

                using(WebUploadForm dlgUpload = new WebUploadForm())
                {
                    dlgUpload.ServerSettings = CGlobalVariables.Singleton.Study.ServerSettings.Clone();
                    dlgUpload.DataSettings = CGlobalVariables.Singleton.DataSettings.Clone();
                    // ManualUpload is set only here; the direct upload handler leaves it unset.
                    dlgUpload.ManualUpload = true;
                    retVal = dlgUpload.ShowDialog(CGlobalVariables.Singleton.FrmApp);
                    // The dialog's server and data settings are copied back and saved whatever
                    // button closed it; only retVal, checked below, controls folder creation. The
                    // study file is also saved in both cases.
                    CGlobalVariables.Singleton.Study.ServerSettings = dlgUpload.ServerSettings;
                    CGlobalVariables.Singleton.DataSettings = dlgUpload.DataSettings;
                    CGlobalVariables.Singleton.DataSettings.Save();
                    dlgUpload.Dispose();
                }

                CStudyFile studyFile = new CStudyFile();
                studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);

                // Only OK goes on to build the upload folder.
                if(retVal == DialogResult.OK)
                {
                    // The folder is "Web Upload" inside the study folder.
                    string webUploadFolder = CGlobalVariables.Singleton.Study.Path + @"\Web Upload";
                    // This template and the message strings passed with it carry a {0} slot; the
                    // last one is the title.
                    string error = "Prepare for Manual Upload failed." + Environment.NewLine + "{0}";
                    // The remote account passed is the one whose Name equals the study's
                    // SelfHostSelectedAccount.
                    GlobalMethods.CreateWebUploadFolder(webUploadFolder,
                                                        CGlobalVariables.Singleton.DataSettings.RemoteAccounts.Find(a => a.Name == CGlobalVariables.Singleton.Study.ServerSettings.SelfHostSelectedAccount),
                                                        "The web upload folder\n\n{0}\n\nalready exists. Would you like to overwrite it?\r\n(All files in this folder and its subfolders will be deleted.)",
                                                        "The web upload folder\n\n{0}\n\nhas been created.\n\nNOTE: It is essential that after manually uploading your files you log into the Admin Module and click on \"Apply Changes\".",
                                                        "Prepare for Manual Upload has been canceled.",
                                                        error,
                                                        "Prepare for Manual Upload");
                                                        
                }
            }
            finally
            {
                CSymbolTables.ActiveSymbolTable = null;
            }
        }


        /// <summary>
        /// Runs the same verification and symbol-table handling as manual upload, but leaves
        /// ManualUpload unset and builds no folder. Unlike manual upload, exceptions are caught
        /// here and shown as an "Upload Data failed" warning.
        /// </summary>
        public void mnuFieldUploadSurvey_Click(object sender, System.EventArgs eventArgs)
        {
            // Stays null until it is captured after verification; the catch restores whatever
            // value it holds.
            System.Windows.Forms.Cursor cursor = null;

            try
            {
                CSymbolTables.ActiveSymbolTable = new CSymbolTables(CSymbolTables.SymbolTypes.AUTHORING);

                CVerifyResultCollection verifyResults;

                if(CGlobalVariables.Singleton.Study.StudyVerify(out verifyResults) == false)
                {
                    return;
                }

                GlobalMethods.CheckDesignFileExists(verifyResults);

                if(verifyResults.ErrorCount > 0 || verifyResults.WarningCount > 0)
                {
                   if(DialogResult.Yes != CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResults, false, true, "There are warnings in the questionnaire.  Are you sure you want to continue?", "Unable to Upload Survey Files due to errors in the questionnaire.  Please fix the errors and try again."))
                   {
                       return;
                   }
                }

                // The cursor is captured after verification, just before the upload dialog opens.
                cursor = System.Windows.Forms.Cursor.Current;

                CGlobalVariables.Singleton.DataSettings.Load();
                    
                using(WebUploadForm dlgUpload = new WebUploadForm())
                {
                    dlgUpload.ServerSettings = CGlobalVariables.Singleton.Study.ServerSettings.Clone();
                    dlgUpload.DataSettings = CGlobalVariables.Singleton.DataSettings.Clone();
                    // The dialog's result is ignored; server and data settings are copied back and
                    // saved, and the study file written, however it closes.
                    dlgUpload.ShowDialog(CGlobalVariables.Singleton.FrmApp);
                    CGlobalVariables.Singleton.Study.ServerSettings = dlgUpload.ServerSettings;
                    CGlobalVariables.Singleton.DataSettings = dlgUpload.DataSettings;
                    CGlobalVariables.Singleton.DataSettings.Save();
                    dlgUpload.Dispose();
                }

                CStudyFile studyFile = new CStudyFile();
                studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            }
            catch(System.Exception e)
            {
                //Reset the cursor back to its original state
                System.Windows.Forms.Cursor.Current = cursor;

                MessageBox.Show("Upload Data failed.\n\n" + e.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Reset on every exit, including the early returns after a failed check.
                CSymbolTables.ActiveSymbolTable = null;
            }
        }

        /// <summary>
        /// Checks the study like the upload handlers, then opens the data generator in remote mode
        /// on the study's live DataGeneratorSettings (no clone). The settings are assigned back and
        /// the study saved whatever the dialog returns.
        /// </summary>
        void mnuFieldGenerateData_Click(object sender, System.EventArgs e)
        {
            CVerifyResultCollection verifyResults;

            if(CGlobalVariables.Singleton.Study.StudyVerify(out verifyResults) == false)
            {
                return;
            }

            GlobalMethods.CheckDesignFileExists(verifyResults);

            // With neither errors nor warnings the verify form is skipped.
            if(verifyResults.ErrorCount > 0 || verifyResults.WarningCount > 0)
            {
                if(DialogResult.Yes != CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResults, false, true, "There are warnings in the questionnaire.  Are you sure you want to continue?", "Unable to generate data due to errors in the questionnaire.  Please fix the errors and try again."))
                {
                    return;
                }
            }

            DataGeneratorForm dataGeneratorForm = new DataGeneratorForm();

            // Remote is set before Settings and before the dialog opens.
            dataGeneratorForm.Remote = true;
            dataGeneratorForm.Settings = CGlobalVariables.Singleton.Study.DataGeneratorSettings;
            dataGeneratorForm.ShowDialog(this);
            CGlobalVariables.Singleton.Study.DataGeneratorSettings = dataGeneratorForm.Settings;
            CStudyFile studyFile = new CStudyFile();
            studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            dataGeneratorForm.Dispose();


        }
        
        /// <summary>
        /// Closes only this study window; Exit below closes the main application form instead.
        /// </summary>
        public void mnuFileCloseStudy_Click(object sender, System.EventArgs eventArgs)
        {
            this.Close();
        }

        public void mnuFileExit_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.Close();
        }

        /// <summary>
        /// The print dialog receives the live Study object.
        /// </summary>
        public void mnuFilePrintStudy_Click(object sender, System.EventArgs eventArgs)
        {
            dlgPrintStudy dlgPrintStudy = new dlgPrintStudy();    
            
            dlgPrintStudy.Study = CGlobalVariables.Singleton.Study; 
            dlgPrintStudy.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            dlgPrintStudy.Dispose();
        }
        
        /// <summary>
        /// Each recent-file item passes its sender and arguments to the main application form's
        /// handler with the same number, so the recent-file logic lives in that form.
        /// </summary>
        public void mnuFileRecent1_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent1_Click(sender, eventArgs);

        }
        
        public void mnuFileRecent2_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent2_Click(sender, eventArgs);

        }

        public void mnuFileRecent3_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent3_Click(sender, eventArgs);

        }
        
        public void mnuFileRecent4_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent4_Click(sender, eventArgs);

        }
        
        public void mnuFileRecent5_Click(object sender, System.EventArgs eventArgs)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent5_Click(sender, eventArgs);

        }

        /// <summary>
        /// Items 6 to 10 forward the same way as 1 to 5.
        /// </summary>
        void mnuFileRecent6_Click(object sender, System.EventArgs e)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent6_Click(sender, e);
        }
	
        void mnuFileRecent7_Click(object sender, System.EventArgs e)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent7_Click(sender, e);
        }
	
        void mnuFileRecent8_Click(object sender, System.EventArgs e)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent8_Click(sender, e);
        }
	
        void mnuFileRecent9_Click(object sender, System.EventArgs e)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent9_Click(sender, e);
        }
	
        void mnuFileRecent10_Click(object sender, System.EventArgs e)
        {
            CGlobalVariables.Singleton.FrmApp.mnuFileRecent10_Click(sender, e);
        }

        /// <summary>
        /// Renames the study by renaming each of its files that exists from the old name to the new
        /// one. After each successful rename the new file is copied into a temp folder under its
        /// old name, and its new path is recorded in oldFilenames. If anything throws, the catch
        /// copies the temp files back into the study folder and deletes the recorded new-named
        /// files. The study name changes only after every file step has succeeded.
        /// </summary>
        public void mnuFileRenameStudy_Click(object sender, System.EventArgs eventArgs)
        {
            StringCollection oldFilenames = null;
            string curDir = "";
            string destDir = "";
            string tempDir = "";

            try
            {
                using(frmRenameStudy renameStudyForm = new frmRenameStudy())
                {
                    renameStudyForm.StudyName = CGlobalVariables.Singleton.Study.Name;
                    
                    if(renameStudyForm.ShowDialog(CGlobalVariables.Singleton.FrmApp) == DialogResult.OK)
                    {
                        string oldName = CGlobalVariables.Singleton.Study.Name;
                        string newName = renameStudyForm.StudyName;
                        
                        // An unchanged name does nothing, and tempDir stays "".
                        if(oldName != newName)
                        {
                            oldFilenames = new StringCollection();
                            
                            tempDir = GlobalMethods.GetTempFolder();
                            // Both folder strings end in a backslash so file names can be appended
                            // directly; the trailing backslash is stripped again before the folder
                            // is deleted.
                            tempDir += "\\";
                            destDir = CGlobalVariables.Singleton.Study.Path + "\\";

                            // Try renaming .brasatec file.
                            string oldFilename = CGlobalVariables.Singleton.Study.Filename;
                            string newFilename = destDir + newName + ".brasatec";

                            // RenameFile returns whether the rename happened, and only successful
                            // renames are recorded and copied. With old name "Alpha" and new name
                            // "Beta", Alpha.brasatec becomes Beta.brasatec and a copy is kept as
                            // Alpha.brasatec in the temp folder.
                            if(GlobalMethods.RenameFile(oldFilename, newFilename))
                            {
                                oldFilenames.Add(newFilename);

                                System.IO.FileInfo fi = new System.IO.FileInfo(newFilename);
                                fi.CopyTo(tempDir + oldName + ".brasatec", true);
                            }

                            // Built from Study.Name, which still holds the old name at this point
                            // because the name is changed only further down.
                            oldFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv";
                            
                            if(System.IO.File.Exists(oldFilename))
                            {
                                newFilename = destDir + newName + "_pwds.csv";
                                
                                if(GlobalMethods.RenameFile(oldFilename, newFilename))
                                {
                                    oldFilenames.Add(newFilename);

                                    System.IO.FileInfo fi = new System.IO.FileInfo(newFilename);
                                    fi.CopyTo(tempDir + oldName + "_pwds.csv", true);
                                }
                            }

                            // Design files are named study name plus each exercise's
                            // DesignFileNameSuffix. Here newFilename holds just the file name, and
                            // destDir is added at each use.
                            for(int index = 0; index < CGlobalVariables.Singleton.Study.CBCManager.Count; index++)
                            {
                                oldFilename = destDir + oldName + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(index).DesignFileNameSuffix;
                                // Unlike the .brasatec and _pwds.csv steps, no existence check
                                // comes first; a design file is handled only if RenameFile reports
                                // that it renamed it.
                                newFilename = newName + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(index).DesignFileNameSuffix;
                                
                                if(GlobalMethods.RenameFile(oldFilename, destDir + newFilename))
                                {
                                    oldFilenames.Add(destDir + newFilename);

                                    System.IO.FileInfo fi = new System.IO.FileInfo(destDir + newFilename);
                                    fi.CopyTo(tempDir + oldName + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(index).DesignFileNameSuffix, true);
                                }
                            }

                            for(int index = 0; index < CGlobalVariables.Singleton.Study.CVAManager.Count; index++)
                            {
                                oldFilename = destDir + oldName + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(index).DesignFileNameSuffix;
                                newFilename = newName + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(index).DesignFileNameSuffix;
                                
                                if(GlobalMethods.RenameFile(oldFilename, destDir + newFilename))
                                {
                                    oldFilenames.Add(destDir + newFilename);

                                    System.IO.FileInfo fi = new System.IO.FileInfo(destDir + newFilename);
                                    fi.CopyTo(tempDir + oldName + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(index).DesignFileNameSuffix, true);
                                }
                            }

                            for(int index = 0; index < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; index++)
                            {
                                oldFilename = destDir + oldName + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(index).DesignFileNameSuffix;
                                newFilename = newName + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(index).DesignFileNameSuffix;
                                
                                if(GlobalMethods.RenameFile(oldFilename, destDir + newFilename))
                                {
                                    oldFilenames.Add(destDir + newFilename);

                                    System.IO.FileInfo fi = new System.IO.FileInfo(destDir + newFilename);
                                    fi.CopyTo(tempDir + oldName + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(index).DesignFileNameSuffix, true);
                                }
                            }

                            // Try renaming .db3 file.
                            oldFilename = RespondentsDataTable.GetDataTableFileName();
                            
                            if(System.IO.File.Exists(oldFilename))
                            {
                                newFilename = destDir + newName + "_data.db3";

                                if(GlobalMethods.RenameFile(oldFilename, newFilename))
                                {
                                    oldFilenames.Add(newFilename);
                                    System.IO.FileInfo fi = new System.IO.FileInfo(newFilename);
                                    // The temp copy keeps the data file's original file name, so a
                                    // rollback restores that exact name.
                                    fi.CopyTo(tempDir + System.IO.Path.GetFileName(oldFilename), true);
                                }
                            }

                            // Changing the name last means a failure in any file step leaves the
                            // study under its old name.
                            CGlobalVariables.Singleton.Study.Name = newName;

                            // Stores the study path and new name as the last study opened.
                            CGlobalVariables.Singleton.Study.SaveLastStudyPathAndName(CGlobalVariables.Singleton.Study.Path, newName);

                            oldFilename = destDir + oldName + ".brasatec";
                            // The recent-files entry is moved from the old .brasatec path to the
                            // new one.
                            CGlobalVariables.Singleton.RecentlyUsedMenuManager.RenameRecentFile(oldFilename, destDir + newName + ".brasatec");

                        }
                    }
                }

            }
            catch(System.Exception e)
            {
                MessageBox.Show(e.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);

                // A non-empty tempDir means the rename got past the unchanged-name check, so there
                // may be files to restore.
                if(tempDir != "")
                {
                    // Drops the trailing backslash added when tempDir was built.
                    tempDir = tempDir.Substring(0, tempDir.Length -1);

                    if(System.IO.Directory.Exists(tempDir))
                    {
                        System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(tempDir);
                        foreach(System.IO.FileInfo sourceFile in di.GetFiles())
                        {
                            // Copies each saved old-named file back into the study folder,
                            // overwriting anything there.
                            sourceFile.CopyTo(System.IO.Path.Combine(destDir, sourceFile.Name), true);
                        }

                        System.IO.Directory.Delete(tempDir, false);

                        // Removes the new-named files recorded during the rename.
                        foreach(string filename in oldFilenames)
                        {
                            System.IO.File.Delete(filename);

                        }
                    }
                }
            }

            // Final cleanup deletes the temp folder and its contents. The empty catch ignores any
            // failure here, including when tempDir was never set.
            try
            {
                tempDir = tempDir.Substring(0, tempDir.Length -1);
                System.IO.Directory.Delete(tempDir, true);
            }
                // Just swallow the exception
            catch{}
        }

        /// <summary>
        /// Copies the study's files under a new name and path chosen in the new-study dialog, then
        /// opens the copy. The starting path offered is the study's parent folder when the folder's
        /// last segment matches the study name, ignoring case.
        /// </summary>
        public void mnuFileSaveAs_Click(object sender, System.EventArgs eventArgs)
        {
            try
            {
                string studyPath = CGlobalVariables.Singleton.Study.Path;
                // Index is the position just after the last backslash or directory separator, or 0
                // when there is none.
                int index = (studyPath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }) + 1);

                if(index == studyPath.Length)
                {
                    index = (studyPath.LastIndexOfAny(new[] { '\\', Path.DirectorySeparatorChar }, index - 1) + 1);
                }
            
                // Example: path "C:\Studies\Alpha" with name "alpha" gives index 11, and "Alpha"
                // matches ignoring case, so the dialog starts at "C:\Studies\".
                if(index > 0 && string.Compare(studyPath.Substring(index), CGlobalVariables.Singleton.Study.Name, true) == 0)
                {
                    studyPath = studyPath.Substring(0, index);
                }

                string studyFile;
                string newPath;
                string newName;

                // The dialog works as Save As; Cancel returns before any file is copied.
                using(dlgNewStudy dlgNewStudy = new dlgNewStudy())
                {
                    dlgNewStudy.ActAsSaveAs = true;
                    dlgNewStudy.StudiesDirectory = GlobalMethods.GetDefaultStudiesFolder();
                    dlgNewStudy.StudyName = CGlobalVariables.Singleton.Study.Name;
                    dlgNewStudy.StudyPath = studyPath;
                    dlgNewStudy.HelpContextId = "HID_WEB_SAVE_AS";
                    
                    if(dlgNewStudy.ShowDialog(CGlobalVariables.Singleton.FrmApp) != DialogResult.OK)
                    {
                        return;
                    }

                    // StudyFile is the full path of the new .brasatec file; StudyPath and
                    // StudyName are used below to name the other files.
                    studyFile = dlgNewStudy.StudyFile;
                    newPath = dlgNewStudy.StudyPath;
                    newName = dlgNewStudy.StudyName;
                }

                // Copy .brasatec file
                
                if(System.IO.File.Exists(CGlobalVariables.Singleton.Study.Filename))
                {
                    // Each copy overwrites an existing target and happens only if its source
                    // exists, so missing files are skipped.
                    System.IO.File.Copy(CGlobalVariables.Singleton.Study.Filename, studyFile, true);
                }

                // Copy .db3 file
                if(System.IO.File.Exists(RespondentsDataTable.GetDataTableFileName()))
                {
                    // newPath and newName are joined directly, so newPath needs its trailing
                    // separator for the file to land inside that folder.
                    System.IO.File.Copy(RespondentsDataTable.GetDataTableFileName(), newPath + newName + "_data.db3", true);
                }

                // The source is built from the current study path and name with a backslash
                // between them, while the target uses newPath directly.
                if(System.IO.File.Exists(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv"))
                {
                    System.IO.File.Copy(CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + "_pwds.csv", newPath + newName + "_pwds.csv", true);
                }


                string oldFilename = "";
                string newFilename = "";
                
                // Copy CBC exercise design files
                for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.CBCManager.Count; exerciseIndex++)
                {
                    // Each design file is looked up under the current path and name plus the
                    // exercise's suffix, and copied with the same suffix under the new name.
                    oldFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                    
                    if(System.IO.File.Exists(oldFilename))
                    {
                        newFilename = newPath + newName + CGlobalVariables.Singleton.Study.CBCManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                        System.IO.File.Copy (oldFilename, newFilename, true);
                    }
                }

                for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.CVAManager.Count; exerciseIndex++)
                {
                    oldFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                    
                    if(System.IO.File.Exists(oldFilename))
                    {
                        newFilename = newPath + newName + CGlobalVariables.Singleton.Study.CVAManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                        System.IO.File.Copy (oldFilename, newFilename, true);
                    }
                }

                // Copy MaxDiff design files
                for(int exerciseIndex = 0; exerciseIndex < CGlobalVariables.Singleton.Study.MaxDiffManager.Count; exerciseIndex++)
                {
                    oldFilename = CGlobalVariables.Singleton.Study.Path + "\\" + CGlobalVariables.Singleton.Study.Name + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                    
                    if(System.IO.File.Exists(oldFilename))
                    {
                        newFilename = newPath + newName + CGlobalVariables.Singleton.Study.MaxDiffManager.GetExercise(exerciseIndex).DesignFileNameSuffix;
                        System.IO.File.Copy (oldFilename, newFilename, true);
                    }
                }

                // Copy the graphics folder, which may hold graphics files
                // referenced by the new study, or create an empty one.
                if(Directory.Exists(CGlobalVariables.Singleton.Study.Path + "\\graphics"))
                    GlobalMethods.CopyFolder(new DirectoryInfo(CGlobalVariables.Singleton.Study.Path + "\\graphics"), new DirectoryInfo(newPath + "graphics"), true);
                else
                    Directory.CreateDirectory(newPath + "graphics");

                // Opening the copied study file makes it the open study; the original files are
                // left where they were.
                CGlobalVariables.Singleton.FrmApp.OpenStudy(studyFile, false);
            }
            catch(System.Exception e)
            {
                // A failure partway through leaves any files already copied in place.
                MessageBox.Show("The following error occurred while trying to save study files:\n\n" + e.Message, "BRASATEC Web", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        
        }

        /// <summary>
        /// Hands the settings command to GlobalMethods.
        /// </summary>
        public void mnuFileZaldeViaSettings_Click(object sender, System.EventArgs e)
        {
            GlobalMethods.FileZaldeViaSettings_Click();
        }
        
        /// <summary>
        /// Edits the study notes in a syntax editor with the HTML toolbar, color options and
        /// preview all turned off. The notes are saved only when the dialog returns OK and reports
        /// a change.
        /// </summary>
        public void mnuFileStudyNotes_Click(object sender, System.EventArgs e)
        {
            SyntaxEditorForm syntaxEditorForm = new SyntaxEditorForm();

            syntaxEditorForm.HelpContextId = "HID_WEB_NOSKIP_3";

            syntaxEditorForm.HtmlToolBar = false;
            syntaxEditorForm.ShowColorOptions = false;
            syntaxEditorForm.Previewable = false;
            syntaxEditorForm.Text = "Study Notes";
            // The editor starts from the study's current notes.
            syntaxEditorForm.EditText = CGlobalVariables.Singleton.Study.StudyNotes;

            syntaxEditorForm.ShowDialog(CGlobalVariables.Singleton.FrmApp);
            
            if(syntaxEditorForm.DialogResult == DialogResult.OK && syntaxEditorForm.Modified == true)
            {
                // An empty character array makes TrimEnd remove trailing white space, so "Notes
                // \r\n" is stored as "Notes".
                CGlobalVariables.Singleton.Study.StudyNotes = syntaxEditorForm.EditText.TrimEnd(new char[] {});
                CStudyFile studyFile = new CStudyFile();
                studyFile.Save(CGlobalVariables.Singleton.Study.Filename, CGlobalVariables.Singleton.Study);
            }

            // Disposed explicitly because the form is not inside a using block.
            syntaxEditorForm.Dispose();
        }
    }
}
