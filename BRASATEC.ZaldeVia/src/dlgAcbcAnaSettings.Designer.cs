using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using FarPoint.Win.Spread;
using FarPoint.Win.Spread.CellType;
using CoLClassEngineLib;
using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
	partial class dlgAcbcAnaSettings
		: System.Windows.Forms.Form
        , IAnalysisSettingsUI
	{
        #region Windows Form Designer generated code
		// Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;

		// NOTE: The following procedure is required by the Windows Form Designer
		// It can be modified using the Windows Form Designer.
		// Do not modify it using the code editor.
		protected override void Dispose(bool Disposing)
		{
			if (Disposing) {
				if ((components != null))
					components.Dispose();
			}
			base.Dispose(Disposing);
		}
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdDefaultAdvHbEstimationSettings = new System.Windows.Forms.Button();
            this.fraGraph = new System.Windows.Forms.GroupBox();
            this.optGraphPopExpMovingAvg = new System.Windows.Forms.RadioButton();
            this.optGraphPopAvg = new System.Windows.Forms.RadioButton();
            this.lblPriorDegreesOfFreedom = new System.Windows.Forms.Label();
            this.lblRandomStartingSeed = new System.Windows.Forms.Label();
            this.lblPriorVariance = new System.Windows.Forms.Label();
            this.fraFitCriterion = new System.Windows.Forms.GroupBox();
            this.optLinearTheta = new System.Windows.Forms.RadioButton();
            this.optQuadraticTheta = new System.Windows.Forms.RadioButton();
            this.fraMonoRegMissingLevels = new System.Windows.Forms.GroupBox();
            this.cboMonoRegMissingLevels = new System.Windows.Forms.ComboBox();
            this.txtExtrapolationPercentage = new NumericTextBox();
            this.lblExtrapolationPercentage = new System.Windows.Forms.Label();
            this.lblMonoRegMissingLevels = new System.Windows.Forms.Label();
            this.lblMonoRegUnavailablePartWorthValue = new System.Windows.Forms.Label();
            this.txtMonoRegUnavailablePartWorthValue = new NumericTextBox();
            this.cmdDefaultMonoRegEstSettings = new System.Windows.Forms.Button();
            this.tabSettings = new System.Windows.Forms.TabControl();
            this.General = new System.Windows.Forms.TabPage();
            this.fraRespsToInclude = new System.Windows.Forms.GroupBox();
            this.cmdRespondentFilter = new System.Windows.Forms.Button();
            this.lblRespondentFilterStatus = new System.Windows.Forms.Label();
            this.fraRespNumbering = new System.Windows.Forms.GroupBox();
            this.optInternal = new System.Windows.Forms.RadioButton();
            this.optSequential = new System.Windows.Forms.RadioButton();
            this.optOther = new System.Windows.Forms.RadioButton();
            this.cboQuestions = new System.Windows.Forms.ComboBox();
            this.AttributeInformation = new System.Windows.Forms.TabPage();
            this.fpLevInfo = new FarPoint.Win.Spread.FpSpread();
            this.fpLevInfo_Sheet1 = new FarPoint.Win.Spread.SheetView();
            this.fpAttInfo = new FarPoint.Win.Spread.FpSpread();
            this.fpAttInfo_Sheet1 = new FarPoint.Win.Spread.SheetView();
            this.cboMissingLevels = new System.Windows.Forms.ComboBox();
            this.lblUnavailablePartWorthValue = new System.Windows.Forms.Label();
            this.lblMissingLevels = new System.Windows.Forms.Label();
            this.lblAttInfo = new System.Windows.Forms.Label();
            this.lblLevelInfo = new System.Windows.Forms.Label();
            this.lblSharedSetting = new System.Windows.Forms.Label();
            this.fraOtherAttSettings = new System.Windows.Forms.GroupBox();
            this.chkUseConstraints = new System.Windows.Forms.CheckBox();
            this.cmdEditConstraints = new System.Windows.Forms.Button();
            this.chkUseInteractions = new System.Windows.Forms.CheckBox();
            this.cmdEditInteractions = new System.Windows.Forms.Button();
            this.lblConstraintsStatus = new System.Windows.Forms.Label();
            this.lblInteractionsStatus = new System.Windows.Forms.Label();
            this.txtUnavailablePartWorthValue = new NumericTextBox();
            this.TaskFilter = new System.Windows.Forms.TabPage();
            this.ctlTaskFilter = new BRASATEC.ZaldeVia.brasatecCheckTreeView();
            this.HbEstimationSettings = new System.Windows.Forms.TabPage();
            this.fraOttersMethod = new System.Windows.Forms.GroupBox();
            this.chkOttersMethod = new System.Windows.Forms.CheckBox();
            this.lblOttersMethod = new System.Windows.Forms.Label();
            this.cmdDefaultHbEstimationSettings = new System.Windows.Forms.Button();
            this.fraIterations = new System.Windows.Forms.GroupBox();
            this.chkSaveRandomDraws = new System.Windows.Forms.CheckBox();
            this.txtBurnInIters = new NumericTextBox();
            this.txtNumDraws = new NumericTextBox();
            this.txtSkipFactorDraws = new NumericTextBox();
            this.txtSkipFactorLogFile = new NumericTextBox();
            this.lblSkipFactorLogFile = new System.Windows.Forms.Label();
            this.lblSkipFactorDraws = new System.Windows.Forms.Label();
            this.lblSaveRandomDraws = new System.Windows.Forms.Label();
            this.lblBurnInIters = new System.Windows.Forms.Label();
            this.lblNumDraws = new System.Windows.Forms.Label();
            this.AdvHbEstimationSettings = new System.Windows.Forms.TabPage();
            this.txtPriorDegreesOfFreedom = new NumericTextBox();
            this.txtPriorVariance = new NumericTextBox();
            this.txtRandomStartingSeed = new NumericTextBox();
            this.MonoRegEstimationSettings = new System.Windows.Forms.TabPage();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewComboBoxColumn1 = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.fraGraph.SuspendLayout();
            this.fraFitCriterion.SuspendLayout();
            this.fraMonoRegMissingLevels.SuspendLayout();
            this.tabSettings.SuspendLayout();
            this.General.SuspendLayout();
            this.fraRespsToInclude.SuspendLayout();
            this.fraRespNumbering.SuspendLayout();
            this.AttributeInformation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fpLevInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpLevInfo_Sheet1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpAttInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpAttInfo_Sheet1)).BeginInit();
            this.fraOtherAttSettings.SuspendLayout();
            this.TaskFilter.SuspendLayout();
            this.HbEstimationSettings.SuspendLayout();
            this.fraOttersMethod.SuspendLayout();
            this.fraIterations.SuspendLayout();
            this.AdvHbEstimationSettings.SuspendLayout();
            this.MonoRegEstimationSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(680, 520);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(89, 25);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(584, 520);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(89, 25);
            this.cmdOK.TabIndex = 1;
            this.cmdOK.Text = "&OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdDefaultAdvHbEstimationSettings
            // 
            this.cmdDefaultAdvHbEstimationSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdDefaultAdvHbEstimationSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdDefaultAdvHbEstimationSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDefaultAdvHbEstimationSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdDefaultAdvHbEstimationSettings.Location = new System.Drawing.Point(3, 205);
            this.cmdDefaultAdvHbEstimationSettings.Name = "cmdDefaultAdvHbEstimationSettings";
            this.cmdDefaultAdvHbEstimationSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdDefaultAdvHbEstimationSettings.Size = new System.Drawing.Size(321, 25);
            this.cmdDefaultAdvHbEstimationSettings.TabIndex = 3;
            this.cmdDefaultAdvHbEstimationSettings.Text = "Restore Defaults";
            this.cmdDefaultAdvHbEstimationSettings.UseVisualStyleBackColor = true;
            this.cmdDefaultAdvHbEstimationSettings.Click += new System.EventHandler(this.cmdDefaultAdvHbEstimationSettings_Click);
            // 
            // fraGraph
            // 
            this.fraGraph.Controls.Add(this.optGraphPopExpMovingAvg);
            this.fraGraph.Controls.Add(this.optGraphPopAvg);
            this.fraGraph.Location = new System.Drawing.Point(3, 109);
            this.fraGraph.Name = "fraGraph";
            this.fraGraph.Size = new System.Drawing.Size(321, 81);
            this.fraGraph.TabIndex = 6;
            this.fraGraph.TabStop = false;
            this.fraGraph.Text = "Graph";
            // 
            // optGraphPopExpMovingAvg
            // 
            this.optGraphPopExpMovingAvg.BackColor = System.Drawing.SystemColors.Control;
            this.optGraphPopExpMovingAvg.Cursor = System.Windows.Forms.Cursors.Default;
            this.optGraphPopExpMovingAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optGraphPopExpMovingAvg.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optGraphPopExpMovingAvg.Location = new System.Drawing.Point(16, 48);
            this.optGraphPopExpMovingAvg.Name = "optGraphPopExpMovingAvg";
            this.optGraphPopExpMovingAvg.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optGraphPopExpMovingAvg.Size = new System.Drawing.Size(281, 17);
            this.optGraphPopExpMovingAvg.TabIndex = 1;
            this.optGraphPopExpMovingAvg.TabStop = true;
            this.optGraphPopExpMovingAvg.Text = "Graph Population Exponential Moving Averages";
            this.optGraphPopExpMovingAvg.UseVisualStyleBackColor = false;
            // 
            // optGraphPopAvg
            // 
            this.optGraphPopAvg.BackColor = System.Drawing.SystemColors.Control;
            this.optGraphPopAvg.Cursor = System.Windows.Forms.Cursors.Default;
            this.optGraphPopAvg.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optGraphPopAvg.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optGraphPopAvg.Location = new System.Drawing.Point(16, 24);
            this.optGraphPopAvg.Name = "optGraphPopAvg";
            this.optGraphPopAvg.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optGraphPopAvg.Size = new System.Drawing.Size(281, 17);
            this.optGraphPopAvg.TabIndex = 0;
            this.optGraphPopAvg.TabStop = true;
            this.optGraphPopAvg.Text = "Graph Population Averages";
            this.optGraphPopAvg.UseVisualStyleBackColor = false;
            // 
            // lblPriorDegreesOfFreedom
            // 
            this.lblPriorDegreesOfFreedom.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriorDegreesOfFreedom.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriorDegreesOfFreedom.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriorDegreesOfFreedom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriorDegreesOfFreedom.Location = new System.Drawing.Point(3, 16);
            this.lblPriorDegreesOfFreedom.Name = "lblPriorDegreesOfFreedom";
            this.lblPriorDegreesOfFreedom.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriorDegreesOfFreedom.Size = new System.Drawing.Size(241, 17);
            this.lblPriorDegreesOfFreedom.TabIndex = 0;
            this.lblPriorDegreesOfFreedom.Text = "Prior Degrees of Freedom";
            this.lblPriorDegreesOfFreedom.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblRandomStartingSeed
            // 
            this.lblRandomStartingSeed.BackColor = System.Drawing.SystemColors.Control;
            this.lblRandomStartingSeed.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRandomStartingSeed.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRandomStartingSeed.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRandomStartingSeed.Location = new System.Drawing.Point(3, 79);
            this.lblRandomStartingSeed.Name = "lblRandomStartingSeed";
            this.lblRandomStartingSeed.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblRandomStartingSeed.Size = new System.Drawing.Size(241, 17);
            this.lblRandomStartingSeed.TabIndex = 4;
            this.lblRandomStartingSeed.Text = "Random Starting Seed";
            this.lblRandomStartingSeed.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblPriorVariance
            // 
            this.lblPriorVariance.BackColor = System.Drawing.SystemColors.Control;
            this.lblPriorVariance.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblPriorVariance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPriorVariance.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblPriorVariance.Location = new System.Drawing.Point(3, 48);
            this.lblPriorVariance.Name = "lblPriorVariance";
            this.lblPriorVariance.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblPriorVariance.Size = new System.Drawing.Size(241, 17);
            this.lblPriorVariance.TabIndex = 2;
            this.lblPriorVariance.Text = "Prior Variance";
            this.lblPriorVariance.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // fraFitCriterion
            // 
            this.fraFitCriterion.Controls.Add(this.optLinearTheta);
            this.fraFitCriterion.Controls.Add(this.optQuadraticTheta);
            this.fraFitCriterion.Location = new System.Drawing.Point(6, 118);
            this.fraFitCriterion.Name = "fraFitCriterion";
            this.fraFitCriterion.Size = new System.Drawing.Size(425, 81);
            this.fraFitCriterion.TabIndex = 1;
            this.fraFitCriterion.TabStop = false;
            this.fraFitCriterion.Text = "Criterion for Fit";
            // 
            // optLinearTheta
            // 
            this.optLinearTheta.BackColor = System.Drawing.SystemColors.Control;
            this.optLinearTheta.Cursor = System.Windows.Forms.Cursors.Default;
            this.optLinearTheta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optLinearTheta.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optLinearTheta.Location = new System.Drawing.Point(16, 24);
            this.optLinearTheta.Name = "optLinearTheta";
            this.optLinearTheta.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optLinearTheta.Size = new System.Drawing.Size(281, 17);
            this.optLinearTheta.TabIndex = 0;
            this.optLinearTheta.TabStop = true;
            this.optLinearTheta.Text = "Use Linear Theta";
            this.optLinearTheta.UseVisualStyleBackColor = false;
            // 
            // optQuadraticTheta
            // 
            this.optQuadraticTheta.BackColor = System.Drawing.SystemColors.Control;
            this.optQuadraticTheta.Cursor = System.Windows.Forms.Cursors.Default;
            this.optQuadraticTheta.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optQuadraticTheta.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optQuadraticTheta.Location = new System.Drawing.Point(16, 48);
            this.optQuadraticTheta.Name = "optQuadraticTheta";
            this.optQuadraticTheta.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optQuadraticTheta.Size = new System.Drawing.Size(281, 17);
            this.optQuadraticTheta.TabIndex = 1;
            this.optQuadraticTheta.TabStop = true;
            this.optQuadraticTheta.Text = "Use Quadratic Theta";
            this.optQuadraticTheta.UseVisualStyleBackColor = false;
            // 
            // fraMonoRegMissingLevels
            // 
            this.fraMonoRegMissingLevels.Controls.Add(this.cboMonoRegMissingLevels);
            this.fraMonoRegMissingLevels.Controls.Add(this.txtExtrapolationPercentage);
            this.fraMonoRegMissingLevels.Controls.Add(this.lblExtrapolationPercentage);
            this.fraMonoRegMissingLevels.Controls.Add(this.lblMonoRegMissingLevels);
            this.fraMonoRegMissingLevels.Controls.Add(this.lblMonoRegUnavailablePartWorthValue);
            this.fraMonoRegMissingLevels.Controls.Add(this.txtMonoRegUnavailablePartWorthValue);
            this.fraMonoRegMissingLevels.Location = new System.Drawing.Point(6, 6);
            this.fraMonoRegMissingLevels.Name = "fraMonoRegMissingLevels";
            this.fraMonoRegMissingLevels.Size = new System.Drawing.Size(425, 97);
            this.fraMonoRegMissingLevels.TabIndex = 0;
            this.fraMonoRegMissingLevels.TabStop = false;
            this.fraMonoRegMissingLevels.Text = "Attributes Involving Constructed Lists";
            // 
            // cboMonoRegMissingLevels
            // 
            this.cboMonoRegMissingLevels.BackColor = System.Drawing.SystemColors.Window;
            this.cboMonoRegMissingLevels.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboMonoRegMissingLevels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMonoRegMissingLevels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboMonoRegMissingLevels.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboMonoRegMissingLevels.Location = new System.Drawing.Point(96, 24);
            this.cboMonoRegMissingLevels.Name = "cboMonoRegMissingLevels";
            this.cboMonoRegMissingLevels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboMonoRegMissingLevels.Size = new System.Drawing.Size(281, 21);
            this.cboMonoRegMissingLevels.TabIndex = 0;
            this.cboMonoRegMissingLevels.SelectedIndexChanged += new System.EventHandler(this.cboMonoRegMissingLevels_SelectedIndexChanged);
            // 
            // txtExtrapolationPercentage
            // 
            this.txtExtrapolationPercentage.Location = new System.Drawing.Point(182, 55);
            this.txtExtrapolationPercentage.MaxLength = 9;
            this.txtExtrapolationPercentage.Name = "txtExtrapolationPercentage";
            this.txtExtrapolationPercentage.Size = new System.Drawing.Size(97, 20);
            this.txtExtrapolationPercentage.TabIndex = 8;
            this.txtExtrapolationPercentage.Text = "0";
            // 
            // lblExtrapolationPercentage
            // 
            this.lblExtrapolationPercentage.BackColor = System.Drawing.SystemColors.Control;
            this.lblExtrapolationPercentage.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblExtrapolationPercentage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblExtrapolationPercentage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblExtrapolationPercentage.Location = new System.Drawing.Point(7, 56);
            this.lblExtrapolationPercentage.Name = "lblExtrapolationPercentage";
            this.lblExtrapolationPercentage.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblExtrapolationPercentage.Size = new System.Drawing.Size(167, 17);
            this.lblExtrapolationPercentage.TabIndex = 3;
            this.lblExtrapolationPercentage.Text = "Extrapolation Percentage";
            this.lblExtrapolationPercentage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblMonoRegMissingLevels
            // 
            this.lblMonoRegMissingLevels.BackColor = System.Drawing.SystemColors.Control;
            this.lblMonoRegMissingLevels.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMonoRegMissingLevels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMonoRegMissingLevels.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMonoRegMissingLevels.Location = new System.Drawing.Point(6, 26);
            this.lblMonoRegMissingLevels.Name = "lblMonoRegMissingLevels";
            this.lblMonoRegMissingLevels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMonoRegMissingLevels.Size = new System.Drawing.Size(83, 17);
            this.lblMonoRegMissingLevels.TabIndex = 0;
            this.lblMonoRegMissingLevels.Text = "Missing Levels";
            this.lblMonoRegMissingLevels.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMonoRegUnavailablePartWorthValue
            // 
            this.lblMonoRegUnavailablePartWorthValue.BackColor = System.Drawing.SystemColors.Control;
            this.lblMonoRegUnavailablePartWorthValue.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMonoRegUnavailablePartWorthValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMonoRegUnavailablePartWorthValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMonoRegUnavailablePartWorthValue.Location = new System.Drawing.Point(14, 56);
            this.lblMonoRegUnavailablePartWorthValue.Name = "lblMonoRegUnavailablePartWorthValue";
            this.lblMonoRegUnavailablePartWorthValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMonoRegUnavailablePartWorthValue.Size = new System.Drawing.Size(160, 17);
            this.lblMonoRegUnavailablePartWorthValue.TabIndex = 2;
            this.lblMonoRegUnavailablePartWorthValue.Text = "\"Unavailable\" Part-Worth Value";
            this.lblMonoRegUnavailablePartWorthValue.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtMonoRegUnavailablePartWorthValue
            // 
            this.txtMonoRegUnavailablePartWorthValue.Location = new System.Drawing.Point(182, 55);
            this.txtMonoRegUnavailablePartWorthValue.MaxLength = 9;
            this.txtMonoRegUnavailablePartWorthValue.Name = "txtMonoRegUnavailablePartWorthValue";
            this.txtMonoRegUnavailablePartWorthValue.Size = new System.Drawing.Size(97, 20);
            this.txtMonoRegUnavailablePartWorthValue.TabIndex = 1;
            this.txtMonoRegUnavailablePartWorthValue.Text = "0";
            this.txtMonoRegUnavailablePartWorthValue.Visible = false;
            // 
            // cmdDefaultMonoRegEstSettings
            // 
            this.cmdDefaultMonoRegEstSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdDefaultMonoRegEstSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdDefaultMonoRegEstSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDefaultMonoRegEstSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdDefaultMonoRegEstSettings.Location = new System.Drawing.Point(6, 214);
            this.cmdDefaultMonoRegEstSettings.Name = "cmdDefaultMonoRegEstSettings";
            this.cmdDefaultMonoRegEstSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdDefaultMonoRegEstSettings.Size = new System.Drawing.Size(425, 25);
            this.cmdDefaultMonoRegEstSettings.TabIndex = 0;
            this.cmdDefaultMonoRegEstSettings.Text = "Restore Defaults";
            this.cmdDefaultMonoRegEstSettings.UseVisualStyleBackColor = true;
            this.cmdDefaultMonoRegEstSettings.Click += new System.EventHandler(this.cmdDefaultMonoRegEstSettings_Click);
            // 
            // tabSettings
            // 
            this.tabSettings.Controls.Add(this.General);
            this.tabSettings.Controls.Add(this.AttributeInformation);
            this.tabSettings.Controls.Add(this.TaskFilter);
            this.tabSettings.Controls.Add(this.HbEstimationSettings);
            this.tabSettings.Controls.Add(this.AdvHbEstimationSettings);
            this.tabSettings.Controls.Add(this.MonoRegEstimationSettings);
            this.tabSettings.Location = new System.Drawing.Point(8, 8);
            this.tabSettings.Name = "tabSettings";
            this.tabSettings.SelectedIndex = 0;
            this.tabSettings.Size = new System.Drawing.Size(761, 505);
            this.tabSettings.TabIndex = 0;
            this.tabSettings.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabSettings_Selected);
            // 
            // General
            // 
            this.General.Controls.Add(this.fraRespsToInclude);
            this.General.Controls.Add(this.fraRespNumbering);
            this.General.Location = new System.Drawing.Point(4, 22);
            this.General.Name = "General";
            this.General.Size = new System.Drawing.Size(753, 479);
            this.General.TabIndex = 0;
            this.General.Text = "General";
            // 
            // fraRespsToInclude
            // 
            this.fraRespsToInclude.Controls.Add(this.cmdRespondentFilter);
            this.fraRespsToInclude.Controls.Add(this.lblRespondentFilterStatus);
            this.fraRespsToInclude.Location = new System.Drawing.Point(3, 153);
            this.fraRespsToInclude.Name = "fraRespsToInclude";
            this.fraRespsToInclude.Size = new System.Drawing.Size(265, 81);
            this.fraRespsToInclude.TabIndex = 2;
            this.fraRespsToInclude.TabStop = false;
            this.fraRespsToInclude.Text = "Respondents to Include";
            // 
            // cmdRespondentFilter
            // 
            this.cmdRespondentFilter.BackColor = System.Drawing.SystemColors.Control;
            this.cmdRespondentFilter.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdRespondentFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdRespondentFilter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdRespondentFilter.Location = new System.Drawing.Point(16, 24);
            this.cmdRespondentFilter.Name = "cmdRespondentFilter";
            this.cmdRespondentFilter.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdRespondentFilter.Size = new System.Drawing.Size(89, 25);
            this.cmdRespondentFilter.TabIndex = 0;
            this.cmdRespondentFilter.Text = "Filter...";
            this.cmdRespondentFilter.UseVisualStyleBackColor = true;
            this.cmdRespondentFilter.Click += new System.EventHandler(this.cmdRespondentFilter_Click);
            // 
            // lblRespondentFilterStatus
            // 
            this.lblRespondentFilterStatus.BackColor = System.Drawing.SystemColors.Control;
            this.lblRespondentFilterStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblRespondentFilterStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRespondentFilterStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblRespondentFilterStatus.Location = new System.Drawing.Point(21, 52);
            this.lblRespondentFilterStatus.Name = "lblRespondentFilterStatus";
            this.lblRespondentFilterStatus.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblRespondentFilterStatus.Size = new System.Drawing.Size(238, 23);
            this.lblRespondentFilterStatus.TabIndex = 1;
            this.lblRespondentFilterStatus.Text = "All";
            // 
            // fraRespNumbering
            // 
            this.fraRespNumbering.Controls.Add(this.optInternal);
            this.fraRespNumbering.Controls.Add(this.optSequential);
            this.fraRespNumbering.Controls.Add(this.optOther);
            this.fraRespNumbering.Controls.Add(this.cboQuestions);
            this.fraRespNumbering.Location = new System.Drawing.Point(3, 10);
            this.fraRespNumbering.Name = "fraRespNumbering";
            this.fraRespNumbering.Size = new System.Drawing.Size(265, 137);
            this.fraRespNumbering.TabIndex = 0;
            this.fraRespNumbering.TabStop = false;
            this.fraRespNumbering.Text = "Respondent Numbering";
            // 
            // optInternal
            // 
            this.optInternal.AutoSize = true;
            this.optInternal.BackColor = System.Drawing.SystemColors.Control;
            this.optInternal.Cursor = System.Windows.Forms.Cursors.Default;
            this.optInternal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optInternal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optInternal.Location = new System.Drawing.Point(24, 32);
            this.optInternal.Name = "optInternal";
            this.optInternal.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optInternal.Size = new System.Drawing.Size(151, 17);
            this.optInternal.TabIndex = 0;
            this.optInternal.TabStop = true;
            this.optInternal.Text = "Internal Interview Numbers";
            this.optInternal.UseVisualStyleBackColor = false;
            this.optInternal.CheckedChanged += new System.EventHandler(this.optInternal_CheckedChanged);
            // 
            // optSequential
            // 
            this.optSequential.AutoSize = true;
            this.optSequential.BackColor = System.Drawing.SystemColors.Control;
            this.optSequential.Cursor = System.Windows.Forms.Cursors.Default;
            this.optSequential.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optSequential.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optSequential.Location = new System.Drawing.Point(24, 64);
            this.optSequential.Name = "optSequential";
            this.optSequential.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optSequential.Size = new System.Drawing.Size(173, 17);
            this.optSequential.TabIndex = 1;
            this.optSequential.TabStop = true;
            this.optSequential.Text = "Sequentially Assigned Numbers";
            this.optSequential.UseVisualStyleBackColor = false;
            this.optSequential.CheckedChanged += new System.EventHandler(this.optSequential_CheckedChanged);
            // 
            // optOther
            // 
            this.optOther.AutoSize = true;
            this.optOther.BackColor = System.Drawing.SystemColors.Control;
            this.optOther.Cursor = System.Windows.Forms.Cursors.Default;
            this.optOther.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.optOther.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optOther.Location = new System.Drawing.Point(24, 96);
            this.optOther.Name = "optOther";
            this.optOther.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optOther.Size = new System.Drawing.Size(51, 17);
            this.optOther.TabIndex = 2;
            this.optOther.TabStop = true;
            this.optOther.Text = "Other";
            this.optOther.UseVisualStyleBackColor = false;
            this.optOther.CheckedChanged += new System.EventHandler(this.optOther_CheckedChanged);
            // 
            // cboQuestions
            // 
            this.cboQuestions.BackColor = System.Drawing.SystemColors.Window;
            this.cboQuestions.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboQuestions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboQuestions.Enabled = false;
            this.cboQuestions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboQuestions.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboQuestions.Location = new System.Drawing.Point(80, 94);
            this.cboQuestions.Name = "cboQuestions";
            this.cboQuestions.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboQuestions.Size = new System.Drawing.Size(153, 21);
            this.cboQuestions.TabIndex = 3;
            // 
            // AttributeInformation
            // 
            this.AttributeInformation.Controls.Add(this.fpLevInfo);
            this.AttributeInformation.Controls.Add(this.fpAttInfo);
            this.AttributeInformation.Controls.Add(this.cboMissingLevels);
            this.AttributeInformation.Controls.Add(this.lblUnavailablePartWorthValue);
            this.AttributeInformation.Controls.Add(this.lblMissingLevels);
            this.AttributeInformation.Controls.Add(this.lblAttInfo);
            this.AttributeInformation.Controls.Add(this.lblLevelInfo);
            this.AttributeInformation.Controls.Add(this.lblSharedSetting);
            this.AttributeInformation.Controls.Add(this.fraOtherAttSettings);
            this.AttributeInformation.Controls.Add(this.txtUnavailablePartWorthValue);
            this.AttributeInformation.Location = new System.Drawing.Point(4, 22);
            this.AttributeInformation.Name = "AttributeInformation";
            this.AttributeInformation.Size = new System.Drawing.Size(753, 479);
            this.AttributeInformation.TabIndex = 1;
            this.AttributeInformation.Text = "Attribute Information";
            // 
            // fpLevInfo
            // 
            this.fpLevInfo.AccessibleDescription = "";
            this.fpLevInfo.HorizontalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.fpLevInfo.Location = new System.Drawing.Point(377, 29);
            this.fpLevInfo.Name = "fpLevInfo";
            this.fpLevInfo.Sheets.Add(this.fpLevInfo_Sheet1);
            this.fpLevInfo.Size = new System.Drawing.Size(361, 257);
            this.fpLevInfo.TabIndex = 11;
            this.fpLevInfo.VerticalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.fpLevInfo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fpLevInfo_KeyDown);
            // 
            // fpLevInfo_Sheet1
            // 
            this.fpLevInfo_Sheet1.Reset();
            this.fpLevInfo_Sheet1.SheetName = "Sheet1";
            // 
            // fpAttInfo
            // 
            this.fpAttInfo.AccessibleDescription = "";
            this.fpAttInfo.HorizontalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.fpAttInfo.Location = new System.Drawing.Point(8, 29);
            this.fpAttInfo.Name = "fpAttInfo";
            this.fpAttInfo.Sheets.Add(this.fpAttInfo_Sheet1);
            this.fpAttInfo.Size = new System.Drawing.Size(361, 321);
            this.fpAttInfo.TabIndex = 10;
            this.fpAttInfo.VerticalScrollBarPolicy = FarPoint.Win.Spread.ScrollBarPolicy.AsNeeded;
            this.fpAttInfo.LeaveCell += new FarPoint.Win.Spread.LeaveCellEventHandler(this.fpAttInfo_LeaveCell);
            this.fpAttInfo.ComboSelChange += new FarPoint.Win.Spread.EditorNotifyEventHandler(this.fpAttInfo_ComboSelChange);
            // 
            // fpAttInfo_Sheet1
            // 
            this.fpAttInfo_Sheet1.Reset();
            this.fpAttInfo_Sheet1.SheetName = "Sheet1";
            // 
            // cboMissingLevels
            // 
            this.cboMissingLevels.BackColor = System.Drawing.SystemColors.Window;
            this.cboMissingLevels.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboMissingLevels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMissingLevels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cboMissingLevels.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboMissingLevels.Location = new System.Drawing.Point(455, 298);
            this.cboMissingLevels.Name = "cboMissingLevels";
            this.cboMissingLevels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboMissingLevels.Size = new System.Drawing.Size(281, 21);
            this.cboMissingLevels.TabIndex = 2;
            // 
            // lblUnavailablePartWorthValue
            // 
            this.lblUnavailablePartWorthValue.BackColor = System.Drawing.SystemColors.Control;
            this.lblUnavailablePartWorthValue.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblUnavailablePartWorthValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblUnavailablePartWorthValue.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblUnavailablePartWorthValue.Location = new System.Drawing.Point(375, 332);
            this.lblUnavailablePartWorthValue.Name = "lblUnavailablePartWorthValue";
            this.lblUnavailablePartWorthValue.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblUnavailablePartWorthValue.Size = new System.Drawing.Size(153, 17);
            this.lblUnavailablePartWorthValue.TabIndex = 6;
            this.lblUnavailablePartWorthValue.Text = "\"Unavailable\" Part-Worth Value";
            this.lblUnavailablePartWorthValue.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblMissingLevels
            // 
            this.lblMissingLevels.BackColor = System.Drawing.SystemColors.Control;
            this.lblMissingLevels.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMissingLevels.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMissingLevels.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMissingLevels.Location = new System.Drawing.Point(375, 300);
            this.lblMissingLevels.Name = "lblMissingLevels";
            this.lblMissingLevels.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMissingLevels.Size = new System.Drawing.Size(80, 17);
            this.lblMissingLevels.TabIndex = 4;
            this.lblMissingLevels.Text = "Missing Levels";
            this.lblMissingLevels.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblAttInfo
            // 
            this.lblAttInfo.BackColor = System.Drawing.SystemColors.Control;
            this.lblAttInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblAttInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblAttInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblAttInfo.Location = new System.Drawing.Point(7, 10);
            this.lblAttInfo.Name = "lblAttInfo";
            this.lblAttInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblAttInfo.Size = new System.Drawing.Size(353, 17);
            this.lblAttInfo.TabIndex = 0;
            this.lblAttInfo.Text = "Attribute Information";
            // 
            // lblLevelInfo
            // 
            this.lblLevelInfo.BackColor = System.Drawing.SystemColors.Control;
            this.lblLevelInfo.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblLevelInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLevelInfo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblLevelInfo.Location = new System.Drawing.Point(375, 10);
            this.lblLevelInfo.Name = "lblLevelInfo";
            this.lblLevelInfo.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblLevelInfo.Size = new System.Drawing.Size(353, 17);
            this.lblLevelInfo.TabIndex = 2;
            this.lblLevelInfo.Text = "Level Information";
            // 
            // lblSharedSetting
            // 
            this.lblSharedSetting.BackColor = System.Drawing.SystemColors.Control;
            this.lblSharedSetting.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSharedSetting.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSharedSetting.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSharedSetting.Location = new System.Drawing.Point(639, 332);
            this.lblSharedSetting.Name = "lblSharedSetting";
            this.lblSharedSetting.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSharedSetting.Size = new System.Drawing.Size(89, 17);
            this.lblSharedSetting.TabIndex = 8;
            this.lblSharedSetting.Text = "(shared setting)";
            // 
            // fraOtherAttSettings
            // 
            this.fraOtherAttSettings.Controls.Add(this.chkUseConstraints);
            this.fraOtherAttSettings.Controls.Add(this.cmdEditConstraints);
            this.fraOtherAttSettings.Controls.Add(this.chkUseInteractions);
            this.fraOtherAttSettings.Controls.Add(this.cmdEditInteractions);
            this.fraOtherAttSettings.Controls.Add(this.lblConstraintsStatus);
            this.fraOtherAttSettings.Controls.Add(this.lblInteractionsStatus);
            this.fraOtherAttSettings.Location = new System.Drawing.Point(10, 362);
            this.fraOtherAttSettings.Name = "fraOtherAttSettings";
            this.fraOtherAttSettings.Size = new System.Drawing.Size(729, 105);
            this.fraOtherAttSettings.TabIndex = 9;
            this.fraOtherAttSettings.TabStop = false;
            this.fraOtherAttSettings.Text = "Other Attribute Settings";
            // 
            // chkUseConstraints
            // 
            this.chkUseConstraints.BackColor = System.Drawing.SystemColors.Control;
            this.chkUseConstraints.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkUseConstraints.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkUseConstraints.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkUseConstraints.Location = new System.Drawing.Point(9, 24);
            this.chkUseConstraints.Name = "chkUseConstraints";
            this.chkUseConstraints.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkUseConstraints.Size = new System.Drawing.Size(112, 25);
            this.chkUseConstraints.TabIndex = 0;
            this.chkUseConstraints.Text = "Use Constraints";
            this.chkUseConstraints.UseVisualStyleBackColor = false;
            this.chkUseConstraints.CheckStateChanged += new System.EventHandler(this.chkUseConstraints_CheckStateChanged);
            // 
            // cmdEditConstraints
            // 
            this.cmdEditConstraints.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditConstraints.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditConstraints.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditConstraints.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditConstraints.Location = new System.Drawing.Point(128, 24);
            this.cmdEditConstraints.Name = "cmdEditConstraints";
            this.cmdEditConstraints.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditConstraints.Size = new System.Drawing.Size(81, 25);
            this.cmdEditConstraints.TabIndex = 1;
            this.cmdEditConstraints.Text = "Edit...";
            this.cmdEditConstraints.UseVisualStyleBackColor = true;
            this.cmdEditConstraints.Click += new System.EventHandler(this.cmdEditConstraints_Click);
            // 
            // chkUseInteractions
            // 
            this.chkUseInteractions.BackColor = System.Drawing.SystemColors.Control;
            this.chkUseInteractions.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkUseInteractions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkUseInteractions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkUseInteractions.Location = new System.Drawing.Point(6, 64);
            this.chkUseInteractions.Name = "chkUseInteractions";
            this.chkUseInteractions.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.chkUseInteractions.Size = new System.Drawing.Size(115, 25);
            this.chkUseInteractions.TabIndex = 3;
            this.chkUseInteractions.Text = "Use Interactions";
            this.chkUseInteractions.UseVisualStyleBackColor = false;
            this.chkUseInteractions.CheckStateChanged += new System.EventHandler(this.chkUseInteractions_CheckStateChanged);
            // 
            // cmdEditInteractions
            // 
            this.cmdEditInteractions.BackColor = System.Drawing.SystemColors.Control;
            this.cmdEditInteractions.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdEditInteractions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdEditInteractions.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdEditInteractions.Location = new System.Drawing.Point(128, 64);
            this.cmdEditInteractions.Name = "cmdEditInteractions";
            this.cmdEditInteractions.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdEditInteractions.Size = new System.Drawing.Size(81, 25);
            this.cmdEditInteractions.TabIndex = 4;
            this.cmdEditInteractions.Text = "Edit...";
            this.cmdEditInteractions.UseVisualStyleBackColor = true;
            this.cmdEditInteractions.Click += new System.EventHandler(this.cmdEditInteractions_Click);
            // 
            // lblConstraintsStatus
            // 
            this.lblConstraintsStatus.BackColor = System.Drawing.SystemColors.Control;
            this.lblConstraintsStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblConstraintsStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConstraintsStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblConstraintsStatus.Location = new System.Drawing.Point(215, 30);
            this.lblConstraintsStatus.Name = "lblConstraintsStatus";
            this.lblConstraintsStatus.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblConstraintsStatus.Size = new System.Drawing.Size(490, 17);
            this.lblConstraintsStatus.TabIndex = 2;
            this.lblConstraintsStatus.Text = "Status";
            // 
            // lblInteractionsStatus
            // 
            this.lblInteractionsStatus.BackColor = System.Drawing.SystemColors.Control;
            this.lblInteractionsStatus.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblInteractionsStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInteractionsStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblInteractionsStatus.Location = new System.Drawing.Point(215, 70);
            this.lblInteractionsStatus.Name = "lblInteractionsStatus";
            this.lblInteractionsStatus.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblInteractionsStatus.Size = new System.Drawing.Size(490, 17);
            this.lblInteractionsStatus.TabIndex = 5;
            this.lblInteractionsStatus.Text = "Status";
            // 
            // txtUnavailablePartWorthValue
            // 
            this.txtUnavailablePartWorthValue.Location = new System.Drawing.Point(535, 329);
            this.txtUnavailablePartWorthValue.MaxLength = 9;
            this.txtUnavailablePartWorthValue.Name = "txtUnavailablePartWorthValue";
            this.txtUnavailablePartWorthValue.Size = new System.Drawing.Size(97, 20);
            this.txtUnavailablePartWorthValue.TabIndex = 3;
            this.txtUnavailablePartWorthValue.Text = "0";
            // 
            // TaskFilter
            // 
            this.TaskFilter.Controls.Add(this.ctlTaskFilter);
            this.TaskFilter.Location = new System.Drawing.Point(4, 22);
            this.TaskFilter.Name = "TaskFilter";
            this.TaskFilter.Size = new System.Drawing.Size(753, 479);
            this.TaskFilter.TabIndex = 2;
            this.TaskFilter.Text = "Task Filter";
            // 
            // ctlTaskFilter
            // 
            this.ctlTaskFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ctlTaskFilter.HelpContextId = null;
            this.ctlTaskFilter.Location = new System.Drawing.Point(3, 3);
            this.ctlTaskFilter.Name = "ctlTaskFilter";
            this.ctlTaskFilter.Size = new System.Drawing.Size(745, 465);
            this.ctlTaskFilter.TabIndex = 0;
            // 
            // HbEstimationSettings
            // 
            this.HbEstimationSettings.Controls.Add(this.fraOttersMethod);
            this.HbEstimationSettings.Controls.Add(this.cmdDefaultHbEstimationSettings);
            this.HbEstimationSettings.Controls.Add(this.fraIterations);
            this.HbEstimationSettings.Location = new System.Drawing.Point(4, 22);
            this.HbEstimationSettings.Name = "HbEstimationSettings";
            this.HbEstimationSettings.Size = new System.Drawing.Size(753, 479);
            this.HbEstimationSettings.TabIndex = 3;
            this.HbEstimationSettings.Text = "Estimation Settings";
            // 
            // fraOttersMethod
            // 
            this.fraOttersMethod.Controls.Add(this.chkOttersMethod);
            this.fraOttersMethod.Controls.Add(this.lblOttersMethod);
            this.fraOttersMethod.Location = new System.Drawing.Point(13, 187);
            this.fraOttersMethod.Name = "fraOttersMethod";
            this.fraOttersMethod.Size = new System.Drawing.Size(425, 49);
            this.fraOttersMethod.TabIndex = 1;
            this.fraOttersMethod.TabStop = false;
            this.fraOttersMethod.Text = "Otter\'s Method";
            // 
            // chkOttersMethod
            // 
            this.chkOttersMethod.BackColor = System.Drawing.SystemColors.Control;
            this.chkOttersMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkOttersMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkOttersMethod.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkOttersMethod.Location = new System.Drawing.Point(304, 16);
            this.chkOttersMethod.Name = "chkOttersMethod";
            this.chkOttersMethod.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkOttersMethod.Size = new System.Drawing.Size(25, 25);
            this.chkOttersMethod.TabIndex = 0;
            this.chkOttersMethod.UseVisualStyleBackColor = false;
            // 
            // lblOttersMethod
            // 
            this.lblOttersMethod.BackColor = System.Drawing.SystemColors.Control;
            this.lblOttersMethod.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblOttersMethod.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblOttersMethod.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOttersMethod.Location = new System.Drawing.Point(16, 20);
            this.lblOttersMethod.Name = "lblOttersMethod";
            this.lblOttersMethod.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblOttersMethod.Size = new System.Drawing.Size(281, 17);
            this.lblOttersMethod.TabIndex = 0;
            this.lblOttersMethod.Text = "Estimate Task-Specific Scale Factors";
            this.lblOttersMethod.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // cmdDefaultHbEstimationSettings
            // 
            this.cmdDefaultHbEstimationSettings.BackColor = System.Drawing.SystemColors.Control;
            this.cmdDefaultHbEstimationSettings.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdDefaultHbEstimationSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdDefaultHbEstimationSettings.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdDefaultHbEstimationSettings.Location = new System.Drawing.Point(13, 251);
            this.cmdDefaultHbEstimationSettings.Name = "cmdDefaultHbEstimationSettings";
            this.cmdDefaultHbEstimationSettings.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdDefaultHbEstimationSettings.Size = new System.Drawing.Size(425, 25);
            this.cmdDefaultHbEstimationSettings.TabIndex = 0;
            this.cmdDefaultHbEstimationSettings.Text = "Restore Defaults";
            this.cmdDefaultHbEstimationSettings.UseVisualStyleBackColor = true;
            this.cmdDefaultHbEstimationSettings.Click += new System.EventHandler(this.cmdDefaultHbEstimationSettings_Click);
            // 
            // fraIterations
            // 
            this.fraIterations.Controls.Add(this.chkSaveRandomDraws);
            this.fraIterations.Controls.Add(this.txtBurnInIters);
            this.fraIterations.Controls.Add(this.txtNumDraws);
            this.fraIterations.Controls.Add(this.txtSkipFactorDraws);
            this.fraIterations.Controls.Add(this.txtSkipFactorLogFile);
            this.fraIterations.Controls.Add(this.lblSkipFactorLogFile);
            this.fraIterations.Controls.Add(this.lblSkipFactorDraws);
            this.fraIterations.Controls.Add(this.lblSaveRandomDraws);
            this.fraIterations.Controls.Add(this.lblBurnInIters);
            this.fraIterations.Controls.Add(this.lblNumDraws);
            this.fraIterations.Location = new System.Drawing.Point(13, 3);
            this.fraIterations.Name = "fraIterations";
            this.fraIterations.Size = new System.Drawing.Size(425, 177);
            this.fraIterations.TabIndex = 0;
            this.fraIterations.TabStop = false;
            this.fraIterations.Text = "Iterations";
            // 
            // chkSaveRandomDraws
            // 
            this.chkSaveRandomDraws.BackColor = System.Drawing.SystemColors.Control;
            this.chkSaveRandomDraws.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkSaveRandomDraws.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkSaveRandomDraws.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkSaveRandomDraws.Location = new System.Drawing.Point(304, 80);
            this.chkSaveRandomDraws.Name = "chkSaveRandomDraws";
            this.chkSaveRandomDraws.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkSaveRandomDraws.Size = new System.Drawing.Size(25, 25);
            this.chkSaveRandomDraws.TabIndex = 2;
            this.chkSaveRandomDraws.UseVisualStyleBackColor = false;
            this.chkSaveRandomDraws.CheckStateChanged += new System.EventHandler(this.chkSaveRandomDraws_CheckStateChanged);
            // 
            // txtBurnInIters
            // 
            this.txtBurnInIters.Location = new System.Drawing.Point(304, 24);
            this.txtBurnInIters.MaxLength = 9;
            this.txtBurnInIters.Name = "txtBurnInIters";
            this.txtBurnInIters.Size = new System.Drawing.Size(73, 20);
            this.txtBurnInIters.TabIndex = 0;
            this.txtBurnInIters.Text = "0";
            // 
            // txtNumDraws
            // 
            this.txtNumDraws.Location = new System.Drawing.Point(304, 56);
            this.txtNumDraws.MaxLength = 9;
            this.txtNumDraws.Name = "txtNumDraws";
            this.txtNumDraws.Size = new System.Drawing.Size(73, 20);
            this.txtNumDraws.TabIndex = 1;
            this.txtNumDraws.Text = "0";
            // 
            // txtSkipFactorDraws
            // 
            this.txtSkipFactorDraws.Location = new System.Drawing.Point(304, 112);
            this.txtSkipFactorDraws.MaxLength = 9;
            this.txtSkipFactorDraws.Name = "txtSkipFactorDraws";
            this.txtSkipFactorDraws.Size = new System.Drawing.Size(73, 20);
            this.txtSkipFactorDraws.TabIndex = 3;
            this.txtSkipFactorDraws.Text = "0";
            // 
            // txtSkipFactorLogFile
            // 
            this.txtSkipFactorLogFile.Location = new System.Drawing.Point(304, 144);
            this.txtSkipFactorLogFile.MaxLength = 9;
            this.txtSkipFactorLogFile.Name = "txtSkipFactorLogFile";
            this.txtSkipFactorLogFile.Size = new System.Drawing.Size(73, 20);
            this.txtSkipFactorLogFile.TabIndex = 4;
            this.txtSkipFactorLogFile.Text = "0";
            // 
            // lblSkipFactorLogFile
            // 
            this.lblSkipFactorLogFile.BackColor = System.Drawing.SystemColors.Control;
            this.lblSkipFactorLogFile.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSkipFactorLogFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSkipFactorLogFile.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSkipFactorLogFile.Location = new System.Drawing.Point(104, 147);
            this.lblSkipFactorLogFile.Name = "lblSkipFactorLogFile";
            this.lblSkipFactorLogFile.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSkipFactorLogFile.Size = new System.Drawing.Size(193, 19);
            this.lblSkipFactorLogFile.TabIndex = 8;
            this.lblSkipFactorLogFile.Text = "Skip Factor for Printing in Log File";
            this.lblSkipFactorLogFile.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSkipFactorDraws
            // 
            this.lblSkipFactorDraws.BackColor = System.Drawing.SystemColors.Control;
            this.lblSkipFactorDraws.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSkipFactorDraws.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSkipFactorDraws.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSkipFactorDraws.Location = new System.Drawing.Point(24, 115);
            this.lblSkipFactorDraws.Name = "lblSkipFactorDraws";
            this.lblSkipFactorDraws.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSkipFactorDraws.Size = new System.Drawing.Size(273, 19);
            this.lblSkipFactorDraws.TabIndex = 6;
            this.lblSkipFactorDraws.Text = "Skip Factor for Using Draws (if Saving Random Draws)";
            this.lblSkipFactorDraws.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblSaveRandomDraws
            // 
            this.lblSaveRandomDraws.BackColor = System.Drawing.SystemColors.Control;
            this.lblSaveRandomDraws.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSaveRandomDraws.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSaveRandomDraws.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSaveRandomDraws.Location = new System.Drawing.Point(160, 84);
            this.lblSaveRandomDraws.Name = "lblSaveRandomDraws";
            this.lblSaveRandomDraws.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSaveRandomDraws.Size = new System.Drawing.Size(137, 17);
            this.lblSaveRandomDraws.TabIndex = 4;
            this.lblSaveRandomDraws.Text = "Save Random Draws";
            this.lblSaveRandomDraws.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblBurnInIters
            // 
            this.lblBurnInIters.BackColor = System.Drawing.SystemColors.Control;
            this.lblBurnInIters.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblBurnInIters.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBurnInIters.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblBurnInIters.Location = new System.Drawing.Point(88, 26);
            this.lblBurnInIters.Name = "lblBurnInIters";
            this.lblBurnInIters.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblBurnInIters.Size = new System.Drawing.Size(209, 19);
            this.lblBurnInIters.TabIndex = 0;
            this.lblBurnInIters.Text = "Number of Iterations before Using Results";
            this.lblBurnInIters.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblNumDraws
            // 
            this.lblNumDraws.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumDraws.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumDraws.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNumDraws.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumDraws.Location = new System.Drawing.Point(48, 57);
            this.lblNumDraws.Name = "lblNumDraws";
            this.lblNumDraws.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumDraws.Size = new System.Drawing.Size(249, 19);
            this.lblNumDraws.TabIndex = 2;
            this.lblNumDraws.Text = "Number of Draws to be Used for Each Respondent";
            this.lblNumDraws.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // AdvHbEstimationSettings
            // 
            this.AdvHbEstimationSettings.Controls.Add(this.cmdDefaultAdvHbEstimationSettings);
            this.AdvHbEstimationSettings.Controls.Add(this.fraGraph);
            this.AdvHbEstimationSettings.Controls.Add(this.lblPriorVariance);
            this.AdvHbEstimationSettings.Controls.Add(this.lblRandomStartingSeed);
            this.AdvHbEstimationSettings.Controls.Add(this.lblPriorDegreesOfFreedom);
            this.AdvHbEstimationSettings.Controls.Add(this.txtPriorDegreesOfFreedom);
            this.AdvHbEstimationSettings.Controls.Add(this.txtPriorVariance);
            this.AdvHbEstimationSettings.Controls.Add(this.txtRandomStartingSeed);
            this.AdvHbEstimationSettings.Location = new System.Drawing.Point(4, 22);
            this.AdvHbEstimationSettings.Name = "AdvHbEstimationSettings";
            this.AdvHbEstimationSettings.Size = new System.Drawing.Size(753, 479);
            this.AdvHbEstimationSettings.TabIndex = 4;
            this.AdvHbEstimationSettings.Text = "Advanced Estimation Settings";
            // 
            // txtPriorDegreesOfFreedom
            // 
            this.txtPriorDegreesOfFreedom.Location = new System.Drawing.Point(251, 13);
            this.txtPriorDegreesOfFreedom.MaxLength = 9;
            this.txtPriorDegreesOfFreedom.Name = "txtPriorDegreesOfFreedom";
            this.txtPriorDegreesOfFreedom.Size = new System.Drawing.Size(73, 20);
            this.txtPriorDegreesOfFreedom.TabIndex = 0;
            this.txtPriorDegreesOfFreedom.Text = "0";
            // 
            // txtPriorVariance
            // 
            this.txtPriorVariance.AllowDecimal = true;
            this.txtPriorVariance.Location = new System.Drawing.Point(251, 45);
            this.txtPriorVariance.MaxLength = 9;
            this.txtPriorVariance.Name = "txtPriorVariance";
            this.txtPriorVariance.Size = new System.Drawing.Size(73, 20);
            this.txtPriorVariance.TabIndex = 1;
            this.txtPriorVariance.Text = "0";
            // 
            // txtRandomStartingSeed
            // 
            this.txtRandomStartingSeed.Location = new System.Drawing.Point(251, 77);
            this.txtRandomStartingSeed.MaxLength = 9;
            this.txtRandomStartingSeed.Name = "txtRandomStartingSeed";
            this.txtRandomStartingSeed.Size = new System.Drawing.Size(73, 20);
            this.txtRandomStartingSeed.TabIndex = 2;
            this.txtRandomStartingSeed.Text = "0";
            // 
            // MonoRegEstimationSettings
            // 
            this.MonoRegEstimationSettings.Controls.Add(this.fraFitCriterion);
            this.MonoRegEstimationSettings.Controls.Add(this.fraMonoRegMissingLevels);
            this.MonoRegEstimationSettings.Controls.Add(this.cmdDefaultMonoRegEstSettings);
            this.MonoRegEstimationSettings.Location = new System.Drawing.Point(4, 22);
            this.MonoRegEstimationSettings.Name = "MonoRegEstimationSettings";
            this.MonoRegEstimationSettings.Padding = new System.Windows.Forms.Padding(3);
            this.MonoRegEstimationSettings.Size = new System.Drawing.Size(753, 479);
            this.MonoRegEstimationSettings.TabIndex = 5;
            this.MonoRegEstimationSettings.Text = "Estimation Settings";
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridViewTextBoxColumn1.HeaderText = "Level";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn1.Width = 325;
            // 
            // dataGridViewTextBoxColumn2
            // 
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            this.dataGridViewTextBoxColumn2.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridViewTextBoxColumn2.Frozen = true;
            this.dataGridViewTextBoxColumn2.HeaderText = "Attribute";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.dataGridViewTextBoxColumn2.Width = 170;
            // 
            // dataGridViewComboBoxColumn1
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dataGridViewComboBoxColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridViewComboBoxColumn1.HeaderText = "Coding";
            this.dataGridViewComboBoxColumn1.Items.AddRange(new object[] {
            "Part-worth",
            "Linear",
            "Excluded"});
            this.dataGridViewComboBoxColumn1.Name = "dataGridViewComboBoxColumn1";
            this.dataGridViewComboBoxColumn1.Width = 150;
            // 
            // dlgAcbcAnaSettings
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(776, 553);
            this.ControlBox = false;
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.tabSettings);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "dlgAcbcAnaSettings";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Calculate ACBC Utilities - HB Settings";
            this.Load += new System.EventHandler(this.dlgAcbcAnaSettings_Load);
            this.HelpRequested += new HelpEventHandler(HelpRequestEventHandler);
            this.fraGraph.ResumeLayout(false);
            this.fraFitCriterion.ResumeLayout(false);
            this.fraMonoRegMissingLevels.ResumeLayout(false);
            this.fraMonoRegMissingLevels.PerformLayout();
            this.tabSettings.ResumeLayout(false);
            this.General.ResumeLayout(false);
            this.fraRespsToInclude.ResumeLayout(false);
            this.fraRespNumbering.ResumeLayout(false);
            this.fraRespNumbering.PerformLayout();
            this.AttributeInformation.ResumeLayout(false);
            this.AttributeInformation.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fpLevInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpLevInfo_Sheet1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpAttInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.fpAttInfo_Sheet1)).EndInit();
            this.fraOtherAttSettings.ResumeLayout(false);
            this.TaskFilter.ResumeLayout(false);
            this.HbEstimationSettings.ResumeLayout(false);
            this.fraOttersMethod.ResumeLayout(false);
            this.fraIterations.ResumeLayout(false);
            this.fraIterations.PerformLayout();
            this.AdvHbEstimationSettings.ResumeLayout(false);
            this.AdvHbEstimationSettings.PerformLayout();
            this.MonoRegEstimationSettings.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#region IAnalysisSettingsUI Members

		System.Windows.Forms.DialogResult BRASATEC.ZaldeVia.IAnalysisSettingsUI.DialogResult{
			get { return this.DialogResult; }
		}

		System.Windows.Forms.DialogResult BRASATEC.ZaldeVia.IAnalysisSettingsUI.ShowDialog() {
			return this.ShowDialog();
		}

		System.Windows.Forms.DialogResult BRASATEC.ZaldeVia.IAnalysisSettingsUI.ShowDialog(System.Windows.Forms.IWin32Window owner) {
			return this.ShowDialog(owner);
		}
		#endregion

        #region Other Methods and Constructors

		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.ToolTip ToolTipMain;
		private System.Windows.Forms.TabPage General;
		private System.Windows.Forms.TabPage AttributeInformation;
		private System.Windows.Forms.TabPage TaskFilter;
		private System.Windows.Forms.TabPage HbEstimationSettings;
		private System.Windows.Forms.TabPage AdvHbEstimationSettings;
		private System.Windows.Forms.GroupBox fraRespNumbering;
		private System.Windows.Forms.RadioButton optInternal;
		private System.Windows.Forms.RadioButton optSequential;
		private System.Windows.Forms.RadioButton optOther;
		private System.Windows.Forms.ComboBox cboQuestions;
		private System.Windows.Forms.ComboBox cboMissingLevels;
		private System.Windows.Forms.Label lblMonoRegMissingLevels;
		private System.Windows.Forms.Label lblMonoRegUnavailablePartWorthValue;
		private System.Windows.Forms.Label lblUnavailablePartWorthValue;
		private System.Windows.Forms.Label lblMissingLevels;
		private System.Windows.Forms.Label lblAttInfo;
		private System.Windows.Forms.Label lblLevelInfo;
		private System.Windows.Forms.Label lblSharedSetting;
		private System.Windows.Forms.GroupBox fraOtherAttSettings;
		private System.Windows.Forms.CheckBox chkUseConstraints;
		private System.Windows.Forms.Button cmdEditConstraints;
		private System.Windows.Forms.CheckBox chkUseInteractions;
		private System.Windows.Forms.Button cmdEditInteractions;
		private System.Windows.Forms.Label lblConstraintsStatus;
		private System.Windows.Forms.Label lblInteractionsStatus;
		private System.Windows.Forms.GroupBox fraOttersMethod;
		private System.Windows.Forms.CheckBox chkOttersMethod;
		private System.Windows.Forms.Label lblOttersMethod;
		private System.Windows.Forms.Button cmdDefaultHbEstimationSettings;
		private System.Windows.Forms.GroupBox fraIterations;
		private System.Windows.Forms.CheckBox chkSaveRandomDraws;
		private System.Windows.Forms.Label lblSkipFactorLogFile;
		private System.Windows.Forms.Label lblSkipFactorDraws;
		private System.Windows.Forms.Label lblSaveRandomDraws;
		private System.Windows.Forms.Label lblBurnInIters;
		private System.Windows.Forms.Label lblNumDraws;
		private System.Windows.Forms.Button cmdDefaultAdvHbEstimationSettings;
		private System.Windows.Forms.RadioButton optGraphPopExpMovingAvg;
		private System.Windows.Forms.RadioButton optGraphPopAvg;
		private System.Windows.Forms.GroupBox fraGraph;
		private System.Windows.Forms.Label lblPriorDegreesOfFreedom;
		private System.Windows.Forms.Label lblRandomStartingSeed;
		private System.Windows.Forms.Label lblPriorVariance;
		private System.Windows.Forms.TabPage MonoRegEstimationSettings;
		private System.Windows.Forms.TabControl tabSettings;
		private System.Windows.Forms.RadioButton optLinearTheta;
		private System.Windows.Forms.RadioButton optQuadraticTheta;
		private System.Windows.Forms.GroupBox fraFitCriterion;
		private System.Windows.Forms.ComboBox cboMonoRegMissingLevels;
		private System.Windows.Forms.Label lblExtrapolationPercentage;
		private System.Windows.Forms.GroupBox fraMonoRegMissingLevels;
		private System.Windows.Forms.Button cmdDefaultMonoRegEstSettings;
		private System.Windows.Forms.DataGridViewComboBoxColumn dataGridViewComboBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
		private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
		private System.Windows.Forms.GroupBox fraRespsToInclude;
		private System.Windows.Forms.Button cmdRespondentFilter;
		private System.Windows.Forms.Label lblRespondentFilterStatus;
		private NumericTextBox txtExtrapolationPercentage;
		private NumericTextBox txtMonoRegUnavailablePartWorthValue;
		private NumericTextBox txtUnavailablePartWorthValue;
		private NumericTextBox txtBurnInIters;
		private NumericTextBox txtNumDraws;
		private NumericTextBox txtSkipFactorDraws;
		private NumericTextBox txtSkipFactorLogFile;
		private NumericTextBox txtPriorDegreesOfFreedom;
		private NumericTextBox txtPriorVariance;
		private NumericTextBox txtRandomStartingSeed;
		private FpSpread fpLevInfo;
		private SheetView fpLevInfo_Sheet1;
		private FpSpread fpAttInfo;
		private SheetView fpAttInfo_Sheet1;
		private brasatecCheckTreeView ctlTaskFilter;
		#endregion



	}
}
