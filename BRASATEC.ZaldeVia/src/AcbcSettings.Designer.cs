namespace BRASATEC.ZaldeVia
{
    public partial class AcbcSettings : System.Windows.Forms.UserControl, IQuickPrint
    {
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcbcSettings));
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem(new string[] {
            "Car Time, Bus Time",
            "Travel Time"}, -1);
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmdCondDisplayAdd = new System.Windows.Forms.Button();
            this.cmdCondDisplayDelete = new System.Windows.Forms.Button();
            this.cmdCondDisplayAttVisibility = new System.Windows.Forms.Button();
            this.cmdEditLevelPricesText = new System.Windows.Forms.Button();
            this.cmdCondDisplayEditTable = new System.Windows.Forms.Button();
            this.cmdCondDisplayMoveDown = new System.Windows.Forms.Button();
            this.cmdCondDisplayMoveUp = new System.Windows.Forms.Button();
            this.cmdCondDisplayQuickPrint = new System.Windows.Forms.Button();
            this.imgListIcons = new System.Windows.Forms.ImageList(this.components);
            this._tabSettings_Tab6 = new System.Windows.Forms.TabPage();
            this.fraCondDisplaySettings = new System.Windows.Forms.GroupBox();
            this.fraCondDisplayAfterByo = new System.Windows.Forms.GroupBox();
            this.cboCondDisplayReplaceAttribute = new System.Windows.Forms.ComboBox();
            this.chkCondDisplayAfterByo = new System.Windows.Forms.CheckBox();
            this.cboCondDisplayAfterByoPosition = new System.Windows.Forms.ComboBox();
            this.ctlCondDisplayAttributeLabel = new ScriptTextBox();
            this.lblCondDisplayAttributeLabel = new System.Windows.Forms.Label();
            this.lblCondDisplayAfterByoPosition = new System.Windows.Forms.Label();
            this.lblCondDisplayReplaceAttribute = new System.Windows.Forms.Label();
            this.fraCondDisplayByo = new System.Windows.Forms.GroupBox();
            this.cboCondDisplayByoPosition = new System.Windows.Forms.ComboBox();
            this.chkCondDisplayInByo = new System.Windows.Forms.CheckBox();
            this.ctlCondDisplayByoWidth = new NumericTextBox();
            this.ctlCondDisplayByoHeight = new NumericTextBox();
            this.ctlCondDisplayByoDefaultText = new ScriptTextBox();
            this.lblCondDisplayByoDefaultText = new System.Windows.Forms.Label();
            this.lblCondDisplayByoHeightPixels = new System.Windows.Forms.Label();
            this.lblCondDisplayByoWidthPixels = new System.Windows.Forms.Label();
            this.lblCondDisplayByoHeight = new System.Windows.Forms.Label();
            this.lblCondDisplayByoWidth = new System.Windows.Forms.Label();
            this.lblCondDisplayByoPosition = new System.Windows.Forms.Label();
            this.fraCondDisplay = new System.Windows.Forms.GroupBox();
            this.lvCondDisplay = new System.Windows.Forms.ListView();
            this._tabSettings_Tab5 = new System.Windows.Forms.TabPage();
            this.fraAttributeLabels = new System.Windows.Forms.GroupBox();
            this.chkShowAttLabels = new System.Windows.Forms.CheckBox();
            this.fraAlternatingColors = new System.Windows.Forms.GroupBox();
            this.ctlAltColor2 = new ColorPicker();
            this.ctlAltColor1 = new ColorPicker();
            this._tabSettings_Tab4 = new System.Windows.Forms.TabPage();
            this.groupTestDesign = new System.Windows.Forms.GroupBox();
            this.cmdTestDesign = new System.Windows.Forms.Button();
            this.cmdSpecifyEffects = new System.Windows.Forms.Button();
            this.txtNumResps = new NumericTextBox();
            this.lblNumTestResps = new System.Windows.Forms.Label();
            this.groupDesignSettings = new System.Windows.Forms.GroupBox();
            this.lblNumUnacceptables = new System.Windows.Forms.Label();
            this.txtNumUnacceptables = new NumericTextBox();
            this.lblDesignHelp = new System.Windows.Forms.Label();
            this.chkIncludeBYOTournament = new System.Windows.Forms.CheckBox();
            this.chkAvoidDominated = new System.Windows.Forms.CheckBox();
            this.txtNumCalibs = new NumericTextBox();
            this.lblNumCalibs = new System.Windows.Forms.Label();
            this.txtNumConceptsPerChoiceTask = new NumericTextBox();
            this.txtNumMustHaves = new NumericTextBox();
            this.lblNumConceptsPerChoiceTask = new System.Windows.Forms.Label();
            this.lblNumMustHaves = new System.Windows.Forms.Label();
            this.txtMaxProdsIntoChoiceSets = new NumericTextBox();
            this.lblMaxProdsIntoChoiceSets = new System.Windows.Forms.Label();
            this.cboDesignMethod = new System.Windows.Forms.ComboBox();
            this.lblDesignMethod = new System.Windows.Forms.Label();
            this.txtMaxAttsToVary = new NumericTextBox();
            this.lblMaxAttsToVary = new System.Windows.Forms.Label();
            this.txtMinAttsToVary = new NumericTextBox();
            this.lblMinAttsToVary = new System.Windows.Forms.Label();
            this.txtNumConceptsPerScreeningTask = new NumericTextBox();
            this.lblNumConceptsPerScreeningTask = new System.Windows.Forms.Label();
            this.txtNumScreeners = new NumericTextBox();
            this.lblNumScreeners = new System.Windows.Forms.Label();
            this._tabSettings_Tab3 = new System.Windows.Forms.TabPage();
            this.ctlProhibitions = new AdvancedProhibitions();
            this._tabSettings_Tab2 = new System.Windows.Forms.TabPage();
            this.fraPrice = new System.Windows.Forms.GroupBox();
            this.ctlBasePrice = new ScriptTextBox();
            this.ctlPriceVariationAbove = new ScriptTextBox();
            this.ctlPriceRounding = new ScriptTextBox();
            this.ctlPriceVariationBelow = new ScriptTextBox();
            this.ctlAddToRounded = new ScriptTextBox();
            this.lblBasePrice = new System.Windows.Forms.Label();
            this.lblPriceVariationAbove = new System.Windows.Forms.Label();
            this.lblPriceRounding = new System.Windows.Forms.Label();
            this.lblPriceVariationBelow = new System.Windows.Forms.Label();
            this.lblPercentAbove = new System.Windows.Forms.Label();
            this.lblPercentBelow = new System.Windows.Forms.Label();
            this.lblAdd = new System.Windows.Forms.Label();
            this.lblToRoundedPrice = new System.Windows.Forms.Label();
            this.fraPriceLevelPrices = new System.Windows.Forms.GroupBox();
            this.dgvLevelPrices = new System.Windows.Forms.DataGridView();
            this.cboLevelPrices = new System.Windows.Forms.ComboBox();
            this.cmdPriceAdjustments = new System.Windows.Forms.Button();
            this.lblLevelPricesAtt = new System.Windows.Forms.Label();
            this.fraPriceDisplay = new System.Windows.Forms.GroupBox();
            this.cboCurrencySymbolPosition = new System.Windows.Forms.ComboBox();
            this.chkShowDecimals = new System.Windows.Forms.CheckBox();
            this.ctlCurrencySymbol = new ScriptTextBox();
            this.ctlThousandsSeparator = new ScriptTextBox();
            this.ctlDecimalSeparator = new ScriptTextBox();
            this.ctlNumDecimals = new ScriptTextBox();
            this.lblCurrencySymbol = new System.Windows.Forms.Label();
            this.lblThousandsSeparator = new System.Windows.Forms.Label();
            this.lblCurrencySymbolPosition = new System.Windows.Forms.Label();
            this.lblDecimalSeparator = new System.Windows.Forms.Label();
            this.lblNumDecimals = new System.Windows.Forms.Label();
            this.fraPriceUnacceptables = new System.Windows.Forms.GroupBox();
            this.chkUsePriceInUnacceptables = new System.Windows.Forms.CheckBox();
            this.ctlPriceUnacceptableBegin = new NumericTextBox();
            this.ctlPriceUnacceptableLabel = new ScriptTextBox();
            this.lblPriceUnacceptableBegin = new System.Windows.Forms.Label();
            this.lblPriceUnacceptableLabel = new System.Windows.Forms.Label();
            this.lblPricingNote = new System.Windows.Forms.Label();
            this._tabSettings_Tab1 = new System.Windows.Forms.TabPage();
            this.lblAttributeList = new System.Windows.Forms.Label();
            this.cboAttributeList = new ImageComboBox();
            this.dgvAttributes = new System.Windows.Forms.DataGridView();
            this.mnuAttributes = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tabSettings = new System.Windows.Forms.TabControl();
            this._tabSettings_Tab7 = new System.Windows.Forms.TabPage();
            this.cmdEdit = new System.Windows.Forms.Button();
            this.cmdMissingLevelText = new System.Windows.Forms.Button();
            this.cmdDelete = new System.Windows.Forms.Button();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.lvViewRelationships = new System.Windows.Forms.ListView();
            this.colHeadPrimary = new System.Windows.Forms.ColumnHeader();
            this.colHeadConditional = new System.Windows.Forms.ColumnHeader();
            this.lblAlternativeSpecificNote = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cmdDeleteMergedRows = new System.Windows.Forms.Button();
            this.cmdEditMergedRows = new System.Windows.Forms.Button();
            this.lvMergedRows = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.cmdAddMergedRows = new System.Windows.Forms.Button();
            this.lblMergedRowsNote = new System.Windows.Forms.Label();
            this.imgProhibitIcon = new System.Windows.Forms.ImageList(this.components);
            this._tabSettings_Tab6.SuspendLayout();
            this.fraCondDisplaySettings.SuspendLayout();
            this.fraCondDisplayAfterByo.SuspendLayout();
            this.fraCondDisplayByo.SuspendLayout();
            this.fraCondDisplay.SuspendLayout();
            this._tabSettings_Tab5.SuspendLayout();
            this.fraAttributeLabels.SuspendLayout();
            this.fraAlternatingColors.SuspendLayout();
            this._tabSettings_Tab4.SuspendLayout();
            this.groupTestDesign.SuspendLayout();
            this.groupDesignSettings.SuspendLayout();
            this._tabSettings_Tab3.SuspendLayout();
            this._tabSettings_Tab2.SuspendLayout();
            this.fraPrice.SuspendLayout();
            this.fraPriceLevelPrices.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvLevelPrices)).BeginInit();
            this.fraPriceDisplay.SuspendLayout();
            this.fraPriceUnacceptables.SuspendLayout();
            this._tabSettings_Tab1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAttributes)).BeginInit();
            this.tabSettings.SuspendLayout();
            this._tabSettings_Tab7.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdCondDisplayAdd
            // 
            this.cmdCondDisplayAdd.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayAdd.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayAdd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayAdd.Location = new System.Drawing.Point(8, 192);
            this.cmdCondDisplayAdd.Name = "cmdCondDisplayAdd";
            this.cmdCondDisplayAdd.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayAdd.Size = new System.Drawing.Size(81, 25);
            this.cmdCondDisplayAdd.TabIndex = 4;
            this.cmdCondDisplayAdd.Text = "Add...";
            this.cmdCondDisplayAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayAdd, "Add a new Conditional Display");
            this.cmdCondDisplayAdd.UseVisualStyleBackColor = true;
            this.cmdCondDisplayAdd.Click += new System.EventHandler(this.cmdCondDisplayAdd_Click);
            // 
            // cmdCondDisplayDelete
            // 
            this.cmdCondDisplayDelete.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayDelete.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayDelete.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayDelete.Location = new System.Drawing.Point(104, 192);
            this.cmdCondDisplayDelete.Name = "cmdCondDisplayDelete";
            this.cmdCondDisplayDelete.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayDelete.Size = new System.Drawing.Size(81, 25);
            this.cmdCondDisplayDelete.TabIndex = 5;
            this.cmdCondDisplayDelete.Text = "Delete";
            this.cmdCondDisplayDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayDelete, "Delete the selected Conditional Display");
            this.cmdCondDisplayDelete.UseVisualStyleBackColor = true;
            this.cmdCondDisplayDelete.Click += new System.EventHandler(this.cmdCondDisplayDelete_Click);
            // 
            // cmdCondDisplayAttVisibility
            // 
            this.cmdCondDisplayAttVisibility.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCondDisplayAttVisibility.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayAttVisibility.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayAttVisibility.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayAttVisibility.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayAttVisibility.Location = new System.Drawing.Point(629, 192);
            this.cmdCondDisplayAttVisibility.Name = "cmdCondDisplayAttVisibility";
            this.cmdCondDisplayAttVisibility.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayAttVisibility.Size = new System.Drawing.Size(161, 25);
            this.cmdCondDisplayAttVisibility.TabIndex = 6;
            this.cmdCondDisplayAttVisibility.Text = "Attribute Visibility...";
            this.cmdCondDisplayAttVisibility.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayAttVisibility, "Specify attributes shown or hidden in questions after BYO");
            this.cmdCondDisplayAttVisibility.UseVisualStyleBackColor = true;
            this.cmdCondDisplayAttVisibility.Click += new System.EventHandler(this.cmdCondDisplayAttVisibility_Click);
            // 
            // cmdEditLevelPricesText
            // 
            this.cmdEditLevelPricesText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdEditLevelPricesText.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditLevelPricesText.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditLevelPricesText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditLevelPricesText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditLevelPricesText.Image = ((System.Drawing.Image)(resources.GetObject("cmdEditLevelPricesText.Image")));
            this.cmdEditLevelPricesText.Location = new System.Drawing.Point(791, 56);
            this.cmdEditLevelPricesText.Name = "cmdEditLevelPricesText";
            this.cmdEditLevelPricesText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditLevelPricesText.Size = new System.Drawing.Size(33, 33);
            this.cmdEditLevelPricesText.TabIndex = 3;
            this.cmdEditLevelPricesText.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdEditLevelPricesText.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdEditLevelPricesText, "Edit Text");
            this.cmdEditLevelPricesText.UseVisualStyleBackColor = true;
            this.cmdEditLevelPricesText.Click += new System.EventHandler(this.cmdEditLevelPricesText_Click);
            // 
            // cmdCondDisplayEditTable
            // 
            this.cmdCondDisplayEditTable.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayEditTable.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayEditTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayEditTable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayEditTable.Image = ((System.Drawing.Image)(resources.GetObject("cmdCondDisplayEditTable.Image")));
            this.cmdCondDisplayEditTable.Location = new System.Drawing.Point(288, 16);
            this.cmdCondDisplayEditTable.Name = "cmdCondDisplayEditTable";
            this.cmdCondDisplayEditTable.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayEditTable.Size = new System.Drawing.Size(169, 42);
            this.cmdCondDisplayEditTable.TabIndex = 0;
            this.cmdCondDisplayEditTable.Text = "Edit Conditional Display Table...";
            this.cmdCondDisplayEditTable.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdCondDisplayEditTable.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayEditTable, "Specify Conditional Display Text");
            this.cmdCondDisplayEditTable.UseVisualStyleBackColor = true;
            this.cmdCondDisplayEditTable.Click += new System.EventHandler(this.cmdCondDisplayEditTable_Click);
            // 
            // cmdCondDisplayMoveDown
            // 
            this.cmdCondDisplayMoveDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCondDisplayMoveDown.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayMoveDown.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayMoveDown.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayMoveDown.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("cmdCondDisplayMoveDown.Image")));
            this.cmdCondDisplayMoveDown.Location = new System.Drawing.Point(796, 96);
            this.cmdCondDisplayMoveDown.Name = "cmdCondDisplayMoveDown";
            this.cmdCondDisplayMoveDown.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayMoveDown.Size = new System.Drawing.Size(33, 33);
            this.cmdCondDisplayMoveDown.TabIndex = 3;
            this.cmdCondDisplayMoveDown.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdCondDisplayMoveDown.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayMoveDown, "Move the selected Conditional Display down");
            this.cmdCondDisplayMoveDown.UseVisualStyleBackColor = true;
            this.cmdCondDisplayMoveDown.Click += new System.EventHandler(this.cmdCondDisplayMoveDown_Click);
            // 
            // cmdCondDisplayMoveUp
            // 
            this.cmdCondDisplayMoveUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCondDisplayMoveUp.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayMoveUp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayMoveUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayMoveUp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("cmdCondDisplayMoveUp.Image")));
            this.cmdCondDisplayMoveUp.Location = new System.Drawing.Point(796, 56);
            this.cmdCondDisplayMoveUp.Name = "cmdCondDisplayMoveUp";
            this.cmdCondDisplayMoveUp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayMoveUp.Size = new System.Drawing.Size(33, 33);
            this.cmdCondDisplayMoveUp.TabIndex = 2;
            this.cmdCondDisplayMoveUp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdCondDisplayMoveUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayMoveUp, "Move the selected Conditional Display up");
            this.cmdCondDisplayMoveUp.UseVisualStyleBackColor = true;
            this.cmdCondDisplayMoveUp.Click += new System.EventHandler(this.cmdCondDisplayMoveUp_Click);
            // 
            // cmdCondDisplayQuickPrint
            // 
            this.cmdCondDisplayQuickPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCondDisplayQuickPrint.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCondDisplayQuickPrint.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCondDisplayQuickPrint.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCondDisplayQuickPrint.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCondDisplayQuickPrint.Image = ((System.Drawing.Image)(resources.GetObject("cmdCondDisplayQuickPrint.Image")));
            this.cmdCondDisplayQuickPrint.Location = new System.Drawing.Point(796, 16);
            this.cmdCondDisplayQuickPrint.Name = "cmdCondDisplayQuickPrint";
            this.cmdCondDisplayQuickPrint.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCondDisplayQuickPrint.Size = new System.Drawing.Size(33, 33);
            this.cmdCondDisplayQuickPrint.TabIndex = 1;
            this.cmdCondDisplayQuickPrint.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.cmdCondDisplayQuickPrint.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.ToolTipMain.SetToolTip(this.cmdCondDisplayQuickPrint, "Print Conditional Display to File");
            this.cmdCondDisplayQuickPrint.UseVisualStyleBackColor = true;
            this.cmdCondDisplayQuickPrint.Click += new System.EventHandler(this.cmdCondDisplayQuickPrint_Click);
            // 
            // imgListIcons
            // 
            this.imgListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListIcons.ImageStream")));
            this.imgListIcons.TransparentColor = System.Drawing.Color.Silver;
            this.imgListIcons.Images.SetKeyName(0, "predefined");
            this.imgListIcons.Images.SetKeyName(1, "constructed");
            // 
            // _tabSettings_Tab6
            // 
            this._tabSettings_Tab6.Controls.Add(this.fraCondDisplaySettings);
            this._tabSettings_Tab6.Controls.Add(this.fraCondDisplay);
            this._tabSettings_Tab6.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab6.Name = "_tabSettings_Tab6";
            this._tabSettings_Tab6.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab6.TabIndex = 5;
            this._tabSettings_Tab6.Text = "Conditional Display";
            // 
            // fraCondDisplaySettings
            // 
            this.fraCondDisplaySettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fraCondDisplaySettings.Controls.Add(this.cmdCondDisplayEditTable);
            this.fraCondDisplaySettings.Controls.Add(this.fraCondDisplayAfterByo);
            this.fraCondDisplaySettings.Controls.Add(this.fraCondDisplayByo);
            this.fraCondDisplaySettings.Location = new System.Drawing.Point(5, 243);
            this.fraCondDisplaySettings.Name = "fraCondDisplaySettings";
            this.fraCondDisplaySettings.Size = new System.Drawing.Size(829, 232);
            this.fraCondDisplaySettings.TabIndex = 1;
            this.fraCondDisplaySettings.TabStop = false;
            this.fraCondDisplaySettings.Text = "Settings";
            // 
            // fraCondDisplayAfterByo
            // 
            this.fraCondDisplayAfterByo.Controls.Add(this.cboCondDisplayReplaceAttribute);
            this.fraCondDisplayAfterByo.Controls.Add(this.chkCondDisplayAfterByo);
            this.fraCondDisplayAfterByo.Controls.Add(this.cboCondDisplayAfterByoPosition);
            this.fraCondDisplayAfterByo.Controls.Add(this.ctlCondDisplayAttributeLabel);
            this.fraCondDisplayAfterByo.Controls.Add(this.lblCondDisplayAttributeLabel);
            this.fraCondDisplayAfterByo.Controls.Add(this.lblCondDisplayAfterByoPosition);
            this.fraCondDisplayAfterByo.Controls.Add(this.lblCondDisplayReplaceAttribute);
            this.fraCondDisplayAfterByo.Location = new System.Drawing.Point(424, 66);
            this.fraCondDisplayAfterByo.Name = "fraCondDisplayAfterByo";
            this.fraCondDisplayAfterByo.Size = new System.Drawing.Size(399, 160);
            this.fraCondDisplayAfterByo.TabIndex = 2;
            this.fraCondDisplayAfterByo.TabStop = false;
            this.fraCondDisplayAfterByo.Text = "Questions After BYO";
            // 
            // cboCondDisplayReplaceAttribute
            // 
            this.cboCondDisplayReplaceAttribute.BackColor = System.Drawing.SystemColors.Window;
            this.cboCondDisplayReplaceAttribute.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboCondDisplayReplaceAttribute.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCondDisplayReplaceAttribute.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboCondDisplayReplaceAttribute.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboCondDisplayReplaceAttribute.Location = new System.Drawing.Point(51, 105);
            this.cboCondDisplayReplaceAttribute.Name = "cboCondDisplayReplaceAttribute";
            this.cboCondDisplayReplaceAttribute.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboCondDisplayReplaceAttribute.Size = new System.Drawing.Size(214, 21);
            this.cboCondDisplayReplaceAttribute.TabIndex = 2;
            this.cboCondDisplayReplaceAttribute.SelectedIndexChanged += new System.EventHandler(this.cboCondDisplayReplaceAttribute_SelectedIndexChanged);
            // 
            // chkCondDisplayAfterByo
            // 
            this.chkCondDisplayAfterByo.BackColor = System.Drawing.SystemColors.Control;
            this.chkCondDisplayAfterByo.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkCondDisplayAfterByo.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkCondDisplayAfterByo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkCondDisplayAfterByo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkCondDisplayAfterByo.Location = new System.Drawing.Point(24, 22);
            this.chkCondDisplayAfterByo.Name = "chkCondDisplayAfterByo";
            this.chkCondDisplayAfterByo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkCondDisplayAfterByo.Size = new System.Drawing.Size(241, 26);
            this.chkCondDisplayAfterByo.TabIndex = 0;
            this.chkCondDisplayAfterByo.Text = "Display in Questions After BYO";
            this.chkCondDisplayAfterByo.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            this.chkCondDisplayAfterByo.UseVisualStyleBackColor = true;
            this.chkCondDisplayAfterByo.CheckStateChanged += new System.EventHandler(this.chkCondDisplayAfterByo_CheckStateChanged);
            // 
            // cboCondDisplayAfterByoPosition
            // 
            this.cboCondDisplayAfterByoPosition.BackColor = System.Drawing.SystemColors.Window;
            this.cboCondDisplayAfterByoPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboCondDisplayAfterByoPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCondDisplayAfterByoPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboCondDisplayAfterByoPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboCondDisplayAfterByoPosition.Location = new System.Drawing.Point(96, 50);
            this.cboCondDisplayAfterByoPosition.Name = "cboCondDisplayAfterByoPosition";
            this.cboCondDisplayAfterByoPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboCondDisplayAfterByoPosition.Size = new System.Drawing.Size(145, 21);
            this.cboCondDisplayAfterByoPosition.TabIndex = 0;
            this.cboCondDisplayAfterByoPosition.SelectedIndexChanged += new System.EventHandler(this.cboCondDisplayAfterByoPosition_SelectedIndexChanged);
            // 
            // ctlCondDisplayAttributeLabel
            // 
            this.ctlCondDisplayAttributeLabel.AllowDecimal = false;
            this.ctlCondDisplayAttributeLabel.AllowEmpty = false;
            this.ctlCondDisplayAttributeLabel.AllowNegative = true;
            this.ctlCondDisplayAttributeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlCondDisplayAttributeLabel.HtmlToolbar = false;
            this.ctlCondDisplayAttributeLabel.Location = new System.Drawing.Point(208, 130);
            this.ctlCondDisplayAttributeLabel.Name = "ctlCondDisplayAttributeLabel";
            this.ctlCondDisplayAttributeLabel.Numeric = false;
            this.ctlCondDisplayAttributeLabel.Size = new System.Drawing.Size(145, 25);
            this.ctlCondDisplayAttributeLabel.TabIndex = 1;
            this.ctlCondDisplayAttributeLabel.Change += new System.EventHandler(this.ctlCondDisplayAttributeLabel_Change);
            // 
            // lblCondDisplayAttributeLabel
            // 
            this.lblCondDisplayAttributeLabel.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayAttributeLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayAttributeLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayAttributeLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayAttributeLabel.Location = new System.Drawing.Point(9, 134);
            this.lblCondDisplayAttributeLabel.Name = "lblCondDisplayAttributeLabel";
            this.lblCondDisplayAttributeLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayAttributeLabel.Size = new System.Drawing.Size(193, 17);
            this.lblCondDisplayAttributeLabel.TabIndex = 5;
            this.lblCondDisplayAttributeLabel.Text = "Attribute Label (Optional)";
            this.lblCondDisplayAttributeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCondDisplayAfterByoPosition
            // 
            this.lblCondDisplayAfterByoPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayAfterByoPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayAfterByoPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayAfterByoPosition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayAfterByoPosition.Location = new System.Drawing.Point(6, 52);
            this.lblCondDisplayAfterByoPosition.Name = "lblCondDisplayAfterByoPosition";
            this.lblCondDisplayAfterByoPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayAfterByoPosition.Size = new System.Drawing.Size(83, 17);
            this.lblCondDisplayAfterByoPosition.TabIndex = 1;
            this.lblCondDisplayAfterByoPosition.Text = "Position";
            this.lblCondDisplayAfterByoPosition.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCondDisplayReplaceAttribute
            // 
            this.lblCondDisplayReplaceAttribute.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayReplaceAttribute.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayReplaceAttribute.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayReplaceAttribute.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayReplaceAttribute.Location = new System.Drawing.Point(48, 74);
            this.lblCondDisplayReplaceAttribute.Name = "lblCondDisplayReplaceAttribute";
            this.lblCondDisplayReplaceAttribute.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayReplaceAttribute.Size = new System.Drawing.Size(249, 28);
            this.lblCondDisplayReplaceAttribute.TabIndex = 3;
            this.lblCondDisplayReplaceAttribute.Text = "Replace the text of the following attribute with the conditional display:";
            // 
            // fraCondDisplayByo
            // 
            this.fraCondDisplayByo.Controls.Add(this.cboCondDisplayByoPosition);
            this.fraCondDisplayByo.Controls.Add(this.chkCondDisplayInByo);
            this.fraCondDisplayByo.Controls.Add(this.ctlCondDisplayByoWidth);
            this.fraCondDisplayByo.Controls.Add(this.ctlCondDisplayByoHeight);
            this.fraCondDisplayByo.Controls.Add(this.ctlCondDisplayByoDefaultText);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoDefaultText);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoHeightPixels);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoWidthPixels);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoHeight);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoWidth);
            this.fraCondDisplayByo.Controls.Add(this.lblCondDisplayByoPosition);
            this.fraCondDisplayByo.Location = new System.Drawing.Point(16, 64);
            this.fraCondDisplayByo.Name = "fraCondDisplayByo";
            this.fraCondDisplayByo.Size = new System.Drawing.Size(402, 160);
            this.fraCondDisplayByo.TabIndex = 1;
            this.fraCondDisplayByo.TabStop = false;
            this.fraCondDisplayByo.Text = "BYO";
            // 
            // cboCondDisplayByoPosition
            // 
            this.cboCondDisplayByoPosition.BackColor = System.Drawing.SystemColors.Window;
            this.cboCondDisplayByoPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboCondDisplayByoPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCondDisplayByoPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboCondDisplayByoPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboCondDisplayByoPosition.Location = new System.Drawing.Point(166, 48);
            this.cboCondDisplayByoPosition.Name = "cboCondDisplayByoPosition";
            this.cboCondDisplayByoPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboCondDisplayByoPosition.Size = new System.Drawing.Size(145, 21);
            this.cboCondDisplayByoPosition.TabIndex = 0;
            this.cboCondDisplayByoPosition.SelectedIndexChanged += new System.EventHandler(this.cboCondDisplayByoPosition_SelectedIndexChanged);
            // 
            // chkCondDisplayInByo
            // 
            this.chkCondDisplayInByo.BackColor = System.Drawing.SystemColors.Control;
            this.chkCondDisplayInByo.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkCondDisplayInByo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkCondDisplayInByo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkCondDisplayInByo.Location = new System.Drawing.Point(24, 19);
            this.chkCondDisplayInByo.Name = "chkCondDisplayInByo";
            this.chkCondDisplayInByo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkCondDisplayInByo.Size = new System.Drawing.Size(241, 23);
            this.chkCondDisplayInByo.TabIndex = 0;
            this.chkCondDisplayInByo.Text = "Display in BYO";
            this.chkCondDisplayInByo.UseVisualStyleBackColor = true;
            this.chkCondDisplayInByo.CheckStateChanged += new System.EventHandler(this.chkCondDisplayInByo_CheckStateChanged);
            // 
            // ctlCondDisplayByoWidth
            // 
            this.ctlCondDisplayByoWidth.Location = new System.Drawing.Point(167, 76);
            this.ctlCondDisplayByoWidth.Name = "ctlCondDisplayByoWidth";
            this.ctlCondDisplayByoWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlCondDisplayByoWidth.TabIndex = 1;
            this.ctlCondDisplayByoWidth.Text = "0";
            this.ctlCondDisplayByoWidth.Change += new NumericTextBox.ChangeHandler(this.ctlCondDisplayByoWidth_Change);
            // 
            // ctlCondDisplayByoHeight
            // 
            this.ctlCondDisplayByoHeight.Location = new System.Drawing.Point(167, 100);
            this.ctlCondDisplayByoHeight.Name = "ctlCondDisplayByoHeight";
            this.ctlCondDisplayByoHeight.Size = new System.Drawing.Size(41, 20);
            this.ctlCondDisplayByoHeight.TabIndex = 2;
            this.ctlCondDisplayByoHeight.Text = "0";
            this.ctlCondDisplayByoHeight.Change += new NumericTextBox.ChangeHandler(this.ctlCondDisplayByoHeight_Change);
            // 
            // ctlCondDisplayByoDefaultText
            // 
            this.ctlCondDisplayByoDefaultText.AllowDecimal = false;
            this.ctlCondDisplayByoDefaultText.AllowEmpty = false;
            this.ctlCondDisplayByoDefaultText.AllowNegative = true;
            this.ctlCondDisplayByoDefaultText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlCondDisplayByoDefaultText.HtmlToolbar = false;
            this.ctlCondDisplayByoDefaultText.Location = new System.Drawing.Point(166, 123);
            this.ctlCondDisplayByoDefaultText.Name = "ctlCondDisplayByoDefaultText";
            this.ctlCondDisplayByoDefaultText.Numeric = false;
            this.ctlCondDisplayByoDefaultText.Size = new System.Drawing.Size(193, 25);
            this.ctlCondDisplayByoDefaultText.TabIndex = 3;
            this.ctlCondDisplayByoDefaultText.Change += new System.EventHandler(this.ctlCondDisplayByoDefaultText_Change);
            // 
            // lblCondDisplayByoDefaultText
            // 
            this.lblCondDisplayByoDefaultText.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoDefaultText.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoDefaultText.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoDefaultText.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoDefaultText.Location = new System.Drawing.Point(11, 126);
            this.lblCondDisplayByoDefaultText.Name = "lblCondDisplayByoDefaultText";
            this.lblCondDisplayByoDefaultText.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoDefaultText.Size = new System.Drawing.Size(150, 17);
            this.lblCondDisplayByoDefaultText.TabIndex = 9;
            this.lblCondDisplayByoDefaultText.Text = "Default Display";
            this.lblCondDisplayByoDefaultText.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCondDisplayByoHeightPixels
            // 
            this.lblCondDisplayByoHeightPixels.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoHeightPixels.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoHeightPixels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoHeightPixels.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoHeightPixels.Location = new System.Drawing.Point(212, 103);
            this.lblCondDisplayByoHeightPixels.Name = "lblCondDisplayByoHeightPixels";
            this.lblCondDisplayByoHeightPixels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoHeightPixels.Size = new System.Drawing.Size(70, 17);
            this.lblCondDisplayByoHeightPixels.TabIndex = 8;
            this.lblCondDisplayByoHeightPixels.Text = "pixels";
            // 
            // lblCondDisplayByoWidthPixels
            // 
            this.lblCondDisplayByoWidthPixels.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoWidthPixels.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoWidthPixels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoWidthPixels.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoWidthPixels.Location = new System.Drawing.Point(212, 79);
            this.lblCondDisplayByoWidthPixels.Name = "lblCondDisplayByoWidthPixels";
            this.lblCondDisplayByoWidthPixels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoWidthPixels.Size = new System.Drawing.Size(70, 17);
            this.lblCondDisplayByoWidthPixels.TabIndex = 5;
            this.lblCondDisplayByoWidthPixels.Text = "pixels";
            // 
            // lblCondDisplayByoHeight
            // 
            this.lblCondDisplayByoHeight.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoHeight.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoHeight.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoHeight.Location = new System.Drawing.Point(8, 97);
            this.lblCondDisplayByoHeight.Name = "lblCondDisplayByoHeight";
            this.lblCondDisplayByoHeight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoHeight.Size = new System.Drawing.Size(154, 24);
            this.lblCondDisplayByoHeight.TabIndex = 6;
            this.lblCondDisplayByoHeight.Text = "Placeholder Height";
            this.lblCondDisplayByoHeight.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCondDisplayByoWidth
            // 
            this.lblCondDisplayByoWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoWidth.Location = new System.Drawing.Point(6, 72);
            this.lblCondDisplayByoWidth.Name = "lblCondDisplayByoWidth";
            this.lblCondDisplayByoWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoWidth.Size = new System.Drawing.Size(155, 27);
            this.lblCondDisplayByoWidth.TabIndex = 3;
            this.lblCondDisplayByoWidth.Text = "Placeholder Width";
            this.lblCondDisplayByoWidth.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblCondDisplayByoPosition
            // 
            this.lblCondDisplayByoPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblCondDisplayByoPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCondDisplayByoPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCondDisplayByoPosition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCondDisplayByoPosition.Location = new System.Drawing.Point(63, 50);
            this.lblCondDisplayByoPosition.Name = "lblCondDisplayByoPosition";
            this.lblCondDisplayByoPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCondDisplayByoPosition.Size = new System.Drawing.Size(99, 17);
            this.lblCondDisplayByoPosition.TabIndex = 1;
            this.lblCondDisplayByoPosition.Text = "Position";
            this.lblCondDisplayByoPosition.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // fraCondDisplay
            // 
            this.fraCondDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayAttVisibility);
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayMoveDown);
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayMoveUp);
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayDelete);
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayAdd);
            this.fraCondDisplay.Controls.Add(this.cmdCondDisplayQuickPrint);
            this.fraCondDisplay.Controls.Add(this.lvCondDisplay);
            this.fraCondDisplay.Location = new System.Drawing.Point(5, 3);
            this.fraCondDisplay.Name = "fraCondDisplay";
            this.fraCondDisplay.Size = new System.Drawing.Size(835, 233);
            this.fraCondDisplay.TabIndex = 0;
            this.fraCondDisplay.TabStop = false;
            this.fraCondDisplay.Text = "Conditional Display";
            // 
            // lvCondDisplay
            // 
            this.lvCondDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvCondDisplay.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvCondDisplay.HideSelection = false;
            this.lvCondDisplay.Location = new System.Drawing.Point(8, 16);
            this.lvCondDisplay.Name = "lvCondDisplay";
            this.lvCondDisplay.Size = new System.Drawing.Size(782, 169);
            this.lvCondDisplay.TabIndex = 0;
            this.lvCondDisplay.UseCompatibleStateImageBehavior = false;
            this.lvCondDisplay.SelectedIndexChanged += new System.EventHandler(this.lvCondDisplay_SelectedIndexChanged);
            this.lvCondDisplay.Click += new System.EventHandler(this.lvCondDisplay_Click);
            this.lvCondDisplay.DoubleClick += new System.EventHandler(this.lvCondDisplay_DblClick);
            this.lvCondDisplay.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvCondDisplay_KeyDown);
            this.lvCondDisplay.LostFocus += new System.EventHandler(this.lvCondDisplay_LostFocus);
            this.lvCondDisplay.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lvCondDisplay_MouseMove);
            this.lvCondDisplay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lvCondDisplay_MouseUp);
            // 
            // _tabSettings_Tab5
            // 
            this._tabSettings_Tab5.Controls.Add(this.fraAttributeLabels);
            this._tabSettings_Tab5.Controls.Add(this.fraAlternatingColors);
            this._tabSettings_Tab5.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab5.Name = "_tabSettings_Tab5";
            this._tabSettings_Tab5.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab5.TabIndex = 4;
            this._tabSettings_Tab5.Text = "Shared Question Settings";
            // 
            // fraAttributeLabels
            // 
            this.fraAttributeLabels.Controls.Add(this.chkShowAttLabels);
            this.fraAttributeLabels.Location = new System.Drawing.Point(4, 104);
            this.fraAttributeLabels.Name = "fraAttributeLabels";
            this.fraAttributeLabels.Size = new System.Drawing.Size(273, 50);
            this.fraAttributeLabels.TabIndex = 1;
            this.fraAttributeLabels.TabStop = false;
            this.fraAttributeLabels.Text = "Attribute Labels";
            // 
            // chkShowAttLabels
            // 
            this.chkShowAttLabels.AutoSize = true;
            this.chkShowAttLabels.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkShowAttLabels.Location = new System.Drawing.Point(76, 21);
            this.chkShowAttLabels.Name = "chkShowAttLabels";
            this.chkShowAttLabels.Size = new System.Drawing.Size(129, 17);
            this.chkShowAttLabels.TabIndex = 0;
            this.chkShowAttLabels.Text = "Show Attribute Labels";
            this.chkShowAttLabels.UseVisualStyleBackColor = true;
            // 
            // fraAlternatingColors
            // 
            this.fraAlternatingColors.Controls.Add(this.ctlAltColor2);
            this.fraAlternatingColors.Controls.Add(this.ctlAltColor1);
            this.fraAlternatingColors.Location = new System.Drawing.Point(4, 4);
            this.fraAlternatingColors.Name = "fraAlternatingColors";
            this.fraAlternatingColors.Size = new System.Drawing.Size(273, 93);
            this.fraAlternatingColors.TabIndex = 0;
            this.fraAlternatingColors.TabStop = false;
            this.fraAlternatingColors.Text = "Alternating Colors";
            // 
            // ctlAltColor2
            // 
            this.ctlAltColor2.AutoSize = true;
            this.ctlAltColor2.Caption = "Alternating Color 2";
            this.ctlAltColor2.Color = "";
            this.ctlAltColor2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlAltColor2.Location = new System.Drawing.Point(6, 51);
            this.ctlAltColor2.Name = "ctlAltColor2";
            this.ctlAltColor2.Size = new System.Drawing.Size(210, 29);
            this.ctlAltColor2.TabIndex = 1;
            // 
            // ctlAltColor1
            // 
            this.ctlAltColor1.AutoSize = true;
            this.ctlAltColor1.Caption = "Alternating Color 1";
            this.ctlAltColor1.Color = "";
            this.ctlAltColor1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlAltColor1.Location = new System.Drawing.Point(6, 19);
            this.ctlAltColor1.Name = "ctlAltColor1";
            this.ctlAltColor1.Size = new System.Drawing.Size(210, 29);
            this.ctlAltColor1.TabIndex = 0;
            // 
            // _tabSettings_Tab4
            // 
            this._tabSettings_Tab4.Controls.Add(this.groupTestDesign);
            this._tabSettings_Tab4.Controls.Add(this.groupDesignSettings);
            this._tabSettings_Tab4.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab4.Margin = new System.Windows.Forms.Padding(0);
            this._tabSettings_Tab4.Name = "_tabSettings_Tab4";
            this._tabSettings_Tab4.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab4.TabIndex = 3;
            this._tabSettings_Tab4.Text = "Design";
            // 
            // groupTestDesign
            // 
            this.groupTestDesign.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupTestDesign.BackColor = System.Drawing.SystemColors.Control;
            this.groupTestDesign.Controls.Add(this.cmdTestDesign);
            this.groupTestDesign.Controls.Add(this.cmdSpecifyEffects);
            this.groupTestDesign.Controls.Add(this.txtNumResps);
            this.groupTestDesign.Controls.Add(this.lblNumTestResps);
            this.groupTestDesign.Location = new System.Drawing.Point(0, 350);
            this.groupTestDesign.Name = "groupTestDesign";
            this.groupTestDesign.Size = new System.Drawing.Size(840, 118);
            this.groupTestDesign.TabIndex = 1;
            this.groupTestDesign.TabStop = false;
            this.groupTestDesign.Text = "Test Design";
            // 
            // cmdTestDesign
            // 
            this.cmdTestDesign.BackColor = System.Drawing.SystemColors.Control;
            this.cmdTestDesign.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdTestDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdTestDesign.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdTestDesign.Location = new System.Drawing.Point(305, 80);
            this.cmdTestDesign.Name = "cmdTestDesign";
            this.cmdTestDesign.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdTestDesign.Size = new System.Drawing.Size(138, 25);
            this.cmdTestDesign.TabIndex = 3;
            this.cmdTestDesign.Text = "Test &Design...";
            this.cmdTestDesign.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdTestDesign.UseVisualStyleBackColor = true;
            this.cmdTestDesign.Click += new System.EventHandler(this.cmdTestDesign_Click);
            // 
            // cmdSpecifyEffects
            // 
            this.cmdSpecifyEffects.BackColor = System.Drawing.SystemColors.Control;
            this.cmdSpecifyEffects.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdSpecifyEffects.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdSpecifyEffects.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdSpecifyEffects.Location = new System.Drawing.Point(305, 49);
            this.cmdSpecifyEffects.Name = "cmdSpecifyEffects";
            this.cmdSpecifyEffects.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdSpecifyEffects.Size = new System.Drawing.Size(138, 25);
            this.cmdSpecifyEffects.TabIndex = 2;
            this.cmdSpecifyEffects.Text = "Specify &Effects...";
            this.cmdSpecifyEffects.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdSpecifyEffects.UseVisualStyleBackColor = true;
            this.cmdSpecifyEffects.Click += new System.EventHandler(this.cmdSpecifyEffects_Click);
            // 
            // txtNumResps
            // 
            this.txtNumResps.Location = new System.Drawing.Point(378, 22);
            this.txtNumResps.MaxLength = 4;
            this.txtNumResps.Name = "txtNumResps";
            this.txtNumResps.Size = new System.Drawing.Size(65, 20);
            this.txtNumResps.TabIndex = 1;
            this.txtNumResps.Text = "0";
            this.txtNumResps.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtNumResps.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblNumTestResps
            // 
            this.lblNumTestResps.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumTestResps.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumTestResps.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumTestResps.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumTestResps.Location = new System.Drawing.Point(21, 17);
            this.lblNumTestResps.Name = "lblNumTestResps";
            this.lblNumTestResps.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumTestResps.Size = new System.Drawing.Size(351, 29);
            this.lblNumTestResps.TabIndex = 0;
            this.lblNumTestResps.Text = "Respondents";
            this.lblNumTestResps.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // groupDesignSettings
            // 
            this.groupDesignSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupDesignSettings.BackColor = System.Drawing.SystemColors.Control;
            this.groupDesignSettings.Controls.Add(this.lblNumUnacceptables);
            this.groupDesignSettings.Controls.Add(this.txtNumUnacceptables);
            this.groupDesignSettings.Controls.Add(this.lblDesignHelp);
            this.groupDesignSettings.Controls.Add(this.chkIncludeBYOTournament);
            this.groupDesignSettings.Controls.Add(this.chkAvoidDominated);
            this.groupDesignSettings.Controls.Add(this.txtNumCalibs);
            this.groupDesignSettings.Controls.Add(this.lblNumCalibs);
            this.groupDesignSettings.Controls.Add(this.txtNumConceptsPerChoiceTask);
            this.groupDesignSettings.Controls.Add(this.txtNumMustHaves);
            this.groupDesignSettings.Controls.Add(this.lblNumConceptsPerChoiceTask);
            this.groupDesignSettings.Controls.Add(this.lblNumMustHaves);
            this.groupDesignSettings.Controls.Add(this.txtMaxProdsIntoChoiceSets);
            this.groupDesignSettings.Controls.Add(this.lblMaxProdsIntoChoiceSets);
            this.groupDesignSettings.Controls.Add(this.cboDesignMethod);
            this.groupDesignSettings.Controls.Add(this.lblDesignMethod);
            this.groupDesignSettings.Controls.Add(this.txtMaxAttsToVary);
            this.groupDesignSettings.Controls.Add(this.lblMaxAttsToVary);
            this.groupDesignSettings.Controls.Add(this.txtMinAttsToVary);
            this.groupDesignSettings.Controls.Add(this.lblMinAttsToVary);
            this.groupDesignSettings.Controls.Add(this.txtNumConceptsPerScreeningTask);
            this.groupDesignSettings.Controls.Add(this.lblNumConceptsPerScreeningTask);
            this.groupDesignSettings.Controls.Add(this.txtNumScreeners);
            this.groupDesignSettings.Controls.Add(this.lblNumScreeners);
            this.groupDesignSettings.Location = new System.Drawing.Point(0, 0);
            this.groupDesignSettings.Name = "groupDesignSettings";
            this.groupDesignSettings.Size = new System.Drawing.Size(840, 344);
            this.groupDesignSettings.TabIndex = 0;
            this.groupDesignSettings.TabStop = false;
            this.groupDesignSettings.Text = "Design Settings";
            // 
            // lblNumUnacceptables
            // 
            this.lblNumUnacceptables.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumUnacceptables.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumUnacceptables.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumUnacceptables.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumUnacceptables.Location = new System.Drawing.Point(ComboBoxMaxDrop, 152);
            this.lblNumUnacceptables.Name = "lblNumUnacceptables";
            this.lblNumUnacceptables.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumUnacceptables.Size = new System.Drawing.Size(351, 27);
            this.lblNumUnacceptables.TabIndex = 11;
            this.lblNumUnacceptables.Text = "Number of Unacceptables";
            this.lblNumUnacceptables.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNumUnacceptables
            // 
            this.txtNumUnacceptables.Location = new System.Drawing.Point(378, 156);
            this.txtNumUnacceptables.MaxLength = 3;
            this.txtNumUnacceptables.Name = "txtNumUnacceptables";
            this.txtNumUnacceptables.Size = new System.Drawing.Size(33, 20);
            this.txtNumUnacceptables.TabIndex = 12;
            this.txtNumUnacceptables.Text = "0";
            this.txtNumUnacceptables.Enter += new System.EventHandler(this.txtNumUnacceptables_Enter);
            this.txtNumUnacceptables.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblDesignHelp
            // 
            this.lblDesignHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblDesignHelp.Location = new System.Drawing.Point(507, 23);
            this.lblDesignHelp.Name = "lblDesignHelp";
            this.lblDesignHelp.Size = new System.Drawing.Size(330, 318);
            this.lblDesignHelp.TabIndex = 2;
            this.lblDesignHelp.Text = "Help for Design Settings will be displayed here as the settings are selected.";
            // 
            // chkIncludeBYOTournament
            // 
            this.chkIncludeBYOTournament.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkIncludeBYOTournament.Location = new System.Drawing.Point(15, 317);
            this.chkIncludeBYOTournament.Name = "chkIncludeBYOTournament";
            this.chkIncludeBYOTournament.Size = new System.Drawing.Size(377, 21);
            this.chkIncludeBYOTournament.TabIndex = 22;
            this.chkIncludeBYOTournament.Text = "Include BYO in Tournament";
            this.chkIncludeBYOTournament.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkIncludeBYOTournament.UseVisualStyleBackColor = true;
            this.chkIncludeBYOTournament.Enter += new System.EventHandler(this.designSettings_Enter);
            this.chkIncludeBYOTournament.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // chkAvoidDominated
            // 
            this.chkAvoidDominated.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkAvoidDominated.Location = new System.Drawing.Point(15, 291);
            this.chkAvoidDominated.Name = "chkAvoidDominated";
            this.chkAvoidDominated.Size = new System.Drawing.Size(377, 25);
            this.chkAvoidDominated.TabIndex = 21;
            this.chkAvoidDominated.Text = "Avoid Dominated Concepts";
            this.chkAvoidDominated.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.chkAvoidDominated.UseVisualStyleBackColor = true;
            this.chkAvoidDominated.Enter += new System.EventHandler(this.designSettings_Enter);
            this.chkAvoidDominated.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // txtNumCalibs
            // 
            this.txtNumCalibs.Location = new System.Drawing.Point(378, 266);
            this.txtNumCalibs.MaxLength = 2;
            this.txtNumCalibs.Name = "txtNumCalibs";
            this.txtNumCalibs.Size = new System.Drawing.Size(33, 20);
            this.txtNumCalibs.TabIndex = 20;
            this.txtNumCalibs.Text = "0";
            this.txtNumCalibs.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtNumCalibs.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblNumCalibs
            // 
            this.lblNumCalibs.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumCalibs.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumCalibs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumCalibs.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumCalibs.Location = new System.Drawing.Point(55, 262);
            this.lblNumCalibs.Name = "lblNumCalibs";
            this.lblNumCalibs.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumCalibs.Size = new System.Drawing.Size(314, 26);
            this.lblNumCalibs.TabIndex = 19;
            this.lblNumCalibs.Text = "Number of Calibration Concepts";
            this.lblNumCalibs.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNumConceptsPerChoiceTask
            // 
            this.txtNumConceptsPerChoiceTask.Location = new System.Drawing.Point(378, 240);
            this.txtNumConceptsPerChoiceTask.MaxLength = 1;
            this.txtNumConceptsPerChoiceTask.Name = "txtNumConceptsPerChoiceTask";
            this.txtNumConceptsPerChoiceTask.Size = new System.Drawing.Size(33, 20);
            this.txtNumConceptsPerChoiceTask.TabIndex = ComboBoxMaxDrop;
            this.txtNumConceptsPerChoiceTask.Text = "0";
            this.txtNumConceptsPerChoiceTask.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtNumConceptsPerChoiceTask.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // txtNumMustHaves
            // 
            this.txtNumMustHaves.Location = new System.Drawing.Point(378, 185);
            this.txtNumMustHaves.MaxLength = 3;
            this.txtNumMustHaves.Name = "txtNumMustHaves";
            this.txtNumMustHaves.Size = new System.Drawing.Size(33, 20);
            this.txtNumMustHaves.TabIndex = 14;
            this.txtNumMustHaves.Text = "0";
            this.txtNumMustHaves.Enter += new System.EventHandler(this.txtNumMustHaves_Enter);
            this.txtNumMustHaves.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblNumConceptsPerChoiceTask
            // 
            this.lblNumConceptsPerChoiceTask.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumConceptsPerChoiceTask.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumConceptsPerChoiceTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumConceptsPerChoiceTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumConceptsPerChoiceTask.Location = new System.Drawing.Point(10, 236);
            this.lblNumConceptsPerChoiceTask.Name = "lblNumConceptsPerChoiceTask";
            this.lblNumConceptsPerChoiceTask.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumConceptsPerChoiceTask.Size = new System.Drawing.Size(359, 26);
            this.lblNumConceptsPerChoiceTask.TabIndex = 17;
            this.lblNumConceptsPerChoiceTask.Text = "Number of Concepts per Choice Task";
            this.lblNumConceptsPerChoiceTask.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblNumMustHaves
            // 
            this.lblNumMustHaves.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumMustHaves.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumMustHaves.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumMustHaves.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumMustHaves.Location = new System.Drawing.Point(15, 181);
            this.lblNumMustHaves.Name = "lblNumMustHaves";
            this.lblNumMustHaves.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumMustHaves.Size = new System.Drawing.Size(354, 26);
            this.lblNumMustHaves.TabIndex = 13;
            this.lblNumMustHaves.Text = "Number of Must Haves";
            this.lblNumMustHaves.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMaxProdsIntoChoiceSets
            // 
            this.txtMaxProdsIntoChoiceSets.Location = new System.Drawing.Point(378, 213);
            this.txtMaxProdsIntoChoiceSets.MaxLength = 3;
            this.txtMaxProdsIntoChoiceSets.Name = "txtMaxProdsIntoChoiceSets";
            this.txtMaxProdsIntoChoiceSets.Size = new System.Drawing.Size(33, 20);
            this.txtMaxProdsIntoChoiceSets.TabIndex = 16;
            this.txtMaxProdsIntoChoiceSets.Text = "0";
            this.txtMaxProdsIntoChoiceSets.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtMaxProdsIntoChoiceSets.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblMaxProdsIntoChoiceSets
            // 
            this.lblMaxProdsIntoChoiceSets.BackColor = System.Drawing.SystemColors.Control;
            this.lblMaxProdsIntoChoiceSets.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMaxProdsIntoChoiceSets.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaxProdsIntoChoiceSets.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMaxProdsIntoChoiceSets.Location = new System.Drawing.Point(7, 201);
            this.lblMaxProdsIntoChoiceSets.Name = "lblMaxProdsIntoChoiceSets";
            this.lblMaxProdsIntoChoiceSets.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMaxProdsIntoChoiceSets.Size = new System.Drawing.Size(362, 43);
            this.lblMaxProdsIntoChoiceSets.TabIndex = 15;
            this.lblMaxProdsIntoChoiceSets.Text = "Maximum Number of Product Concepts Brought into Choice Tournament";
            this.lblMaxProdsIntoChoiceSets.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboDesignMethod
            // 
            this.cboDesignMethod.BackColor = System.Drawing.SystemColors.Window;
            this.cboDesignMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboDesignMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDesignMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboDesignMethod.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboDesignMethod.Location = new System.Drawing.Point(378, 129);
            this.cboDesignMethod.Name = "cboDesignMethod";
            this.cboDesignMethod.Size = new System.Drawing.Size(123, 21);
            this.cboDesignMethod.TabIndex = 10;
            this.cboDesignMethod.Enter += new System.EventHandler(this.designSettings_Enter);
            this.cboDesignMethod.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblDesignMethod
            // 
            this.lblDesignMethod.BackColor = System.Drawing.SystemColors.Control;
            this.lblDesignMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDesignMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesignMethod.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDesignMethod.Location = new System.Drawing.Point(21, 125);
            this.lblDesignMethod.Name = "lblDesignMethod";
            this.lblDesignMethod.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDesignMethod.Size = new System.Drawing.Size(348, 27);
            this.lblDesignMethod.TabIndex = 9;
            this.lblDesignMethod.Text = "BYO-Product Modification Strategy";
            this.lblDesignMethod.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMaxAttsToVary
            // 
            this.txtMaxAttsToVary.Location = new System.Drawing.Point(378, 105);
            this.txtMaxAttsToVary.MaxLength = 3;
            this.txtMaxAttsToVary.Name = "txtMaxAttsToVary";
            this.txtMaxAttsToVary.Size = new System.Drawing.Size(33, 20);
            this.txtMaxAttsToVary.TabIndex = 8;
            this.txtMaxAttsToVary.Text = "0";
            this.txtMaxAttsToVary.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtMaxAttsToVary.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblMaxAttsToVary
            // 
            this.lblMaxAttsToVary.BackColor = System.Drawing.SystemColors.Control;
            this.lblMaxAttsToVary.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMaxAttsToVary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaxAttsToVary.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMaxAttsToVary.Location = new System.Drawing.Point(9, 101);
            this.lblMaxAttsToVary.Name = "lblMaxAttsToVary";
            this.lblMaxAttsToVary.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMaxAttsToVary.Size = new System.Drawing.Size(360, 26);
            this.lblMaxAttsToVary.TabIndex = 7;
            this.lblMaxAttsToVary.Text = "Maximum Attributes to Vary from BYO Selections";
            this.lblMaxAttsToVary.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMinAttsToVary
            // 
            this.txtMinAttsToVary.Location = new System.Drawing.Point(378, 79);
            this.txtMinAttsToVary.MaxLength = 3;
            this.txtMinAttsToVary.Name = "txtMinAttsToVary";
            this.txtMinAttsToVary.Size = new System.Drawing.Size(33, 20);
            this.txtMinAttsToVary.TabIndex = 6;
            this.txtMinAttsToVary.Text = "0";
            this.txtMinAttsToVary.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtMinAttsToVary.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblMinAttsToVary
            // 
            this.lblMinAttsToVary.BackColor = System.Drawing.SystemColors.Control;
            this.lblMinAttsToVary.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMinAttsToVary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMinAttsToVary.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMinAttsToVary.Location = new System.Drawing.Point(13, 75);
            this.lblMinAttsToVary.Name = "lblMinAttsToVary";
            this.lblMinAttsToVary.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMinAttsToVary.Size = new System.Drawing.Size(356, 26);
            this.lblMinAttsToVary.TabIndex = 5;
            this.lblMinAttsToVary.Text = "Minimum Attributes to Vary from BYO Selections";
            this.lblMinAttsToVary.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNumConceptsPerScreeningTask
            // 
            this.txtNumConceptsPerScreeningTask.Location = new System.Drawing.Point(378, 53);
            this.txtNumConceptsPerScreeningTask.MaxLength = 2;
            this.txtNumConceptsPerScreeningTask.Name = "txtNumConceptsPerScreeningTask";
            this.txtNumConceptsPerScreeningTask.Size = new System.Drawing.Size(33, 20);
            this.txtNumConceptsPerScreeningTask.TabIndex = 4;
            this.txtNumConceptsPerScreeningTask.Text = "0";
            this.txtNumConceptsPerScreeningTask.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtNumConceptsPerScreeningTask.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblNumConceptsPerScreeningTask
            // 
            this.lblNumConceptsPerScreeningTask.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumConceptsPerScreeningTask.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumConceptsPerScreeningTask.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumConceptsPerScreeningTask.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumConceptsPerScreeningTask.Location = new System.Drawing.Point(7, 51);
            this.lblNumConceptsPerScreeningTask.Name = "lblNumConceptsPerScreeningTask";
            this.lblNumConceptsPerScreeningTask.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumConceptsPerScreeningTask.Size = new System.Drawing.Size(362, 23);
            this.lblNumConceptsPerScreeningTask.TabIndex = 3;
            this.lblNumConceptsPerScreeningTask.Text = "Number of Concepts per Screening Task";
            this.lblNumConceptsPerScreeningTask.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtNumScreeners
            // 
            this.txtNumScreeners.Location = new System.Drawing.Point(378, 27);
            this.txtNumScreeners.MaxLength = 3;
            this.txtNumScreeners.Name = "txtNumScreeners";
            this.txtNumScreeners.Size = new System.Drawing.Size(33, 20);
            this.txtNumScreeners.TabIndex = 1;
            this.txtNumScreeners.Text = "0";
            this.txtNumScreeners.Enter += new System.EventHandler(this.designSettings_Enter);
            this.txtNumScreeners.Leave += new System.EventHandler(this.designSettings_Leave);
            // 
            // lblNumScreeners
            // 
            this.lblNumScreeners.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumScreeners.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumScreeners.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumScreeners.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumScreeners.Location = new System.Drawing.Point(3, 23);
            this.lblNumScreeners.Name = "lblNumScreeners";
            this.lblNumScreeners.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumScreeners.Size = new System.Drawing.Size(366, 26);
            this.lblNumScreeners.TabIndex = 0;
            this.lblNumScreeners.Text = "Number of Screening Tasks";
            this.lblNumScreeners.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // _tabSettings_Tab3
            // 
            this._tabSettings_Tab3.Controls.Add(this.ctlProhibitions);
            this._tabSettings_Tab3.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab3.Name = "_tabSettings_Tab3";
            this._tabSettings_Tab3.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab3.TabIndex = 2;
            this._tabSettings_Tab3.Text = "Prohibitions";
            // 
            // ctlProhibitions
            // 
            this.ctlProhibitions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlProhibitions.AttributeManager = null;
            this.ctlProhibitions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlProhibitions.HelpContextId = null;
            this.ctlProhibitions.Location = new System.Drawing.Point(0, 0);
            this.ctlProhibitions.Name = "ctlProhibitions";
            this.ctlProhibitions.Size = new System.Drawing.Size(840, 474);
            this.ctlProhibitions.TabIndex = 0;
            // 
            // _tabSettings_Tab2
            // 
            this._tabSettings_Tab2.Controls.Add(this.fraPrice);
            this._tabSettings_Tab2.Controls.Add(this.fraPriceLevelPrices);
            this._tabSettings_Tab2.Controls.Add(this.fraPriceDisplay);
            this._tabSettings_Tab2.Controls.Add(this.fraPriceUnacceptables);
            this._tabSettings_Tab2.Controls.Add(this.lblPricingNote);
            this._tabSettings_Tab2.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab2.Name = "_tabSettings_Tab2";
            this._tabSettings_Tab2.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab2.TabIndex = 1;
            this._tabSettings_Tab2.Text = "Pricing";
            // 
            // fraPrice
            // 
            this.fraPrice.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.fraPrice.Controls.Add(this.ctlBasePrice);
            this.fraPrice.Controls.Add(this.ctlPriceVariationAbove);
            this.fraPrice.Controls.Add(this.ctlPriceRounding);
            this.fraPrice.Controls.Add(this.ctlPriceVariationBelow);
            this.fraPrice.Controls.Add(this.ctlAddToRounded);
            this.fraPrice.Controls.Add(this.lblBasePrice);
            this.fraPrice.Controls.Add(this.lblPriceVariationAbove);
            this.fraPrice.Controls.Add(this.lblPriceRounding);
            this.fraPrice.Controls.Add(this.lblPriceVariationBelow);
            this.fraPrice.Controls.Add(this.lblPercentAbove);
            this.fraPrice.Controls.Add(this.lblPercentBelow);
            this.fraPrice.Controls.Add(this.lblAdd);
            this.fraPrice.Controls.Add(this.lblToRoundedPrice);
            this.fraPrice.Location = new System.Drawing.Point(12, 240);
            this.fraPrice.Name = "fraPrice";
            this.fraPrice.Size = new System.Drawing.Size(323, 228);
            this.fraPrice.TabIndex = 2;
            this.fraPrice.TabStop = false;
            this.fraPrice.Text = "Price";
            // 
            // ctlBasePrice
            // 
            this.ctlBasePrice.AllowDecimal = false;
            this.ctlBasePrice.AllowEmpty = false;
            this.ctlBasePrice.AllowNegative = true;
            this.ctlBasePrice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlBasePrice.HtmlToolbar = false;
            this.ctlBasePrice.Location = new System.Drawing.Point(124, 16);
            this.ctlBasePrice.Name = "ctlBasePrice";
            this.ctlBasePrice.Numeric = false;
            this.ctlBasePrice.Size = new System.Drawing.Size(177, 25);
            this.ctlBasePrice.TabIndex = 0;
            // 
            // ctlPriceVariationAbove
            // 
            this.ctlPriceVariationAbove.AllowDecimal = false;
            this.ctlPriceVariationAbove.AllowEmpty = false;
            this.ctlPriceVariationAbove.AllowNegative = true;
            this.ctlPriceVariationAbove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlPriceVariationAbove.HtmlToolbar = false;
            this.ctlPriceVariationAbove.Location = new System.Drawing.Point(124, 52);
            this.ctlPriceVariationAbove.Name = "ctlPriceVariationAbove";
            this.ctlPriceVariationAbove.Numeric = false;
            this.ctlPriceVariationAbove.Size = new System.Drawing.Size(71, 25);
            this.ctlPriceVariationAbove.TabIndex = 1;
            // 
            // ctlPriceRounding
            // 
            this.ctlPriceRounding.AllowDecimal = false;
            this.ctlPriceRounding.AllowEmpty = false;
            this.ctlPriceRounding.AllowNegative = true;
            this.ctlPriceRounding.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlPriceRounding.HtmlToolbar = false;
            this.ctlPriceRounding.Location = new System.Drawing.Point(124, 126);
            this.ctlPriceRounding.Name = "ctlPriceRounding";
            this.ctlPriceRounding.Numeric = false;
            this.ctlPriceRounding.Size = new System.Drawing.Size(89, 25);
            this.ctlPriceRounding.TabIndex = 3;
            // 
            // ctlPriceVariationBelow
            // 
            this.ctlPriceVariationBelow.AllowDecimal = false;
            this.ctlPriceVariationBelow.AllowEmpty = false;
            this.ctlPriceVariationBelow.AllowNegative = true;
            this.ctlPriceVariationBelow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlPriceVariationBelow.HtmlToolbar = false;
            this.ctlPriceVariationBelow.Location = new System.Drawing.Point(124, 91);
            this.ctlPriceVariationBelow.Name = "ctlPriceVariationBelow";
            this.ctlPriceVariationBelow.Numeric = false;
            this.ctlPriceVariationBelow.Size = new System.Drawing.Size(71, 25);
            this.ctlPriceVariationBelow.TabIndex = 2;
            // 
            // ctlAddToRounded
            // 
            this.ctlAddToRounded.AllowDecimal = false;
            this.ctlAddToRounded.AllowEmpty = false;
            this.ctlAddToRounded.AllowNegative = true;
            this.ctlAddToRounded.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlAddToRounded.HtmlToolbar = false;
            this.ctlAddToRounded.Location = new System.Drawing.Point(124, 164);
            this.ctlAddToRounded.Name = "ctlAddToRounded";
            this.ctlAddToRounded.Numeric = false;
            this.ctlAddToRounded.Size = new System.Drawing.Size(89, 25);
            this.ctlAddToRounded.TabIndex = 4;
            // 
            // lblBasePrice
            // 
            this.lblBasePrice.BackColor = System.Drawing.SystemColors.Control;
            this.lblBasePrice.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblBasePrice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBasePrice.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblBasePrice.Location = new System.Drawing.Point(9, 16);
            this.lblBasePrice.Name = "lblBasePrice";
            this.lblBasePrice.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblBasePrice.Size = new System.Drawing.Size(113, 25);
            this.lblBasePrice.TabIndex = 0;
            this.lblBasePrice.Text = "Base Price";
            this.lblBasePrice.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPriceVariationAbove
            // 
            this.lblPriceVariationAbove.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriceVariationAbove.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriceVariationAbove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriceVariationAbove.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriceVariationAbove.Location = new System.Drawing.Point(12, 44);
            this.lblPriceVariationAbove.Name = "lblPriceVariationAbove";
            this.lblPriceVariationAbove.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriceVariationAbove.Size = new System.Drawing.Size(112, 43);
            this.lblPriceVariationAbove.TabIndex = 2;
            this.lblPriceVariationAbove.Text = "Vary prices from ";
            this.lblPriceVariationAbove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPriceRounding
            // 
            this.lblPriceRounding.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriceRounding.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriceRounding.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriceRounding.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriceRounding.Location = new System.Drawing.Point(15, 114);
            this.lblPriceRounding.Name = "lblPriceRounding";
            this.lblPriceRounding.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriceRounding.Size = new System.Drawing.Size(107, 50);
            this.lblPriceRounding.TabIndex = 8;
            this.lblPriceRounding.Text = "Round to Nearest";
            this.lblPriceRounding.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPriceVariationBelow
            // 
            this.lblPriceVariationBelow.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriceVariationBelow.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriceVariationBelow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriceVariationBelow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriceVariationBelow.Location = new System.Drawing.Point(82, 97);
            this.lblPriceVariationBelow.Name = "lblPriceVariationBelow";
            this.lblPriceVariationBelow.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriceVariationBelow.Size = new System.Drawing.Size(33, 17);
            this.lblPriceVariationBelow.TabIndex = 5;
            this.lblPriceVariationBelow.Text = "to";
            this.lblPriceVariationBelow.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPercentAbove
            // 
            this.lblPercentAbove.BackColor = System.Drawing.SystemColors.Control;
            this.lblPercentAbove.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPercentAbove.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPercentAbove.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPercentAbove.Location = new System.Drawing.Point(195, 42);
            this.lblPercentAbove.Name = "lblPercentAbove";
            this.lblPercentAbove.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPercentAbove.Size = new System.Drawing.Size(122, 46);
            this.lblPercentAbove.TabIndex = 4;
            this.lblPercentAbove.Text = "% above summed price";
            this.lblPercentAbove.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPercentBelow
            // 
            this.lblPercentBelow.BackColor = System.Drawing.SystemColors.Control;
            this.lblPercentBelow.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPercentBelow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPercentBelow.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPercentBelow.Location = new System.Drawing.Point(195, 86);
            this.lblPercentBelow.Name = "lblPercentBelow";
            this.lblPercentBelow.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPercentBelow.Size = new System.Drawing.Size(122, 37);
            this.lblPercentBelow.TabIndex = 7;
            this.lblPercentBelow.Text = "% below summed price";
            this.lblPercentBelow.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAdd
            // 
            this.lblAdd.BackColor = System.Drawing.SystemColors.Control;
            this.lblAdd.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblAdd.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAdd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAdd.Location = new System.Drawing.Point(49, 170);
            this.lblAdd.Name = "lblAdd";
            this.lblAdd.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAdd.Size = new System.Drawing.Size(73, 17);
            this.lblAdd.TabIndex = 10;
            this.lblAdd.Text = "Add";
            this.lblAdd.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblToRoundedPrice
            // 
            this.lblToRoundedPrice.BackColor = System.Drawing.SystemColors.Control;
            this.lblToRoundedPrice.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblToRoundedPrice.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblToRoundedPrice.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblToRoundedPrice.Location = new System.Drawing.Point(214, 146);
            this.lblToRoundedPrice.Name = "lblToRoundedPrice";
            this.lblToRoundedPrice.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblToRoundedPrice.Size = new System.Drawing.Size(103, 58);
            this.lblToRoundedPrice.TabIndex = 12;
            this.lblToRoundedPrice.Text = "to rounded price";
            this.lblToRoundedPrice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // fraPriceLevelPrices
            // 
            this.fraPriceLevelPrices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fraPriceLevelPrices.Controls.Add(this.dgvLevelPrices);
            this.fraPriceLevelPrices.Controls.Add(this.cboLevelPrices);
            this.fraPriceLevelPrices.Controls.Add(this.cmdPriceAdjustments);
            this.fraPriceLevelPrices.Controls.Add(this.cmdEditLevelPricesText);
            this.fraPriceLevelPrices.Controls.Add(this.lblLevelPricesAtt);
            this.fraPriceLevelPrices.Location = new System.Drawing.Point(12, 8);
            this.fraPriceLevelPrices.Name = "fraPriceLevelPrices";
            this.fraPriceLevelPrices.Size = new System.Drawing.Size(830, 225);
            this.fraPriceLevelPrices.TabIndex = 1;
            this.fraPriceLevelPrices.TabStop = false;
            this.fraPriceLevelPrices.Text = "Level Prices";
            // 
            // dgvLevelPrices
            // 
            this.dgvLevelPrices.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvLevelPrices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvLevelPrices.Location = new System.Drawing.Point(11, 47);
            this.dgvLevelPrices.Name = "dgvLevelPrices";
            this.dgvLevelPrices.Size = new System.Drawing.Size(774, 172);
            this.dgvLevelPrices.TabIndex = 2;
            this.dgvLevelPrices.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvLevelPrices_KeyDown);
            // 
            // cboLevelPrices
            // 
            this.cboLevelPrices.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLevelPrices.FormattingEnabled = true;
            this.cboLevelPrices.Location = new System.Drawing.Point(104, 19);
            this.cboLevelPrices.Name = "cboLevelPrices";
            this.cboLevelPrices.Size = new System.Drawing.Size(248, 21);
            this.cboLevelPrices.TabIndex = 0;
            this.cboLevelPrices.SelectedIndexChanged += new System.EventHandler(this.cboLevelPrices_SelectedIndexChanged);
            // 
            // cmdPriceAdjustments
            // 
            this.cmdPriceAdjustments.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdPriceAdjustments.BackColor = System.Drawing.SystemColors.Control;
            this.cmdPriceAdjustments.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdPriceAdjustments.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdPriceAdjustments.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdPriceAdjustments.Location = new System.Drawing.Point(615, 16);
            this.cmdPriceAdjustments.Name = "cmdPriceAdjustments";
            this.cmdPriceAdjustments.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdPriceAdjustments.Size = new System.Drawing.Size(169, 25);
            this.cmdPriceAdjustments.TabIndex = 1;
            this.cmdPriceAdjustments.Text = "Price Adjustments...";
            this.cmdPriceAdjustments.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdPriceAdjustments.UseVisualStyleBackColor = true;
            this.cmdPriceAdjustments.Click += new System.EventHandler(this.cmdPriceAdjustments_Click);
            // 
            // lblLevelPricesAtt
            // 
            this.lblLevelPricesAtt.BackColor = System.Drawing.SystemColors.Control;
            this.lblLevelPricesAtt.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblLevelPricesAtt.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLevelPricesAtt.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLevelPricesAtt.Location = new System.Drawing.Point(17, 22);
            this.lblLevelPricesAtt.Name = "lblLevelPricesAtt";
            this.lblLevelPricesAtt.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblLevelPricesAtt.Size = new System.Drawing.Size(81, 17);
            this.lblLevelPricesAtt.TabIndex = 0;
            this.lblLevelPricesAtt.Text = "Attribute";
            this.lblLevelPricesAtt.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // fraPriceDisplay
            // 
            this.fraPriceDisplay.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fraPriceDisplay.Controls.Add(this.cboCurrencySymbolPosition);
            this.fraPriceDisplay.Controls.Add(this.chkShowDecimals);
            this.fraPriceDisplay.Controls.Add(this.ctlCurrencySymbol);
            this.fraPriceDisplay.Controls.Add(this.ctlThousandsSeparator);
            this.fraPriceDisplay.Controls.Add(this.ctlDecimalSeparator);
            this.fraPriceDisplay.Controls.Add(this.ctlNumDecimals);
            this.fraPriceDisplay.Controls.Add(this.lblCurrencySymbol);
            this.fraPriceDisplay.Controls.Add(this.lblThousandsSeparator);
            this.fraPriceDisplay.Controls.Add(this.lblCurrencySymbolPosition);
            this.fraPriceDisplay.Controls.Add(this.lblDecimalSeparator);
            this.fraPriceDisplay.Controls.Add(this.lblNumDecimals);
            this.fraPriceDisplay.Location = new System.Drawing.Point(341, 240);
            this.fraPriceDisplay.Name = "fraPriceDisplay";
            this.fraPriceDisplay.Size = new System.Drawing.Size(293, 228);
            this.fraPriceDisplay.TabIndex = 3;
            this.fraPriceDisplay.TabStop = false;
            this.fraPriceDisplay.Text = "Display";
            // 
            // cboCurrencySymbolPosition
            // 
            this.cboCurrencySymbolPosition.BackColor = System.Drawing.SystemColors.Window;
            this.cboCurrencySymbolPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboCurrencySymbolPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCurrencySymbolPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboCurrencySymbolPosition.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboCurrencySymbolPosition.Location = new System.Drawing.Point(167, 53);
            this.cboCurrencySymbolPosition.Name = "cboCurrencySymbolPosition";
            this.cboCurrencySymbolPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboCurrencySymbolPosition.Size = new System.Drawing.Size(81, 21);
            this.cboCurrencySymbolPosition.TabIndex = 1;
            // 
            // chkShowDecimals
            // 
            this.chkShowDecimals.BackColor = System.Drawing.SystemColors.Control;
            this.chkShowDecimals.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkShowDecimals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkShowDecimals.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkShowDecimals.Location = new System.Drawing.Point(13, 113);
            this.chkShowDecimals.Name = "chkShowDecimals";
            this.chkShowDecimals.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkShowDecimals.Size = new System.Drawing.Size(169, 32);
            this.chkShowDecimals.TabIndex = 3;
            this.chkShowDecimals.Text = "Show Decimals";
            this.chkShowDecimals.UseVisualStyleBackColor = true;
            this.chkShowDecimals.CheckStateChanged += new System.EventHandler(this.chkShowDecimals_CheckStateChanged);
            // 
            // ctlCurrencySymbol
            // 
            this.ctlCurrencySymbol.AllowDecimal = false;
            this.ctlCurrencySymbol.AllowEmpty = false;
            this.ctlCurrencySymbol.AllowNegative = true;
            this.ctlCurrencySymbol.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlCurrencySymbol.HtmlToolbar = false;
            this.ctlCurrencySymbol.Location = new System.Drawing.Point(167, 16);
            this.ctlCurrencySymbol.Name = "ctlCurrencySymbol";
            this.ctlCurrencySymbol.Numeric = false;
            this.ctlCurrencySymbol.Size = new System.Drawing.Size(81, 31);
            this.ctlCurrencySymbol.TabIndex = 0;
            // 
            // ctlThousandsSeparator
            // 
            this.ctlThousandsSeparator.AllowDecimal = false;
            this.ctlThousandsSeparator.AllowEmpty = false;
            this.ctlThousandsSeparator.AllowNegative = true;
            this.ctlThousandsSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlThousandsSeparator.HtmlToolbar = false;
            this.ctlThousandsSeparator.Location = new System.Drawing.Point(167, 80);
            this.ctlThousandsSeparator.Name = "ctlThousandsSeparator";
            this.ctlThousandsSeparator.Numeric = false;
            this.ctlThousandsSeparator.Size = new System.Drawing.Size(81, 35);
            this.ctlThousandsSeparator.TabIndex = 2;
            // 
            // ctlDecimalSeparator
            // 
            this.ctlDecimalSeparator.AllowDecimal = false;
            this.ctlDecimalSeparator.AllowEmpty = false;
            this.ctlDecimalSeparator.AllowNegative = true;
            this.ctlDecimalSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlDecimalSeparator.HtmlToolbar = false;
            this.ctlDecimalSeparator.Location = new System.Drawing.Point(167, 148);
            this.ctlDecimalSeparator.Name = "ctlDecimalSeparator";
            this.ctlDecimalSeparator.Numeric = false;
            this.ctlDecimalSeparator.Size = new System.Drawing.Size(81, 31);
            this.ctlDecimalSeparator.TabIndex = 4;
            // 
            // ctlNumDecimals
            // 
            this.ctlNumDecimals.AllowDecimal = false;
            this.ctlNumDecimals.AllowEmpty = false;
            this.ctlNumDecimals.AllowNegative = true;
            this.ctlNumDecimals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlNumDecimals.HtmlToolbar = false;
            this.ctlNumDecimals.Location = new System.Drawing.Point(167, 178);
            this.ctlNumDecimals.Name = "ctlNumDecimals";
            this.ctlNumDecimals.Numeric = false;
            this.ctlNumDecimals.Size = new System.Drawing.Size(81, 30);
            this.ctlNumDecimals.TabIndex = 5;
            // 
            // lblCurrencySymbol
            // 
            this.lblCurrencySymbol.BackColor = System.Drawing.SystemColors.Control;
            this.lblCurrencySymbol.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCurrencySymbol.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrencySymbol.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCurrencySymbol.Location = new System.Drawing.Point(6, 22);
            this.lblCurrencySymbol.Name = "lblCurrencySymbol";
            this.lblCurrencySymbol.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCurrencySymbol.Size = new System.Drawing.Size(158, 17);
            this.lblCurrencySymbol.TabIndex = 0;
            this.lblCurrencySymbol.Text = "Currency Symbol";
            this.lblCurrencySymbol.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblThousandsSeparator
            // 
            this.lblThousandsSeparator.BackColor = System.Drawing.SystemColors.Control;
            this.lblThousandsSeparator.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblThousandsSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblThousandsSeparator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblThousandsSeparator.Location = new System.Drawing.Point(9, 86);
            this.lblThousandsSeparator.Name = "lblThousandsSeparator";
            this.lblThousandsSeparator.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblThousandsSeparator.Size = new System.Drawing.Size(155, 17);
            this.lblThousandsSeparator.TabIndex = 4;
            this.lblThousandsSeparator.Text = "Thousands Separator";
            this.lblThousandsSeparator.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCurrencySymbolPosition
            // 
            this.lblCurrencySymbolPosition.BackColor = System.Drawing.SystemColors.Control;
            this.lblCurrencySymbolPosition.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblCurrencySymbolPosition.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCurrencySymbolPosition.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblCurrencySymbolPosition.Location = new System.Drawing.Point(6, 55);
            this.lblCurrencySymbolPosition.Name = "lblCurrencySymbolPosition";
            this.lblCurrencySymbolPosition.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblCurrencySymbolPosition.Size = new System.Drawing.Size(158, 17);
            this.lblCurrencySymbolPosition.TabIndex = 2;
            this.lblCurrencySymbolPosition.Text = "Show Currency Symbol";
            this.lblCurrencySymbolPosition.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblDecimalSeparator
            // 
            this.lblDecimalSeparator.BackColor = System.Drawing.SystemColors.Control;
            this.lblDecimalSeparator.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblDecimalSeparator.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDecimalSeparator.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblDecimalSeparator.Location = new System.Drawing.Point(9, 154);
            this.lblDecimalSeparator.Name = "lblDecimalSeparator";
            this.lblDecimalSeparator.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblDecimalSeparator.Size = new System.Drawing.Size(155, 17);
            this.lblDecimalSeparator.TabIndex = 7;
            this.lblDecimalSeparator.Text = "Decimal Separator";
            this.lblDecimalSeparator.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNumDecimals
            // 
            this.lblNumDecimals.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumDecimals.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumDecimals.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumDecimals.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumDecimals.Location = new System.Drawing.Point(9, 186);
            this.lblNumDecimals.Name = "lblNumDecimals";
            this.lblNumDecimals.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumDecimals.Size = new System.Drawing.Size(155, 17);
            this.lblNumDecimals.TabIndex = 9;
            this.lblNumDecimals.Text = "Number of Decimals";
            this.lblNumDecimals.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // fraPriceUnacceptables
            // 
            this.fraPriceUnacceptables.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fraPriceUnacceptables.Controls.Add(this.chkUsePriceInUnacceptables);
            this.fraPriceUnacceptables.Controls.Add(this.ctlPriceUnacceptableBegin);
            this.fraPriceUnacceptables.Controls.Add(this.ctlPriceUnacceptableLabel);
            this.fraPriceUnacceptables.Controls.Add(this.lblPriceUnacceptableBegin);
            this.fraPriceUnacceptables.Controls.Add(this.lblPriceUnacceptableLabel);
            this.fraPriceUnacceptables.Location = new System.Drawing.Point(640, 240);
            this.fraPriceUnacceptables.Name = "fraPriceUnacceptables";
            this.fraPriceUnacceptables.Size = new System.Drawing.Size(196, 228);
            this.fraPriceUnacceptables.TabIndex = 4;
            this.fraPriceUnacceptables.TabStop = false;
            this.fraPriceUnacceptables.Text = "Unacceptables";
            // 
            // chkUsePriceInUnacceptables
            // 
            this.chkUsePriceInUnacceptables.BackColor = System.Drawing.SystemColors.Control;
            this.chkUsePriceInUnacceptables.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkUsePriceInUnacceptables.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkUsePriceInUnacceptables.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkUsePriceInUnacceptables.Location = new System.Drawing.Point(12, 16);
            this.chkUsePriceInUnacceptables.Name = "chkUsePriceInUnacceptables";
            this.chkUsePriceInUnacceptables.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkUsePriceInUnacceptables.Size = new System.Drawing.Size(178, 42);
            this.chkUsePriceInUnacceptables.TabIndex = 0;
            this.chkUsePriceInUnacceptables.Text = "Use Price in Unacceptables";
            this.chkUsePriceInUnacceptables.UseVisualStyleBackColor = true;
            this.chkUsePriceInUnacceptables.CheckStateChanged += new System.EventHandler(this.chkUsePriceInUnacceptables_CheckStateChanged);
            // 
            // ctlPriceUnacceptableBegin
            // 
            this.ctlPriceUnacceptableBegin.Location = new System.Drawing.Point(162, 64);
            this.ctlPriceUnacceptableBegin.Name = "ctlPriceUnacceptableBegin";
            this.ctlPriceUnacceptableBegin.Size = new System.Drawing.Size(25, 20);
            this.ctlPriceUnacceptableBegin.TabIndex = 1;
            this.ctlPriceUnacceptableBegin.Text = "0";
            // 
            // ctlPriceUnacceptableLabel
            // 
            this.ctlPriceUnacceptableLabel.AllowDecimal = false;
            this.ctlPriceUnacceptableLabel.AllowEmpty = false;
            this.ctlPriceUnacceptableLabel.AllowNegative = true;
            this.ctlPriceUnacceptableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlPriceUnacceptableLabel.HtmlToolbar = false;
            this.ctlPriceUnacceptableLabel.Location = new System.Drawing.Point(54, 96);
            this.ctlPriceUnacceptableLabel.Name = "ctlPriceUnacceptableLabel";
            this.ctlPriceUnacceptableLabel.Numeric = false;
            this.ctlPriceUnacceptableLabel.Size = new System.Drawing.Size(133, 25);
            this.ctlPriceUnacceptableLabel.TabIndex = 2;
            // 
            // lblPriceUnacceptableBegin
            // 
            this.lblPriceUnacceptableBegin.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriceUnacceptableBegin.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriceUnacceptableBegin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriceUnacceptableBegin.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriceUnacceptableBegin.Location = new System.Drawing.Point(9, 55);
            this.lblPriceUnacceptableBegin.Name = "lblPriceUnacceptableBegin";
            this.lblPriceUnacceptableBegin.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriceUnacceptableBegin.Size = new System.Drawing.Size(147, 36);
            this.lblPriceUnacceptableBegin.TabIndex = 1;
            this.lblPriceUnacceptableBegin.Text = "Begin on Unacceptable #";
            this.lblPriceUnacceptableBegin.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPriceUnacceptableLabel
            // 
            this.lblPriceUnacceptableLabel.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriceUnacceptableLabel.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriceUnacceptableLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriceUnacceptableLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriceUnacceptableLabel.Location = new System.Drawing.Point(6, 104);
            this.lblPriceUnacceptableLabel.Name = "lblPriceUnacceptableLabel";
            this.lblPriceUnacceptableLabel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriceUnacceptableLabel.Size = new System.Drawing.Size(46, 17);
            this.lblPriceUnacceptableLabel.TabIndex = 3;
            this.lblPriceUnacceptableLabel.Text = "Label";
            this.lblPriceUnacceptableLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPricingNote
            // 
            this.lblPricingNote.BackColor = System.Drawing.SystemColors.Control;
            this.lblPricingNote.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPricingNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPricingNote.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPricingNote.Location = new System.Drawing.Point(26, 10);
            this.lblPricingNote.Name = "lblPricingNote";
            this.lblPricingNote.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPricingNote.Size = new System.Drawing.Size(699, 17);
            this.lblPricingNote.TabIndex = 0;
            this.lblPricingNote.Text = "Note: To use Summed (Component-Based) Pricing, select an attribute as the \"<Summe" +
                "d Pricing Attribute>\" on the Attributes tab";
            // 
            // _tabSettings_Tab1
            // 
            this._tabSettings_Tab1.Controls.Add(this.lblAttributeList);
            this._tabSettings_Tab1.Controls.Add(this.cboAttributeList);
            this._tabSettings_Tab1.Controls.Add(this.dgvAttributes);
            this._tabSettings_Tab1.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab1.Name = "_tabSettings_Tab1";
            this._tabSettings_Tab1.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab1.TabIndex = 0;
            this._tabSettings_Tab1.Text = "Attributes";
            // 
            // lblAttributeList
            // 
            this.lblAttributeList.BackColor = System.Drawing.SystemColors.Control;
            this.lblAttributeList.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblAttributeList.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttributeList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAttributeList.Location = new System.Drawing.Point(8, 29);
            this.lblAttributeList.Name = "lblAttributeList";
            this.lblAttributeList.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAttributeList.Size = new System.Drawing.Size(127, 17);
            this.lblAttributeList.TabIndex = 0;
            this.lblAttributeList.Text = "List of Attributes";
            this.lblAttributeList.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cboAttributeList
            // 
            this.cboAttributeList.Location = new System.Drawing.Point(141, 26);
            this.cboAttributeList.Name = "cboAttributeList";
            this.cboAttributeList.Size = new System.Drawing.Size(253, 23);
            this.cboAttributeList.TabIndex = 1;
            this.cboAttributeList.SelectedIndexChanged += new System.EventHandler(this.cboAttributeList_SelectedIndexChanged);
            // 
            // dgvAttributes
            // 
            this.dgvAttributes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgvAttributes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAttributes.Location = new System.Drawing.Point(11, 70);
            this.dgvAttributes.Name = "dgvAttributes";
            this.dgvAttributes.Size = new System.Drawing.Size(829, 404);
            this.dgvAttributes.TabIndex = 2;
            this.dgvAttributes.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgvAttributes_EditingControlShowing);
            this.dgvAttributes.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgvAttributes_MouseClick);
            // 
            // mnuAttributes
            // 
            this.mnuAttributes.Name = "mnuAttributes";
            this.mnuAttributes.Size = new System.Drawing.Size(61, 4);
            // 
            // tabSettings
            // 
            this.tabSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabSettings.Controls.Add(this._tabSettings_Tab1);
            this.tabSettings.Controls.Add(this._tabSettings_Tab2);
            this.tabSettings.Controls.Add(this._tabSettings_Tab7);
            this.tabSettings.Controls.Add(this._tabSettings_Tab3);
            this.tabSettings.Controls.Add(this._tabSettings_Tab4);
            this.tabSettings.Controls.Add(this._tabSettings_Tab5);
            this.tabSettings.Controls.Add(this._tabSettings_Tab6);
            this.tabSettings.Controls.Add(this.tabPage1);
            this.tabSettings.Location = new System.Drawing.Point(0, 0);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(851, 503);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.SelectedIndexChanged += new System.EventHandler(this.tabSettings_SelectedIndexChanged);
            // 
            // _tabSettings_Tab7
            // 
            this._tabSettings_Tab7.BackColor = System.Drawing.SystemColors.Control;
            this._tabSettings_Tab7.Controls.Add(this.cmdEdit);
            this._tabSettings_Tab7.Controls.Add(this.cmdMissingLevelText);
            this._tabSettings_Tab7.Controls.Add(this.cmdDelete);
            this._tabSettings_Tab7.Controls.Add(this.cmdAdd);
            this._tabSettings_Tab7.Controls.Add(this.lvViewRelationships);
            this._tabSettings_Tab7.Controls.Add(this.lblAlternativeSpecificNote);
            this._tabSettings_Tab7.Location = new System.Drawing.Point(4, 22);
            this._tabSettings_Tab7.Name = "_tabSettings_Tab7";
            this._tabSettings_Tab7.Padding = new System.Windows.Forms.Padding(3);
            this._tabSettings_Tab7.Size = new System.Drawing.Size(843, 477);
            this._tabSettings_Tab7.TabIndex = 7;
            this._tabSettings_Tab7.Text = "Alternative-Specific";
            // 
            // cmdEdit
            // 
            this.cmdEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdEdit.Location = new System.Drawing.Point(77, 258);
            this.cmdEdit.Name = "cmdEdit";
            this.cmdEdit.Size = new System.Drawing.Size(65, 25);
            this.cmdEdit.TabIndex = 3;
            this.cmdEdit.Text = "Edit...";
            this.cmdEdit.UseVisualStyleBackColor = true;
            this.cmdEdit.Click += new System.EventHandler(this.cmdEdit_Click);
            // 
            // cmdMissingLevelText
            // 
            this.cmdMissingLevelText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdMissingLevelText.Location = new System.Drawing.Point(646, 258);
            this.cmdMissingLevelText.Name = "cmdMissingLevelText";
            this.cmdMissingLevelText.Size = new System.Drawing.Size(191, 25);
            this.cmdMissingLevelText.TabIndex = 5;
            this.cmdMissingLevelText.Text = "Missing Level Text...";
            this.cmdMissingLevelText.UseVisualStyleBackColor = true;
            this.cmdMissingLevelText.Click += new System.EventHandler(this.cmdMissingLevelText_Click);
            // 
            // cmdDelete
            // 
            this.cmdDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdDelete.Location = new System.Drawing.Point(148, 258);
            this.cmdDelete.Name = "cmdDelete";
            this.cmdDelete.Size = new System.Drawing.Size(65, 25);
            this.cmdDelete.TabIndex = 4;
            this.cmdDelete.Text = "Delete";
            this.cmdDelete.UseVisualStyleBackColor = true;
            this.cmdDelete.Click += new System.EventHandler(this.cmdDelete_Click);
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAdd.Location = new System.Drawing.Point(6, 258);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(65, 25);
            this.cmdAdd.TabIndex = 2;
            this.cmdAdd.Text = "Add...";
            this.cmdAdd.UseVisualStyleBackColor = true;
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // lvViewRelationships
            // 
            this.lvViewRelationships.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvViewRelationships.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colHeadPrimary,
            this.colHeadConditional});
            this.lvViewRelationships.FullRowSelect = true;
            this.lvViewRelationships.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvViewRelationships.HideSelection = false;
            this.lvViewRelationships.Location = new System.Drawing.Point(6, 6);
            this.lvViewRelationships.MultiSelect = false;
            this.lvViewRelationships.Name = "lvViewRelationships";
            this.lvViewRelationships.Size = new System.Drawing.Size(831, 239);
            this.lvViewRelationships.TabIndex = 0;
            this.lvViewRelationships.UseCompatibleStateImageBehavior = false;
            this.lvViewRelationships.View = System.Windows.Forms.View.Details;
            this.lvViewRelationships.DoubleClick += new System.EventHandler(this.lvViewRelationships_DoubleClick);
            this.lvViewRelationships.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvViewRelationships_KeyDown);
            // 
            // colHeadPrimary
            // 
            this.colHeadPrimary.Text = "Primary Attribute";
            this.colHeadPrimary.Width = 135;
            // 
            // colHeadConditional
            // 
            this.colHeadConditional.Text = "Conditional Attributes";
            this.colHeadConditional.Width = 620;
            // 
            // lblAlternativeSpecificNote
            // 
            this.lblAlternativeSpecificNote.AutoSize = true;
            this.lblAlternativeSpecificNote.Location = new System.Drawing.Point(26, 10);
            this.lblAlternativeSpecificNote.Name = "lblAlternativeSpecificNote";
            this.lblAlternativeSpecificNote.Size = new System.Drawing.Size(470, 13);
            this.lblAlternativeSpecificNote.TabIndex = 1;
            this.lblAlternativeSpecificNote.Text = "Note: Please select an attribute list on the Attributes tab to enable alternative" +
                "-specific relationships.";
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.cmdDeleteMergedRows);
            this.tabPage1.Controls.Add(this.cmdEditMergedRows);
            this.tabPage1.Controls.Add(this.lvMergedRows);
            this.tabPage1.Controls.Add(this.cmdAddMergedRows);
            this.tabPage1.Controls.Add(this.lblMergedRowsNote);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(843, 477);
            this.tabPage1.TabIndex = 8;
            this.tabPage1.Text = "Merged Rows";
            // 
            // cmdDeleteMergedRows
            // 
            this.cmdDeleteMergedRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdDeleteMergedRows.Location = new System.Drawing.Point(148, 156);
            this.cmdDeleteMergedRows.Name = "cmdDeleteMergedRows";
            this.cmdDeleteMergedRows.Size = new System.Drawing.Size(65, 25);
            this.cmdDeleteMergedRows.TabIndex = 4;
            this.cmdDeleteMergedRows.Text = "Delete";
            this.cmdDeleteMergedRows.UseVisualStyleBackColor = true;
            this.cmdDeleteMergedRows.Click += new System.EventHandler(this.cmdDeleteMergedRows_Click);
            // 
            // cmdEditMergedRows
            // 
            this.cmdEditMergedRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdEditMergedRows.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditMergedRows.Location = new System.Drawing.Point(77, 156);
            this.cmdEditMergedRows.Name = "cmdEditMergedRows";
            this.cmdEditMergedRows.Size = new System.Drawing.Size(65, 25);
            this.cmdEditMergedRows.TabIndex = 3;
            this.cmdEditMergedRows.Text = "Edit...";
            this.cmdEditMergedRows.UseVisualStyleBackColor = false;
            this.cmdEditMergedRows.Click += new System.EventHandler(this.cmdEditMergedRows_Click);
            // 
            // lvMergedRows
            // 
            this.lvMergedRows.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvMergedRows.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvMergedRows.FullRowSelect = true;
            this.lvMergedRows.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvMergedRows.HideSelection = false;
            this.lvMergedRows.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem2});
            this.lvMergedRows.Location = new System.Drawing.Point(6, 6);
            this.lvMergedRows.Name = "lvMergedRows";
            this.lvMergedRows.Size = new System.Drawing.Size(831, 144);
            this.lvMergedRows.TabIndex = 0;
            this.lvMergedRows.UseCompatibleStateImageBehavior = false;
            this.lvMergedRows.View = System.Windows.Forms.View.Details;
            this.lvMergedRows.DoubleClick += new System.EventHandler(this.lvMergedRows_DoubleClick);
            this.lvMergedRows.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lvMergedRows_KeyDown);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Merged Attributes";
            this.columnHeader1.Width = 235;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Merged Label";
            this.columnHeader2.Width = 340;
            // 
            // cmdAddMergedRows
            // 
            this.cmdAddMergedRows.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdAddMergedRows.Location = new System.Drawing.Point(6, 156);
            this.cmdAddMergedRows.Name = "cmdAddMergedRows";
            this.cmdAddMergedRows.Size = new System.Drawing.Size(65, 25);
            this.cmdAddMergedRows.TabIndex = 2;
            this.cmdAddMergedRows.Text = "Add...";
            this.cmdAddMergedRows.UseVisualStyleBackColor = true;
            this.cmdAddMergedRows.Click += new System.EventHandler(this.cmdAddMergedRows_Click);
            // 
            // lblMergedRowsNote
            // 
            this.lblMergedRowsNote.AutoSize = true;
            this.lblMergedRowsNote.Location = new System.Drawing.Point(6, 6);
            this.lblMergedRowsNote.Name = "lblMergedRowsNote";
            this.lblMergedRowsNote.Size = new System.Drawing.Size(381, 13);
            this.lblMergedRowsNote.TabIndex = 1;
            this.lblMergedRowsNote.Text = "Note: Please select an attribute list on the Attributes tab to enable merged rows" +
                ".";
            // 
            // imgProhibitIcon
            // 
            this.imgProhibitIcon.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgProhibitIcon.ImageStream")));
            this.imgProhibitIcon.Tag = "imgProhibitIcon";
            this.imgProhibitIcon.TransparentColor = System.Drawing.Color.Transparent;
            this.imgProhibitIcon.Images.SetKeyName(0, "red_dot");
            // 
            // AcbcSettings
            // 
            this.Controls.Add(this.tabSettings);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Name = "AcbcSettings";
            this.Size = new System.Drawing.Size(866, 506);
            this._tabSettings_Tab6.ResumeLayout(false);
            this.fraCondDisplaySettings.ResumeLayout(false);
            this.fraCondDisplayAfterByo.ResumeLayout(false);
            this.fraCondDisplayByo.ResumeLayout(false);
            this.fraCondDisplayByo.PerformLayout();
            this.fraCondDisplay.ResumeLayout(false);
            this._tabSettings_Tab5.ResumeLayout(false);
            this.fraAttributeLabels.ResumeLayout(false);
            this.fraAttributeLabels.PerformLayout();
            this.fraAlternatingColors.ResumeLayout(false);
            this.fraAlternatingColors.PerformLayout();
            this._tabSettings_Tab4.ResumeLayout(false);
            this.groupTestDesign.ResumeLayout(false);
            this.groupTestDesign.PerformLayout();
            this.groupDesignSettings.ResumeLayout(false);
            this.groupDesignSettings.PerformLayout();
            this._tabSettings_Tab3.ResumeLayout(false);
            this._tabSettings_Tab2.ResumeLayout(false);
            this.fraPrice.ResumeLayout(false);
            this.fraPriceLevelPrices.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvLevelPrices)).EndInit();
            this.fraPriceDisplay.ResumeLayout(false);
            this.fraPriceUnacceptables.ResumeLayout(false);
            this.fraPriceUnacceptables.PerformLayout();
            this._tabSettings_Tab1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvAttributes)).EndInit();
            this.tabSettings.ResumeLayout(false);
            this._tabSettings_Tab7.ResumeLayout(false);
            this._tabSettings_Tab7.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
