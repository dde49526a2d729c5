using System;
using System.ComponentModel;
using System.Windows.Forms;

using BRASATEC;
using BRASATEC.Forms;

namespace BRASATEC.ZaldeVia
{
    public partial class frmStudy : System.Windows.Forms.Form, IEventListener, IRecentlyUsedMenu
    {
        /// <summary>
        /// Builds the hidden main menu; MergeIndex 0-5 and Replace/Insert actions govern merging
        /// into a parent menu strip.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmStudy));
            this.MainMenu1 = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNewStudy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpenStudy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileCloseStudy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRenameStudy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileStudyNotes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFilePrintStudy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDashTranslation = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileTranslation = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileTranslationExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileTranslationImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileDataManagement = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileZaldeViaSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileRecent1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent3 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent4 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecentMore = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent5 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent6 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent7 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent8 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent9 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileRecent10 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileDash5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCompose = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposeWriteQuestionnaire = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposeSurveySettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposeLists = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposeQASettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposeVerify = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuComposePreview = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTest = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestTestSurvey = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestTestSurveyWithOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestGenerateData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestAdminModule = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestDownloadData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestReset = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTestSettingsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTestSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuField = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldUploadSurvey = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldManualUpload = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldGenerateData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldAdminModule = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGetData = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFieldMakeCAPI = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldAccumulateCapiData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldSeparator01 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFieldCreatePnpInterviews = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldCreateAccumulatedDataTemplateFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFieldAccumulatePnpData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysis = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSettingsFilters = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSettingsSegments = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSeparatorAca = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisAcaHb = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisACAOtherMethods = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisAcaOls = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSeparatorAcbc = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisAcbcCountsReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisAcbcHb = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisACBCOtherMethods = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisAcbcMonoReg = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisAcbcNoneThreshold = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisACBCInteractionSearchTool = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSeparatorCbc = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisCbcCountsReport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCbcHb = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCBCOtherMethods = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCbcLogit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCbcLatentClass = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCBCInteractionSearchTool = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSeparatorCva = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisCvaHb = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCVAOtherMethods = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCvaOls = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisCvaMonoReg = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisSeparatorMaxDiff = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisMaxDiffCounts = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisMaxDiffScoresHB = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisMaxDiffOtherMethods = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisMaxDiffScoresLogit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisMaxDiffScoresLatentClass = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorOnline = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAnalysisOnlineSimulator = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAnalysisMaxDiffAnalyzer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpContents = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpWhatsNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpManual = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpDash1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAcademicRestriction = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpDash2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpOnlineGettingStarted = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpTutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpACATutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpACBCTutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpCBCTutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpCVATutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpMaxDiffTutorial = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamples = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesCIW = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesACA = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesACBC = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesCBC = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesCVA = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpSamplesMaxDiff = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpDash4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpCheckForNewerVersion = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tvStudy = new System.Windows.Forms.TreeView();
            this.MainMenu1.SuspendLayout();
            this.SuspendLayout();
            // 
            // MainMenu1
            // 
            this.MainMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuCompose,
            this.mnuTest,
            this.mnuField,
            this.mnuAnalysis,
            this.mnuHelp});
            this.MainMenu1.Location = new System.Drawing.Point(0, 0);
            this.MainMenu1.Name = "MainMenu1";
            this.MainMenu1.Size = new System.Drawing.Size(317, 24);
            this.MainMenu1.TabIndex = 1;
            this.MainMenu1.Visible = false;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNewStudy,
            this.mnuFileOpenStudy,
            this.mnuFileCloseStudy,
            this.mnuFileDash1,
            this.mnuFileSaveAs,
            this.mnuFileRenameStudy,
            this.mnuFileDash2,
            this.mnuFileStudyNotes,
            this.mnuFileDash6,
            this.mnuFilePrintStudy,
            this.mnuFileDashTranslation,
            this.mnuFileTranslation,
            this.mnuFileDash3,
            this.mnuFileDataManagement,
            this.mnuFileDash8,
            this.mnuFileZaldeViaSettings,
            this.mnuFileDash4,
            this.mnuFileRecent1,
            this.mnuFileRecent2,
            this.mnuFileRecent3,
            this.mnuFileRecent4,
            this.mnuFileRecentMore,
            this.mnuFileDash5,
            this.mnuFileExit});
            this.mnuFile.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.mnuFile.MergeIndex = 0;
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(37, 20);
            this.mnuFile.Text = "&File";
            // 
            // mnuFileNewStudy
            // 
            this.mnuFileNewStudy.Name = "mnuFileNewStudy";
            this.mnuFileNewStudy.Size = new System.Drawing.Size(181, 22);
            this.mnuFileNewStudy.Text = "&New Study...";
            this.mnuFileNewStudy.Click += new System.EventHandler(this.mnuFileNewStudy_Click);
            // 
            // mnuFileOpenStudy
            // 
            this.mnuFileOpenStudy.Name = "mnuFileOpenStudy";
            this.mnuFileOpenStudy.Size = new System.Drawing.Size(181, 22);
            this.mnuFileOpenStudy.Text = "&Open Study...";
            this.mnuFileOpenStudy.Click += new System.EventHandler(this.mnuFileOpenStudy_Click);
            // 
            // mnuFileCloseStudy
            // 
            this.mnuFileCloseStudy.Name = "mnuFileCloseStudy";
            this.mnuFileCloseStudy.Size = new System.Drawing.Size(181, 22);
            this.mnuFileCloseStudy.Text = "&Close Study";
            this.mnuFileCloseStudy.Click += new System.EventHandler(this.mnuFileCloseStudy_Click);
            // 
            // mnuFileDash1
            // 
            this.mnuFileDash1.Name = "mnuFileDash1";
            this.mnuFileDash1.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileSaveAs
            // 
            this.mnuFileSaveAs.Name = "mnuFileSaveAs";
            this.mnuFileSaveAs.Size = new System.Drawing.Size(181, 22);
            this.mnuFileSaveAs.Text = "Save Study &As...";
            this.mnuFileSaveAs.Click += new System.EventHandler(this.mnuFileSaveAs_Click);
            // 
            // mnuFileRenameStudy
            // 
            this.mnuFileRenameStudy.Name = "mnuFileRenameStudy";
            this.mnuFileRenameStudy.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRenameStudy.Text = "&Rename Study...";
            this.mnuFileRenameStudy.Click += new System.EventHandler(this.mnuFileRenameStudy_Click);
            // 
            // mnuFileDash2
            // 
            this.mnuFileDash2.Name = "mnuFileDash2";
            this.mnuFileDash2.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileStudyNotes
            // 
            this.mnuFileStudyNotes.Name = "mnuFileStudyNotes";
            this.mnuFileStudyNotes.Size = new System.Drawing.Size(181, 22);
            this.mnuFileStudyNotes.Text = "Study &Notes...";
            this.mnuFileStudyNotes.Click += new System.EventHandler(this.mnuFileStudyNotes_Click);
            // 
            // mnuFileDash6
            // 
            this.mnuFileDash6.Name = "mnuFileDash6";
            this.mnuFileDash6.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFilePrintStudy
            // 
            this.mnuFilePrintStudy.Name = "mnuFilePrintStudy";
            this.mnuFilePrintStudy.Size = new System.Drawing.Size(181, 22);
            this.mnuFilePrintStudy.Text = "&Print Study...";
            this.mnuFilePrintStudy.Click += new System.EventHandler(this.mnuFilePrintStudy_Click);
            // 
            // mnuFileDashTranslation
            // 
            this.mnuFileDashTranslation.Name = "mnuFileDashTranslation";
            this.mnuFileDashTranslation.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileTranslation
            // 
            this.mnuFileTranslation.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileTranslationExport,
            this.mnuFileTranslationImport});
            this.mnuFileTranslation.Name = "mnuFileTranslation";
            this.mnuFileTranslation.Size = new System.Drawing.Size(181, 22);
            this.mnuFileTranslation.Text = "&Translation";
            // 
            // mnuFileTranslationExport
            // 
            this.mnuFileTranslationExport.Name = "mnuFileTranslationExport";
            this.mnuFileTranslationExport.Size = new System.Drawing.Size(221, 22);
            this.mnuFileTranslationExport.Text = "&Export Text for Translation...";
            this.mnuFileTranslationExport.Click += new System.EventHandler(this.mnuFileTranslationExport_Click);
            // 
            // mnuFileTranslationImport
            // 
            this.mnuFileTranslationImport.Name = "mnuFileTranslationImport";
            this.mnuFileTranslationImport.Size = new System.Drawing.Size(221, 22);
            this.mnuFileTranslationImport.Text = "&Import Translated Text...";
            this.mnuFileTranslationImport.Click += new System.EventHandler(this.mnuFileTranslationImport_Click);
            // 
            // mnuFileDash3
            // 
            this.mnuFileDash3.Name = "mnuFileDash3";
            this.mnuFileDash3.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileDataManagement
            // 
            this.mnuFileDataManagement.Name = "mnuFileDataManagement";
            this.mnuFileDataManagement.Size = new System.Drawing.Size(181, 22);
            this.mnuFileDataManagement.Text = "Data &Management...";
            this.mnuFileDataManagement.Click += new System.EventHandler(this.mnuFileDataManagement_Click);
            // 
            // mnuFileDash8
            // 
            this.mnuFileDash8.Name = "mnuFileDash8";
            this.mnuFileDash8.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileZaldeViaSettings
            // 
            this.mnuFileZaldeViaSettings.Name = "mnuFileZaldeViaSettings";
            this.mnuFileZaldeViaSettings.Size = new System.Drawing.Size(181, 22);
            this.mnuFileZaldeViaSettings.Text = "BRASATEC Web Settings...";
            this.mnuFileZaldeViaSettings.Click += new System.EventHandler(this.mnuFileZaldeViaSettings_Click);
            // 
            // mnuFileDash4
            // 
            this.mnuFileDash4.Name = "mnuFileDash4";
            this.mnuFileDash4.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileRecent1
            // 
            this.mnuFileRecent1.Name = "mnuFileRecent1";
            this.mnuFileRecent1.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRecent1.Text = "&1 ...";
            this.mnuFileRecent1.Click += new System.EventHandler(this.mnuFileRecent1_Click);
            // 
            // mnuFileRecent2
            // 
            this.mnuFileRecent2.Name = "mnuFileRecent2";
            this.mnuFileRecent2.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRecent2.Text = "&2 ...";
            this.mnuFileRecent2.Click += new System.EventHandler(this.mnuFileRecent2_Click);
            // 
            // mnuFileRecent3
            // 
            this.mnuFileRecent3.Name = "mnuFileRecent3";
            this.mnuFileRecent3.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRecent3.Text = "&3 ...";
            this.mnuFileRecent3.Click += new System.EventHandler(this.mnuFileRecent3_Click);
            // 
            // mnuFileRecent4
            // 
            this.mnuFileRecent4.Name = "mnuFileRecent4";
            this.mnuFileRecent4.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRecent4.Text = "&4 ...";
            this.mnuFileRecent4.Click += new System.EventHandler(this.mnuFileRecent4_Click);
            // 
            // mnuFileRecentMore
            // 
            this.mnuFileRecentMore.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileRecent5,
            this.mnuFileRecent6,
            this.mnuFileRecent7,
            this.mnuFileRecent8,
            this.mnuFileRecent9,
            this.mnuFileRecent10});
            this.mnuFileRecentMore.Name = "mnuFileRecentMore";
            this.mnuFileRecentMore.Size = new System.Drawing.Size(181, 22);
            this.mnuFileRecentMore.Text = "&More recent files ...";
            // 
            // mnuFileRecent5
            // 
            this.mnuFileRecent5.Name = "mnuFileRecent5";
            this.mnuFileRecent5.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent5.Text = "&5 ...";
            this.mnuFileRecent5.Click += new System.EventHandler(this.mnuFileRecent5_Click);
            // 
            // mnuFileRecent6
            // 
            this.mnuFileRecent6.Name = "mnuFileRecent6";
            this.mnuFileRecent6.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent6.Text = "&6 ...";
            this.mnuFileRecent6.Click += new System.EventHandler(this.mnuFileRecent6_Click);
            // 
            // mnuFileRecent7
            // 
            this.mnuFileRecent7.Name = "mnuFileRecent7";
            this.mnuFileRecent7.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent7.Text = "&7 ...";
            this.mnuFileRecent7.Click += new System.EventHandler(this.mnuFileRecent7_Click);
            // 
            // mnuFileRecent8
            // 
            this.mnuFileRecent8.Name = "mnuFileRecent8";
            this.mnuFileRecent8.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent8.Text = "&8 ...";
            this.mnuFileRecent8.Click += new System.EventHandler(this.mnuFileRecent8_Click);
            // 
            // mnuFileRecent9
            // 
            this.mnuFileRecent9.Name = "mnuFileRecent9";
            this.mnuFileRecent9.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent9.Text = "&9 ...";
            this.mnuFileRecent9.Click += new System.EventHandler(this.mnuFileRecent9_Click);
            // 
            // mnuFileRecent10
            // 
            this.mnuFileRecent10.Name = "mnuFileRecent10";
            this.mnuFileRecent10.Size = new System.Drawing.Size(98, 22);
            this.mnuFileRecent10.Text = "1&0 ...";
            this.mnuFileRecent10.Click += new System.EventHandler(this.mnuFileRecent10_Click);
            // 
            // mnuFileDash5
            // 
            this.mnuFileDash5.Name = "mnuFileDash5";
            this.mnuFileDash5.Size = new System.Drawing.Size(178, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(181, 22);
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuFileExit_Click);
            // 
            // mnuCompose
            // 
            this.mnuCompose.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuComposeWriteQuestionnaire,
            this.mnuComposeSurveySettings,
            this.mnuComposeLists,
            this.mnuComposeQASettings,
            this.mnuComposeVerify,
            this.mnuComposePreview});
            this.mnuCompose.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuCompose.MergeIndex = 1;
            this.mnuCompose.Name = "mnuCompose";
            this.mnuCompose.Size = new System.Drawing.Size(70, 20);
            this.mnuCompose.Text = "&Compose";
            // 
            // mnuComposeWriteQuestionnaire
            // 
            this.mnuComposeWriteQuestionnaire.Name = "mnuComposeWriteQuestionnaire";
            this.mnuComposeWriteQuestionnaire.Size = new System.Drawing.Size(277, 22);
            this.mnuComposeWriteQuestionnaire.Text = "Write &Questionnaire...";
            this.mnuComposeWriteQuestionnaire.Click += new System.EventHandler(this.mnuComposeWriteQuestionnaire_Click);
            // 
            // mnuComposeSurveySettings
            // 
            this.mnuComposeSurveySettings.Name = "mnuComposeSurveySettings";
            this.mnuComposeSurveySettings.Size = new System.Drawing.Size(277, 22);
            this.mnuComposeSurveySettings.Text = "&Survey Settings...";
            this.mnuComposeSurveySettings.Click += new System.EventHandler(this.mnuComposeSurveySettings_Click);
            // 
            // mnuComposeLists
            // 
            this.mnuComposeLists.Name = "mnuComposeLists";
            this.mnuComposeLists.Size = new System.Drawing.Size(277, 22);
            this.mnuComposeLists.Text = "&Lists...";
            this.mnuComposeLists.Click += new System.EventHandler(this.mnuComposeLists_Click);
            // 
            // mnuComposeQASettings
            // 
            this.mnuComposeQASettings.Name = "mnuComposeQASettings";
            this.mnuComposeQASettings.Size = new System.Drawing.Size(277, 22);
            this.mnuComposeQASettings.Text = "Questionnaire &Access and Passwords...";
            this.mnuComposeQASettings.Click += new System.EventHandler(this.mnuComposeQASettings_Click);
            // 
            // mnuComposeVerify
            // 
            this.mnuComposeVerify.Name = "mnuComposeVerify";
            this.mnuComposeVerify.Size = new System.Drawing.Size(277, 22);
            this.mnuComposeVerify.Text = "Check for &Errors in Questionnaire...";
            this.mnuComposeVerify.Click += new System.EventHandler(this.mnuComposeVerify_Click);
            // 
            // mnuComposePreview
            // 
            this.mnuComposePreview.Name = "mnuComposePreview";
            this.mnuComposePreview.Size = new System.Drawing.Size(277, 22);
            this.mnuComposePreview.Text = "&Preview Questionnaire...";
            this.mnuComposePreview.Click += new System.EventHandler(this.mnuComposePreview_Click);
            // 
            // mnuTest
            // 
            this.mnuTest.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTestTestSurvey,
            this.mnuTestTestSurveyWithOptions,
            this.mnuTestGenerateData,
            this.mnuTestAdminModule,
            this.mnuTestDownloadData,
            this.mnuTestReset,
            this.mnuTestSettingsSeparator,
            this.mnuTestSettings});
            this.mnuTest.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuTest.MergeIndex = 2;
            this.mnuTest.Name = "mnuTest";
            this.mnuTest.Size = new System.Drawing.Size(41, 20);
            this.mnuTest.Text = "&Test";
            // 
            // mnuTestTestSurvey
            // 
            this.mnuTestTestSurvey.Name = "mnuTestTestSurvey";
            this.mnuTestTestSurvey.Size = new System.Drawing.Size(214, 22);
            this.mnuTestTestSurvey.Text = "&Test Survey";
            this.mnuTestTestSurvey.Click += new System.EventHandler(this.mnuTestTestSurvey_Click);
            // 
            // mnuTestTestSurveyWithOptions
            // 
            this.mnuTestTestSurveyWithOptions.Name = "mnuTestTestSurveyWithOptions";
            this.mnuTestTestSurveyWithOptions.Size = new System.Drawing.Size(214, 22);
            this.mnuTestTestSurveyWithOptions.Text = "Test Survey with &Options...";
            this.mnuTestTestSurveyWithOptions.Click += new System.EventHandler(this.mnuTestTestSurveyWithOptions_Click);
            // 
            // mnuTestGenerateData
            // 
            this.mnuTestGenerateData.Name = "mnuTestGenerateData";
            this.mnuTestGenerateData.Size = new System.Drawing.Size(214, 22);
            this.mnuTestGenerateData.Text = "&Generate Data...";
            this.mnuTestGenerateData.Click += new System.EventHandler(this.mnuTestGenerateDataLocal_Click);
            // 
            // mnuTestAdminModule
            // 
            this.mnuTestAdminModule.Name = "mnuTestAdminModule";
            this.mnuTestAdminModule.Size = new System.Drawing.Size(214, 22);
            this.mnuTestAdminModule.Text = "&Admin Module";
            this.mnuTestAdminModule.Click += new System.EventHandler(this.mnuTestAdminModule_Click);
            // 
            // mnuTestDownloadData
            // 
            this.mnuTestDownloadData.Name = "mnuTestDownloadData";
            this.mnuTestDownloadData.Size = new System.Drawing.Size(214, 22);
            this.mnuTestDownloadData.Text = "&Download Data";
            this.mnuTestDownloadData.Click += new System.EventHandler(this.mnuTestDownloadData_Click);
            // 
            // mnuTestReset
            // 
            this.mnuTestReset.Name = "mnuTestReset";
            this.mnuTestReset.Size = new System.Drawing.Size(214, 22);
            this.mnuTestReset.Text = "&Reset Data";
            this.mnuTestReset.Click += new System.EventHandler(this.mnuTestReset_Click);
            // 
            // mnuTestSettingsSeparator
            // 
            this.mnuTestSettingsSeparator.Name = "mnuTestSettingsSeparator";
            this.mnuTestSettingsSeparator.Size = new System.Drawing.Size(211, 6);
            // 
            // mnuTestSettings
            // 
            this.mnuTestSettings.Name = "mnuTestSettings";
            this.mnuTestSettings.Size = new System.Drawing.Size(214, 22);
            this.mnuTestSettings.Text = "&Settings...";
            this.mnuTestSettings.Click += new System.EventHandler(this.mnuTestSettings_Click);
            // 
            // mnuField
            // 
            this.mnuField.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFieldUploadSurvey,
            this.mnuFieldManualUpload,
            this.mnuFieldGenerateData,
            this.mnuFieldAdminModule,
            this.mnuGetData,
            this.toolStripSeparator1,
            this.mnuFieldMakeCAPI,
            this.mnuFieldAccumulateCapiData,
            this.mnuFieldSeparator01,
            this.mnuFieldCreatePnpInterviews,
            this.mnuFieldCreateAccumulatedDataTemplateFile,
            this.mnuFieldAccumulatePnpData});
            this.mnuField.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuField.MergeIndex = 3;
            this.mnuField.Name = "mnuField";
            this.mnuField.Size = new System.Drawing.Size(44, 20);
            this.mnuField.Text = "Fiel&d";
            // 
            // mnuFieldUploadSurvey
            // 
            this.mnuFieldUploadSurvey.Name = "mnuFieldUploadSurvey";
            this.mnuFieldUploadSurvey.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldUploadSurvey.Text = "&Web Server Management...";
            this.mnuFieldUploadSurvey.Click += new System.EventHandler(this.mnuFieldUploadSurvey_Click);
            // 
            // mnuFieldManualUpload
            // 
            this.mnuFieldManualUpload.Name = "mnuFieldManualUpload";
            this.mnuFieldManualUpload.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldManualUpload.Text = "Prepare for &Manual Upload...";
            this.mnuFieldManualUpload.Click += new System.EventHandler(this.mnuFieldManualUpload_Click);
            // 
            // mnuFieldGenerateData
            // 
            this.mnuFieldGenerateData.Name = "mnuFieldGenerateData";
            this.mnuFieldGenerateData.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldGenerateData.Text = "&Generate Data...";
            this.mnuFieldGenerateData.Click += new System.EventHandler(this.mnuFieldGenerateData_Click);
            // 
            // mnuFieldAdminModule
            // 
            this.mnuFieldAdminModule.Name = "mnuFieldAdminModule";
            this.mnuFieldAdminModule.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldAdminModule.Text = "&Admin Module...";
            this.mnuFieldAdminModule.Click += new System.EventHandler(this.mnuFieldAdminModule_Click);
            // 
            // mnuGetData
            // 
            this.mnuGetData.Name = "mnuGetData";
            this.mnuGetData.Size = new System.Drawing.Size(292, 22);
            this.mnuGetData.Text = "Get &Data";
            this.mnuGetData.Click += new System.EventHandler(this.mnuGetData_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(289, 6);
            // 
            // mnuFieldMakeCAPI
            // 
            this.mnuFieldMakeCAPI.Name = "mnuFieldMakeCAPI";
            this.mnuFieldMakeCAPI.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldMakeCAPI.Text = "Create &CAPI Packages...";
            this.mnuFieldMakeCAPI.Click += new System.EventHandler(this.mnuFieldMakeCAPI_Click);
            // 
            // mnuFieldAccumulateCapiData
            // 
            this.mnuFieldAccumulateCapiData.Name = "mnuFieldAccumulateCapiData";
            this.mnuFieldAccumulateCapiData.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldAccumulateCapiData.Text = "&Accumulate CAPI Data Files...";
            this.mnuFieldAccumulateCapiData.Click += new System.EventHandler(this.mnuFieldAccumulateCapiData_Click);
            // 
            // mnuFieldSeparator01
            // 
            this.mnuFieldSeparator01.Name = "mnuFieldSeparator01";
            this.mnuFieldSeparator01.Size = new System.Drawing.Size(289, 6);
            // 
            // mnuFieldCreatePnpInterviews
            // 
            this.mnuFieldCreatePnpInterviews.Name = "mnuFieldCreatePnpInterviews";
            this.mnuFieldCreatePnpInterviews.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldCreatePnpInterviews.Text = "Create &Paper && Pencil Interviews...";
            this.mnuFieldCreatePnpInterviews.Click += new System.EventHandler(this.mnuFieldCreatePnpInterviews_Click);
            // 
            // mnuFieldCreateAccumulatedDataTemplateFile
            // 
            this.mnuFieldCreateAccumulatedDataTemplateFile.Name = "mnuFieldCreateAccumulatedDataTemplateFile";
            this.mnuFieldCreateAccumulatedDataTemplateFile.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldCreateAccumulatedDataTemplateFile.Text = "Create Accumulated Data &Template File...";
            this.mnuFieldCreateAccumulatedDataTemplateFile.Click += new System.EventHandler(this.mnuFieldCreateAccumulatedDataTemplateFile_Click);
            // 
            // mnuFieldAccumulatePnpData
            // 
            this.mnuFieldAccumulatePnpData.Name = "mnuFieldAccumulatePnpData";
            this.mnuFieldAccumulatePnpData.Size = new System.Drawing.Size(292, 22);
            this.mnuFieldAccumulatePnpData.Text = "Accumulate Paper && Pencil &Data...";
            this.mnuFieldAccumulatePnpData.Click += new System.EventHandler(this.mnuFieldAccumulatePnpData_Click);
            // 
            // mnuAnalysis
            // 
            this.mnuAnalysis.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisSettingsFilters,
            this.mnuAnalysisSettingsSegments,
            this.mnuAnalysisSeparatorAca,
            this.mnuAnalysisAcaHb,
            this.mnuAnalysisACAOtherMethods,
            this.mnuAnalysisSeparatorAcbc,
            this.mnuAnalysisAcbcCountsReport,
            this.mnuAnalysisAcbcHb,
            this.mnuAnalysisACBCOtherMethods,
            this.mnuAnalysisAcbcNoneThreshold,
            this.mnuAnalysisACBCInteractionSearchTool,
            this.mnuAnalysisSeparatorCbc,
            this.mnuAnalysisCbcCountsReport,
            this.mnuAnalysisCbcHb,
            this.mnuAnalysisCBCOtherMethods,
            this.mnuAnalysisCBCInteractionSearchTool,
            this.mnuAnalysisSeparatorCva,
            this.mnuAnalysisCvaHb,
            this.mnuAnalysisCVAOtherMethods,
            this.mnuAnalysisSeparatorMaxDiff,
            this.mnuAnalysisMaxDiffCounts,
            this.mnuAnalysisMaxDiffScoresHB,
            this.mnuAnalysisMaxDiffOtherMethods,
            this.separatorOnline,
            this.mnuAnalysisOnlineSimulator,
            this.mnuAnalysisMaxDiffAnalyzer});
            this.mnuAnalysis.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.mnuAnalysis.MergeIndex = 4;
            this.mnuAnalysis.Name = "mnuAnalysis";
            this.mnuAnalysis.Size = new System.Drawing.Size(62, 20);
            this.mnuAnalysis.Text = "&Analysis";
            // 
            // mnuAnalysisSettingsFilters
            // 
            this.mnuAnalysisSettingsFilters.Name = "mnuAnalysisSettingsFilters";
            this.mnuAnalysisSettingsFilters.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisSettingsFilters.Text = "&Filters...";
            this.mnuAnalysisSettingsFilters.Click += new System.EventHandler(this.mnuAnalysisSettingsFilters_Click);
            // 
            // mnuAnalysisSettingsSegments
            // 
            this.mnuAnalysisSettingsSegments.Name = "mnuAnalysisSettingsSegments";
            this.mnuAnalysisSettingsSegments.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisSettingsSegments.Text = "Se&gments and Weights...";
            this.mnuAnalysisSettingsSegments.Click += new System.EventHandler(this.mnuAnalysisSettingsSegments_Click);
            // 
            // mnuAnalysisSeparatorAca
            // 
            this.mnuAnalysisSeparatorAca.Name = "mnuAnalysisSeparatorAca";
            this.mnuAnalysisSeparatorAca.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisAcaHb
            // 
            this.mnuAnalysisAcaHb.Name = "mnuAnalysisAcaHb";
            this.mnuAnalysisAcaHb.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisAcaHb.Text = "Estimate &ACA Utilities - HB (recommended)...";
            this.mnuAnalysisAcaHb.Click += new System.EventHandler(this.mnuAnalysisAcaHb_Click);
            // 
            // mnuAnalysisACAOtherMethods
            // 
            this.mnuAnalysisACAOtherMethods.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisAcaOls});
            this.mnuAnalysisACAOtherMethods.Name = "mnuAnalysisACAOtherMethods";
            this.mnuAnalysisACAOtherMethods.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisACAOtherMethods.Text = "Estimate ACA Utilities - Other Methods...";
            // 
            // mnuAnalysisAcaOls
            // 
            this.mnuAnalysisAcaOls.Name = "mnuAnalysisAcaOls";
            this.mnuAnalysisAcaOls.Size = new System.Drawing.Size(203, 22);
            this.mnuAnalysisAcaOls.Text = "&Ordinary Least Squares...";
            this.mnuAnalysisAcaOls.Click += new System.EventHandler(this.mnuAnalysisAcaOls_Click);
            // 
            // mnuAnalysisSeparatorAcbc
            // 
            this.mnuAnalysisSeparatorAcbc.Name = "mnuAnalysisSeparatorAcbc";
            this.mnuAnalysisSeparatorAcbc.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisAcbcCountsReport
            // 
            this.mnuAnalysisAcbcCountsReport.Name = "mnuAnalysisAcbcCountsReport";
            this.mnuAnalysisAcbcCountsReport.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisAcbcCountsReport.Text = "Calculate ACBC Co&unts...";
            this.mnuAnalysisAcbcCountsReport.Click += new System.EventHandler(this.mnuAnalysisAcbcCountsReport_Click);
            // 
            // mnuAnalysisAcbcHb
            // 
            this.mnuAnalysisAcbcHb.Name = "mnuAnalysisAcbcHb";
            this.mnuAnalysisAcbcHb.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisAcbcHb.Text = "Estimate AC&BC Utilities - HB (recommended)...";
            this.mnuAnalysisAcbcHb.Click += new System.EventHandler(this.mnuAnalysisAcbcHb_Click);
            // 
            // mnuAnalysisACBCOtherMethods
            // 
            this.mnuAnalysisACBCOtherMethods.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisAcbcMonoReg});
            this.mnuAnalysisACBCOtherMethods.Name = "mnuAnalysisACBCOtherMethods";
            this.mnuAnalysisACBCOtherMethods.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisACBCOtherMethods.Text = "Estimate ACBC Utilities - Other Methods...";
            // 
            // mnuAnalysisAcbcMonoReg
            // 
            this.mnuAnalysisAcbcMonoReg.Name = "mnuAnalysisAcbcMonoReg";
            this.mnuAnalysisAcbcMonoReg.Size = new System.Drawing.Size(199, 22);
            this.mnuAnalysisAcbcMonoReg.Text = "Monotone R&egression...";
            this.mnuAnalysisAcbcMonoReg.Click += new System.EventHandler(this.mnuAnalysisAcbcMonoReg_Click);
            // 
            // mnuAnalysisAcbcNoneThreshold
            // 
            this.mnuAnalysisAcbcNoneThreshold.Name = "mnuAnalysisAcbcNoneThreshold";
            this.mnuAnalysisAcbcNoneThreshold.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisAcbcNoneThreshold.Text = "Estimate ACBC \"&None\" Threshold...";
            this.mnuAnalysisAcbcNoneThreshold.Click += new System.EventHandler(this.mnuAnalysisAcbcNoneThreshold_Click);
            // 
            // mnuAnalysisACBCInteractionSearchTool
            // 
            this.mnuAnalysisACBCInteractionSearchTool.Name = "mnuAnalysisACBCInteractionSearchTool";
            this.mnuAnalysisACBCInteractionSearchTool.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisACBCInteractionSearchTool.Text = "ACBC Interaction Search Tool...";
            this.mnuAnalysisACBCInteractionSearchTool.Click += new System.EventHandler(this.mnuAnalysisACBCInteractionSearchTool_Click);
            // 
            // mnuAnalysisSeparatorCbc
            // 
            this.mnuAnalysisSeparatorCbc.Name = "mnuAnalysisSeparatorCbc";
            this.mnuAnalysisSeparatorCbc.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisCbcCountsReport
            // 
            this.mnuAnalysisCbcCountsReport.Name = "mnuAnalysisCbcCountsReport";
            this.mnuAnalysisCbcCountsReport.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCbcCountsReport.Text = "Calculate &CBC Counts...";
            this.mnuAnalysisCbcCountsReport.Click += new System.EventHandler(this.mnuAnalysisCbcCountsReport_Click);
            // 
            // mnuAnalysisCbcHb
            // 
            this.mnuAnalysisCbcHb.Name = "mnuAnalysisCbcHb";
            this.mnuAnalysisCbcHb.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCbcHb.Text = "Estimate CBC Utilities - &HB (recommended)...";
            this.mnuAnalysisCbcHb.Click += new System.EventHandler(this.mnuAnalysisCbcHb_Click);
            // 
            // mnuAnalysisCBCOtherMethods
            // 
            this.mnuAnalysisCBCOtherMethods.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisCbcLogit,
            this.mnuAnalysisCbcLatentClass});
            this.mnuAnalysisCBCOtherMethods.Name = "mnuAnalysisCBCOtherMethods";
            this.mnuAnalysisCBCOtherMethods.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCBCOtherMethods.Text = "Estimate CBC Utilities - Other Methods...";
            // 
            // mnuAnalysisCbcLogit
            // 
            this.mnuAnalysisCbcLogit.Name = "mnuAnalysisCbcLogit";
            this.mnuAnalysisCbcLogit.Size = new System.Drawing.Size(146, 22);
            this.mnuAnalysisCbcLogit.Text = "&Logit...";
            this.mnuAnalysisCbcLogit.Click += new System.EventHandler(this.mnuAnalysisCbcLogit_Click);
            // 
            // mnuAnalysisCbcLatentClass
            // 
            this.mnuAnalysisCbcLatentClass.Name = "mnuAnalysisCbcLatentClass";
            this.mnuAnalysisCbcLatentClass.Size = new System.Drawing.Size(146, 22);
            this.mnuAnalysisCbcLatentClass.Text = "La&tent Class...";
            this.mnuAnalysisCbcLatentClass.Click += new System.EventHandler(this.mnuAnalysisCbcLatentClass_Click);
            // 
            // mnuAnalysisCBCInteractionSearchTool
            // 
            this.mnuAnalysisCBCInteractionSearchTool.Name = "mnuAnalysisCBCInteractionSearchTool";
            this.mnuAnalysisCBCInteractionSearchTool.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCBCInteractionSearchTool.Text = "CBC Interaction Search Tool...";
            this.mnuAnalysisCBCInteractionSearchTool.Click += new System.EventHandler(this.mnuAnalysisCBCInteractionSearchTool_Click);
            // 
            // mnuAnalysisSeparatorCva
            // 
            this.mnuAnalysisSeparatorCva.Name = "mnuAnalysisSeparatorCva";
            this.mnuAnalysisSeparatorCva.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisCvaHb
            // 
            this.mnuAnalysisCvaHb.Name = "mnuAnalysisCvaHb";
            this.mnuAnalysisCvaHb.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCvaHb.Text = "Estimate C&VA Utilities - HB (recommended)...";
            this.mnuAnalysisCvaHb.Click += new System.EventHandler(this.mnuAnalysisCvaHb_Click);
            // 
            // mnuAnalysisCVAOtherMethods
            // 
            this.mnuAnalysisCVAOtherMethods.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisCvaOls,
            this.mnuAnalysisCvaMonoReg});
            this.mnuAnalysisCVAOtherMethods.Name = "mnuAnalysisCVAOtherMethods";
            this.mnuAnalysisCVAOtherMethods.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisCVAOtherMethods.Text = "Estimate CVA Utilities - Other Methods...";
            // 
            // mnuAnalysisCvaOls
            // 
            this.mnuAnalysisCvaOls.Name = "mnuAnalysisCvaOls";
            this.mnuAnalysisCvaOls.Size = new System.Drawing.Size(203, 22);
            this.mnuAnalysisCvaOls.Text = "&Ordinary Least Squares...";
            this.mnuAnalysisCvaOls.Click += new System.EventHandler(this.mnuAnalysisCvaOls_Click);
            // 
            // mnuAnalysisCvaMonoReg
            // 
            this.mnuAnalysisCvaMonoReg.Name = "mnuAnalysisCvaMonoReg";
            this.mnuAnalysisCvaMonoReg.Size = new System.Drawing.Size(203, 22);
            this.mnuAnalysisCvaMonoReg.Text = "Monotone &Regression...";
            this.mnuAnalysisCvaMonoReg.Click += new System.EventHandler(this.mnuAnalysisCvaMonoReg_Click);
            // 
            // mnuAnalysisSeparatorMaxDiff
            // 
            this.mnuAnalysisSeparatorMaxDiff.Name = "mnuAnalysisSeparatorMaxDiff";
            this.mnuAnalysisSeparatorMaxDiff.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisMaxDiffCounts
            // 
            this.mnuAnalysisMaxDiffCounts.Name = "mnuAnalysisMaxDiffCounts";
            this.mnuAnalysisMaxDiffCounts.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisMaxDiffCounts.Text = "Calculate &MaxDiff Counts...";
            this.mnuAnalysisMaxDiffCounts.Click += new System.EventHandler(this.mnuAnalysisMaxDiffCounts_Click);
            // 
            // mnuAnalysisMaxDiffScoresHB
            // 
            this.mnuAnalysisMaxDiffScoresHB.Name = "mnuAnalysisMaxDiffScoresHB";
            this.mnuAnalysisMaxDiffScoresHB.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisMaxDiffScoresHB.Text = "Estimate MaxDiff &Scores - HB (recommended)...";
            this.mnuAnalysisMaxDiffScoresHB.Click += new System.EventHandler(this.mnuAnalysisMaxDiffScores_Click);
            // 
            // mnuAnalysisMaxDiffOtherMethods
            // 
            this.mnuAnalysisMaxDiffOtherMethods.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAnalysisMaxDiffScoresLogit,
            this.mnuAnalysisMaxDiffScoresLatentClass});
            this.mnuAnalysisMaxDiffOtherMethods.Name = "mnuAnalysisMaxDiffOtherMethods";
            this.mnuAnalysisMaxDiffOtherMethods.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisMaxDiffOtherMethods.Text = "Estimate MaxDiff Scores - Other Methods...";
            // 
            // mnuAnalysisMaxDiffScoresLogit
            // 
            this.mnuAnalysisMaxDiffScoresLogit.Name = "mnuAnalysisMaxDiffScoresLogit";
            this.mnuAnalysisMaxDiffScoresLogit.Size = new System.Drawing.Size(146, 22);
            this.mnuAnalysisMaxDiffScoresLogit.Text = "Logit...";
            this.mnuAnalysisMaxDiffScoresLogit.Click += new System.EventHandler(this.mnuAnalysisMaxDiffScoresLogit_Click);
            // 
            // mnuAnalysisMaxDiffScoresLatentClass
            // 
            this.mnuAnalysisMaxDiffScoresLatentClass.Name = "mnuAnalysisMaxDiffScoresLatentClass";
            this.mnuAnalysisMaxDiffScoresLatentClass.Size = new System.Drawing.Size(146, 22);
            this.mnuAnalysisMaxDiffScoresLatentClass.Text = "Latent Class...";
            this.mnuAnalysisMaxDiffScoresLatentClass.Click += new System.EventHandler(this.mnuAnalysisMaxDiffScoresLatentClass_Click);
            // 
            // separatorOnline
            // 
            this.separatorOnline.Name = "separatorOnline";
            this.separatorOnline.Size = new System.Drawing.Size(322, 6);
            // 
            // mnuAnalysisOnlineSimulator
            // 
            this.mnuAnalysisOnlineSimulator.Name = "mnuAnalysisOnlineSimulator";
            this.mnuAnalysisOnlineSimulator.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisOnlineSimulator.Text = "Online Simulator...";
            this.mnuAnalysisOnlineSimulator.Click += new System.EventHandler(this.mnuAnalysisOnlineSimulator_Click);
            // 
            // mnuAnalysisMaxDiffAnalyzer
            // 
            this.mnuAnalysisMaxDiffAnalyzer.Name = "mnuAnalysisMaxDiffAnalyzer";
            this.mnuAnalysisMaxDiffAnalyzer.Size = new System.Drawing.Size(325, 22);
            this.mnuAnalysisMaxDiffAnalyzer.Text = "Online MaxDiff Analyzer...";
            this.mnuAnalysisMaxDiffAnalyzer.Click += new System.EventHandler(this.mnuAnalysisMaxDiffAnalyzer_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpContents,
            this.mnuHelpWhatsNew,
            this.mnuHelpManual,
            this.mnuHelpDash1,
            this.mnuHelpAcademicRestriction,
            this.mnuHelpDash2,
            this.mnuHelpOnlineGettingStarted,
            this.mnuHelpTutorial,
            this.mnuHelpSamples,
            this.mnuHelpDash4,
            this.mnuHelpCheckForNewerVersion,
            this.mnuHelpAbout});
            this.mnuHelp.MergeAction = System.Windows.Forms.MergeAction.Replace;
            this.mnuHelp.MergeIndex = 5;
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(44, 20);
            this.mnuHelp.Text = "&Help";
            // 
            // mnuHelpContents
            // 
            this.mnuHelpContents.Name = "mnuHelpContents";
            this.mnuHelpContents.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpContents.Text = "BRASATEC Web &Help...";
            this.mnuHelpContents.Click += new System.EventHandler(this.mnuHelpContents_Click);
            // 
            // mnuHelpWhatsNew
            // 
            this.mnuHelpWhatsNew.Name = "mnuHelpWhatsNew";
            this.mnuHelpWhatsNew.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpWhatsNew.Text = "&What\'s New?...";
            this.mnuHelpWhatsNew.Click += new System.EventHandler(this.mnuHelpWhatsNew_Click);
            // 
            // mnuHelpManual
            // 
            this.mnuHelpManual.Name = "mnuHelpManual";
            this.mnuHelpManual.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpManual.Text = "BRASATEC Web &Manual in PDF...";
            this.mnuHelpManual.Click += new System.EventHandler(this.mnuHelpManual_Click);
            // 
            // mnuHelpDash1
            // 
            this.mnuHelpDash1.Name = "mnuHelpDash1";
            this.mnuHelpDash1.Size = new System.Drawing.Size(245, 6);
            // 
            // mnuHelpAcademicRestriction
            // 
            this.mnuHelpAcademicRestriction.Name = "mnuHelpAcademicRestriction";
            this.mnuHelpAcademicRestriction.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpAcademicRestriction.Text = "Academic Use Restriction...";
            this.mnuHelpAcademicRestriction.Click += new System.EventHandler(this.mnuHelpAcademicRestriction_Click);
            // 
            // mnuHelpDash2
            // 
            this.mnuHelpDash2.Name = "mnuHelpDash2";
            this.mnuHelpDash2.Size = new System.Drawing.Size(245, 6);
            // 
            // mnuHelpOnlineGettingStarted
            // 
            this.mnuHelpOnlineGettingStarted.Name = "mnuHelpOnlineGettingStarted";
            this.mnuHelpOnlineGettingStarted.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpOnlineGettingStarted.Text = "&Getting Started Hands-On Tour...";
            this.mnuHelpOnlineGettingStarted.Click += new System.EventHandler(this.mnuHelpOnlineGettingStarted_Click);
            // 
            // mnuHelpTutorial
            // 
            this.mnuHelpTutorial.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpACATutorial,
            this.mnuHelpACBCTutorial,
            this.mnuHelpCBCTutorial,
            this.mnuHelpCVATutorial,
            this.mnuHelpMaxDiffTutorial});
            this.mnuHelpTutorial.Name = "mnuHelpTutorial";
            this.mnuHelpTutorial.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpTutorial.Text = "Tutorials";
            // 
            // mnuHelpACATutorial
            // 
            this.mnuHelpACATutorial.Name = "mnuHelpACATutorial";
            this.mnuHelpACATutorial.Size = new System.Drawing.Size(159, 22);
            this.mnuHelpACATutorial.Text = "ACA Tutorial";
            this.mnuHelpACATutorial.Click += new System.EventHandler(this.mnuHelpACATutorial_Click);
            // 
            // mnuHelpACBCTutorial
            // 
            this.mnuHelpACBCTutorial.Name = "mnuHelpACBCTutorial";
            this.mnuHelpACBCTutorial.Size = new System.Drawing.Size(159, 22);
            this.mnuHelpACBCTutorial.Text = "ACBC Tutorial";
            this.mnuHelpACBCTutorial.Click += new System.EventHandler(this.mnuHelpACBCTutorial_Click);
            // 
            // mnuHelpCBCTutorial
            // 
            this.mnuHelpCBCTutorial.Name = "mnuHelpCBCTutorial";
            this.mnuHelpCBCTutorial.Size = new System.Drawing.Size(159, 22);
            this.mnuHelpCBCTutorial.Text = "CBC Tutorial";
            this.mnuHelpCBCTutorial.Click += new System.EventHandler(this.mnuHelpCBCTutorial_Click);
            // 
            // mnuHelpCVATutorial
            // 
            this.mnuHelpCVATutorial.Name = "mnuHelpCVATutorial";
            this.mnuHelpCVATutorial.Size = new System.Drawing.Size(159, 22);
            this.mnuHelpCVATutorial.Text = "CVA Tutorial";
            this.mnuHelpCVATutorial.Click += new System.EventHandler(this.mnuHelpCVATutorial_Click);
            // 
            // mnuHelpMaxDiffTutorial
            // 
            this.mnuHelpMaxDiffTutorial.Name = "mnuHelpMaxDiffTutorial";
            this.mnuHelpMaxDiffTutorial.Size = new System.Drawing.Size(159, 22);
            this.mnuHelpMaxDiffTutorial.Text = "MaxDiff Tutorial";
            this.mnuHelpMaxDiffTutorial.Click += new System.EventHandler(this.mnuHelpMaxDiffTutorial_Click);
            // 
            // mnuHelpSamples
            // 
            this.mnuHelpSamples.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpSamplesCIW,
            this.mnuHelpSamplesACA,
            this.mnuHelpSamplesACBC,
            this.mnuHelpSamplesCBC,
            this.mnuHelpSamplesCVA,
            this.mnuHelpSamplesMaxDiff});
            this.mnuHelpSamples.Name = "mnuHelpSamples";
            this.mnuHelpSamples.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpSamples.Text = "&Sample Studies";
            // 
            // mnuHelpSamplesCIW
            // 
            this.mnuHelpSamplesCIW.Name = "mnuHelpSamplesCIW";
            this.mnuHelpSamplesCIW.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesCIW.Text = "&CiW Sample";
            this.mnuHelpSamplesCIW.Click += new System.EventHandler(this.mnuHelpSamplesCIW_Click);
            // 
            // mnuHelpSamplesACA
            // 
            this.mnuHelpSamplesACA.Name = "mnuHelpSamplesACA";
            this.mnuHelpSamplesACA.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesACA.Text = "&ACA Sample";
            this.mnuHelpSamplesACA.Click += new System.EventHandler(this.mnuHelpSamplesACA_Click);
            // 
            // mnuHelpSamplesACBC
            // 
            this.mnuHelpSamplesACBC.Name = "mnuHelpSamplesACBC";
            this.mnuHelpSamplesACBC.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesACBC.Text = "ACBC &Sample";
            this.mnuHelpSamplesACBC.Click += new System.EventHandler(this.mnuHelpSamplesACBC_Click);
            // 
            // mnuHelpSamplesCBC
            // 
            this.mnuHelpSamplesCBC.Name = "mnuHelpSamplesCBC";
            this.mnuHelpSamplesCBC.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesCBC.Text = "C&BC Sample";
            this.mnuHelpSamplesCBC.Click += new System.EventHandler(this.mnuHelpSamplesCBC_Click);
            // 
            // mnuHelpSamplesCVA
            // 
            this.mnuHelpSamplesCVA.Name = "mnuHelpSamplesCVA";
            this.mnuHelpSamplesCVA.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesCVA.Text = "C&VA Sample";
            this.mnuHelpSamplesCVA.Click += new System.EventHandler(this.mnuHelpSamplesCVA_Click);
            // 
            // mnuHelpSamplesMaxDiff
            // 
            this.mnuHelpSamplesMaxDiff.Name = "mnuHelpSamplesMaxDiff";
            this.mnuHelpSamplesMaxDiff.Size = new System.Drawing.Size(157, 22);
            this.mnuHelpSamplesMaxDiff.Text = "&MaxDiff Sample";
            this.mnuHelpSamplesMaxDiff.Click += new System.EventHandler(this.mnuHelpSamplesMaxDiff_Click);
            // 
            // mnuHelpDash4
            // 
            this.mnuHelpDash4.Name = "mnuHelpDash4";
            this.mnuHelpDash4.Size = new System.Drawing.Size(245, 6);
            // 
            // mnuHelpCheckForNewerVersion
            // 
            this.mnuHelpCheckForNewerVersion.Name = "mnuHelpCheckForNewerVersion";
            this.mnuHelpCheckForNewerVersion.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpCheckForNewerVersion.Text = "Check For &Newer Version...";
            this.mnuHelpCheckForNewerVersion.Click += new System.EventHandler(this.mnuHelpCheckForNewerVersion_Click);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(248, 22);
            this.mnuHelpAbout.Text = "&About BRASATEC Web / License...";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // tvStudy
            // 
            this.tvStudy.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvStudy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tvStudy.Indent = 30;
            this.tvStudy.Location = new System.Drawing.Point(0, 24);
            this.tvStudy.Name = "tvStudy";
            this.tvStudy.Size = new System.Drawing.Size(317, 368);
            this.tvStudy.TabIndex = 0;
            this.tvStudy.DoubleClick += new System.EventHandler(this.tvStudy_DoubleClick);
            this.tvStudy.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tvStudy_MouseDown);
            // 
            // frmStudy
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(317, 392);
            this.Controls.Add(this.tvStudy);
            this.Controls.Add(this.MainMenu1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmStudy";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Study";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmStudy_FormClosed);
            this.Load += new System.EventHandler(this.frmStudy_Load);
            this.MainMenu1.ResumeLayout(false);
            this.MainMenu1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
