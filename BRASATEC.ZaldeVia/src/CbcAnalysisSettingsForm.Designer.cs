using BRASATEC.Forms.Controls;
namespace BRASATEC.ZaldeVia
{
    partial class CbcAnalysisSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOk = new System.Windows.Forms.Button();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.multiPanel = new BRASATEC.Forms.Controls.MultiPanel();
            this.panelCountsAdvancedSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlCountsAdvancedSettings = new BRASATEC.ZaldeVia.CBCCountsSettings();
            this.panelRespNum = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.fraRespNum = new System.Windows.Forms.GroupBox();
            this.lvRespNum = new System.Windows.Forms.ListView();
            this.colVariableName = new System.Windows.Forms.ColumnHeader();
            this.colType = new System.Windows.Forms.ColumnHeader();
            this.colData = new System.Windows.Forms.ColumnHeader();
            this.panelRespFilter = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlRespondentFilter = new BRASATEC.ZaldeVia.RespondentFilterControl();
            this.panelWeight = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlRespondentWeighting = new BRASATEC.Forms.Controls.RespondentWeighting();
            this.panelTaskFilter = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.lvTaskFilter = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.panelAttInfo = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlAttributeView = new BRASATEC.Forms.Controls.AttributeView();
            this.panelConstraints = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.chkUseContraints = new System.Windows.Forms.CheckBox();
            this.ctlConstraintView = new Forms.Controls.CBC.ConstraintView();
            this.panelLogitSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.groupLogitSettings = new BRASATEC.Forms.Controls.GroupPanel();
            this.ctlLogitSettingsView = new BRASATEC.Forms.Controls.CBC.LogitSettingsView();
            this.panelLCSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlLatentClassSettings = new BRASATEC.ZaldeVia.LatentClassSettings();
            this.panelHBEstimationSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlHbEstimationSettings = new BRASATEC.ZaldeVia.HBEstimationSettings();
            this.panelHBAdvancedSettings = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlHBAdvancedSettings = new BRASATEC.ZaldeVia.HBAdvancedSettings();
            this.panelLCAdvanced = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlLClassAdvancedSettings = new BRASATEC.ZaldeVia.LatentClassAdvancedSettings();
            this.panelEmpty = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.panelCountsBanners = new BRASATEC.Forms.Controls.MultiPanelPage();
            this.ctlCountsBanners = new BRASATEC.ZaldeVia.CBCCountsAdvanced();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.nvSettings = new NavigationTreeView(this.components);
            this.cmdReset = new System.Windows.Forms.Button();
            this.multiPanel.SuspendLayout();
            this.panelCountsAdvancedSettings.SuspendLayout();
            this.panelRespNum.SuspendLayout();
            this.fraRespNum.SuspendLayout();
            this.panelRespFilter.SuspendLayout();
            this.panelWeight.SuspendLayout();
            this.panelTaskFilter.SuspendLayout();
            this.panelAttInfo.SuspendLayout();
            this.panelConstraints.SuspendLayout();
            this.panelLogitSettings.SuspendLayout();
            this.groupLogitSettings.SuspendLayout();
            this.panelLCSettings.SuspendLayout();
            this.panelHBEstimationSettings.SuspendLayout();
            this.panelHBAdvancedSettings.SuspendLayout();
            this.panelLCAdvanced.SuspendLayout();
            this.panelCountsBanners.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            //
            // cmdCancel
            //
            this.cmdCancel.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(701, 503);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 25);
            this.cmdCancel.TabIndex = 1;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            //
            // cmdOk
            //
            this.cmdOk.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            this.cmdOk.Location = new System.Drawing.Point(620, 503);
            this.cmdOk.Name = "cmdOk";
            this.cmdOk.Size = new System.Drawing.Size(75, 25);
            this.cmdOk.TabIndex = 2;
            this.cmdOk.Text = "&OK";
            this.cmdOk.UseVisualStyleBackColor = true;
            this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
            //
            // dataGridViewTextBoxColumn1
            //
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewTextBoxColumn1.HeaderText = "";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 175;
            //
            // dataGridViewTextBoxColumn2
            //
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewTextBoxColumn2.HeaderText = "";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            //
            // multiPanel
            //
            this.multiPanel.Controls.Add(this.panelCountsAdvancedSettings);
            this.multiPanel.Controls.Add(this.panelRespNum);
            this.multiPanel.Controls.Add(this.panelRespFilter);
            this.multiPanel.Controls.Add(this.panelWeight);
            this.multiPanel.Controls.Add(this.panelTaskFilter);
            this.multiPanel.Controls.Add(this.panelAttInfo);
            this.multiPanel.Controls.Add(this.panelConstraints);
            this.multiPanel.Controls.Add(this.panelLogitSettings);
            this.multiPanel.Controls.Add(this.panelLCSettings);
            this.multiPanel.Controls.Add(this.panelHBEstimationSettings);
            this.multiPanel.Controls.Add(this.panelHBAdvancedSettings);
            this.multiPanel.Controls.Add(this.panelLCAdvanced);
            this.multiPanel.Controls.Add(this.panelEmpty);
            this.multiPanel.Controls.Add(this.panelCountsBanners);
            this.multiPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.multiPanel.Location = new System.Drawing.Point(0, 0);
            this.multiPanel.Name = "multiPanel";
            this.multiPanel.SelectedPage = this.panelConstraints;
            this.multiPanel.Size = new System.Drawing.Size(514, 480);
            this.multiPanel.TabIndex = 4;
            //
            // panelCountsAdvancedSettings
            //
            this.panelCountsAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCountsAdvancedSettings.Location = new System.Drawing.Point(0, 0);
            this.panelCountsAdvancedSettings.Name = "panelCountsAdvancedSettings";
            this.panelCountsAdvancedSettings.Size = new System.Drawing.Size(514, 480);
            this.panelCountsAdvancedSettings.TabIndex = 7;
            this.panelCountsAdvancedSettings.Text = "";
            //
            // ctlCountsAdvancedSettings
            //
            this.ctlCountsAdvancedSettings.BestWorstEnabled = true;
            this.ctlCountsAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlCountsAdvancedSettings.Location = new System.Drawing.Point(0, 0);
            this.ctlCountsAdvancedSettings.Name = "ctlCountsAdvancedSettings";
            this.ctlCountsAdvancedSettings.Size = new System.Drawing.Size(514, 480);
            this.ctlCountsAdvancedSettings.TabIndex = 0;
            //
            // panelRespNum
            //
            this.panelRespNum.Controls.Add(this.fraRespNum);
            this.panelRespNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRespNum.Location = new System.Drawing.Point(0, 0);
            this.panelRespNum.Name = "panelRespNum";
            this.panelRespNum.Size = new System.Drawing.Size(514, 480);
            this.panelRespNum.TabIndex = 0;
            this.panelRespNum.Text = "";
            //
            // fraRespNum
            //
            this.fraRespNum.Controls.Add(this.lvRespNum);
            this.fraRespNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fraRespNum.Location = new System.Drawing.Point(0, 0);
            this.fraRespNum.Name = "fraRespNum";
            this.fraRespNum.Size = new System.Drawing.Size(514, 480);
            this.fraRespNum.TabIndex = 1;
            this.fraRespNum.TabStop = false;
            this.fraRespNum.Text = "Respondent Numbering Variable";
            //
            // lvRespNum
            //
            this.lvRespNum.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colVariableName,
            this.colType,
            this.colData});
            this.lvRespNum.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvRespNum.FullRowSelect = true;
            this.lvRespNum.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvRespNum.HideSelection = false;
            this.lvRespNum.Location = new System.Drawing.Point(3, 16);
            this.lvRespNum.MultiSelect = false;
            this.lvRespNum.Name = "lvRespNum";
            this.lvRespNum.Size = new System.Drawing.Size(508, 461);
            this.lvRespNum.TabIndex = 0;
            this.lvRespNum.UseCompatibleStateImageBehavior = false;
            this.lvRespNum.View = System.Windows.Forms.View.Details;
            //
            // colVariableName
            //
            this.colVariableName.Text = "Variable Name";
            this.colVariableName.Width = 167;
            //
            // colType
            //
            this.colType.Text = "Variable Type";
            this.colType.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colType.Width = 185;
            //
            // colData
            //
            this.colData.Text = "Data Type";
            this.colData.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.colData.Width = 158;
            //
            // panelRespFilter
            //
            this.panelRespFilter.Controls.Add(this.ctlRespondentFilter);
            this.panelRespFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelRespFilter.Location = new System.Drawing.Point(0, 0);
            this.panelRespFilter.Name = "panelRespFilter";
            this.panelRespFilter.Size = new System.Drawing.Size(514, 480);
            this.panelRespFilter.TabIndex = 1;
            this.panelRespFilter.Text = "";
            //
            // ctlRespondentFilter
            //
            this.ctlRespondentFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlRespondentFilter.FilterManager = null;
            this.ctlRespondentFilter.Location = new System.Drawing.Point(0, 0);
            this.ctlRespondentFilter.Name = "ctlRespondentFilter";
            this.ctlRespondentFilter.RespFilter = null;
            this.ctlRespondentFilter.Size = new System.Drawing.Size(514, 480);
            this.ctlRespondentFilter.TabIndex = 0;
            //
            // panelWeight
            //
            this.panelWeight.Controls.Add(this.ctlRespondentWeighting);
            this.panelWeight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelWeight.Location = new System.Drawing.Point(0, 0);
            this.panelWeight.Name = "panelWeight";
            this.panelWeight.Size = new System.Drawing.Size(514, 480);
            this.panelWeight.TabIndex = 2;
            this.panelWeight.Text = "";
            //
            // ctlRespondentWeighting
            //
            this.ctlRespondentWeighting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlRespondentWeighting.Location = new System.Drawing.Point(0, 0);
            this.ctlRespondentWeighting.Name = "ctlRespondentWeighting";
            this.ctlRespondentWeighting.Size = new System.Drawing.Size(514, 480);
            this.ctlRespondentWeighting.TabIndex = 0;
            //
            // panelTaskFilter
            //
            this.panelTaskFilter.Controls.Add(this.lvTaskFilter);
            this.panelTaskFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTaskFilter.Location = new System.Drawing.Point(0, 0);
            this.panelTaskFilter.Name = "panelTaskFilter";
            this.panelTaskFilter.Size = new System.Drawing.Size(514, 480);
            this.panelTaskFilter.TabIndex = 3;
            this.panelTaskFilter.Text = "";
            //
            // lvTaskFilter
            //
            this.lvTaskFilter.CheckBoxes = true;
            this.lvTaskFilter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvTaskFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvTaskFilter.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvTaskFilter.HideSelection = false;
            this.lvTaskFilter.Location = new System.Drawing.Point(0, 0);
            this.lvTaskFilter.Name = "lvTaskFilter";
            this.lvTaskFilter.Size = new System.Drawing.Size(514, 480);
            this.lvTaskFilter.TabIndex = 0;
            this.lvTaskFilter.UseCompatibleStateImageBehavior = false;
            this.lvTaskFilter.View = System.Windows.Forms.View.Details;
            //
            // columnHeader1
            //
            this.columnHeader1.Text = "CBC Tasks";
            this.columnHeader1.Width = 478;
            //
            // panelAttInfo
            //
            this.panelAttInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelAttInfo.Location = new System.Drawing.Point(0, 0);
            this.panelAttInfo.Name = "panelAttInfo";
            this.panelAttInfo.Size = new System.Drawing.Size(514, 480);
            this.panelAttInfo.TabIndex = 4;
            this.panelAttInfo.Text = "";
            //
            // ctlAttributeView
            //
            this.ctlAttributeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlAttributeView.Location = new System.Drawing.Point(0, 0);
            this.ctlAttributeView.Name = "ctlAttributeView";
            this.ctlAttributeView.ReadOnly = false;
            this.ctlAttributeView.ShowBuildAttributeTable = false;
            this.ctlAttributeView.ShowCodingMethods = true;
            this.ctlAttributeView.ShowImportLevelData = false;
            this.ctlAttributeView.ShowInteractions = true;
            this.ctlAttributeView.ShowRankOrders = false;
            this.ctlAttributeView.Size = new System.Drawing.Size(514, 480);
            this.ctlAttributeView.TabIndex = 0;
            //
            // panelConstraints
            //
            this.panelConstraints.Controls.Add(this.chkUseContraints);
            this.panelConstraints.Controls.Add(this.ctlConstraintView);
            this.panelConstraints.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelConstraints.Location = new System.Drawing.Point(0, 0);
            this.panelConstraints.Name = "panelConstraints";
            this.panelConstraints.Size = new System.Drawing.Size(514, 480);
            this.panelConstraints.TabIndex = 5;
            this.panelConstraints.Text = "";
            //
            // chkUseContraints
            //
            this.chkUseContraints.AutoSize = true;
            this.chkUseContraints.Location = new System.Drawing.Point(0, 12);
            this.chkUseContraints.Name = "chkUseContraints";
            this.chkUseContraints.Size = new System.Drawing.Size(94, 17);
            this.chkUseContraints.TabIndex = 1;
            this.chkUseContraints.Text = "Use contraints";
            this.chkUseContraints.UseVisualStyleBackColor = true;
            this.chkUseContraints.CheckedChanged += new System.EventHandler(this.chkNoContraints_CheckedChanged);
            //
            // ctlConstraintView
            //
            this.ctlConstraintView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlConstraintView.Location = new System.Drawing.Point(0, 35);
            this.ctlConstraintView.Name = "ctlConstraintView";
            this.ctlConstraintView.Size = new System.Drawing.Size(514, 445);
            this.ctlConstraintView.TabIndex = 0;
            //
            // panelLogitSettings
            //
            this.panelLogitSettings.Controls.Add(this.groupLogitSettings);
            this.panelLogitSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLogitSettings.Location = new System.Drawing.Point(0, 0);
            this.panelLogitSettings.Name = "panelLogitSettings";
            this.panelLogitSettings.Size = new System.Drawing.Size(514, 480);
            this.panelLogitSettings.TabIndex = 6;
            this.panelLogitSettings.Text = "";
            //
            // groupLogitSettings
            //
            this.groupLogitSettings.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupLogitSettings.BackColor = System.Drawing.SystemColors.Control;
            this.groupLogitSettings.EndColor = System.Drawing.SystemColors.ControlLightLight;
            this.groupLogitSettings.Location = new System.Drawing.Point(0, 0);
            this.groupLogitSettings.Name = "groupLogitSettings";
            this.groupLogitSettings.Size = new System.Drawing.Size(514, 221);
            this.groupLogitSettings.StartColor = System.Drawing.SystemColors.Control;
            this.groupLogitSettings.TabIndex = 13;
            this.groupLogitSettings.TabStop = false;
            this.groupLogitSettings.Text = "Settings";
            //
            // ctlLogitSettingsView
            //
            this.ctlLogitSettingsView.AutoScroll = true;
            this.ctlLogitSettingsView.Location = new System.Drawing.Point(0, 26);
            this.ctlLogitSettingsView.Margin = new System.Windows.Forms.Padding(0);
            this.ctlLogitSettingsView.Name = "ctlLogitSettingsView";
            this.ctlLogitSettingsView.Size = new System.Drawing.Size(450, 166);
            this.ctlLogitSettingsView.TabIndex = 1;
            //
            // panelLCSettings
            //
            this.panelLCSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLCSettings.Location = new System.Drawing.Point(0, 0);
            this.panelLCSettings.Name = "panelLCSettings";
            this.panelLCSettings.Size = new System.Drawing.Size(514, 480);
            this.panelLCSettings.TabIndex = 8;
            this.panelLCSettings.Text = "";
            //
            // ctlLatentClassSettings
            //
            this.ctlLatentClassSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlLatentClassSettings.Location = new System.Drawing.Point(0, 0);
            this.ctlLatentClassSettings.Name = "ctlLatentClassSettings";
            this.ctlLatentClassSettings.Size = new System.Drawing.Size(514, 480);
            this.ctlLatentClassSettings.TabIndex = 0;
            //
            // panelHBEstimationSettings
            //
            this.panelHBEstimationSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHBEstimationSettings.Location = new System.Drawing.Point(0, 0);
            this.panelHBEstimationSettings.Name = "panelHBEstimationSettings";
            this.panelHBEstimationSettings.Size = new System.Drawing.Size(514, 480);
            this.panelHBEstimationSettings.TabIndex = 10;
            this.panelHBEstimationSettings.Text = "";
            //
            // ctlHbEstimationSettings
            //
            this.ctlHbEstimationSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlHbEstimationSettings.Location = new System.Drawing.Point(0, 0);
            this.ctlHbEstimationSettings.Name = "ctlHbEstimationSettings";
            this.ctlHbEstimationSettings.Size = new System.Drawing.Size(514, 480);
            this.ctlHbEstimationSettings.TabIndex = 0;
            //
            // panelHBAdvancedSettings
            //
            this.panelHBAdvancedSettings.AutoScroll = true;
            this.panelHBAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelHBAdvancedSettings.Location = new System.Drawing.Point(0, 0);
            this.panelHBAdvancedSettings.Name = "panelHBAdvancedSettings";
            this.panelHBAdvancedSettings.Size = new System.Drawing.Size(514, 480);
            this.panelHBAdvancedSettings.TabIndex = 11;
            this.panelHBAdvancedSettings.Text = "";
            //
            // ctlHBAdvancedSettings
            //
            this.ctlHBAdvancedSettings.AutoScroll = true;
            this.ctlHBAdvancedSettings.CovariatesClosed = true;
            this.ctlHBAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlHBAdvancedSettings.Location = new System.Drawing.Point(0, 0);
            this.ctlHBAdvancedSettings.Name = "ctlHBAdvancedSettings";
            this.ctlHBAdvancedSettings.PriorAlphaClosed = true;
            this.ctlHBAdvancedSettings.PriorCovMatrixClosed = true;
            this.ctlHBAdvancedSettings.Size = new System.Drawing.Size(514, 480);
            this.ctlHBAdvancedSettings.TabIndex = 0;
            //
            // panelLCAdvanced
            //
            this.panelLCAdvanced.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLCAdvanced.Location = new System.Drawing.Point(0, 0);
            this.panelLCAdvanced.Name = "panelLCAdvanced";
            this.panelLCAdvanced.Size = new System.Drawing.Size(514, 480);
            this.panelLCAdvanced.TabIndex = 12;
            this.panelLCAdvanced.Text = "";
            //
            // ctlLClassAdvancedSettings
            //
            this.ctlLClassAdvancedSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlLClassAdvancedSettings.Location = new System.Drawing.Point(0, 0);
            this.ctlLClassAdvancedSettings.Name = "ctlLClassAdvancedSettings";
            this.ctlLClassAdvancedSettings.Size = new System.Drawing.Size(514, 480);
            this.ctlLClassAdvancedSettings.TabIndex = 0;
            //
            // panelEmpty
            //
            this.panelEmpty.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelEmpty.Location = new System.Drawing.Point(0, 0);
            this.panelEmpty.Name = "panelEmpty";
            this.panelEmpty.Size = new System.Drawing.Size(514, 480);
            this.panelEmpty.TabIndex = 9;
            this.panelEmpty.Text = "";
            //
            // panelCountsBanners
            //
            this.panelCountsBanners.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCountsBanners.Location = new System.Drawing.Point(0, 0);
            this.panelCountsBanners.Name = "panelCountsBanners";
            this.panelCountsBanners.Size = new System.Drawing.Size(514, 480);
            this.panelCountsBanners.TabIndex = 13;
            this.panelCountsBanners.Text = "";
            //
            // ctlCountsBanners
            //
            this.ctlCountsBanners.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ctlCountsBanners.Location = new System.Drawing.Point(0, 0);
            this.ctlCountsBanners.Name = "ctlCountsBanners";
            this.ctlCountsBanners.Size = new System.Drawing.Size(514, 480);
            this.ctlCountsBanners.TabIndex = 0;
            //
            // splitContainer
            //
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.Location = new System.Drawing.Point(6, 6);
            this.splitContainer.Name = "splitContainer";
            //
            // splitContainer.Panel1
            //
            this.splitContainer.Panel1.Controls.Add(this.nvSettings);
            //
            // splitContainer.Panel2
            //
            this.splitContainer.Panel2.Controls.Add(this.multiPanel);
            this.splitContainer.Size = new System.Drawing.Size(777, 480);
            this.splitContainer.SplitterDistance = 259;
            this.splitContainer.TabIndex = 5;
            //
            // nvSettings
            //
            this.nvSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nvSettings.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawText;
            this.nvSettings.FullRowSelect = true;
            this.nvSettings.HideSelection = false;
            this.nvSettings.ItemHeight = 28;
            this.nvSettings.Location = new System.Drawing.Point(0, 0);
            this.nvSettings.Name = "nvSettings";
            this.nvSettings.ShowLines = false;
            this.nvSettings.ShowRootLines = false;
            this.nvSettings.Size = new System.Drawing.Size(259, 480);
            this.nvSettings.TabIndex = 0;
            this.nvSettings.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.nvSettings_BeforeSelect);
            this.nvSettings.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.nvSettings_AfterSelect);
            //
            // cmdReset
            //
            this.cmdReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmdReset.AutoSize = true;
            this.cmdReset.Location = new System.Drawing.Point(6, 503);
            this.cmdReset.Name = "cmdReset";
            this.cmdReset.Size = new System.Drawing.Size(122, 25);
            this.cmdReset.TabIndex = 6;
            this.cmdReset.Text = "Restore defaults";
            this.cmdReset.UseVisualStyleBackColor = true;
            this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
            //
            // CbcAnalysisSettingsForm
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(788, 540);
            this.ControlBox = false;
            this.Controls.Add(this.cmdReset);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.cmdOk);
            this.Controls.Add(this.cmdCancel);
            this.MinimumSize = new System.Drawing.Size(500, 500);
            this.Name = "CbcAnalysisSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CBC Analysis Settings";
            this.Load += new System.EventHandler(this.CbcLogitSettingsForm_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.CbcAnalysisSettingsForm_HelpRequested);
            this.multiPanel.ResumeLayout(false);
            this.panelCountsAdvancedSettings.ResumeLayout(false);
            this.panelRespNum.ResumeLayout(false);
            this.fraRespNum.ResumeLayout(false);
            this.panelRespFilter.ResumeLayout(false);
            this.panelWeight.ResumeLayout(false);
            this.panelTaskFilter.ResumeLayout(false);
            this.panelAttInfo.ResumeLayout(false);
            this.panelConstraints.ResumeLayout(false);
            this.panelConstraints.PerformLayout();
            this.panelLogitSettings.ResumeLayout(false);
            this.groupLogitSettings.ResumeLayout(false);
            this.panelLCSettings.ResumeLayout(false);
            this.panelHBEstimationSettings.ResumeLayout(false);
            this.panelHBAdvancedSettings.ResumeLayout(false);
            this.panelLCAdvanced.ResumeLayout(false);
            this.panelCountsBanners.ResumeLayout(false);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button cmdCancel;
        private System.Windows.Forms.Button cmdOk;
        private MultiPanel multiPanel;
        private MultiPanelPage panelRespNum;
        private MultiPanelPage panelRespFilter;
        private MultiPanelPage panelWeight;
        private MultiPanelPage panelTaskFilter;
        private MultiPanelPage panelAttInfo;
        private MultiPanelPage panelConstraints;
        private MultiPanelPage panelLogitSettings;
        private RespondentFilterControl ctlRespondentFilter;
        private System.Windows.Forms.ListView lvTaskFilter;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private RespondentWeighting ctlRespondentWeighting;
        private Forms.Controls.CBC.ConstraintView ctlConstraintView;
        private System.Windows.Forms.CheckBox chkUseContraints;
        private AttributeView ctlAttributeView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private MultiPanelPage panelCountsAdvancedSettings;
        private MultiPanelPage panelLCSettings;
        private LatentClassSettings ctlLatentClassSettings;
        private System.Windows.Forms.SplitContainer splitContainer;
        private NavigationTreeView nvSettings;
        private MultiPanelPage panelEmpty;
        private System.Windows.Forms.GroupBox fraRespNum;
        private System.Windows.Forms.ListView lvRespNum;
        private System.Windows.Forms.ColumnHeader colVariableName;
        private System.Windows.Forms.ColumnHeader colData;
        private System.Windows.Forms.ColumnHeader colType;
        private CBCCountsSettings ctlCountsAdvancedSettings;
        private MultiPanelPage panelHBEstimationSettings;
        private MultiPanelPage panelHBAdvancedSettings;
        private HBEstimationSettings ctlHbEstimationSettings;
        private HBAdvancedSettings ctlHBAdvancedSettings;
        private System.Windows.Forms.Button cmdReset;
        private Forms.Controls.GroupPanel groupLogitSettings;
        private Forms.Controls.CBC.LogitSettingsView ctlLogitSettingsView;
        private MultiPanelPage panelLCAdvanced;
        private LatentClassAdvancedSettings ctlLClassAdvancedSettings;
        private MultiPanelPage panelCountsBanners;
        private CBCCountsAdvanced ctlCountsBanners;
    }
}
