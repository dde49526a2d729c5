using ActiproSoftware.SyntaxEditor;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia {
    
    public partial class frmCBC : BRASATECMemoryForm, IProhibitionsUIUser
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCBC));
            ActiproSoftware.SyntaxEditor.Document document1 = new ActiproSoftware.SyntaxEditor.Document();
            ActiproSoftware.SyntaxEditor.Document document2 = new ActiproSoftware.SyntaxEditor.Document();
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmdEditConstSumInputLabel = new System.Windows.Forms.Button();
            this.cmdEditConstSumTotalLabel = new System.Windows.Forms.Button();
            this.cmdRename = new System.Windows.Forms.Button();
            this.cmdAdvanced = new System.Windows.Forms.Button();
            this.cmdPreview = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this._tabSettings_Tab6 = new System.Windows.Forms.TabPage();
            this.multiPanelImages = new BRASATEC.Forms.Controls.MultiPanel();
            this.fraDiscreteChoiceImage = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.fraBestWorstImage = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.fraConstantSumImage = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.responseTypeMultiPanel = new BRASATEC.Forms.Controls.MultiPanel();
            this.panelConstantSumSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.groupBox_ConstantSumOptions = new System.Windows.Forms.GroupBox();
            this.cboConstSumTotalLabelPosition = new System.Windows.Forms.ComboBox();
            this.cboConstSumTotalAlignment = new System.Windows.Forms.ComboBox();
            this.chkConstSumIncludeTotal = new System.Windows.Forms.CheckBox();
            this.chkConstSumRequireSubResponse = new System.Windows.Forms.CheckBox();
            this.chkConstSumAllowDecimals = new System.Windows.Forms.CheckBox();
            this.cboConstSumInputLabelPosition = new System.Windows.Forms.ComboBox();
            this.cmdAdvancedConstSumTotal = new System.Windows.Forms.Button();
            this.txtConstSumTotalLabel = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.txtConstSumTotal = new ScriptTextBox();
            this.txtConstSumInputLabel = new ActiproSoftware.SyntaxEditor.SyntaxEditor();
            this.lblConstSumTotalLabelPositionAfter = new System.Windows.Forms.Label();
            this.lblConstSumTotalLabelPositionBefore = new System.Windows.Forms.Label();
            this.lblConstSumTotalAlignment = new System.Windows.Forms.Label();
            this.lblConstSumTotalLabel = new System.Windows.Forms.Label();
            this.lblConstSumLabelPositionPost = new System.Windows.Forms.Label();
            this.lblConstSumLabelPositionPre = new System.Windows.Forms.Label();
            this.lblConstSumInputLabel = new System.Windows.Forms.Label();
            this.lblConstSumTotal = new System.Windows.Forms.Label();
            this.panelEmpty = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.panelBestWorstSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.groupBox_BestWorstOptions = new System.Windows.Forms.GroupBox();
            this.chkGraphicsBestWorst = new System.Windows.Forms.CheckBox();
            this.cmdGraphicsBestWorst = new System.Windows.Forms.Button();
            this.worstRowBackgroundColor = new ColorPicker();
            this.ctlBestLabel = new FormattedTextEditor();
            this.ctlWorstLabel = new FormattedTextEditor();
            this.bestRowBackgroundColor = new ColorPicker();
            this.fraResponseTypes = new System.Windows.Forms.GroupBox();
            this.optBestWorst = new System.Windows.Forms.RadioButton();
            this.optConstantSum = new System.Windows.Forms.RadioButton();
            this.optDiscreteChoice = new System.Windows.Forms.RadioButton();
            this._tabSettings_Tab5 = new System.Windows.Forms.TabPage();
            this.lblSkipLogic = new System.Windows.Forms.Label();
            this._tabSettings_Tab4 = new System.Windows.Forms.TabPage();
            this.groupAdvancedDesignSettings = new System.Windows.Forms.GroupBox();
            this.lblEnforceNoOverlapNote = new System.Windows.Forms.Label();
            this.chkEnforceNoOverlap = new System.Windows.Forms.CheckBox();
            this.cboConceptSort = new System.Windows.Forms.ComboBox();
            this.cmdConceptSortSettings = new System.Windows.Forms.Button();
            this.lblConceptSorting = new System.Windows.Forms.Label();
            this.lblRandomizeAtts = new System.Windows.Forms.Label();
            this.ctlRandAtts = new RandAtts();
            this.cboDesignMethod = new System.Windows.Forms.ComboBox();
            this.ctlNumDesigns = new NumericTextBox();
            this.ctlDesignSeed = new NumericTextBox();
            this.lblDesignSeed = new System.Windows.Forms.Label();
            this.lblDesignMethod = new System.Windows.Forms.Label();
            this.lblNumDesigns = new System.Windows.Forms.Label();
            this.cmdGenerateDesign = new System.Windows.Forms.Button();
            this.cmdTestDesign = new System.Windows.Forms.Button();
            this.cmdImportExportDesign = new System.Windows.Forms.Button();
            this.fraDesignSettingsHelp = new System.Windows.Forms.GroupBox();
            this.lblDesignHelp = new System.Windows.Forms.Label();
            this.fraExperimentalDesign = new System.Windows.Forms.GroupBox();
            this.cmdToggleAdvanced = new System.Windows.Forms.Button();
            this.lblNoneOption = new System.Windows.Forms.Label();
            this.cmdNoneOptionSettings = new System.Windows.Forms.Button();
            this.cboNoneOption = new System.Windows.Forms.ComboBox();
            this.cmdFixedSettings = new System.Windows.Forms.Button();
            this.ctlNumRTasks = new NumericTextBox();
            this.ctlNumFTasks = new NumericTextBox();
            this.ctlConceptsPerTask = new NumericTextBox();
            this.lblNumRTasks = new System.Windows.Forms.Label();
            this.lblNumFTasks = new System.Windows.Forms.Label();
            this.lblConceptsPerTask = new System.Windows.Forms.Label();
            this.lblConceptsPerTaskNote = new System.Windows.Forms.Label();
            this.fraAdvancedDesignSettings = new System.Windows.Forms.GroupBox();
            this.ctlNumAtts = new NumericTextBox();
            this.lblNumAtts = new System.Windows.Forms.Label();
            this.optAltDesign = new System.Windows.Forms.RadioButton();
            this.optPartDesign = new System.Windows.Forms.RadioButton();
            this.optTradDesign = new System.Windows.Forms.RadioButton();
            this.ctlRotateStart = new NumericTextBox();
            this.ctlRotateEnd = new NumericTextBox();
            this.lblRotateStart = new System.Windows.Forms.Label();
            this.lblRotateEnd = new System.Windows.Forms.Label();
            this.lblOutsideRangeAttDescription = new System.Windows.Forms.Label();
            this.chkAlignAtts = new System.Windows.Forms.CheckBox();
            this._tabSettings_Tab3 = new System.Windows.Forms.TabPage();
            this.fraFormat = new System.Windows.Forms.GroupBox();
            this.lblAttributeLabels = new System.Windows.Forms.Label();
            this.lblLevelText = new System.Windows.Forms.Label();
            this.lblRowSpacingValue = new System.Windows.Forms.Label();
            this.txtRowSpacingValue = new NumericTextBox();
            this.chkRowSpacing = new System.Windows.Forms.CheckBox();
            this.lblConceptSpacingValue = new System.Windows.Forms.Label();
            this.txtConceptSpacingValue = new NumericTextBox();
            this.ctlConceptBorder = new NumericTextBox();
            this.lblConceptBorder = new System.Windows.Forms.Label();
            this.cboTaskAlign = new System.Windows.Forms.ComboBox();
            this.chkConceptSpacing = new System.Windows.Forms.CheckBox();
            this.chkIncludeAttLabels = new System.Windows.Forms.CheckBox();
            this.ctlCellPadding = new NumericTextBox();
            this.ctlLevelBorder = new NumericTextBox();
            this.ctlTaskWidth = new NumericTextBox();
            this.ctlAttLabels = new TextFormatEditor();
            this.ctlLevelText = new TextFormatEditor();
            this.ctlColsPerTask = new NumericTextBox();
            this.ctlAttLabelWidth = new NumericTextBox();
            this.ctlQuestWidth = new NumericTextBox();
            this.ctrlColor1 = new ColorPicker();
            this.ctrlColor2 = new ColorPicker();
            this.lblLevelBorder = new System.Windows.Forms.Label();
            this.lblCellPadding = new System.Windows.Forms.Label();
            this.lblTaskWidth = new System.Windows.Forms.Label();
            this.lblTaskAlign = new System.Windows.Forms.Label();
            this.lblColsPerTask = new System.Windows.Forms.Label();
            this.lblAttLabelWidth = new System.Windows.Forms.Label();
            this.lblQuestWidth = new System.Windows.Forms.Label();
            this.fraDisplayType = new System.Windows.Forms.GroupBox();
            this.cboDisplayType = new System.Windows.Forms.ComboBox();
            this.cmdDisplayTypeSettings = new System.Windows.Forms.Button();
            this._tabSettings_Tab2 = new System.Windows.Forms.TabPage();
            this.ctlAttributes = new Attributes();
            this._tabSettings_Tab1 = new System.Windows.Forms.TabPage();
            this.ctlHeader2 = new FormattedTextEditor();
            this.ctlFooter = new FormattedTextEditor();
            this.ctlHeader1 = new FormattedTextEditor();
            this.tabSettings = new System.Windows.Forms.TabControl();
            this._tab_settings_7 = new System.Windows.Forms.TabPage();
            this.chkRepeatConceptLabels = new System.Windows.Forms.CheckBox();
            this.dgvConceptLabels = new System.Windows.Forms.DataGridView();
            this.chkShowConceptLabels = new System.Windows.Forms.CheckBox();
            this.cmdEditTableRow = new System.Windows.Forms.Button();
            this.ctlFormatConceptLabel = new TextFormatEditor();
            this.ctlBottomCornerLabel = new FormattedTextEditor();
            this.ctlTopCornerLabel = new FormattedTextEditor();
            this._tabSettings_Tab6.SuspendLayout();
            this.multiPanelImages.SuspendLayout();
            this.fraDiscreteChoiceImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.fraBestWorstImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.fraConstantSumImage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.responseTypeMultiPanel.SuspendLayout();
            this.panelConstantSumSettings.SuspendLayout();
            this.groupBox_ConstantSumOptions.SuspendLayout();
            this.panelBestWorstSettings.SuspendLayout();
            this.groupBox_BestWorstOptions.SuspendLayout();
            this.fraResponseTypes.SuspendLayout();
            this._tabSettings_Tab5.SuspendLayout();
            this._tabSettings_Tab4.SuspendLayout();
            this.groupAdvancedDesignSettings.SuspendLayout();
            this.fraDesignSettingsHelp.SuspendLayout();
            this.fraExperimentalDesign.SuspendLayout();
            this.fraAdvancedDesignSettings.SuspendLayout();
            this._tabSettings_Tab3.SuspendLayout();
            this.fraFormat.SuspendLayout();
            this.fraDisplayType.SuspendLayout();
            this._tabSettings_Tab2.SuspendLayout();
            this._tabSettings_Tab1.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this._tab_settings_7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConceptLabels)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdEditConstSumInputLabel
            // 
            this.cmdEditConstSumInputLabel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditConstSumInputLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditConstSumInputLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditConstSumInputLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditConstSumInputLabel.Image = ((System.Drawing.Image)(resources.GetObject("cmdEditConstSumInputLabel.Image")));
            this.cmdEditConstSumInputLabel.Location = new System.Drawing.Point(230, 53);
            this.cmdEditConstSumInputLabel.Name = "cmdEditConstSumInputLabel";
            this.cmdEditConstSumInputLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditConstSumInputLabel.Size = new System.Drawing.Size(25, 25);
            this.cmdEditConstSumInputLabel.TabIndex = 5;
            this.cmdEditConstSumInputLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdEditConstSumInputLabel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdEditConstSumInputLabel, "Edit Text");
            this.cmdEditConstSumInputLabel.UseVisualStyleBackColor = true;
            this.cmdEditConstSumInputLabel.Click += new System.EventHandler(cmdEditConstSumInputLabel_Click);
            // 
            // cmdEditConstSumTotalLabel
            // 
            this.cmdEditConstSumTotalLabel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditConstSumTotalLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditConstSumTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditConstSumTotalLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditConstSumTotalLabel.Image = ((System.Drawing.Image)(resources.GetObject("cmdEditConstSumTotalLabel.Image")));
            this.cmdEditConstSumTotalLabel.Location = new System.Drawing.Point(319, 225);
            this.cmdEditConstSumTotalLabel.Name = "cmdEditConstSumTotalLabel";
            this.cmdEditConstSumTotalLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditConstSumTotalLabel.Size = new System.Drawing.Size(25, 24);
            this.cmdEditConstSumTotalLabel.TabIndex = 16;
            this.cmdEditConstSumTotalLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdEditConstSumTotalLabel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdEditConstSumTotalLabel, "Edit Text");
            this.cmdEditConstSumTotalLabel.UseVisualStyleBackColor = true;
            this.cmdEditConstSumTotalLabel.Click += new System.EventHandler(cmdEditConstSumTotalLabel_Click);
            // 
            // cmdRename
            // 
            this.cmdRename.BackColor = System.Drawing.SystemColors.Control;
            this.cmdRename.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdRename.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRename.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdRename.Location = new System.Drawing.Point(8, 544);
            this.cmdRename.Name = "cmdRename";
            this.cmdRename.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdRename.Size = new System.Drawing.Size(89, 25);
            this.cmdRename.TabIndex = 1;
            this.cmdRename.Text = "&Rename";
            this.cmdRename.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdRename.UseVisualStyleBackColor = true;
            this.cmdRename.Click += new System.EventHandler(cmdRename_Click);
            // 
            // cmdAdvanced
            // 
            this.cmdAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.cmdAdvanced.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdAdvanced.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdvanced.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdAdvanced.Location = new System.Drawing.Point(104, 544);
            this.cmdAdvanced.Name = "cmdAdvanced";
            this.cmdAdvanced.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdAdvanced.Size = new System.Drawing.Size(89, 25);
            this.cmdAdvanced.TabIndex = 2;
            this.cmdAdvanced.Text = "&Advanced...";
            this.cmdAdvanced.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdAdvanced.UseVisualStyleBackColor = true;
            this.cmdAdvanced.Click += new System.EventHandler(cmdAdvanced_Click);
            // 
            // cmdPreview
            // 
            this.cmdPreview.BackColor = System.Drawing.SystemColors.Control;
            this.cmdPreview.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdPreview.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPreview.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdPreview.Location = new System.Drawing.Point(488, 544);
            this.cmdPreview.Name = "cmdPreview";
            this.cmdPreview.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdPreview.Size = new System.Drawing.Size(89, 25);
            this.cmdPreview.TabIndex = 4;
            this.cmdPreview.Text = "&Preview";
            this.cmdPreview.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdPreview.UseVisualStyleBackColor = true;
            this.cmdPreview.Click += new System.EventHandler(cmdPreview_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(592, 544);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(89, 25);
            this.cmdOK.TabIndex = 5;
            this.cmdOK.Text = "&OK";
            this.cmdOK.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(696, 544);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(89, 25);
            this.cmdCancel.TabIndex = 6;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // lblNote
            // 
            this.lblNote.BackColor = System.Drawing.SystemColors.Control;
            this.lblNote.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNote.Location = new System.Drawing.Point(199, 540);
            this.lblNote.Name = "lblNote";
            this.lblNote.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNote.Size = new System.Drawing.Size(283, 35);
            this.lblNote.TabIndex = 3;
            this.lblNote.Text = "Note:  All CBC Random and Fixed Tasks use this format.";
            this.lblNote.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // _tabSettings_Tab6
            // 
            this._tabSettings_Tab6.BackColor = System.Drawing.SystemColors.Control;
            this._tabSettings_Tab6.Controls.Add(this.multiPanelImages);
            this._tabSettings_Tab6.Controls.Add(this.responseTypeMultiPanel);
            this._tabSettings_Tab6.Controls.Add(this.fraResponseTypes);
            this._tabSettings_Tab6.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab6.Name = "_tabSettings_Tab6";
            this._tabSettings_Tab6.Padding = new System.Windows.Forms.Padding(3);
            this._tabSettings_Tab6.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab6.TabIndex = 5;
            this._tabSettings_Tab6.Text = "Response Type";
            // 
            // multiPanelImages
            // 
            this.multiPanelImages.Controls.Add(this.fraDiscreteChoiceImage);
            this.multiPanelImages.Controls.Add(this.fraBestWorstImage);
            this.multiPanelImages.Controls.Add(this.fraConstantSumImage);
            this.multiPanelImages.Location = new System.Drawing.Point(426, 12);
            this.multiPanelImages.Margin = new System.Windows.Forms.Padding(0);
            this.multiPanelImages.Name = "multiPanelImages";
            this.multiPanelImages.SelectedPage = this.fraConstantSumImage;
            this.multiPanelImages.Size = new System.Drawing.Size(327, 183);
            this.multiPanelImages.TabIndex = 9;
            // 
            // fraDiscreteChoiceImage
            // 
            this.fraDiscreteChoiceImage.Controls.Add(this.pictureBox1);
            this.fraDiscreteChoiceImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fraDiscreteChoiceImage.Location = new System.Drawing.Point(0, 0);
            this.fraDiscreteChoiceImage.Name = "fraDiscreteChoiceImage";
            this.fraDiscreteChoiceImage.Size = new System.Drawing.Size(327, 183);
            this.fraDiscreteChoiceImage.TabIndex = 0;
            this.fraDiscreteChoiceImage.TabStop = false;
            this.fraDiscreteChoiceImage.Text = "multiPanelPage1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(323, 177);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // fraBestWorstImage
            // 
            this.fraBestWorstImage.Controls.Add(this.pictureBox2);
            this.fraBestWorstImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fraBestWorstImage.Location = new System.Drawing.Point(0, 0);
            this.fraBestWorstImage.Name = "fraBestWorstImage";
            this.fraBestWorstImage.Size = new System.Drawing.Size(327, 183);
            this.fraBestWorstImage.TabIndex = 1;
            this.fraBestWorstImage.TabStop = false;
            this.fraBestWorstImage.Text = "multiPanelPage2";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(323, 177);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // fraConstantSumImage
            // 
            this.fraConstantSumImage.Controls.Add(this.pictureBox3);
            this.fraConstantSumImage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fraConstantSumImage.Location = new System.Drawing.Point(0, 0);
            this.fraConstantSumImage.Name = "fraConstantSumImage";
            this.fraConstantSumImage.Size = new System.Drawing.Size(327, 183);
            this.fraConstantSumImage.TabIndex = 0;
            this.fraConstantSumImage.TabStop = false;
            this.fraConstantSumImage.Text = "multiPanelPage3";
            // 
            // pictureBox3
            // 
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(0, 0);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(323, 177);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // responseTypeMultiPanel
            // 
            this.responseTypeMultiPanel.Controls.Add(this.panelConstantSumSettings);
            this.responseTypeMultiPanel.Controls.Add(this.panelEmpty);
            this.responseTypeMultiPanel.Controls.Add(this.panelBestWorstSettings);
            this.responseTypeMultiPanel.Location = new System.Drawing.Point(19, 195);
            this.responseTypeMultiPanel.Name = "responseTypeMultiPanel";
            this.responseTypeMultiPanel.SelectedPage = this.panelConstantSumSettings;
            this.responseTypeMultiPanel.Size = new System.Drawing.Size(731, 302);
            this.responseTypeMultiPanel.TabIndex = 8;
            // 
            // panelConstantSumSettings
            // 
            this.panelConstantSumSettings.Controls.Add(this.groupBox_ConstantSumOptions);
            this.panelConstantSumSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConstantSumSettings.Location = new System.Drawing.Point(0, 0);
            this.panelConstantSumSettings.Name = "panelConstantSumSettings";
            this.panelConstantSumSettings.Size = new System.Drawing.Size(731, 302);
            this.panelConstantSumSettings.TabIndex = 1;
            this.panelConstantSumSettings.Text = "panelConstantSumSettings";
            // 
            // groupBox_ConstantSumOptions
            // 
            this.groupBox_ConstantSumOptions.Controls.Add(this.cboConstSumTotalLabelPosition);
            this.groupBox_ConstantSumOptions.Controls.Add(this.cboConstSumTotalAlignment);
            this.groupBox_ConstantSumOptions.Controls.Add(this.chkConstSumIncludeTotal);
            this.groupBox_ConstantSumOptions.Controls.Add(this.chkConstSumRequireSubResponse);
            this.groupBox_ConstantSumOptions.Controls.Add(this.chkConstSumAllowDecimals);
            this.groupBox_ConstantSumOptions.Controls.Add(this.cboConstSumInputLabelPosition);
            this.groupBox_ConstantSumOptions.Controls.Add(this.cmdAdvancedConstSumTotal);
            this.groupBox_ConstantSumOptions.Controls.Add(this.cmdEditConstSumInputLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.cmdEditConstSumTotalLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.txtConstSumTotalLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.txtConstSumTotal);
            this.groupBox_ConstantSumOptions.Controls.Add(this.txtConstSumInputLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumTotalLabelPositionAfter);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumTotalLabelPositionBefore);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumTotalAlignment);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumTotalLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumLabelPositionPost);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumLabelPositionPre);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumInputLabel);
            this.groupBox_ConstantSumOptions.Controls.Add(this.lblConstSumTotal);
            this.groupBox_ConstantSumOptions.Location = new System.Drawing.Point(0, 3);
            this.groupBox_ConstantSumOptions.Name = "groupBox_ConstantSumOptions";
            this.groupBox_ConstantSumOptions.Size = new System.Drawing.Size(731, 296);
            this.groupBox_ConstantSumOptions.TabIndex = 0;
            this.groupBox_ConstantSumOptions.TabStop = false;
            this.groupBox_ConstantSumOptions.Text = "Additional Options";
            // 
            // cboConstSumTotalLabelPosition
            // 
            this.cboConstSumTotalLabelPosition.BackColor = System.Drawing.SystemColors.Window;
            this.cboConstSumTotalLabelPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboConstSumTotalLabelPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstSumTotalLabelPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboConstSumTotalLabelPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboConstSumTotalLabelPosition.Items.AddRange(new object[] {
            "Left",
            "Right"});
            this.cboConstSumTotalLabelPosition.Location = new System.Drawing.Point(215, 254);
            this.cboConstSumTotalLabelPosition.Name = "cboConstSumTotalLabelPosition";
            this.cboConstSumTotalLabelPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboConstSumTotalLabelPosition.Size = new System.Drawing.Size(81, 21);
            this.cboConstSumTotalLabelPosition.TabIndex = 18;
            // 
            // cboConstSumTotalAlignment
            // 
            this.cboConstSumTotalAlignment.BackColor = System.Drawing.SystemColors.Window;
            this.cboConstSumTotalAlignment.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboConstSumTotalAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstSumTotalAlignment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboConstSumTotalAlignment.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboConstSumTotalAlignment.Items.AddRange(new object[] {
            "",
            "Left",
            "Center",
            "Right"});
            this.cboConstSumTotalAlignment.Location = new System.Drawing.Point(215, 199);
            this.cboConstSumTotalAlignment.Name = "cboConstSumTotalAlignment";
            this.cboConstSumTotalAlignment.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboConstSumTotalAlignment.Size = new System.Drawing.Size(81, 21);
            this.cboConstSumTotalAlignment.TabIndex = 13;
            // 
            // chkConstSumIncludeTotal
            // 
            this.chkConstSumIncludeTotal.BackColor = System.Drawing.SystemColors.Control;
            this.chkConstSumIncludeTotal.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkConstSumIncludeTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConstSumIncludeTotal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConstSumIncludeTotal.Location = new System.Drawing.Point(119, 169);
            this.chkConstSumIncludeTotal.Name = "chkConstSumIncludeTotal";
            this.chkConstSumIncludeTotal.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkConstSumIncludeTotal.Size = new System.Drawing.Size(316, 24);
            this.chkConstSumIncludeTotal.TabIndex = 11;
            this.chkConstSumIncludeTotal.Text = "Include a \"Total\" at the bottom of Each Task";
            this.chkConstSumIncludeTotal.UseVisualStyleBackColor = true;
            this.chkConstSumIncludeTotal.CheckedChanged += new System.EventHandler(chkConstSumIncludeTotal_CheckedChanged);
            // 
            // chkConstSumRequireSubResponse
            // 
            this.chkConstSumRequireSubResponse.BackColor = System.Drawing.SystemColors.Control;
            this.chkConstSumRequireSubResponse.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkConstSumRequireSubResponse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConstSumRequireSubResponse.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConstSumRequireSubResponse.Location = new System.Drawing.Point(119, 143);
            this.chkConstSumRequireSubResponse.Name = "chkConstSumRequireSubResponse";
            this.chkConstSumRequireSubResponse.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkConstSumRequireSubResponse.Size = new System.Drawing.Size(316, 24);
            this.chkConstSumRequireSubResponse.TabIndex = 10;
            this.chkConstSumRequireSubResponse.Text = "Require Response to Each Concept";
            this.chkConstSumRequireSubResponse.UseVisualStyleBackColor = true;
            // 
            // chkConstSumAllowDecimals
            // 
            this.chkConstSumAllowDecimals.BackColor = System.Drawing.SystemColors.Control;
            this.chkConstSumAllowDecimals.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkConstSumAllowDecimals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConstSumAllowDecimals.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConstSumAllowDecimals.Location = new System.Drawing.Point(119, 121);
            this.chkConstSumAllowDecimals.Name = "chkConstSumAllowDecimals";
            this.chkConstSumAllowDecimals.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkConstSumAllowDecimals.Size = new System.Drawing.Size(225, 22);
            this.chkConstSumAllowDecimals.TabIndex = 9;
            this.chkConstSumAllowDecimals.Text = "Allow Decimals";
            this.chkConstSumAllowDecimals.UseVisualStyleBackColor = true;
            // 
            // cboConstSumInputLabelPosition
            // 
            this.cboConstSumInputLabelPosition.BackColor = System.Drawing.SystemColors.Window;
            this.cboConstSumInputLabelPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboConstSumInputLabelPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConstSumInputLabelPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboConstSumInputLabelPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboConstSumInputLabelPosition.Items.AddRange(new object[] {
            "Left",
            "Right"});
            this.cboConstSumInputLabelPosition.Location = new System.Drawing.Point(120, 89);
            this.cboConstSumInputLabelPosition.Name = "cboConstSumInputLabelPosition";
            this.cboConstSumInputLabelPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboConstSumInputLabelPosition.Size = new System.Drawing.Size(81, 21);
            this.cboConstSumInputLabelPosition.TabIndex = 7;
            // 
            // cmdAdvancedConstSumTotal
            // 
            this.cmdAdvancedConstSumTotal.BackColor = System.Drawing.SystemColors.Control;
            this.cmdAdvancedConstSumTotal.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdAdvancedConstSumTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdAdvancedConstSumTotal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdAdvancedConstSumTotal.Location = new System.Drawing.Point(261, 21);
            this.cmdAdvancedConstSumTotal.Name = "cmdAdvancedConstSumTotal";
            this.cmdAdvancedConstSumTotal.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdAdvancedConstSumTotal.Size = new System.Drawing.Size(81, 25);
            this.cmdAdvancedConstSumTotal.TabIndex = 2;
            this.cmdAdvancedConstSumTotal.Text = "Advanced...";
            this.cmdAdvancedConstSumTotal.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdAdvancedConstSumTotal.UseVisualStyleBackColor = true;
            this.cmdAdvancedConstSumTotal.Click += new System.EventHandler(cmdResponseTypeAdvancedConstantSumSettings_Click);
            // 
            // txtConstSumTotalLabel
            // 
            this.txtConstSumTotalLabel.AcceptsTab = false;
            this.txtConstSumTotalLabel.BracketHighlightingInclusive = true;
            this.txtConstSumTotalLabel.BracketHighlightingVisible = true;
            document1.Multiline = false;
            this.txtConstSumTotalLabel.Document = document1;
            this.txtConstSumTotalLabel.HideSelection = true;
            this.txtConstSumTotalLabel.IndicatorMarginVisible = false;
            this.txtConstSumTotalLabel.Location = new System.Drawing.Point(215, 227);
            this.txtConstSumTotalLabel.Name = "txtConstSumTotalLabel";
            this.txtConstSumTotalLabel.ScrollBarType = ActiproSoftware.SyntaxEditor.ScrollBarType.None;
            this.txtConstSumTotalLabel.SelectionMarginWidth = 5;
            this.txtConstSumTotalLabel.Size = new System.Drawing.Size(97, 22);
            this.txtConstSumTotalLabel.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            this.txtConstSumTotalLabel.TabIndex = 15;
            // 
            // txtConstSumTotal
            // 
            this.txtConstSumTotal.AllowDecimal = false;
            this.txtConstSumTotal.AllowEmpty = false;
            this.txtConstSumTotal.AllowNegative = true;
            this.txtConstSumTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtConstSumTotal.HtmlToolbar = false;
            this.txtConstSumTotal.Location = new System.Drawing.Point(120, 21);
            this.txtConstSumTotal.Name = "txtConstSumTotal";
            this.txtConstSumTotal.Numeric = false;
            this.txtConstSumTotal.Size = new System.Drawing.Size(137, 25);
            this.txtConstSumTotal.TabIndex = 1;
            // 
            // txtConstSumInputLabel
            // 
            this.txtConstSumInputLabel.AcceptsTab = false;
            this.txtConstSumInputLabel.BracketHighlightingInclusive = true;
            this.txtConstSumInputLabel.BracketHighlightingVisible = true;
            document2.Multiline = false;
            this.txtConstSumInputLabel.Document = document2;
            this.txtConstSumInputLabel.HideSelection = true;
            this.txtConstSumInputLabel.IndicatorMarginVisible = false;
            this.txtConstSumInputLabel.Location = new System.Drawing.Point(120, 56);
            this.txtConstSumInputLabel.Name = "txtConstSumInputLabel";
            this.txtConstSumInputLabel.ScrollBarType = ActiproSoftware.SyntaxEditor.ScrollBarType.None;
            this.txtConstSumInputLabel.SelectionMarginWidth = 5;
            this.txtConstSumInputLabel.Size = new System.Drawing.Size(102, 22);
            this.txtConstSumInputLabel.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            this.txtConstSumInputLabel.TabIndex = 4;
            // 
            // lblConstSumTotalLabelPositionAfter
            // 
            this.lblConstSumTotalLabelPositionAfter.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumTotalLabelPositionAfter.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumTotalLabelPositionAfter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumTotalLabelPositionAfter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumTotalLabelPositionAfter.Location = new System.Drawing.Point(303, 256);
            this.lblConstSumTotalLabelPositionAfter.Name = "lblConstSumTotalLabelPositionAfter";
            this.lblConstSumTotalLabelPositionAfter.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumTotalLabelPositionAfter.Size = new System.Drawing.Size(132, 17);
            this.lblConstSumTotalLabelPositionAfter.TabIndex = 19;
            this.lblConstSumTotalLabelPositionAfter.Text = "of total box";
            // 
            // lblConstSumTotalLabelPositionBefore
            // 
            this.lblConstSumTotalLabelPositionBefore.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumTotalLabelPositionBefore.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumTotalLabelPositionBefore.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumTotalLabelPositionBefore.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumTotalLabelPositionBefore.Location = new System.Drawing.Point(111, 258);
            this.lblConstSumTotalLabelPositionBefore.Name = "lblConstSumTotalLabelPositionBefore";
            this.lblConstSumTotalLabelPositionBefore.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumTotalLabelPositionBefore.Size = new System.Drawing.Size(97, 17);
            this.lblConstSumTotalLabelPositionBefore.TabIndex = 17;
            this.lblConstSumTotalLabelPositionBefore.Text = "Position total label";
            this.lblConstSumTotalLabelPositionBefore.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConstSumTotalAlignment
            // 
            this.lblConstSumTotalAlignment.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumTotalAlignment.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumTotalAlignment.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumTotalAlignment.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumTotalAlignment.Location = new System.Drawing.Point(135, 201);
            this.lblConstSumTotalAlignment.Name = "lblConstSumTotalAlignment";
            this.lblConstSumTotalAlignment.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumTotalAlignment.Size = new System.Drawing.Size(73, 17);
            this.lblConstSumTotalAlignment.TabIndex = 12;
            this.lblConstSumTotalAlignment.Text = "Alignment";
            this.lblConstSumTotalAlignment.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConstSumTotalLabel
            // 
            this.lblConstSumTotalLabel.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumTotalLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumTotalLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumTotalLabel.Location = new System.Drawing.Point(143, 231);
            this.lblConstSumTotalLabel.Name = "lblConstSumTotalLabel";
            this.lblConstSumTotalLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumTotalLabel.Size = new System.Drawing.Size(65, 17);
            this.lblConstSumTotalLabel.TabIndex = 14;
            this.lblConstSumTotalLabel.Text = "Total Label";
            this.lblConstSumTotalLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConstSumLabelPositionPost
            // 
            this.lblConstSumLabelPositionPost.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumLabelPositionPost.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumLabelPositionPost.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumLabelPositionPost.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumLabelPositionPost.Location = new System.Drawing.Point(204, 91);
            this.lblConstSumLabelPositionPost.Name = "lblConstSumLabelPositionPost";
            this.lblConstSumLabelPositionPost.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumLabelPositionPost.Size = new System.Drawing.Size(73, 17);
            this.lblConstSumLabelPositionPost.TabIndex = 8;
            this.lblConstSumLabelPositionPost.Text = "of input box";
            // 
            // lblConstSumLabelPositionPre
            // 
            this.lblConstSumLabelPositionPre.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumLabelPositionPre.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumLabelPositionPre.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumLabelPositionPre.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumLabelPositionPre.Location = new System.Drawing.Point(20, 93);
            this.lblConstSumLabelPositionPre.Name = "lblConstSumLabelPositionPre";
            this.lblConstSumLabelPositionPre.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumLabelPositionPre.Size = new System.Drawing.Size(97, 17);
            this.lblConstSumLabelPositionPre.TabIndex = 6;
            this.lblConstSumLabelPositionPre.Text = "Position input label";
            this.lblConstSumLabelPositionPre.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConstSumInputLabel
            // 
            this.lblConstSumInputLabel.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumInputLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumInputLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumInputLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumInputLabel.Location = new System.Drawing.Point(30, 59);
            this.lblConstSumInputLabel.Name = "lblConstSumInputLabel";
            this.lblConstSumInputLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumInputLabel.Size = new System.Drawing.Size(88, 19);
            this.lblConstSumInputLabel.TabIndex = 3;
            this.lblConstSumInputLabel.Text = "Input Label";
            this.lblConstSumInputLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConstSumTotal
            // 
            this.lblConstSumTotal.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstSumTotal.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstSumTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstSumTotal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstSumTotal.Location = new System.Drawing.Point(27, 26);
            this.lblConstSumTotal.Name = "lblConstSumTotal";
            this.lblConstSumTotal.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstSumTotal.Size = new System.Drawing.Size(91, 20);
            this.lblConstSumTotal.TabIndex = 0;
            this.lblConstSumTotal.Text = "Total";
            this.lblConstSumTotal.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // panelEmpty
            // 
            this.panelEmpty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEmpty.Location = new System.Drawing.Point(0, 0);
            this.panelEmpty.Name = "panelEmpty";
            this.panelEmpty.Size = new System.Drawing.Size(731, 302);
            this.panelEmpty.TabIndex = 0;
            this.panelEmpty.TabStop = false;
            this.panelEmpty.Text = "";
            // 
            // panelBestWorstSettings
            // 
            this.panelBestWorstSettings.Controls.Add(this.groupBox_BestWorstOptions);
            this.panelBestWorstSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelBestWorstSettings.Location = new System.Drawing.Point(0, 0);
            this.panelBestWorstSettings.Name = "panelBestWorstSettings";
            this.panelBestWorstSettings.Size = new System.Drawing.Size(731, 302);
            this.panelBestWorstSettings.TabIndex = 0;
            this.panelBestWorstSettings.Text = "panelBestWorstSettings";
            // 
            // groupBox_BestWorstOptions
            // 
            this.groupBox_BestWorstOptions.Controls.Add(this.chkGraphicsBestWorst);
            this.groupBox_BestWorstOptions.Controls.Add(this.cmdGraphicsBestWorst);
            this.groupBox_BestWorstOptions.Controls.Add(this.worstRowBackgroundColor);
            this.groupBox_BestWorstOptions.Controls.Add(this.ctlBestLabel);
            this.groupBox_BestWorstOptions.Controls.Add(this.ctlWorstLabel);
            this.groupBox_BestWorstOptions.Controls.Add(this.bestRowBackgroundColor);
            this.groupBox_BestWorstOptions.Location = new System.Drawing.Point(3, 3);
            this.groupBox_BestWorstOptions.Name = "groupBox_BestWorstOptions";
            this.groupBox_BestWorstOptions.Size = new System.Drawing.Size(728, 279);
            this.groupBox_BestWorstOptions.TabIndex = 0;
            this.groupBox_BestWorstOptions.TabStop = false;
            this.groupBox_BestWorstOptions.Text = "Additional Options";
            // 
            // chkGraphicsBestWorst
            // 
            this.chkGraphicsBestWorst.AutoSize = true;
            this.chkGraphicsBestWorst.Checked = true;
            this.chkGraphicsBestWorst.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkGraphicsBestWorst.Location = new System.Drawing.Point(23, 218);
            this.chkGraphicsBestWorst.Name = "chkGraphicsBestWorst";
            this.chkGraphicsBestWorst.Size = new System.Drawing.Size(230, 17);
            this.chkGraphicsBestWorst.TabIndex = 4;
            this.chkGraphicsBestWorst.Text = "Use Graphics for Best-Worst Radio Options";
            this.chkGraphicsBestWorst.UseVisualStyleBackColor = true;
            this.chkGraphicsBestWorst.CheckedChanged += new System.EventHandler(this.chkGraphicsBestWorst_CheckedChanged);
            // 
            // cmdGraphicsBestWorst
            // 
            this.cmdGraphicsBestWorst.Location = new System.Drawing.Point(63, 241);
            this.cmdGraphicsBestWorst.Name = "cmdGraphicsBestWorst";
            this.cmdGraphicsBestWorst.Size = new System.Drawing.Size(75, 23);
            this.cmdGraphicsBestWorst.TabIndex = 5;
            this.cmdGraphicsBestWorst.Text = "Settings...";
            this.cmdGraphicsBestWorst.UseVisualStyleBackColor = true;
            this.cmdGraphicsBestWorst.Click += new System.EventHandler(this.cmdGraphicsBestWorst_Click);
            // 
            // worstRowBackgroundColor
            // 
            this.worstRowBackgroundColor.AutoSize = true;
            this.worstRowBackgroundColor.Caption = "Worst Row Background Color";
            this.worstRowBackgroundColor.Color = "";
            this.worstRowBackgroundColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.worstRowBackgroundColor.Location = new System.Drawing.Point(379, 132);
            this.worstRowBackgroundColor.Name = "worstRowBackgroundColor";
            this.worstRowBackgroundColor.Size = new System.Drawing.Size(329, 29);
            this.worstRowBackgroundColor.TabIndex = 3;
            // 
            // ctlBestLabel
            // 
            this.ctlBestLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlBestLabel.Label = "Best Label";
            this.ctlBestLabel.Location = new System.Drawing.Point(23, 25);
            this.ctlBestLabel.Name = "ctlBestLabel";
            this.ctlBestLabel.Size = new System.Drawing.Size(337, 88);
            this.ctlBestLabel.TabIndex = 0;
            // 
            // ctlWorstLabel
            // 
            this.ctlWorstLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlWorstLabel.Label = "Worst Label";
            this.ctlWorstLabel.Location = new System.Drawing.Point(23, 129);
            this.ctlWorstLabel.Name = "ctlWorstLabel";
            this.ctlWorstLabel.Size = new System.Drawing.Size(337, 88);
            this.ctlWorstLabel.TabIndex = 2;
            // 
            // bestRowBackgroundColor
            // 
            this.bestRowBackgroundColor.AutoSize = true;
            this.bestRowBackgroundColor.Caption = "Best Row Background Color";
            this.bestRowBackgroundColor.Color = "";
            this.bestRowBackgroundColor.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.bestRowBackgroundColor.Location = new System.Drawing.Point(379, 27);
            this.bestRowBackgroundColor.Name = "bestRowBackgroundColor";
            this.bestRowBackgroundColor.Size = new System.Drawing.Size(329, 29);
            this.bestRowBackgroundColor.TabIndex = 1;
            // 
            // fraResponseTypes
            // 
            this.fraResponseTypes.Controls.Add(this.optBestWorst);
            this.fraResponseTypes.Controls.Add(this.optConstantSum);
            this.fraResponseTypes.Controls.Add(this.optDiscreteChoice);
            this.fraResponseTypes.Location = new System.Drawing.Point(19, 6);
            this.fraResponseTypes.Name = "fraResponseTypes";
            this.fraResponseTypes.Size = new System.Drawing.Size(402, 183);
            this.fraResponseTypes.TabIndex = 0;
            this.fraResponseTypes.TabStop = false;
            this.fraResponseTypes.Text = "Response Types";
            // 
            // optBestWorst
            // 
            this.optBestWorst.AutoSize = true;
            this.optBestWorst.Location = new System.Drawing.Point(20, 42);
            this.optBestWorst.Name = "optBestWorst";
            this.optBestWorst.Size = new System.Drawing.Size(113, 17);
            this.optBestWorst.TabIndex = 1;
            this.optBestWorst.Tag = this.panelBestWorstSettings;
            this.optBestWorst.Text = "Best-Worst Choice";
            this.optBestWorst.UseVisualStyleBackColor = true;
            this.optBestWorst.Click += new System.EventHandler(optResponseType_Click);
            // 
            // optConstantSum
            // 
            this.optConstantSum.AutoSize = true;
            this.optConstantSum.Location = new System.Drawing.Point(20, 65);
            this.optConstantSum.Name = "optConstantSum";
            this.optConstantSum.Size = new System.Drawing.Size(172, 17);
            this.optConstantSum.TabIndex = 2;
            this.optConstantSum.Tag = this.panelConstantSumSettings;
            this.optConstantSum.Text = "Constant Sum / Chip Allocation";
            this.optConstantSum.UseVisualStyleBackColor = true;
            this.optConstantSum.Click += new System.EventHandler(optResponseType_Click);
            // 
            // optDiscreteChoice
            // 
            this.optDiscreteChoice.AutoSize = true;
            this.optDiscreteChoice.Checked = true;
            this.optDiscreteChoice.Location = new System.Drawing.Point(20, 19);
            this.optDiscreteChoice.Name = "optDiscreteChoice";
            this.optDiscreteChoice.Size = new System.Drawing.Size(100, 17);
            this.optDiscreteChoice.TabIndex = 0;
            this.optDiscreteChoice.TabStop = true;
            this.optDiscreteChoice.Tag = this.panelEmpty;
            this.optDiscreteChoice.Text = "Discrete Choice";
            this.optDiscreteChoice.UseVisualStyleBackColor = true;
            this.optDiscreteChoice.Click += new System.EventHandler(optResponseType_Click);
            // 
            // _tabSettings_Tab5
            // 
            this._tabSettings_Tab5.Controls.Add(this.lblSkipLogic);
            this._tabSettings_Tab5.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab5.Name = "_tabSettings_Tab5";
            this._tabSettings_Tab5.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab5.TabIndex = 4;
            this._tabSettings_Tab5.Text = "Skip Logic";
            // 
            // lblSkipLogic
            // 
            this.lblSkipLogic.BackColor = System.Drawing.SystemColors.Control;
            this.lblSkipLogic.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSkipLogic.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSkipLogic.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSkipLogic.Location = new System.Drawing.Point(12, 10);
            this.lblSkipLogic.Name = "lblSkipLogic";
            this.lblSkipLogic.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSkipLogic.Size = new System.Drawing.Size(745, 33);
            this.lblSkipLogic.TabIndex = 0;
            this.lblSkipLogic.Text = "Conjoint questions may not be skipped from or skipped to directly.  However, you " +
    "may create an empty Text/HTML Filler question next to a conjoint question and s" +
    "kip using the Text/HTML Filler question.";
            // 
            // _tabSettings_Tab4
            // 
            this._tabSettings_Tab4.Controls.Add(this.groupAdvancedDesignSettings);
            this._tabSettings_Tab4.Controls.Add(this.cmdGenerateDesign);
            this._tabSettings_Tab4.Controls.Add(this.cmdTestDesign);
            this._tabSettings_Tab4.Controls.Add(this.cmdImportExportDesign);
            this._tabSettings_Tab4.Controls.Add(this.fraDesignSettingsHelp);
            this._tabSettings_Tab4.Controls.Add(this.fraExperimentalDesign);
            this._tabSettings_Tab4.Controls.Add(this.fraAdvancedDesignSettings);
            this._tabSettings_Tab4.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab4.Name = "_tabSettings_Tab4";
            this._tabSettings_Tab4.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab4.TabIndex = 3;
            this._tabSettings_Tab4.Text = "Design";
            // 
            // groupAdvancedDesignSettings
            // 
            this.groupAdvancedDesignSettings.Controls.Add(this.lblEnforceNoOverlapNote);
            this.groupAdvancedDesignSettings.Controls.Add(this.chkEnforceNoOverlap);
            this.groupAdvancedDesignSettings.Controls.Add(this.cboConceptSort);
            this.groupAdvancedDesignSettings.Controls.Add(this.cmdConceptSortSettings);
            this.groupAdvancedDesignSettings.Controls.Add(this.lblConceptSorting);
            this.groupAdvancedDesignSettings.Controls.Add(this.lblRandomizeAtts);
            this.groupAdvancedDesignSettings.Controls.Add(this.ctlRandAtts);
            this.groupAdvancedDesignSettings.Controls.Add(this.cboDesignMethod);
            this.groupAdvancedDesignSettings.Controls.Add(this.ctlNumDesigns);
            this.groupAdvancedDesignSettings.Controls.Add(this.ctlDesignSeed);
            this.groupAdvancedDesignSettings.Controls.Add(this.lblDesignSeed);
            this.groupAdvancedDesignSettings.Controls.Add(this.lblDesignMethod);
            this.groupAdvancedDesignSettings.Controls.Add(this.lblNumDesigns);
            this.groupAdvancedDesignSettings.Location = new System.Drawing.Point(7, 211);
            this.groupAdvancedDesignSettings.Name = "groupAdvancedDesignSettings";
            this.groupAdvancedDesignSettings.Size = new System.Drawing.Size(409, 244);
            this.groupAdvancedDesignSettings.TabIndex = 1;
            this.groupAdvancedDesignSettings.TabStop = false;
            this.groupAdvancedDesignSettings.Text = "Advanced Settings";
            // 
            // lblEnforceNoOverlapNote
            // 
            this.lblEnforceNoOverlapNote.BackColor = System.Drawing.SystemColors.Control;
            this.lblEnforceNoOverlapNote.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblEnforceNoOverlapNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEnforceNoOverlapNote.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblEnforceNoOverlapNote.Location = new System.Drawing.Point(84, 203);
            this.lblEnforceNoOverlapNote.Name = "lblEnforceNoOverlapNote";
            this.lblEnforceNoOverlapNote.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblEnforceNoOverlapNote.Size = new System.Drawing.Size(304, 37);
            this.lblEnforceNoOverlapNote.TabIndex = 12;
            this.lblEnforceNoOverlapNote.Text = "(Affects Complete Enumeration and Shortcut methods when prohibitions are in use.)" +
    "";
            // 
            // chkEnforceNoOverlap
            // 
            this.chkEnforceNoOverlap.BackColor = System.Drawing.SystemColors.Control;
            this.chkEnforceNoOverlap.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkEnforceNoOverlap.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkEnforceNoOverlap.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkEnforceNoOverlap.Location = new System.Drawing.Point(37, 175);
            this.chkEnforceNoOverlap.Name = "chkEnforceNoOverlap";
            this.chkEnforceNoOverlap.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkEnforceNoOverlap.Size = new System.Drawing.Size(366, 24);
            this.chkEnforceNoOverlap.TabIndex = 11;
            this.chkEnforceNoOverlap.Text = "Show Levels of First Attribute no More than Once per Task";
            this.chkEnforceNoOverlap.UseVisualStyleBackColor = true;
            // 
            // cboConceptSort
            // 
            this.cboConceptSort.BackColor = System.Drawing.SystemColors.Window;
            this.cboConceptSort.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboConceptSort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboConceptSort.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboConceptSort.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboConceptSort.Location = new System.Drawing.Point(187, 145);
            this.cboConceptSort.Name = "cboConceptSort";
            this.cboConceptSort.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboConceptSort.Size = new System.Drawing.Size(133, 21);
            this.cboConceptSort.TabIndex = 9;
            this.cboConceptSort.SelectedIndexChanged += new System.EventHandler(cboConceptSort_SelectedIndexChanged);
            this.cboConceptSort.Enter += new System.EventHandler(cboConceptSort_Enter);
            this.cboConceptSort.Leave += new System.EventHandler(resetHelpText);
            // 
            // cmdConceptSortSettings
            // 
            this.cmdConceptSortSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdConceptSortSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdConceptSortSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdConceptSortSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdConceptSortSettings.Location = new System.Drawing.Point(326, 142);
            this.cmdConceptSortSettings.Name = "cmdConceptSortSettings";
            this.cmdConceptSortSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdConceptSortSettings.Size = new System.Drawing.Size(72, 25);
            this.cmdConceptSortSettings.TabIndex = 10;
            this.cmdConceptSortSettings.Text = "Settings...";
            this.cmdConceptSortSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdConceptSortSettings.UseVisualStyleBackColor = true;
            this.cmdConceptSortSettings.Click += new System.EventHandler(cmdConceptSortSettings_Click);
            // 
            // lblConceptSorting
            // 
            this.lblConceptSorting.Location = new System.Drawing.Point(45, 143);
            this.lblConceptSorting.Name = "lblConceptSorting";
            this.lblConceptSorting.Size = new System.Drawing.Size(141, 23);
            this.lblConceptSorting.TabIndex = 8;
            this.lblConceptSorting.Text = "Concept Sorting";
            this.lblConceptSorting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRandomizeAtts
            // 
            this.lblRandomizeAtts.Location = new System.Drawing.Point(20, 109);
            this.lblRandomizeAtts.Name = "lblRandomizeAtts";
            this.lblRandomizeAtts.Size = new System.Drawing.Size(166, 23);
            this.lblRandomizeAtts.TabIndex = 6;
            this.lblRandomizeAtts.Text = "Attribute Randomization";
            this.lblRandomizeAtts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // ctlRandAtts
            // 
            this.ctlRandAtts.FirstRandomAtt = 0;
            this.ctlRandAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlRandAtts.LastRandomAtt = 0;
            this.ctlRandAtts.Location = new System.Drawing.Point(187, 109);
            this.ctlRandAtts.Name = "ctlRandAtts";
            this.ctlRandAtts.RandType = ERandType.Enum.UNDEFINED;
            this.ctlRandAtts.Size = new System.Drawing.Size(214, 30);
            this.ctlRandAtts.TabIndex = 7;
            this.ctlRandAtts.Enter += new System.EventHandler(ctlRandAtts_Enter);
            this.ctlRandAtts.Leave += new System.EventHandler(resetHelpText);
            // 
            // cboDesignMethod
            // 
            this.cboDesignMethod.BackColor = System.Drawing.SystemColors.Window;
            this.cboDesignMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboDesignMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDesignMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDesignMethod.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboDesignMethod.Location = new System.Drawing.Point(187, 28);
            this.cboDesignMethod.Name = "cboDesignMethod";
            this.cboDesignMethod.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboDesignMethod.Size = new System.Drawing.Size(169, 21);
            this.cboDesignMethod.TabIndex = 1;
            this.cboDesignMethod.SelectedIndexChanged += new System.EventHandler(cboDesignMethod_SelectedIndexChanged);
            this.cboDesignMethod.Enter += new System.EventHandler(cboDesignMethod_Enter);
            this.cboDesignMethod.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlNumDesigns
            // 
            this.ctlNumDesigns.Location = new System.Drawing.Point(187, 60);
            this.ctlNumDesigns.MaxLength = 3;
            this.ctlNumDesigns.Name = "ctlNumDesigns";
            this.ctlNumDesigns.Size = new System.Drawing.Size(49, 20);
            this.ctlNumDesigns.TabIndex = 3;
            this.ctlNumDesigns.Text = "0";
            this.ctlNumDesigns.Enter += new System.EventHandler(ctlNumDesigns_Enter);
            this.ctlNumDesigns.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlDesignSeed
            // 
            this.ctlDesignSeed.Location = new System.Drawing.Point(187, 83);
            this.ctlDesignSeed.MaxLength = 9;
            this.ctlDesignSeed.Name = "ctlDesignSeed";
            this.ctlDesignSeed.Size = new System.Drawing.Size(49, 20);
            this.ctlDesignSeed.TabIndex = 5;
            this.ctlDesignSeed.Text = "0";
            this.ctlDesignSeed.Enter += new System.EventHandler(ctlDesignSeed_Enter);
            this.ctlDesignSeed.Leave += new System.EventHandler(resetHelpText);
            // 
            // lblDesignSeed
            // 
            this.lblDesignSeed.BackColor = System.Drawing.SystemColors.Control;
            this.lblDesignSeed.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDesignSeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignSeed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignSeed.Location = new System.Drawing.Point(17, 86);
            this.lblDesignSeed.Name = "lblDesignSeed";
            this.lblDesignSeed.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDesignSeed.Size = new System.Drawing.Size(169, 17);
            this.lblDesignSeed.TabIndex = 4;
            this.lblDesignSeed.Text = "Design Seed";
            this.lblDesignSeed.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDesignMethod
            // 
            this.lblDesignMethod.BackColor = System.Drawing.SystemColors.Control;
            this.lblDesignMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDesignMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignMethod.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignMethod.Location = new System.Drawing.Point(11, 31);
            this.lblDesignMethod.Name = "lblDesignMethod";
            this.lblDesignMethod.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDesignMethod.Size = new System.Drawing.Size(175, 18);
            this.lblDesignMethod.TabIndex = 0;
            this.lblDesignMethod.Text = "Random Task Generation Method";
            this.lblDesignMethod.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNumDesigns
            // 
            this.lblNumDesigns.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumDesigns.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumDesigns.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumDesigns.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumDesigns.Location = new System.Drawing.Point(8, 63);
            this.lblNumDesigns.Name = "lblNumDesigns";
            this.lblNumDesigns.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumDesigns.Size = new System.Drawing.Size(178, 17);
            this.lblNumDesigns.TabIndex = 2;
            this.lblNumDesigns.Text = "Questionnaire Versions";
            this.lblNumDesigns.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmdGenerateDesign
            // 
            this.cmdGenerateDesign.BackColor = System.Drawing.SystemColors.Control;
            this.cmdGenerateDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdGenerateDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdGenerateDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdGenerateDesign.Location = new System.Drawing.Point(7, 461);
            this.cmdGenerateDesign.Name = "cmdGenerateDesign";
            this.cmdGenerateDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdGenerateDesign.Size = new System.Drawing.Size(121, 25);
            this.cmdGenerateDesign.TabIndex = 4;
            this.cmdGenerateDesign.Text = "Generate Design";
            this.cmdGenerateDesign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdGenerateDesign.UseVisualStyleBackColor = true;
            this.cmdGenerateDesign.Click += new System.EventHandler(cmdGenerateDesign_Click);
            // 
            // cmdTestDesign
            // 
            this.cmdTestDesign.BackColor = System.Drawing.SystemColors.Control;
            this.cmdTestDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdTestDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdTestDesign.Location = new System.Drawing.Point(135, 461);
            this.cmdTestDesign.Name = "cmdTestDesign";
            this.cmdTestDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdTestDesign.Size = new System.Drawing.Size(121, 25);
            this.cmdTestDesign.TabIndex = 5;
            this.cmdTestDesign.Text = "Test Design...";
            this.cmdTestDesign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdTestDesign.UseVisualStyleBackColor = true;
            this.cmdTestDesign.Click += new System.EventHandler(cmdTestDesign_Click);
            // 
            // cmdImportExportDesign
            // 
            this.cmdImportExportDesign.BackColor = System.Drawing.SystemColors.Control;
            this.cmdImportExportDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdImportExportDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdImportExportDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdImportExportDesign.Location = new System.Drawing.Point(263, 461);
            this.cmdImportExportDesign.Name = "cmdImportExportDesign";
            this.cmdImportExportDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdImportExportDesign.Size = new System.Drawing.Size(137, 25);
            this.cmdImportExportDesign.TabIndex = 6;
            this.cmdImportExportDesign.Text = "Import / Export Design...";
            this.cmdImportExportDesign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdImportExportDesign.UseVisualStyleBackColor = true;
            this.cmdImportExportDesign.Click += new System.EventHandler(cmdImportExportDesign_Click);
            // 
            // fraDesignSettingsHelp
            // 
            this.fraDesignSettingsHelp.Controls.Add(this.lblDesignHelp);
            this.fraDesignSettingsHelp.Location = new System.Drawing.Point(422, 12);
            this.fraDesignSettingsHelp.Name = "fraDesignSettingsHelp";
            this.fraDesignSettingsHelp.Size = new System.Drawing.Size(330, 193);
            this.fraDesignSettingsHelp.TabIndex = 2;
            this.fraDesignSettingsHelp.TabStop = false;
            this.fraDesignSettingsHelp.Text = "Design Settings Help";
            // 
            // lblDesignHelp
            // 
            this.lblDesignHelp.BackColor = System.Drawing.SystemColors.Control;
            this.lblDesignHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDesignHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignHelp.Location = new System.Drawing.Point(16, 24);
            this.lblDesignHelp.Name = "lblDesignHelp";
            this.lblDesignHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDesignHelp.Size = new System.Drawing.Size(298, 160);
            this.lblDesignHelp.TabIndex = 0;
            this.lblDesignHelp.Text = m_strDesignHelpDefault;
            // 
            // fraExperimentalDesign
            // 
            this.fraExperimentalDesign.Controls.Add(this.cmdToggleAdvanced);
            this.fraExperimentalDesign.Controls.Add(this.lblNoneOption);
            this.fraExperimentalDesign.Controls.Add(this.cmdNoneOptionSettings);
            this.fraExperimentalDesign.Controls.Add(this.cboNoneOption);
            this.fraExperimentalDesign.Controls.Add(this.cmdFixedSettings);
            this.fraExperimentalDesign.Controls.Add(this.ctlNumRTasks);
            this.fraExperimentalDesign.Controls.Add(this.ctlNumFTasks);
            this.fraExperimentalDesign.Controls.Add(this.ctlConceptsPerTask);
            this.fraExperimentalDesign.Controls.Add(this.lblNumRTasks);
            this.fraExperimentalDesign.Controls.Add(this.lblNumFTasks);
            this.fraExperimentalDesign.Controls.Add(this.lblConceptsPerTask);
            this.fraExperimentalDesign.Controls.Add(this.lblConceptsPerTaskNote);
            this.fraExperimentalDesign.Location = new System.Drawing.Point(7, 12);
            this.fraExperimentalDesign.Name = "fraExperimentalDesign";
            this.fraExperimentalDesign.Size = new System.Drawing.Size(409, 193);
            this.fraExperimentalDesign.TabIndex = 0;
            this.fraExperimentalDesign.TabStop = false;
            this.fraExperimentalDesign.Text = "Design Settings";
            // 
            // cmdToggleAdvanced
            // 
            this.cmdToggleAdvanced.Location = new System.Drawing.Point(108, 156);
            this.cmdToggleAdvanced.Name = "cmdToggleAdvanced";
            this.cmdToggleAdvanced.Size = new System.Drawing.Size(166, 28);
            this.cmdToggleAdvanced.TabIndex = 11;
            this.cmdToggleAdvanced.Text = "Hide Advanced Settings";
            this.cmdToggleAdvanced.UseVisualStyleBackColor = true;
            this.cmdToggleAdvanced.Click += new System.EventHandler(this.cmdToggleAdvanced_Click);
            // 
            // lblNoneOption
            // 
            this.lblNoneOption.Location = new System.Drawing.Point(34, 102);
            this.lblNoneOption.Name = "lblNoneOption";
            this.lblNoneOption.Size = new System.Drawing.Size(144, 23);
            this.lblNoneOption.TabIndex = 3;
            this.lblNoneOption.Text = "None Option";
            this.lblNoneOption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmdNoneOptionSettings
            // 
            this.cmdNoneOptionSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdNoneOptionSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdNoneOptionSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdNoneOptionSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdNoneOptionSettings.Location = new System.Drawing.Point(326, 99);
            this.cmdNoneOptionSettings.Name = "cmdNoneOptionSettings";
            this.cmdNoneOptionSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdNoneOptionSettings.Size = new System.Drawing.Size(72, 25);
            this.cmdNoneOptionSettings.TabIndex = 10;
            this.cmdNoneOptionSettings.Text = "Settings...";
            this.cmdNoneOptionSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdNoneOptionSettings.UseVisualStyleBackColor = true;
            this.cmdNoneOptionSettings.Click += new System.EventHandler(cmdNoneOptionSettings_Click);
            // 
            // cboNoneOption
            // 
            this.cboNoneOption.BackColor = System.Drawing.SystemColors.Window;
            this.cboNoneOption.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboNoneOption.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNoneOption.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboNoneOption.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboNoneOption.Location = new System.Drawing.Point(179, 102);
            this.cboNoneOption.Name = "cboNoneOption";
            this.cboNoneOption.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboNoneOption.Size = new System.Drawing.Size(141, 21);
            this.cboNoneOption.TabIndex = 9;
            this.cboNoneOption.SelectedIndexChanged += new System.EventHandler(cboNoneOption_SelectedIndexChanged);
            this.cboNoneOption.Enter += new System.EventHandler(cboNoneOption_Enter);
            this.cboNoneOption.Leave += new System.EventHandler(resetHelpText);
            // 
            // cmdFixedSettings
            // 
            this.cmdFixedSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdFixedSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdFixedSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdFixedSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdFixedSettings.Location = new System.Drawing.Point(235, 46);
            this.cmdFixedSettings.Name = "cmdFixedSettings";
            this.cmdFixedSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdFixedSettings.Size = new System.Drawing.Size(163, 25);
            this.cmdFixedSettings.TabIndex = 6;
            this.cmdFixedSettings.Text = "Fixed Task Designs...";
            this.cmdFixedSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdFixedSettings.UseVisualStyleBackColor = true;
            this.cmdFixedSettings.Click += new System.EventHandler(cmdFixedSettings_Click);
            // 
            // ctlNumRTasks
            // 
            this.ctlNumRTasks.Location = new System.Drawing.Point(179, 24);
            this.ctlNumRTasks.MaxLength = 3;
            this.ctlNumRTasks.Name = "ctlNumRTasks";
            this.ctlNumRTasks.Size = new System.Drawing.Size(49, 20);
            this.ctlNumRTasks.TabIndex = 4;
            this.ctlNumRTasks.Text = "0";
            this.ctlNumRTasks.Enter += new System.EventHandler(ctlNumRTasks_Enter);
            this.ctlNumRTasks.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlNumFTasks
            // 
            this.ctlNumFTasks.Location = new System.Drawing.Point(179, 48);
            this.ctlNumFTasks.MaxLength = 3;
            this.ctlNumFTasks.Name = "ctlNumFTasks";
            this.ctlNumFTasks.Size = new System.Drawing.Size(49, 20);
            this.ctlNumFTasks.TabIndex = 5;
            this.ctlNumFTasks.Text = "0";
            this.ctlNumFTasks.Enter += new System.EventHandler(ctlNumFTasks_Enter);
            this.ctlNumFTasks.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlConceptsPerTask
            // 
            this.ctlConceptsPerTask.Location = new System.Drawing.Point(179, 72);
            this.ctlConceptsPerTask.MaxLength = 3;
            this.ctlConceptsPerTask.Name = "ctlConceptsPerTask";
            this.ctlConceptsPerTask.Size = new System.Drawing.Size(49, 20);
            this.ctlConceptsPerTask.TabIndex = 7;
            this.ctlConceptsPerTask.Text = "0";
            this.ctlConceptsPerTask.Enter += new System.EventHandler(ctlConceptsPerTask_Enter);
            this.ctlConceptsPerTask.Leave += new System.EventHandler(ctlConceptsPerTask_Change);
            // 
            // lblNumRTasks
            // 
            this.lblNumRTasks.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumRTasks.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumRTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumRTasks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumRTasks.Location = new System.Drawing.Point(9, 27);
            this.lblNumRTasks.Name = "lblNumRTasks";
            this.lblNumRTasks.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumRTasks.Size = new System.Drawing.Size(169, 17);
            this.lblNumRTasks.TabIndex = 0;
            this.lblNumRTasks.Text = "Random Tasks";
            this.lblNumRTasks.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNumFTasks
            // 
            this.lblNumFTasks.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumFTasks.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumFTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumFTasks.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumFTasks.Location = new System.Drawing.Point(9, 51);
            this.lblNumFTasks.Name = "lblNumFTasks";
            this.lblNumFTasks.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumFTasks.Size = new System.Drawing.Size(169, 16);
            this.lblNumFTasks.TabIndex = 1;
            this.lblNumFTasks.Text = "Fixed Tasks";
            this.lblNumFTasks.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConceptsPerTask
            // 
            this.lblConceptsPerTask.BackColor = System.Drawing.SystemColors.Control;
            this.lblConceptsPerTask.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConceptsPerTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConceptsPerTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConceptsPerTask.Location = new System.Drawing.Point(6, 75);
            this.lblConceptsPerTask.Name = "lblConceptsPerTask";
            this.lblConceptsPerTask.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConceptsPerTask.Size = new System.Drawing.Size(172, 17);
            this.lblConceptsPerTask.TabIndex = 2;
            this.lblConceptsPerTask.Text = "Concepts per Task";
            this.lblConceptsPerTask.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblConceptsPerTaskNote
            // 
            this.lblConceptsPerTaskNote.BackColor = System.Drawing.SystemColors.Control;
            this.lblConceptsPerTaskNote.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConceptsPerTaskNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConceptsPerTaskNote.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConceptsPerTaskNote.Location = new System.Drawing.Point(235, 75);
            this.lblConceptsPerTaskNote.Name = "lblConceptsPerTaskNote";
            this.lblConceptsPerTaskNote.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConceptsPerTaskNote.Size = new System.Drawing.Size(163, 17);
            this.lblConceptsPerTaskNote.TabIndex = 8;
            this.lblConceptsPerTaskNote.Text = "(excluding None option)";
            // 
            // fraAdvancedDesignSettings
            // 
            this.fraAdvancedDesignSettings.Controls.Add(this.ctlNumAtts);
            this.fraAdvancedDesignSettings.Controls.Add(this.lblNumAtts);
            this.fraAdvancedDesignSettings.Controls.Add(this.optAltDesign);
            this.fraAdvancedDesignSettings.Controls.Add(this.optPartDesign);
            this.fraAdvancedDesignSettings.Controls.Add(this.optTradDesign);
            this.fraAdvancedDesignSettings.Controls.Add(this.ctlRotateStart);
            this.fraAdvancedDesignSettings.Controls.Add(this.ctlRotateEnd);
            this.fraAdvancedDesignSettings.Controls.Add(this.lblRotateStart);
            this.fraAdvancedDesignSettings.Controls.Add(this.lblRotateEnd);
            this.fraAdvancedDesignSettings.Controls.Add(this.lblOutsideRangeAttDescription);
            this.fraAdvancedDesignSettings.Controls.Add(this.chkAlignAtts);
            this.fraAdvancedDesignSettings.Location = new System.Drawing.Point(422, 211);
            this.fraAdvancedDesignSettings.Name = "fraAdvancedDesignSettings";
            this.fraAdvancedDesignSettings.Size = new System.Drawing.Size(330, 244);
            this.fraAdvancedDesignSettings.TabIndex = 3;
            this.fraAdvancedDesignSettings.TabStop = false;
            this.fraAdvancedDesignSettings.Text = "Advanced Design Module Settings";
            // 
            // ctlNumAtts
            // 
            this.ctlNumAtts.Location = new System.Drawing.Point(176, 130);
            this.ctlNumAtts.MaxLength = 3;
            this.ctlNumAtts.Name = "ctlNumAtts";
            this.ctlNumAtts.Size = new System.Drawing.Size(34, 20);
            this.ctlNumAtts.TabIndex = 5;
            this.ctlNumAtts.Text = "0";
            this.ctlNumAtts.Enter += new System.EventHandler(optADM_Enter);
            this.ctlNumAtts.Leave += new System.EventHandler(resetHelpText);
            // 
            // lblNumAtts
            // 
            this.lblNumAtts.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumAtts.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumAtts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumAtts.Location = new System.Drawing.Point(8, 133);
            this.lblNumAtts.Name = "lblNumAtts";
            this.lblNumAtts.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumAtts.Size = new System.Drawing.Size(163, 17);
            this.lblNumAtts.TabIndex = 4;
            this.lblNumAtts.Text = "Attributes to Show";
            this.lblNumAtts.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // optAltDesign
            // 
            this.optAltDesign.BackColor = System.Drawing.SystemColors.Control;
            this.optAltDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.optAltDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optAltDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optAltDesign.Location = new System.Drawing.Point(16, 51);
            this.optAltDesign.Name = "optAltDesign";
            this.optAltDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optAltDesign.Size = new System.Drawing.Size(185, 27);
            this.optAltDesign.TabIndex = 1;
            this.optAltDesign.TabStop = true;
            this.optAltDesign.Text = "Alternative-Specific CBC Design";
            this.optAltDesign.UseVisualStyleBackColor = false;
            this.optAltDesign.CheckedChanged += new System.EventHandler(optAltDesign_CheckedChanged);
            this.optAltDesign.Enter += new System.EventHandler(optADM_Enter);
            this.optAltDesign.Leave += new System.EventHandler(resetHelpText);
            // 
            // optPartDesign
            // 
            this.optPartDesign.BackColor = System.Drawing.SystemColors.Control;
            this.optPartDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.optPartDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optPartDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optPartDesign.Location = new System.Drawing.Point(16, 103);
            this.optPartDesign.Name = "optPartDesign";
            this.optPartDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optPartDesign.Size = new System.Drawing.Size(201, 27);
            this.optPartDesign.TabIndex = 3;
            this.optPartDesign.TabStop = true;
            this.optPartDesign.Text = "Partial-Profile CBC Design";
            this.optPartDesign.UseVisualStyleBackColor = true;
            this.optPartDesign.CheckedChanged += new System.EventHandler(optPartDesign_CheckedChanged);
            this.optPartDesign.Enter += new System.EventHandler(optADM_Enter);
            this.optPartDesign.Leave += new System.EventHandler(resetHelpText);
            // 
            // optTradDesign
            // 
            this.optTradDesign.BackColor = System.Drawing.SystemColors.Control;
            this.optTradDesign.Checked = true;
            this.optTradDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.optTradDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optTradDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optTradDesign.Location = new System.Drawing.Point(16, 24);
            this.optTradDesign.Name = "optTradDesign";
            this.optTradDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optTradDesign.Size = new System.Drawing.Size(209, 25);
            this.optTradDesign.TabIndex = 0;
            this.optTradDesign.TabStop = true;
            this.optTradDesign.Text = "Traditional Full-Profile CBC Design";
            this.optTradDesign.UseVisualStyleBackColor = true;
            this.optTradDesign.CheckedChanged += new System.EventHandler(optTradDesign_CheckedChanged);
            this.optTradDesign.Enter += new System.EventHandler(optADM_Enter);
            this.optTradDesign.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlRotateStart
            // 
            this.ctlRotateStart.Location = new System.Drawing.Point(175, 157);
            this.ctlRotateStart.MaxLength = 3;
            this.ctlRotateStart.Name = "ctlRotateStart";
            this.ctlRotateStart.Size = new System.Drawing.Size(35, 20);
            this.ctlRotateStart.TabIndex = 8;
            this.ctlRotateStart.Text = "0";
            this.ctlRotateStart.Enter += new System.EventHandler(optADM_Enter);
            this.ctlRotateStart.Leave += new System.EventHandler(resetHelpText);
            // 
            // ctlRotateEnd
            // 
            this.ctlRotateEnd.Location = new System.Drawing.Point(270, 157);
            this.ctlRotateEnd.MaxLength = 3;
            this.ctlRotateEnd.Name = "ctlRotateEnd";
            this.ctlRotateEnd.Size = new System.Drawing.Size(31, 20);
            this.ctlRotateEnd.TabIndex = 9;
            this.ctlRotateEnd.Text = "0";
            this.ctlRotateEnd.Enter += new System.EventHandler(optADM_Enter);
            this.ctlRotateEnd.Leave += new System.EventHandler(resetHelpText);
            // 
            // lblRotateStart
            // 
            this.lblRotateStart.BackColor = System.Drawing.SystemColors.Control;
            this.lblRotateStart.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRotateStart.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRotateStart.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRotateStart.Location = new System.Drawing.Point(68, 160);
            this.lblRotateStart.Name = "lblRotateStart";
            this.lblRotateStart.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblRotateStart.Size = new System.Drawing.Size(102, 17);
            this.lblRotateStart.TabIndex = 6;
            this.lblRotateStart.Text = "Rotate Attribute";
            this.lblRotateStart.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblRotateEnd
            // 
            this.lblRotateEnd.BackColor = System.Drawing.SystemColors.Control;
            this.lblRotateEnd.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRotateEnd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRotateEnd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRotateEnd.Location = new System.Drawing.Point(136, 160);
            this.lblRotateEnd.Name = "lblRotateEnd";
            this.lblRotateEnd.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblRotateEnd.Size = new System.Drawing.Size(129, 17);
            this.lblRotateEnd.TabIndex = 7;
            this.lblRotateEnd.Text = "through";
            this.lblRotateEnd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblOutsideRangeAttDescription
            // 
            this.lblOutsideRangeAttDescription.BackColor = System.Drawing.SystemColors.Control;
            this.lblOutsideRangeAttDescription.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblOutsideRangeAttDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOutsideRangeAttDescription.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOutsideRangeAttDescription.Location = new System.Drawing.Point(3, 191);
            this.lblOutsideRangeAttDescription.Name = "lblOutsideRangeAttDescription";
            this.lblOutsideRangeAttDescription.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblOutsideRangeAttDescription.Size = new System.Drawing.Size(324, 49);
            this.lblOutsideRangeAttDescription.TabIndex = 10;
            this.lblOutsideRangeAttDescription.Text = "Note: Attributes outside of the above range are shown in all tasks.";
            this.lblOutsideRangeAttDescription.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // chkAlignAtts
            // 
            this.chkAlignAtts.BackColor = System.Drawing.SystemColors.Control;
            this.chkAlignAtts.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkAlignAtts.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkAlignAtts.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkAlignAtts.Location = new System.Drawing.Point(33, 72);
            this.chkAlignAtts.Name = "chkAlignAtts";
            this.chkAlignAtts.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkAlignAtts.Size = new System.Drawing.Size(279, 33);
            this.chkAlignAtts.TabIndex = 2;
            this.chkAlignAtts.Text = "Align Common Attributes on Same Row";
            this.chkAlignAtts.UseVisualStyleBackColor = false;
            this.chkAlignAtts.Enter += new System.EventHandler(optADM_Enter);
            this.chkAlignAtts.Leave += new System.EventHandler(resetHelpText);
            // 
            // _tabSettings_Tab3
            // 
            this._tabSettings_Tab3.Controls.Add(this.fraFormat);
            this._tabSettings_Tab3.Controls.Add(this.fraDisplayType);
            this._tabSettings_Tab3.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab3.Name = "_tabSettings_Tab3";
            this._tabSettings_Tab3.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab3.TabIndex = 2;
            this._tabSettings_Tab3.Text = "Format";
            // 
            // fraFormat
            // 
            this.fraFormat.Controls.Add(this.lblAttributeLabels);
            this.fraFormat.Controls.Add(this.lblLevelText);
            this.fraFormat.Controls.Add(this.lblRowSpacingValue);
            this.fraFormat.Controls.Add(this.txtRowSpacingValue);
            this.fraFormat.Controls.Add(this.chkRowSpacing);
            this.fraFormat.Controls.Add(this.lblConceptSpacingValue);
            this.fraFormat.Controls.Add(this.txtConceptSpacingValue);
            this.fraFormat.Controls.Add(this.ctlConceptBorder);
            this.fraFormat.Controls.Add(this.lblConceptBorder);
            this.fraFormat.Controls.Add(this.cboTaskAlign);
            this.fraFormat.Controls.Add(this.chkConceptSpacing);
            this.fraFormat.Controls.Add(this.chkIncludeAttLabels);
            this.fraFormat.Controls.Add(this.ctlCellPadding);
            this.fraFormat.Controls.Add(this.ctlLevelBorder);
            this.fraFormat.Controls.Add(this.ctlTaskWidth);
            this.fraFormat.Controls.Add(this.ctlAttLabels);
            this.fraFormat.Controls.Add(this.ctlLevelText);
            this.fraFormat.Controls.Add(this.ctlColsPerTask);
            this.fraFormat.Controls.Add(this.ctlAttLabelWidth);
            this.fraFormat.Controls.Add(this.ctlQuestWidth);
            this.fraFormat.Controls.Add(this.ctrlColor1);
            this.fraFormat.Controls.Add(this.ctrlColor2);
            this.fraFormat.Controls.Add(this.lblLevelBorder);
            this.fraFormat.Controls.Add(this.lblCellPadding);
            this.fraFormat.Controls.Add(this.lblTaskWidth);
            this.fraFormat.Controls.Add(this.lblTaskAlign);
            this.fraFormat.Controls.Add(this.lblColsPerTask);
            this.fraFormat.Controls.Add(this.lblAttLabelWidth);
            this.fraFormat.Controls.Add(this.lblQuestWidth);
            this.fraFormat.Location = new System.Drawing.Point(10, 10);
            this.fraFormat.Name = "fraFormat";
            this.fraFormat.Size = new System.Drawing.Size(745, 395);
            this.fraFormat.TabIndex = 0;
            this.fraFormat.TabStop = false;
            this.fraFormat.Text = "Format Options";
            // 
            // lblAttributeLabels
            // 
            this.lblAttributeLabels.Location = new System.Drawing.Point(310, 89);
            this.lblAttributeLabels.Name = "lblAttributeLabels";
            this.lblAttributeLabels.Size = new System.Drawing.Size(105, 33);
            this.lblAttributeLabels.TabIndex = 23;
            this.lblAttributeLabels.Text = "Attribute Labels";
            this.lblAttributeLabels.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblLevelText
            // 
            this.lblLevelText.Location = new System.Drawing.Point(310, 14);
            this.lblLevelText.Name = "lblLevelText";
            this.lblLevelText.Size = new System.Drawing.Size(105, 33);
            this.lblLevelText.TabIndex = 18;
            this.lblLevelText.Text = "Level Text";
            this.lblLevelText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblRowSpacingValue
            // 
            this.lblRowSpacingValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblRowSpacingValue.Location = new System.Drawing.Point(9, 293);
            this.lblRowSpacingValue.Name = "lblRowSpacingValue";
            this.lblRowSpacingValue.Size = new System.Drawing.Size(240, 23);
            this.lblRowSpacingValue.TabIndex = 16;
            this.lblRowSpacingValue.Text = "Space Between Rows (pixels)";
            this.lblRowSpacingValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtRowSpacingValue
            // 
            this.txtRowSpacingValue.AllowEmpty = true;
            this.txtRowSpacingValue.Location = new System.Drawing.Point(255, 295);
            this.txtRowSpacingValue.Name = "txtRowSpacingValue";
            this.txtRowSpacingValue.Size = new System.Drawing.Size(42, 20);
            this.txtRowSpacingValue.TabIndex = 17;
            // 
            // chkRowSpacing
            // 
            this.chkRowSpacing.AutoSize = true;
            this.chkRowSpacing.BackColor = System.Drawing.SystemColors.Control;
            this.chkRowSpacing.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkRowSpacing.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRowSpacing.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRowSpacing.Location = new System.Drawing.Point(69, 273);
            this.chkRowSpacing.Name = "chkRowSpacing";
            this.chkRowSpacing.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkRowSpacing.Size = new System.Drawing.Size(208, 17);
            this.chkRowSpacing.TabIndex = 15;
            this.chkRowSpacing.Text = "Add separation between concept rows";
            this.chkRowSpacing.UseVisualStyleBackColor = true;
            this.chkRowSpacing.CheckedChanged += new System.EventHandler(chkRowSpacing_CheckedChanged);
            // 
            // lblConceptSpacingValue
            // 
            this.lblConceptSpacingValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.lblConceptSpacingValue.Location = new System.Drawing.Point(6, 241);
            this.lblConceptSpacingValue.Name = "lblConceptSpacingValue";
            this.lblConceptSpacingValue.Size = new System.Drawing.Size(243, 23);
            this.lblConceptSpacingValue.TabIndex = 13;
            this.lblConceptSpacingValue.Text = "Space Between Concepts (pixels)";
            this.lblConceptSpacingValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtConceptSpacingValue
            // 
            this.txtConceptSpacingValue.AllowEmpty = true;
            this.txtConceptSpacingValue.Location = new System.Drawing.Point(255, 243);
            this.txtConceptSpacingValue.Name = "txtConceptSpacingValue";
            this.txtConceptSpacingValue.Size = new System.Drawing.Size(42, 20);
            this.txtConceptSpacingValue.TabIndex = 14;
            // 
            // ctlConceptBorder
            // 
            this.ctlConceptBorder.Location = new System.Drawing.Point(256, 183);
            this.ctlConceptBorder.MaxLength = 4;
            this.ctlConceptBorder.Name = "ctlConceptBorder";
            this.ctlConceptBorder.Size = new System.Drawing.Size(41, 20);
            this.ctlConceptBorder.TabIndex = 11;
            this.ctlConceptBorder.Text = "0";
            // 
            // lblConceptBorder
            // 
            this.lblConceptBorder.BackColor = System.Drawing.SystemColors.Control;
            this.lblConceptBorder.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConceptBorder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConceptBorder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConceptBorder.Location = new System.Drawing.Point(16, 186);
            this.lblConceptBorder.Name = "lblConceptBorder";
            this.lblConceptBorder.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConceptBorder.Size = new System.Drawing.Size(233, 17);
            this.lblConceptBorder.TabIndex = 10;
            this.lblConceptBorder.Text = "Concept Border (pixels)";
            this.lblConceptBorder.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cboTaskAlign
            // 
            this.cboTaskAlign.BackColor = System.Drawing.SystemColors.Window;
            this.cboTaskAlign.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboTaskAlign.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTaskAlign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboTaskAlign.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboTaskAlign.Items.AddRange(new object[] {
            "",
            "Left",
            "Center",
            "Right"});
            this.cboTaskAlign.Location = new System.Drawing.Point(560, 263);
            this.cboTaskAlign.Name = "cboTaskAlign";
            this.cboTaskAlign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboTaskAlign.Size = new System.Drawing.Size(97, 21);
            this.cboTaskAlign.TabIndex = 28;
            // 
            // chkConceptSpacing
            // 
            this.chkConceptSpacing.AutoSize = true;
            this.chkConceptSpacing.BackColor = System.Drawing.SystemColors.Control;
            this.chkConceptSpacing.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkConceptSpacing.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkConceptSpacing.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkConceptSpacing.Location = new System.Drawing.Point(69, 218);
            this.chkConceptSpacing.Name = "chkConceptSpacing";
            this.chkConceptSpacing.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkConceptSpacing.Size = new System.Drawing.Size(188, 17);
            this.chkConceptSpacing.TabIndex = 12;
            this.chkConceptSpacing.Text = "Add separation between concepts";
            this.chkConceptSpacing.UseVisualStyleBackColor = true;
            this.chkConceptSpacing.CheckedChanged += new System.EventHandler(chkConceptSpacing_CheckedChanged);
            // 
            // chkIncludeAttLabels
            // 
            this.chkIncludeAttLabels.BackColor = System.Drawing.SystemColors.Control;
            this.chkIncludeAttLabels.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkIncludeAttLabels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkIncludeAttLabels.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkIncludeAttLabels.Location = new System.Drawing.Point(399, 58);
            this.chkIncludeAttLabels.Name = "chkIncludeAttLabels";
            this.chkIncludeAttLabels.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkIncludeAttLabels.Size = new System.Drawing.Size(177, 22);
            this.chkIncludeAttLabels.TabIndex = 22;
            this.chkIncludeAttLabels.Text = "Show Attribute Labels";
            this.chkIncludeAttLabels.UseVisualStyleBackColor = true;
            this.chkIncludeAttLabels.CheckStateChanged += new System.EventHandler(chkIncludeAttLabels_CheckStateChanged);
            // 
            // ctlCellPadding
            // 
            this.ctlCellPadding.Location = new System.Drawing.Point(256, 119);
            this.ctlCellPadding.MaxLength = 4;
            this.ctlCellPadding.Name = "ctlCellPadding";
            this.ctlCellPadding.Size = new System.Drawing.Size(41, 20);
            this.ctlCellPadding.TabIndex = 7;
            this.ctlCellPadding.Text = "0";
            // 
            // ctlLevelBorder
            // 
            this.ctlLevelBorder.Location = new System.Drawing.Point(256, 151);
            this.ctlLevelBorder.MaxLength = 4;
            this.ctlLevelBorder.Name = "ctlLevelBorder";
            this.ctlLevelBorder.Size = new System.Drawing.Size(41, 20);
            this.ctlLevelBorder.TabIndex = 9;
            this.ctlLevelBorder.Text = "0";
            // 
            // ctlTaskWidth
            // 
            this.ctlTaskWidth.Location = new System.Drawing.Point(256, 55);
            this.ctlTaskWidth.MaxLength = 4;
            this.ctlTaskWidth.Name = "ctlTaskWidth";
            this.ctlTaskWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlTaskWidth.TabIndex = 3;
            this.ctlTaskWidth.Text = "0";
            // 
            // ctlAttLabels
            // 
            this.ctlAttLabels.AutoSize = true;
            this.ctlAttLabels.Label = "Attribute Labels";
            this.ctlAttLabels.Location = new System.Drawing.Point(420, 89);
            this.ctlAttLabels.Name = "ctlAttLabels";
            this.ctlAttLabels.ShowLabel = false;
            this.ctlAttLabels.Size = new System.Drawing.Size(33, 33);
            this.ctlAttLabels.TabIndex = 24;
            // 
            // ctlLevelText
            // 
            this.ctlLevelText.AutoSize = true;
            this.ctlLevelText.Label = "Level Text";
            this.ctlLevelText.Location = new System.Drawing.Point(420, 14);
            this.ctlLevelText.Name = "ctlLevelText";
            this.ctlLevelText.ShowLabel = false;
            this.ctlLevelText.Size = new System.Drawing.Size(33, 33);
            this.ctlLevelText.TabIndex = 19;
            this.ctlLevelText.Tag = "";
            // 
            // ctlColsPerTask
            // 
            this.ctlColsPerTask.Location = new System.Drawing.Point(256, 89);
            this.ctlColsPerTask.MaxLength = 2;
            this.ctlColsPerTask.Name = "ctlColsPerTask";
            this.ctlColsPerTask.Size = new System.Drawing.Size(41, 20);
            this.ctlColsPerTask.TabIndex = 5;
            this.ctlColsPerTask.Text = "0";
            // 
            // ctlAttLabelWidth
            // 
            this.ctlAttLabelWidth.Location = new System.Drawing.Point(560, 138);
            this.ctlAttLabelWidth.MaxLength = 3;
            this.ctlAttLabelWidth.Name = "ctlAttLabelWidth";
            this.ctlAttLabelWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlAttLabelWidth.TabIndex = 21;
            this.ctlAttLabelWidth.Text = "0";
            // 
            // ctlQuestWidth
            // 
            this.ctlQuestWidth.Location = new System.Drawing.Point(256, 24);
            this.ctlQuestWidth.MaxLength = 4;
            this.ctlQuestWidth.Name = "ctlQuestWidth";
            this.ctlQuestWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlQuestWidth.TabIndex = 1;
            this.ctlQuestWidth.Text = "0";
            // 
            // ctrlColor1
            // 
            this.ctrlColor1.AutoSize = true;
            this.ctrlColor1.Caption = "Alternating Concept Color 1";
            this.ctrlColor1.Color = "";
            this.ctrlColor1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlColor1.Location = new System.Drawing.Point(322, 174);
            this.ctrlColor1.Name = "ctrlColor1";
            this.ctrlColor1.Size = new System.Drawing.Size(295, 29);
            this.ctrlColor1.TabIndex = 25;
            // 
            // ctrlColor2
            // 
            this.ctrlColor2.AutoSize = true;
            this.ctrlColor2.Caption = "Alternating Concept Color 2";
            this.ctrlColor2.Color = "";
            this.ctrlColor2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctrlColor2.Location = new System.Drawing.Point(322, 214);
            this.ctrlColor2.Name = "ctrlColor2";
            this.ctrlColor2.Size = new System.Drawing.Size(295, 29);
            this.ctrlColor2.TabIndex = 26;
            // 
            // lblLevelBorder
            // 
            this.lblLevelBorder.BackColor = System.Drawing.SystemColors.Control;
            this.lblLevelBorder.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblLevelBorder.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLevelBorder.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLevelBorder.Location = new System.Drawing.Point(16, 154);
            this.lblLevelBorder.Name = "lblLevelBorder";
            this.lblLevelBorder.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblLevelBorder.Size = new System.Drawing.Size(233, 17);
            this.lblLevelBorder.TabIndex = 8;
            this.lblLevelBorder.Text = "Level Border (pixels)";
            this.lblLevelBorder.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCellPadding
            // 
            this.lblCellPadding.BackColor = System.Drawing.SystemColors.Control;
            this.lblCellPadding.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCellPadding.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCellPadding.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCellPadding.Location = new System.Drawing.Point(16, 122);
            this.lblCellPadding.Name = "lblCellPadding";
            this.lblCellPadding.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCellPadding.Size = new System.Drawing.Size(233, 17);
            this.lblCellPadding.TabIndex = 6;
            this.lblCellPadding.Text = "Cell Padding (pixels)";
            this.lblCellPadding.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTaskWidth
            // 
            this.lblTaskWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblTaskWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblTaskWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTaskWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTaskWidth.Location = new System.Drawing.Point(19, 58);
            this.lblTaskWidth.Name = "lblTaskWidth";
            this.lblTaskWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblTaskWidth.Size = new System.Drawing.Size(230, 17);
            this.lblTaskWidth.TabIndex = 2;
            this.lblTaskWidth.Text = "Task Width (pixels)";
            this.lblTaskWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblTaskAlign
            // 
            this.lblTaskAlign.BackColor = System.Drawing.SystemColors.Control;
            this.lblTaskAlign.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblTaskAlign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTaskAlign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTaskAlign.Location = new System.Drawing.Point(448, 266);
            this.lblTaskAlign.Name = "lblTaskAlign";
            this.lblTaskAlign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblTaskAlign.Size = new System.Drawing.Size(105, 17);
            this.lblTaskAlign.TabIndex = 27;
            this.lblTaskAlign.Text = "Task Alignment";
            this.lblTaskAlign.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblColsPerTask
            // 
            this.lblColsPerTask.BackColor = System.Drawing.SystemColors.Control;
            this.lblColsPerTask.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblColsPerTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblColsPerTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblColsPerTask.Location = new System.Drawing.Point(16, 92);
            this.lblColsPerTask.Name = "lblColsPerTask";
            this.lblColsPerTask.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblColsPerTask.Size = new System.Drawing.Size(233, 17);
            this.lblColsPerTask.TabIndex = 4;
            this.lblColsPerTask.Text = "Number of Columns";
            this.lblColsPerTask.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblAttLabelWidth
            // 
            this.lblAttLabelWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblAttLabelWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblAttLabelWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttLabelWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAttLabelWidth.Location = new System.Drawing.Point(392, 141);
            this.lblAttLabelWidth.Name = "lblAttLabelWidth";
            this.lblAttLabelWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAttLabelWidth.Size = new System.Drawing.Size(161, 17);
            this.lblAttLabelWidth.TabIndex = 20;
            this.lblAttLabelWidth.Text = "Width of Labels Column (%)";
            this.lblAttLabelWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblQuestWidth
            // 
            this.lblQuestWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblQuestWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblQuestWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblQuestWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblQuestWidth.Location = new System.Drawing.Point(16, 27);
            this.lblQuestWidth.Name = "lblQuestWidth";
            this.lblQuestWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblQuestWidth.Size = new System.Drawing.Size(233, 17);
            this.lblQuestWidth.TabIndex = 0;
            this.lblQuestWidth.Text = "Question Width (pixels)";
            this.lblQuestWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // fraDisplayType
            // 
            this.fraDisplayType.Controls.Add(this.cboDisplayType);
            this.fraDisplayType.Controls.Add(this.cmdDisplayTypeSettings);
            this.fraDisplayType.Location = new System.Drawing.Point(10, 421);
            this.fraDisplayType.Name = "fraDisplayType";
            this.fraDisplayType.Size = new System.Drawing.Size(361, 65);
            this.fraDisplayType.TabIndex = 1;
            this.fraDisplayType.TabStop = false;
            this.fraDisplayType.Text = "Display Type";
            // 
            // cboDisplayType
            // 
            this.cboDisplayType.BackColor = System.Drawing.SystemColors.Window;
            this.cboDisplayType.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboDisplayType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDisplayType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDisplayType.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboDisplayType.Location = new System.Drawing.Point(16, 25);
            this.cboDisplayType.Name = "cboDisplayType";
            this.cboDisplayType.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboDisplayType.Size = new System.Drawing.Size(233, 21);
            this.cboDisplayType.TabIndex = 0;
            this.cboDisplayType.SelectedIndexChanged += new System.EventHandler(cboDisplayType_SelectedIndexChanged);
            // 
            // cmdDisplayTypeSettings
            // 
            this.cmdDisplayTypeSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdDisplayTypeSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdDisplayTypeSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDisplayTypeSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdDisplayTypeSettings.Location = new System.Drawing.Point(256, 23);
            this.cmdDisplayTypeSettings.Name = "cmdDisplayTypeSettings";
            this.cmdDisplayTypeSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdDisplayTypeSettings.Size = new System.Drawing.Size(89, 25);
            this.cmdDisplayTypeSettings.TabIndex = 1;
            this.cmdDisplayTypeSettings.Text = "Settings...";
            this.cmdDisplayTypeSettings.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdDisplayTypeSettings.UseVisualStyleBackColor = true;
            this.cmdDisplayTypeSettings.Click += new System.EventHandler(cmdDisplayTypeSettings_Click);
            // 
            // _tabSettings_Tab2
            // 
            this._tabSettings_Tab2.Controls.Add(this.ctlAttributes);
            this._tabSettings_Tab2.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab2.Name = "_tabSettings_Tab2";
            this._tabSettings_Tab2.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab2.TabIndex = 1;
            this._tabSettings_Tab2.Text = "Attributes";
            // 
            // ctlAttributes
            // 
            this.ctlAttributes.AllowLevelRanking = false;
            this.ctlAttributes.AttributeManager = null;
            this.ctlAttributes.AttributesUIUser = null;
            this.ctlAttributes.CBCAltSpecDesign = false;
            this.ctlAttributes.CBCPartialProfile = false;
            this.ctlAttributes.CBCPartialProfileEndIdx = 0;
            this.ctlAttributes.CBCPartialProfileStartIdx = 0;
            this.ctlAttributes.CondRelUIUser = null;
            this.ctlAttributes.ExerciseKey = null;
            this.ctlAttributes.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlAttributes.Location = new System.Drawing.Point(0, 2);
            this.ctlAttributes.Name = "ctlAttributes";
            this.ctlAttributes.ProhibitionsUIUser = null;
            this.ctlAttributes.Size = new System.Drawing.Size(761, 497);
            this.ctlAttributes.TabIndex = 0;
            // 
            // _tabSettings_Tab1
            // 
            this._tabSettings_Tab1.Controls.Add(this.ctlHeader2);
            this._tabSettings_Tab1.Controls.Add(this.ctlFooter);
            this._tabSettings_Tab1.Controls.Add(this.ctlHeader1);
            this._tabSettings_Tab1.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab1.Name = "_tabSettings_Tab1";
            this._tabSettings_Tab1.Size = new System.Drawing.Size(769, 503);
            this._tabSettings_Tab1.TabIndex = 0;
            this._tabSettings_Tab1.Text = "Question Text";
            // 
            // ctlHeader2
            // 
            this.ctlHeader2.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlHeader2.Label = "Header 2";
            this.ctlHeader2.Location = new System.Drawing.Point(3, 166);
            this.ctlHeader2.Name = "ctlHeader2";
            this.ctlHeader2.Size = new System.Drawing.Size(682, 145);
            this.ctlHeader2.TabIndex = 1;
            // 
            // ctlFooter
            // 
            this.ctlFooter.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlFooter.Label = "Footer";
            this.ctlFooter.Location = new System.Drawing.Point(3, 326);
            this.ctlFooter.Name = "ctlFooter";
            this.ctlFooter.Size = new System.Drawing.Size(682, 145);
            this.ctlFooter.TabIndex = 2;
            // 
            // ctlHeader1
            // 
            this.ctlHeader1.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlHeader1.Label = "Header 1";
            this.ctlHeader1.Location = new System.Drawing.Point(3, 6);
            this.ctlHeader1.Name = "ctlHeader1";
            this.ctlHeader1.Size = new System.Drawing.Size(682, 145);
            this.ctlHeader1.TabIndex = 0;
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this._tabSettings_Tab1);
            this.tabSettings.Controls.Add(this._tabSettings_Tab2);
            this.tabSettings.Controls.Add(this._tabSettings_Tab6);
            this.tabSettings.Controls.Add(this._tabSettings_Tab4);
            this.tabSettings.Controls.Add(this._tabSettings_Tab3);
            this.tabSettings.Controls.Add(this._tab_settings_7);
            this.tabSettings.Controls.Add(this._tabSettings_Tab5);
            this.tabSettings.Location = new System.Drawing.Point(8, 9);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(777, 529);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.SelectedIndexChanged += new System.EventHandler(tabSettings_SelectedIndexChanged);
            // 
            // _tab_settings_7
            // 
            this._tab_settings_7.BackColor = System.Drawing.SystemColors.Control;
            this._tab_settings_7.Controls.Add(this.chkRepeatConceptLabels);
            this._tab_settings_7.Controls.Add(this.dgvConceptLabels);
            this._tab_settings_7.Controls.Add(this.chkShowConceptLabels);
            this._tab_settings_7.Controls.Add(this.cmdEditTableRow);
            this._tab_settings_7.Controls.Add(this.ctlFormatConceptLabel);
            this._tab_settings_7.Controls.Add(this.ctlBottomCornerLabel);
            this._tab_settings_7.Controls.Add(this.ctlTopCornerLabel);
            this._tab_settings_7.Location = new System.Drawing.Point(4, 22);
            this._tab_settings_7.Name = "_tab_settings_7";
            this._tab_settings_7.Padding = new System.Windows.Forms.Padding(3);
            this._tab_settings_7.Size = new System.Drawing.Size(769, 503);
            this._tab_settings_7.TabIndex = 6;
            this._tab_settings_7.Text = "Task Labels";
            // 
            // chkRepeatConceptLabels
            // 
            this.chkRepeatConceptLabels.AutoSize = true;
            this.chkRepeatConceptLabels.Location = new System.Drawing.Point(142, 148);
            this.chkRepeatConceptLabels.Name = "chkRepeatConceptLabels";
            this.chkRepeatConceptLabels.Size = new System.Drawing.Size(199, 17);
            this.chkRepeatConceptLabels.TabIndex = 5;
            this.chkRepeatConceptLabels.Text = "Repeat Concept Labels Above Input";
            this.chkRepeatConceptLabels.UseVisualStyleBackColor = true;
            // 
            // dgvConceptLabels
            // 
            this.dgvConceptLabels.AllowUserToAddRows = false;
            this.dgvConceptLabels.AllowUserToDeleteRows = false;
            this.dgvConceptLabels.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvConceptLabels.Location = new System.Drawing.Point(142, 50);
            this.dgvConceptLabels.Name = "dgvConceptLabels";
            this.dgvConceptLabels.RowHeadersVisible = false;
            this.dgvConceptLabels.Size = new System.Drawing.Size(481, 87);
            this.dgvConceptLabels.TabIndex = 1;
            // 
            // chkShowConceptLabels
            // 
            this.chkShowConceptLabels.AutoSize = true;
            this.chkShowConceptLabels.Location = new System.Drawing.Point(142, 25);
            this.chkShowConceptLabels.Name = "chkShowConceptLabels";
            this.chkShowConceptLabels.Size = new System.Drawing.Size(130, 17);
            this.chkShowConceptLabels.TabIndex = 0;
            this.chkShowConceptLabels.Text = "Show Concept Labels";
            this.chkShowConceptLabels.UseVisualStyleBackColor = true;
            this.chkShowConceptLabels.CheckedChanged += new System.EventHandler(this.chkShowConceptLabels_CheckedChanged);
            // 
            // cmdEditTableRow
            // 
            this.cmdEditTableRow.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEditTableRow.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditTableRow.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditTableRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditTableRow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditTableRow.Image = ((System.Drawing.Image)(resources.GetObject("cmdEditTableRow.Image")));
            this.cmdEditTableRow.Location = new System.Drawing.Point(629, 50);
            this.cmdEditTableRow.Name = "cmdEditTableRow";
            this.cmdEditTableRow.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditTableRow.Size = new System.Drawing.Size(33, 33);
            this.cmdEditTableRow.TabIndex = 2;
            this.cmdEditTableRow.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdEditTableRow.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdEditTableRow.UseVisualStyleBackColor = true;
            this.cmdEditTableRow.Click += new System.EventHandler(this.cmdEditTableRow_Click);
            // 
            // ctlFormatConceptLabel
            // 
            this.ctlFormatConceptLabel.AutoSize = true;
            this.ctlFormatConceptLabel.Label = "Concept Label Formatting";
            this.ctlFormatConceptLabel.Location = new System.Drawing.Point(372, 143);
            this.ctlFormatConceptLabel.Name = "ctlFormatConceptLabel";
            this.ctlFormatConceptLabel.ShowLabel = false;
            this.ctlFormatConceptLabel.Size = new System.Drawing.Size(33, 33);
            this.ctlFormatConceptLabel.TabIndex = 3;
            this.ctlFormatConceptLabel.Tag = "";
            this.ctlFormatConceptLabel.TextPosition = EInputLabelPosition.Enum.RIGHT;
            // 
            // ctlBottomCornerLabel
            // 
            this.ctlBottomCornerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlBottomCornerLabel.Label = "Bottom Corner Label";
            this.ctlBottomCornerLabel.Location = new System.Drawing.Point(16, 334);
            this.ctlBottomCornerLabel.Name = "ctlBottomCornerLabel";
            this.ctlBottomCornerLabel.Size = new System.Drawing.Size(653, 88);
            this.ctlBottomCornerLabel.TabIndex = 7;
            // 
            // ctlTopCornerLabel
            // 
            this.ctlTopCornerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlTopCornerLabel.Label = "Top Corner Label";
            this.ctlTopCornerLabel.Location = new System.Drawing.Point(16, 206);
            this.ctlTopCornerLabel.Name = "ctlTopCornerLabel";
            this.ctlTopCornerLabel.Size = new System.Drawing.Size(653, 88);
            this.ctlTopCornerLabel.TabIndex = 6;
            // 
            // frmCBC
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(794, 575);
            this.ControlBox = false;
            this.Controls.Add(this.cmdRename);
            this.Controls.Add(this.cmdAdvanced);
            this.Controls.Add(this.cmdPreview);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.lblNote);
            this.Controls.Add(this.tabSettings);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "frmCBC";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CBC Random and Fixed Questions";
            this.Load += new System.EventHandler(this.frmCBC_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmCBC_HelpRequested);
            this._tabSettings_Tab6.ResumeLayout(false);
            this.multiPanelImages.ResumeLayout(false);
            this.fraDiscreteChoiceImage.ResumeLayout(false);
            this.fraDiscreteChoiceImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.fraBestWorstImage.ResumeLayout(false);
            this.fraBestWorstImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.fraConstantSumImage.ResumeLayout(false);
            this.fraConstantSumImage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.responseTypeMultiPanel.ResumeLayout(false);
            this.panelConstantSumSettings.ResumeLayout(false);
            this.groupBox_ConstantSumOptions.ResumeLayout(false);
            this.panelBestWorstSettings.ResumeLayout(false);
            this.groupBox_BestWorstOptions.ResumeLayout(false);
            this.groupBox_BestWorstOptions.PerformLayout();
            this.fraResponseTypes.ResumeLayout(false);
            this.fraResponseTypes.PerformLayout();
            this._tabSettings_Tab5.ResumeLayout(false);
            this._tabSettings_Tab4.ResumeLayout(false);
            this.groupAdvancedDesignSettings.ResumeLayout(false);
            this.groupAdvancedDesignSettings.PerformLayout();
            this.fraDesignSettingsHelp.ResumeLayout(false);
            this.fraExperimentalDesign.ResumeLayout(false);
            this.fraExperimentalDesign.PerformLayout();
            this.fraAdvancedDesignSettings.ResumeLayout(false);
            this.fraAdvancedDesignSettings.PerformLayout();
            this._tabSettings_Tab3.ResumeLayout(false);
            this.fraFormat.ResumeLayout(false);
            this.fraFormat.PerformLayout();
            this.fraDisplayType.ResumeLayout(false);
            this._tabSettings_Tab2.ResumeLayout(false);
            this._tabSettings_Tab1.ResumeLayout(false);
            this.tabSettings.ResumeLayout(false);
            this._tab_settings_7.ResumeLayout(false);
            this._tab_settings_7.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvConceptLabels)).EndInit();
            this.ResumeLayout(false);
        }
	}
}
