/*
 * Runs a modal settings dialog for preparing ACBC choice data files. On load it reads an ACBC
 * exercise and its analysis object and fills four areas: the respondent numbering options, the
 * task filter tree, the price rescale box and the missing levels grid. On OK it validates the
 * input and writes the choices back into the same analysis object. DiscoverAttributes builds
 * parallel per-attribute lists that every later step indexes into, so it runs first. Exercise and
 * ExerciseAna must be set before the dialog is shown, because Load reads both. Cancel leaves the
 * analysis object unchanged, since only cmdOK_Click calls Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;
using BRASATEC.Analysis.ACBC;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Implements IAnalysisSettingsUI so that callers can configure and show the dialog through the
	/// interface; the explicit members at the end forward to the Form versions.
	/// </summary>
	public class dlgAcbcChoSettings : Form, IAnalysisSettingsUI
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip ToolTipMain;
		private System.Windows.Forms.Button cmdHelp;
		private System.Windows.Forms.Button cmdOK;
		private System.Windows.Forms.Button cmdCancel;
		private brasatecCheckTreeView ctlTaskFilter;
		private System.Windows.Forms.GroupBox fraTaskFilter;
		private System.Windows.Forms.ComboBox cboQuestions;
		private System.Windows.Forms.RadioButton optOther;
		private System.Windows.Forms.RadioButton optSequential;
		private System.Windows.Forms.RadioButton optInternal;
		private System.Windows.Forms.Label lblNumericOnlyNote;
		private System.Windows.Forms.GroupBox fraRespNumbering;
		private System.Windows.Forms.RadioButton optIncompletesOnly;
		private System.Windows.Forms.RadioButton optCompletesOnly;
		private System.Windows.Forms.RadioButton optAllRespondents;
		private System.Windows.Forms.GroupBox fraFilterOptions;
		private System.Windows.Forms.Label lblSummedPriceRescale;
		private NumericTextBox ctlSummedPriceRescale;
		private System.Windows.Forms.GroupBox fraSummedPriceRescale;
		private System.Windows.Forms.Label lblMissingLevelsNA;
		private System.Windows.Forms.DataGridView dgvMissingLevels;
		private System.Windows.Forms.GroupBox fraMisingLevels;
		/// <summary>
		/// Holds the analysis settings that Load copies into the controls and Save edits in place,
		/// so the caller sees the changes through its own reference after OK.
		/// </summary>
		private CAcbcExerciseAna m_oExerciseAna;
		/// <summary>
		/// Provides the attribute list manager that DiscoverAttributes walks to find attributes and
		/// their level lists.
		/// </summary>
		private CAcbcExercise m_oExercise;
		/// <summary>
		/// Set to true at position k when attribute k has a constructed level list; it decides
		/// which attributes get a row in the missing levels grid.
		/// </summary>
		private CBooleanArray m_oMissingLevels;
		/// <summary>
		/// Holds the parent list index of each attribute, parallel to m_oAttNames. ByoExcludedAtts
		/// and the missing levels entries are keyed by this index, not by position k.
		/// </summary>
		private CLongArray m_oAttNameListIdx;
		private List<string> m_oAttNames;
		/// <summary>
		/// Holds the position in m_oAttNames of the summed price attribute, or -1. That attribute
		/// gets no BYO child node and no level list lookup.
		/// </summary>
		private int m_lSummedPricingAttNameIdx = -1;
		
		public dlgAcbcChoSettings()
		{
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool Disposing)
		{
			// Owned components are released only on an explicit Dispose call, not on the finalizer
			// path.
			if (Disposing)
			{
				if (!(components == null))
				{
					components.Dispose();
				}
			}
			base.Dispose(Disposing);
		}
		
		//Required by the Windows Form Designer
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(dlgAcbcChoSettings));
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmdHelp = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.fraTaskFilter = new System.Windows.Forms.GroupBox();
            this.ctlTaskFilter = new brasatecCheckTreeView();
            this.fraRespNumbering = new System.Windows.Forms.GroupBox();
            this.cboQuestions = new System.Windows.Forms.ComboBox();
            this.optOther = new System.Windows.Forms.RadioButton();
            this.optSequential = new System.Windows.Forms.RadioButton();
            this.optInternal = new System.Windows.Forms.RadioButton();
            this.lblNumericOnlyNote = new System.Windows.Forms.Label();
            this.fraFilterOptions = new System.Windows.Forms.GroupBox();
            this.optIncompletesOnly = new System.Windows.Forms.RadioButton();
            this.optCompletesOnly = new System.Windows.Forms.RadioButton();
            this.optAllRespondents = new System.Windows.Forms.RadioButton();
            this.lblSummedPriceRescale = new System.Windows.Forms.Label();
            this.ctlSummedPriceRescale = new NumericTextBox();
            this.fraSummedPriceRescale = new System.Windows.Forms.GroupBox();
            this.lblMissingLevelsNA = new System.Windows.Forms.Label();
            this.dgvMissingLevels = new System.Windows.Forms.DataGridView();
            this.fraMisingLevels = new System.Windows.Forms.GroupBox();
            this.fraTaskFilter.SuspendLayout();
            this.fraRespNumbering.SuspendLayout();
            this.fraFilterOptions.SuspendLayout();
            this.fraSummedPriceRescale.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvMissingLevels)).BeginInit();
            this.fraMisingLevels.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmdHelp
            // 
            this.cmdHelp.BackColor = System.Drawing.SystemColors.Control;
            this.cmdHelp.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdHelp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cmdHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdHelp.Image = ((System.Drawing.Image)(resources.GetObject("cmdHelp.Image")));
            this.cmdHelp.Location = new System.Drawing.Point(8, 520);
            this.cmdHelp.Name = "cmdHelp";
            this.cmdHelp.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdHelp.Size = new System.Drawing.Size(25, 25);
            this.cmdHelp.TabIndex = 5;
            this.cmdHelp.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.ToolTipMain.SetToolTip(this.cmdHelp, "Help");
            this.cmdHelp.UseVisualStyleBackColor = true;
            this.cmdHelp.Click += new System.EventHandler(this.cmdHelp_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(464, 520);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(89, 25);
            this.cmdOK.TabIndex = 6;
            this.cmdOK.Text = "&OK";
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(560, 520);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(89, 25);
            this.cmdCancel.TabIndex = 7;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // fraTaskFilter
            // 
            this.fraTaskFilter.Controls.Add(this.ctlTaskFilter);
            this.fraTaskFilter.Location = new System.Drawing.Point(288, 8);
            this.fraTaskFilter.Name = "fraTaskFilter";
            this.fraTaskFilter.Size = new System.Drawing.Size(361, 329);
            this.fraTaskFilter.TabIndex = 3;
            this.fraTaskFilter.TabStop = false;
            this.fraTaskFilter.Text = "Task Filter";
            // 
            // ctlTaskFilter
            // 
            this.ctlTaskFilter.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.ctlTaskFilter.HelpContextId = null;
            this.ctlTaskFilter.Location = new System.Drawing.Point(8, 16);
            this.ctlTaskFilter.Name = "ctlTaskFilter";
            this.ctlTaskFilter.Size = new System.Drawing.Size(345, 305);
            this.ctlTaskFilter.TabIndex = 0;
            // 
            // fraRespNumbering
            // 
            this.fraRespNumbering.Controls.Add(this.cboQuestions);
            this.fraRespNumbering.Controls.Add(this.optOther);
            this.fraRespNumbering.Controls.Add(this.optSequential);
            this.fraRespNumbering.Controls.Add(this.optInternal);
            this.fraRespNumbering.Controls.Add(this.lblNumericOnlyNote);
            this.fraRespNumbering.Location = new System.Drawing.Point(8, 8);
            this.fraRespNumbering.Name = "fraRespNumbering";
            this.fraRespNumbering.Size = new System.Drawing.Size(265, 137);
            this.fraRespNumbering.TabIndex = 0;
            this.fraRespNumbering.TabStop = false;
            this.fraRespNumbering.Text = "Respondent Numbering";
            // 
            // cboQuestions
            // 
            this.cboQuestions.BackColor = System.Drawing.SystemColors.Window;
            this.cboQuestions.Cursor = System.Windows.Forms.Cursors.Default;
            this.cboQuestions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboQuestions.Enabled = false;
            this.cboQuestions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.cboQuestions.ForeColor = System.Drawing.SystemColors.WindowText;
            this.cboQuestions.Location = new System.Drawing.Point(80, 86);
            this.cboQuestions.Name = "cboQuestions";
            this.cboQuestions.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cboQuestions.Size = new System.Drawing.Size(153, 21);
            this.cboQuestions.TabIndex = 3;
            // 
            // optOther
            // 
            this.optOther.BackColor = System.Drawing.SystemColors.Control;
            this.optOther.Cursor = System.Windows.Forms.Cursors.Default;
            this.optOther.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optOther.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optOther.Location = new System.Drawing.Point(24, 88);
            this.optOther.Name = "optOther";
            this.optOther.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optOther.Size = new System.Drawing.Size(55, 17);
            this.optOther.TabIndex = 2;
            this.optOther.TabStop = true;
            this.optOther.Text = "Other";
            this.optOther.UseVisualStyleBackColor = false;
            this.optOther.CheckedChanged += new System.EventHandler(this.optOther_CheckedChanged);
            // 
            // optSequential
            // 
            this.optSequential.BackColor = System.Drawing.SystemColors.Control;
            this.optSequential.Cursor = System.Windows.Forms.Cursors.Default;
            this.optSequential.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optSequential.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optSequential.Location = new System.Drawing.Point(24, 56);
            this.optSequential.Name = "optSequential";
            this.optSequential.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optSequential.Size = new System.Drawing.Size(209, 17);
            this.optSequential.TabIndex = 1;
            this.optSequential.TabStop = true;
            this.optSequential.Text = "Sequentially Assigned Numbers";
            this.optSequential.UseVisualStyleBackColor = false;
            this.optSequential.CheckedChanged += new System.EventHandler(this.optSequential_CheckedChanged);
            // 
            // optInternal
            // 
            this.optInternal.BackColor = System.Drawing.SystemColors.Control;
            this.optInternal.Cursor = System.Windows.Forms.Cursors.Default;
            this.optInternal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optInternal.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optInternal.Location = new System.Drawing.Point(24, 24);
            this.optInternal.Name = "optInternal";
            this.optInternal.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optInternal.Size = new System.Drawing.Size(209, 17);
            this.optInternal.TabIndex = 0;
            this.optInternal.TabStop = true;
            this.optInternal.Text = "Internal Interview Numbers";
            this.optInternal.UseVisualStyleBackColor = false;
            this.optInternal.CheckedChanged += new System.EventHandler(this.optInternal_CheckedChanged);
            // 
            // lblNumericOnlyNote
            // 
            this.lblNumericOnlyNote.BackColor = System.Drawing.SystemColors.Control;
            this.lblNumericOnlyNote.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblNumericOnlyNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblNumericOnlyNote.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblNumericOnlyNote.Location = new System.Drawing.Point(42, 112);
            this.lblNumericOnlyNote.Name = "lblNumericOnlyNote";
            this.lblNumericOnlyNote.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblNumericOnlyNote.Size = new System.Drawing.Size(177, 17);
            this.lblNumericOnlyNote.TabIndex = 4;
            this.lblNumericOnlyNote.Text = "(Only numeric Responses will work)";
            // 
            // fraFilterOptions
            // 
            this.fraFilterOptions.Controls.Add(this.optIncompletesOnly);
            this.fraFilterOptions.Controls.Add(this.optCompletesOnly);
            this.fraFilterOptions.Controls.Add(this.optAllRespondents);
            this.fraFilterOptions.Location = new System.Drawing.Point(8, 152);
            this.fraFilterOptions.Name = "fraFilterOptions";
            this.fraFilterOptions.Size = new System.Drawing.Size(265, 121);
            this.fraFilterOptions.TabIndex = 1;
            this.fraFilterOptions.TabStop = false;
            this.fraFilterOptions.Text = "Respondents to Include";
            // 
            // optIncompletesOnly
            // 
            this.optIncompletesOnly.BackColor = System.Drawing.SystemColors.Control;
            this.optIncompletesOnly.Cursor = System.Windows.Forms.Cursors.Default;
            this.optIncompletesOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optIncompletesOnly.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optIncompletesOnly.Location = new System.Drawing.Point(24, 88);
            this.optIncompletesOnly.Name = "optIncompletesOnly";
            this.optIncompletesOnly.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optIncompletesOnly.Size = new System.Drawing.Size(209, 17);
            this.optIncompletesOnly.TabIndex = 2;
            this.optIncompletesOnly.TabStop = true;
            this.optIncompletesOnly.Text = "Disqualified and Incompletes Only";
            this.optIncompletesOnly.UseVisualStyleBackColor = false;
            // 
            // optCompletesOnly
            // 
            this.optCompletesOnly.BackColor = System.Drawing.SystemColors.Control;
            this.optCompletesOnly.Cursor = System.Windows.Forms.Cursors.Default;
            this.optCompletesOnly.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optCompletesOnly.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optCompletesOnly.Location = new System.Drawing.Point(24, 56);
            this.optCompletesOnly.Name = "optCompletesOnly";
            this.optCompletesOnly.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optCompletesOnly.Size = new System.Drawing.Size(209, 17);
            this.optCompletesOnly.TabIndex = 1;
            this.optCompletesOnly.TabStop = true;
            this.optCompletesOnly.Text = "Qualified / Completes Only";
            this.optCompletesOnly.UseVisualStyleBackColor = false;
            // 
            // optAllRespondents
            // 
            this.optAllRespondents.BackColor = System.Drawing.SystemColors.Control;
            this.optAllRespondents.Cursor = System.Windows.Forms.Cursors.Default;
            this.optAllRespondents.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.optAllRespondents.ForeColor = System.Drawing.SystemColors.ControlText;
            this.optAllRespondents.Location = new System.Drawing.Point(24, 24);
            this.optAllRespondents.Name = "optAllRespondents";
            this.optAllRespondents.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.optAllRespondents.Size = new System.Drawing.Size(209, 17);
            this.optAllRespondents.TabIndex = 0;
            this.optAllRespondents.TabStop = true;
            this.optAllRespondents.Text = "All Respondents";
            this.optAllRespondents.UseVisualStyleBackColor = false;
            // 
            // lblSummedPriceRescale
            // 
            this.lblSummedPriceRescale.BackColor = System.Drawing.SystemColors.Control;
            this.lblSummedPriceRescale.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblSummedPriceRescale.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblSummedPriceRescale.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblSummedPriceRescale.Location = new System.Drawing.Point(8, 24);
            this.lblSummedPriceRescale.Name = "lblSummedPriceRescale";
            this.lblSummedPriceRescale.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblSummedPriceRescale.Size = new System.Drawing.Size(153, 17);
            this.lblSummedPriceRescale.TabIndex = 0;
            this.lblSummedPriceRescale.Text = "Rescale Price By A Factor Of";
            this.lblSummedPriceRescale.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // ctlSummedPriceRescale
            // 
            this.ctlSummedPriceRescale.Location = new System.Drawing.Point(168, 22);
            this.ctlSummedPriceRescale.Name = "ctlSummedPriceRescale";
            this.ctlSummedPriceRescale.Size = new System.Drawing.Size(81, 20);
            this.ctlSummedPriceRescale.TabIndex = 1;
            this.ctlSummedPriceRescale.TextAsDouble = 0;
            // 
            // fraSummedPriceRescale
            // 
            this.fraSummedPriceRescale.Controls.Add(this.ctlSummedPriceRescale);
            this.fraSummedPriceRescale.Controls.Add(this.lblSummedPriceRescale);
            this.fraSummedPriceRescale.Location = new System.Drawing.Point(8, 280);
            this.fraSummedPriceRescale.Name = "fraSummedPriceRescale";
            this.fraSummedPriceRescale.Size = new System.Drawing.Size(265, 57);
            this.fraSummedPriceRescale.TabIndex = 2;
            this.fraSummedPriceRescale.TabStop = false;
            this.fraSummedPriceRescale.Text = "Price Rescale (Summed Pricing Only)";
            // 
            // lblMissingLevelsNA
            // 
            this.lblMissingLevelsNA.BackColor = System.Drawing.SystemColors.Control;
            this.lblMissingLevelsNA.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMissingLevelsNA.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lblMissingLevelsNA.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMissingLevelsNA.Location = new System.Drawing.Point(8, 16);
            this.lblMissingLevelsNA.Name = "lblMissingLevelsNA";
            this.lblMissingLevelsNA.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMissingLevelsNA.Size = new System.Drawing.Size(617, 25);
            this.lblMissingLevelsNA.TabIndex = 1;
            this.lblMissingLevelsNA.Text = "These settings are only available when an attribute uses a constructed list for i" +
    "ts level list.";
            // 
            // dgvMissingLevels
            // 
            this.dgvMissingLevels.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvMissingLevels.Location = new System.Drawing.Point(6, 16);
            this.dgvMissingLevels.Name = "dgvMissingLevels";
            this.dgvMissingLevels.Size = new System.Drawing.Size(627, 135);
            this.dgvMissingLevels.TabIndex = 0;
            // 
            // fraMisingLevels
            // 
            this.fraMisingLevels.Controls.Add(this.dgvMissingLevels);
            this.fraMisingLevels.Controls.Add(this.lblMissingLevelsNA);
            this.fraMisingLevels.Location = new System.Drawing.Point(8, 344);
            this.fraMisingLevels.Name = "fraMisingLevels";
            this.fraMisingLevels.Size = new System.Drawing.Size(641, 161);
            this.fraMisingLevels.TabIndex = 4;
            this.fraMisingLevels.TabStop = false;
            this.fraMisingLevels.Text = "Missing Levels";
            // 
            // dlgAcbcChoSettings
            // 
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(657, 553);
            this.ControlBox = false;
            this.Controls.Add(this.fraMisingLevels);
            this.Controls.Add(this.cmdHelp);
            this.Controls.Add(this.fraSummedPriceRescale);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.fraTaskFilter);
            this.Controls.Add(this.fraRespNumbering);
            this.Controls.Add(this.fraFilterOptions);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "dlgAcbcChoSettings";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Prepare ACBC Data Files (*.cho and *.att) Settings";
            this.Load += new System.EventHandler(this.dlgAcbcChoSettings_Load);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.dlgAcbcChoSettings_HelpRequested);
            this.fraTaskFilter.ResumeLayout(false);
            this.fraRespNumbering.ResumeLayout(false);
            this.fraFilterOptions.ResumeLayout(false);
            this.fraSummedPriceRescale.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvMissingLevels)).EndInit();
            this.fraMisingLevels.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#region IAnalysisSettingsUI Members

		/// <summary>
		/// This property is write-only because the dialog never returns the exercise; it only reads
		/// its attribute list manager.
		/// </summary>
		public IExercise Exercise
		{
			set
			{
				// A non-ACBC exercise throws InvalidCastException here.
				m_oExercise = (CAcbcExercise)value;
			}
		}

		/// <summary>
		/// The setter casts to the ACBC type, so a non-ACBC analysis object throws
		/// InvalidCastException.
		/// </summary>
		public IExerciseAna ExerciseAna
		{
			get
			{
				return m_oExerciseAna;
			}
			set
			{
				m_oExerciseAna = (CAcbcExerciseAna)value;
			}
		}

		public CFilterManager FilterManager
		{
			get; set;
		}

		/// <summary>
		/// Load overwrites any value set before the dialog is shown.
		/// </summary>
		public string HelpContextId
		{
			get; set;
		}

		#endregion

		private void cmdHelp_Click(System.Object sender, System.EventArgs e)
		{
			// Uses the topic id that Load assigned.
			Program.ShowHelpTopic(this, HelpContextId);
		}
		
		private void cmdOK_Click(System.Object sender, System.EventArgs e)
		{
			// If verification fails, DialogResult is not set, so the dialog stays open with focus
			// on the bad field.
			if (! Verify())
			{
				return;
			}
			
			Save();
			// Setting DialogResult closes the modal dialog and makes ShowDialog return OK.
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void dlgAcbcChoSettings_Load(System.Object sender, System.EventArgs e)
		{
			HelpContextId = "ExportingACBCDatato_CHOFi";

			ctlSummedPriceRescale.AllowDecimal = true;
			ctlSummedPriceRescale.AllowNegative = false;

			// The attribute lists must be built before the task filter and the grid read them.
			DiscoverAttributes();
		
			// This must run before InitQuestionList, which checks optOther to decide whether to
			// reset.
			RespNumberingToUI();
			InitQuestionList();
			TaskFilterToUI();

			// Shows the stored factor; Verify later requires it to be above zero before Save
			// writes it back.
			ctlSummedPriceRescale.TextAsDouble = m_oExerciseAna.SummedPriceRescale;

			InitializeMissingLevelsGrid();
			PopulateMissingLevelsGrid();

			// The grid covers the explanatory label, so hiding it shows the note when no attribute
			// qualifies.
			if (! m_oMissingLevels.Exists(true))
			{
				dgvMissingLevels.Visible = false;
			}
		}
		
		private void optInternal_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// Unchecking also raises CheckedChanged, so only the newly checked button updates the
			// list.
			if (optInternal.Checked)
			{
				UpdateQuestionListStatus();
			}
		}

		/// <summary>
		/// Uses the same pattern as optInternal_CheckedChanged: only the newly checked button acts.
		/// </summary>
		private void optOther_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optOther.Checked)
			{
				UpdateQuestionListStatus();
			}
		}

		/// <summary>
		/// Uses the same pattern as optInternal_CheckedChanged.
		/// </summary>
		private void optSequential_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (optSequential.Checked)
			{
				UpdateQuestionListStatus();
			}
		}

		private void dlgAcbcChoSettings_HelpRequested(System.Object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			Program.ShowHelpTopic(this, HelpContextId);
			// Marking the event handled stops the default help handling from running as well.
			hlpevent.Handled = true;
		}
			
		/// <summary>
		/// Builds two columns, a read-only attribute name column and a combo column of
		/// EMissingLevels options. PopulateMissingLevelsGrid and SaveMissingLevelsGrid address the
		/// columns by position 0 and 1, so the column order here must stay.
		/// </summary>
		private void InitializeMissingLevelsGrid()
		{
			dgvMissingLevels.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			dgvMissingLevels.AllowUserToAddRows = false;
			dgvMissingLevels.AllowUserToDeleteRows = false;
			dgvMissingLevels.EditMode = DataGridViewEditMode.EditOnEnter;
			dgvMissingLevels.RowHeadersVisible = false;

			DataGridViewTextBoxColumn tbcName = new DataGridViewTextBoxColumn();
			tbcName.CellTemplate = new DataGridViewTextBoxCell();
			tbcName.HeaderText = "Attribute";
			tbcName.ReadOnly = true;
			tbcName.DefaultCellStyle.BackColor = SystemColors.ButtonFace;
			// The name column takes 35% and the choice column 55%. For example, a width of 627
			// gives 219 and 344.
			tbcName.Width = (int)((double)dgvMissingLevels.Width * .35);
			tbcName.SortMode = DataGridViewColumnSortMode.NotSortable;
			dgvMissingLevels.Columns.Add(tbcName);

			DataGridViewIndexableComboBoxColumn gccStyle = new DataGridViewIndexableComboBoxColumn();
			gccStyle.HeaderText = "Missing Levels";
			gccStyle.Width = (int)((double)dgvMissingLevels.Width * .55);
			// With no drop-down button drawn, the cell looks like text until it is entered;
			// EditOnEnter then opens the combo as soon as the cell gets focus.
			gccStyle.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
			DataGridViewIndexableComboBoxCell cell = ((DataGridViewIndexableComboBoxCell)gccStyle.CellTemplate);
			cell.Items.Clear();
			// Each cell value is the option number from EMissingLevels.EnumToOption, and
			// SaveMissingLevelsGrid casts it back to int.
			cell.AddIndexableRange(EMissingLevels.GetOptions());
			dgvMissingLevels.Columns.Add(gccStyle);
		}

		/// <summary>
		/// Adds one row per flagged attribute, in m_oAttNames order. For example, flags [false,
		/// true, true] give row 0 for attribute 1 and row 1 for attribute 2.
		/// </summary>
		private void PopulateMissingLevelsGrid()
		{
			for (int i = 0; i <= m_oAttNames.Count - 1; i++)
			{
				if (m_oMissingLevels[i])
				{
					int attIndex = m_oAttNameListIdx[i];

					// Attributes without a stored analysis entry show the UNDEFINED option.
					EMissingLevels.Enum missingLevels = EMissingLevels.Enum.UNDEFINED;
					CAttListMemberAna attListMemberAna = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIndex);
					if (attListMemberAna != null)
					{
						missingLevels = attListMemberAna.MissingLevels;
					}
						
					// AllowUserToAddRows is false, so there is no trailing new-row placeholder,
					// and RowCount - 1 is the row just added.
					dgvMissingLevels.Rows.Add();
					dgvMissingLevels[0, dgvMissingLevels.RowCount - 1].Value = m_oAttNames[i];
					dgvMissingLevels[1, dgvMissingLevels.RowCount - 1].Value = EMissingLevels.EnumToOption(missingLevels);
				}
			}
		}
		/// <summary>
		/// Writes each row's combo choice back to its attribute's analysis entry. With flags
		/// [false, true, true], i=1 reads row 0 and i=2 reads row 1, because rIdx skips the
		/// unflagged i=0.
		/// </summary>
		private void SaveMissingLevelsGrid()
		{
			int attIndex = 0;
			CAttListMemberAna attListMemberAna = null;
			int rIdx = 0;

			for (int i = 0; i <= m_oAttNames.Count - 1; i++)
			{
				if (m_oMissingLevels[i])
				{
					//These are in the same order as in PopulateMissingLevelsGrid, so even though we just jump straight
					//to the right row rather than looking it up, we still get the correct row.

					attIndex = m_oAttNameListIdx[i];

					attListMemberAna = m_oExerciseAna.AttListAnaManager.AttListMemberAna.GetByAttributeListIndex(attIndex);
					if (attListMemberAna == null)
					{
						// An attribute with no analysis entry yet gets one, so every choice in the
						// grid is stored.
						attListMemberAna = new CAttListMemberAna();
						attListMemberAna.AttributeListIndex = attIndex;
						m_oExerciseAna.AttListAnaManager.AttListMemberAna.Add(attListMemberAna);
					}

					// rIdx advances only for flagged attributes, matching the rows that
					// PopulateMissingLevelsGrid added.
					attListMemberAna.MissingLevels = EMissingLevels.OptionToEnum((int)dgvMissingLevels[1, rIdx].Value);

					rIdx++;
				}
			}
		}


		//Discovers the attributes and adds the attributes and some other information to several dynamic lists.
		private void DiscoverAttributes()
		{
			IList oList = null;
			string sListName = "";

			// Fetches the list manager from the global event manager by its type name, then looks
			// up the parent list under the exercise's attribute list name.
			CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener(typeof(CListManager).Name);
			CPredefinedList oParentList = oListMgr.GetParentListByName(m_oExercise.AttributeListManager.AttributeListName);

			// These three lists run in parallel, with one entry per attribute in parent list
			// order. If the parent list is missing they stay empty, so the grid and the BYO
			// children are empty too.
			m_oAttNames = new List<string>();
			m_oAttNameListIdx = new CLongArray();
			m_oMissingLevels = new CBooleanArray();

			// This stays -1 when there is no summed price attribute. If there are several, the
			// last one wins.
			m_lSummedPricingAttNameIdx = -1;
			if (oParentList != null)
			{
				for (int i = 0; i < oParentList.Count; i++)
				{
					// Entries that are not attributes are skipped, but i still advances. The
					// stored indices can therefore have gaps, for example [0, 2, 3], and that is
					// why m_oAttNameListIdx is kept alongside the names.
					if (m_oExercise.AttributeListManager.IsAttribute(i))
					{
						m_oAttNames.Add(oParentList[i].Label);
						m_oAttNameListIdx.Add(i);
						m_oMissingLevels.Add(false);

						//If it's a summed pricing attribute, there is no associated level list.
						if (m_oExercise.AttributeListManager.Attributes[i].AttributeType == EAttributeType.Enum.SUMMED_PRICE)
						{
							m_lSummedPricingAttNameIdx = (m_oAttNames.Count - 1);
						}
						else
						{
							sListName = m_oExercise.AttributeListManager.Attributes[i].LevelListName;
							// If no level list is found under this name, the flag stays false and
							// the attribute gets no grid row.
							oList = oListMgr.GetListByName(sListName);
							if (oList != null)
							{
								if (oList.ListType == EListType.Enum.CONSTRUCTED)
								{
									// Only attributes whose level list is constructed get a row in
									// the missing levels grid.
									m_oMissingLevels[m_oMissingLevels.Count - 1] = true;
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Fills the combo with every export symbol name and selects the saved RespNumVar by exact,
		/// case-sensitive string equality.
		/// </summary>
		private void InitQuestionList()
		{
			List<string> oExportSymbolNames = GlobalMethods.GetAllExportSymbolNames();
			string sOrigRespNumVar = m_oExerciseAna.RespNumVar;
			int iOrigRespNumVarIdx = oExportSymbolNames.FindIndex(delegate(string x) { return x.Equals(sOrigRespNumVar); });
			
			cboQuestions.Items.AddRange(oExportSymbolNames.ToArray());

			// If the saved variable is gone while Other is chosen, numbering falls back to
			// Internal.
			if (iOrigRespNumVarIdx == -1 && optOther.Checked)
			{
				MessageBox.Show("The 'Other' Respondent Numbering Variable no longer exists.  At one time a variable named '" + sOrigRespNumVar + "' was used.  The Respondent Numbering will be reset to 'Internal Interview Numbers'.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// Checking optInternal raises its CheckedChanged handler, which disables the combo
				// through UpdateQuestionListStatus.
				optInternal.Checked = true;
			}
			
			if (cboQuestions.Items.Count > 0)
			{
				if (iOrigRespNumVarIdx == -1)
				{
					// This selects the first symbol when the saved one is not found.
					cboQuestions.SelectedIndex = 0;
				}
				else
				{
					// The combo items are added in list order, so the index found in the list is
					// also the combo index.
					cboQuestions.SelectedIndex = iOrigRespNumVarIdx;
				}
			}
			else
			{
				// With no export symbols, the Other option cannot be chosen.
				optOther.Enabled = false;
				lblNumericOnlyNote.Enabled = false;
			}        
        }

		/// <summary>
		/// Checking a button raises its CheckedChanged handler, so this also sets the combo's
		/// Enabled state, which the designer leaves false. Choosing Other is therefore the only way
		/// the combo becomes usable on load.
		/// </summary>
		private void RespNumberingToUI()
		{
			switch (m_oExerciseAna.RespNumbering)
			{
				case ERespondentNumbering.Enum.INTERNAL:
				{
					optInternal.Checked = true;
					return;
				}
				case ERespondentNumbering.Enum.OTHER:
				{
					optOther.Checked = true;
					return;
				}
				case ERespondentNumbering.Enum.SEQUENTIAL:
				{
					optSequential.Checked = true;
					return;
				}
				// An unknown value leaves every radio button unchecked. UIToRespNumbering then
				// saves nothing.
				default:
				{
					return;
				}
			}
		}

		/// <summary>
		/// Runs only after Verify succeeds. Each step writes into m_oExerciseAna, and nothing is
		/// written before OK.
		/// </summary>
		private void Save()
		{
			UIToRespNumbering();
			UIToTaskFilter();

			m_oExerciseAna.SummedPriceRescale = ctlSummedPriceRescale.TextAsDouble;

			SaveMissingLevelsGrid();
		}

		/// <summary>
		/// Builds the top-level nodes in a fixed order: BYO, then screener, then tournament. The
		/// BYO node gets one child per attribute except the summed price one, labelled with the
		/// attribute name.
		/// </summary>
		private void TaskFilterToUI()
		{
			CCheckTreeViewNode oNode = null;
			CCheckTreeViewNode oChildNode = null;
			ArrayList oParentNodes = new ArrayList();
			ArrayList oChildNodes = new ArrayList();


			//Second Node - BYO (Next BYO) Section

			oNode = new CCheckTreeViewNode();
			oNode.Name = "BYO";
			oNode.Checked = m_oExerciseAna.IncludeByo;
						
			for (int i = 0; i <= (m_oAttNames.Count - 1); i++)
			{
				if (i != m_lSummedPricingAttNameIdx)
				{
					oChildNode = new CCheckTreeViewNode();
					oChildNode.Name = m_oAttNames[i];
					// ByoExcludedAtts holds parent list indices, so the lookup uses
					// m_oAttNameListIdx[i] rather than i.
					if (m_oExerciseAna.ByoExcludedAtts.Exists(m_oAttNameListIdx[i]))
					{
						oChildNode.Checked = false;
					}
					oChildNodes.Add(oChildNode);
				}
			}

			oNode.Children = oChildNodes;
			oNode.Expanded = true;
			oParentNodes.Add(oNode);
			

			//Third Node - Screener Section

			oNode = new CCheckTreeViewNode();
			oNode.Name = "Screener Section";
			oNode.Checked = m_oExerciseAna.IncludeScreener;
			oParentNodes.Add(oNode);


			//Fourth Node - Choice Task Tournament Section

			oNode = new CCheckTreeViewNode();
			oNode.Name = "Choice Task Tournament Section";
			oNode.Checked = m_oExerciseAna.IncludeTournament;
			oParentNodes.Add(oNode);

			ctlTaskFilter.SetCheckTreeViewNodes(oParentNodes); 
		}

		/// <summary>
		/// Enables the combo only while Other is selected.
		/// </summary>
		private void UpdateQuestionListStatus()
		{
			cboQuestions.Enabled = optOther.Checked;
		}
		
		/// <summary>
		/// The buttons are tested in a fixed order. If none is checked, RespNumbering and
		/// RespNumVar keep their stored values.
		/// </summary>
		private void UIToRespNumbering()
		{
			if (optInternal.Checked)
			{
				m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.INTERNAL;
			}
			else if (optOther.Checked)
			{
				m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.OTHER;
				// RespNumVar is written only for Other, so the other options keep the previously
				// saved variable.
				m_oExerciseAna.RespNumVar = cboQuestions.Text;
			}
			else if (optSequential.Checked)
			{
				m_oExerciseAna.RespNumbering = ERespondentNumbering.Enum.SEQUENTIAL;
			}
		}

		/// <summary>
		/// Reads the tree returned by ctlTaskFilter back into the three include flags and the BYO
		/// exclusion set, by node position.
		/// </summary>
		private void UIToTaskFilter()
		{
			int iSubIdx = 0;
			
			ArrayList oParentNodes = new ArrayList();
			ctlTaskFilter.GetCheckTreeViewNodes(oParentNodes);

			CCheckTreeViewNode oParentNode = null;
			ArrayList oChildNodes = null;
			
			//Level 1 Index Constants
			const int l1RecommenderIdx = 1;
			const int l1ScreenerIdx = 2;
			const int l1TournamentIdx = 3;

			// These indices run one past the order in which TaskFilterToUI adds its nodes (BYO,
			// screener, tournament), and the child nodes below are read from position 1 upward.
			// Any change to that node order must be matched here.
			oParentNode = (CCheckTreeViewNode)oParentNodes[l1RecommenderIdx];
			m_oExerciseAna.IncludeByo = oParentNode.Checked;
			oChildNodes = oParentNode.Children;
			if (oChildNodes != null)
			{
				// The excluded set is rebuilt from scratch only when the BYO node has children.
				// Otherwise the earlier exclusions stay.
				m_oExerciseAna.ByoExcludedAtts.RemoveAll();
				iSubIdx = 0;
				// For example, with three attributes and the summed price at position 1: i=0 reads
				// child 1, i=1 is skipped, and i=2 reads child 2.
				for (int i = 0; i <= (m_oAttNameListIdx.Count - 1); i++)
				{
					// The summed price attribute gets no child node, so iSubIdx counts tree
					// children separately from i. It is incremented before use, so the first child
					// read is at position 1.
					if (i != m_lSummedPricingAttNameIdx)
					{
						iSubIdx++;
						oParentNode = (CCheckTreeViewNode)oChildNodes[iSubIdx];
						if (! oParentNode.Checked)
						{
							// The parent list index is stored here, not the position in
							// m_oAttNames.
							m_oExerciseAna.ByoExcludedAtts.Add(m_oAttNameListIdx[i]);
						}						
					}
				}
			}
			
			oParentNode = (CCheckTreeViewNode)oParentNodes[l1ScreenerIdx];
			m_oExerciseAna.IncludeScreener = oParentNode.Checked;
			
			oParentNode = (CCheckTreeViewNode)oParentNodes[l1TournamentIdx];
			m_oExerciseAna.IncludeTournament = oParentNode.Checked;
		}

		/// <summary>
		/// Stops at the first failed check and moves focus to the rescale box. cmdOK_Click then
		/// returns without saving.
		/// </summary>
		private bool Verify()
		{
			// The rescale factor must lie in (0, 999999999]. Negative input is already blocked in
			// Load.
			if (! ctlSummedPriceRescale.VerifyGreaterThan(lblSummedPriceRescale.Text, 0))
			{
				ctlSummedPriceRescale.Focus();
				return false;
			}
			if (! ctlSummedPriceRescale.VerifyLessThanOrEqual(lblSummedPriceRescale.Text, 999999999))
			{
				ctlSummedPriceRescale.Focus();
				return false;
			}

			return true;
		}

		#region "IAnalysisSettingsUI Explicit Interface Implementation"

		/// <summary>
		/// Gives interface callers read-only access to the Form's DialogResult.
		/// </summary>
		DialogResult IAnalysisSettingsUI.DialogResult
		{
			get
			{
				return this.DialogResult;
			}
		}


		/// <summary>
		/// Forwards to Form.ShowDialog so interface callers get the modal result.
		/// </summary>
		DialogResult IAnalysisSettingsUI.ShowDialog()
		{
			return this.ShowDialog();
		}


		/// <summary>
		/// Forwards to the owner-taking ShowDialog, so the dialog centres on the owner as
		/// StartPosition requests.
		/// </summary>
		DialogResult IAnalysisSettingsUI.ShowDialog(IWin32Window owner)
		{
			return this.ShowDialog(owner);
		}

		#endregion
	}
}
