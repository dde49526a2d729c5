namespace BRASATEC.ZaldeVia
{
    partial class dlgRespondentSpecifySettings
    {
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.ToolTip ToolTipMain;
        public System.Windows.Forms.CheckBox chkRequired;
        public System.Windows.Forms.CheckBox chkMultiLine;
        public NumericTextBox ctlWidth;
        public NumericTextBox ctlHeight;
        public NumericTextBox ctlMaxChars;
        public NumericTextBox ctlMinChars;
        public System.Windows.Forms.Label lblMinChars;
        public System.Windows.Forms.Label lblMaxChars;
        public System.Windows.Forms.Label lblWidth;
        public System.Windows.Forms.Label lblHeight;
        public System.Windows.Forms.GroupBox fraEntrySettings;
        public System.Windows.Forms.Button cmdCancel;
        public System.Windows.Forms.Button cmdOK;
        public System.Windows.Forms.PictureBox imgErrorStringTip;
        public System.Windows.Forms.Label lblErrorString;
        public System.Windows.Forms.GroupBox fraErrorString;
        private System.Windows.Forms.TextBox txtErrorString;

        [System.Diagnostics.DebuggerStepThrough]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ToolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.fraEntrySettings = new System.Windows.Forms.GroupBox();
            this.chkRequired = new System.Windows.Forms.CheckBox();
            this.chkMultiLine = new System.Windows.Forms.CheckBox();
            this.ctlWidth = new NumericTextBox();
            this.ctlHeight = new NumericTextBox();
            this.ctlMaxChars = new NumericTextBox();
            this.ctlMinChars = new NumericTextBox();
            this.lblMinChars = new System.Windows.Forms.Label();
            this.lblMaxChars = new System.Windows.Forms.Label();
            this.lblWidth = new System.Windows.Forms.Label();
            this.lblHeight = new System.Windows.Forms.Label();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.fraErrorString = new System.Windows.Forms.GroupBox();
            this.txtErrorString = new System.Windows.Forms.TextBox();
            this.imgErrorStringTip = new System.Windows.Forms.PictureBox();
            this.lblErrorString = new System.Windows.Forms.Label();
            this.fraEntrySettings.SuspendLayout();
            this.fraErrorString.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgErrorStringTip)).BeginInit();
            this.SuspendLayout();
            //
            // fraEntrySettings
            //
            this.fraEntrySettings.Controls.Add(this.chkRequired);
            this.fraEntrySettings.Controls.Add(this.chkMultiLine);
            this.fraEntrySettings.Controls.Add(this.ctlWidth);
            this.fraEntrySettings.Controls.Add(this.ctlHeight);
            this.fraEntrySettings.Controls.Add(this.ctlMaxChars);
            this.fraEntrySettings.Controls.Add(this.ctlMinChars);
            this.fraEntrySettings.Controls.Add(this.lblMinChars);
            this.fraEntrySettings.Controls.Add(this.lblMaxChars);
            this.fraEntrySettings.Controls.Add(this.lblWidth);
            this.fraEntrySettings.Controls.Add(this.lblHeight);
            this.fraEntrySettings.Location = new System.Drawing.Point(8, 8);
            this.fraEntrySettings.Name = "fraEntrySettings";
            this.fraEntrySettings.Size = new System.Drawing.Size(289, 185);
            this.fraEntrySettings.TabIndex = 0;
            this.fraEntrySettings.TabStop = false;
            this.fraEntrySettings.Text = "Entry Settings";
            //
            // chkRequired
            //
            this.chkRequired.BackColor = System.Drawing.SystemColors.Control;
            this.chkRequired.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkRequired.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkRequired.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkRequired.Location = new System.Drawing.Point(96, 24);
            this.chkRequired.Name = "chkRequired";
            this.chkRequired.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkRequired.Size = new System.Drawing.Size(145, 17);
            this.chkRequired.TabIndex = 0;
            this.chkRequired.Text = "Require Response";
            this.chkRequired.UseVisualStyleBackColor = true;
            this.chkRequired.CheckStateChanged += new System.EventHandler(this.chkRequired_CheckStateChanged);
            //
            // chkMultiLine
            //
            this.chkMultiLine.BackColor = System.Drawing.SystemColors.Control;
            this.chkMultiLine.Cursor = System.Windows.Forms.Cursors.Default;
            this.chkMultiLine.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkMultiLine.ForeColor = System.Drawing.SystemColors.ControlText;
            this.chkMultiLine.Location = new System.Drawing.Point(96, 48);
            this.chkMultiLine.Name = "chkMultiLine";
            this.chkMultiLine.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.chkMultiLine.Size = new System.Drawing.Size(145, 17);
            this.chkMultiLine.TabIndex = 1;
            this.chkMultiLine.Text = "Multiple Lines";
            this.chkMultiLine.UseVisualStyleBackColor = true;
            this.chkMultiLine.CheckStateChanged += new System.EventHandler(this.chkMultiLine_CheckStateChanged);
            //
            // ctlWidth
            //
            this.ctlWidth.Location = new System.Drawing.Point(200, 119);
            this.ctlWidth.MaxLength = 4;
            this.ctlWidth.Name = "ctlWidth";
            this.ctlWidth.Size = new System.Drawing.Size(41, 20);
            this.ctlWidth.TabIndex = 7;
            this.ctlWidth.TextAsDouble = 0D;
            this.ctlWidth.Change += new NumericTextBox.ChangeHandler(this.ctlWidth_Change);
            //
            // ctlHeight
            //
            this.ctlHeight.Location = new System.Drawing.Point(200, 143);
            this.ctlHeight.MaxLength = 4;
            this.ctlHeight.Name = "ctlHeight";
            this.ctlHeight.Size = new System.Drawing.Size(41, 20);
            this.ctlHeight.TabIndex = 9;
            this.ctlHeight.TextAsDouble = 0D;
            this.ctlHeight.Change += new NumericTextBox.ChangeHandler(this.ctlHeight_Change);
            //
            // ctlMaxChars
            //
            this.ctlMaxChars.Location = new System.Drawing.Point(200, 71);
            this.ctlMaxChars.MaxLength = 4;
            this.ctlMaxChars.Name = "ctlMaxChars";
            this.ctlMaxChars.Size = new System.Drawing.Size(41, 20);
            this.ctlMaxChars.TabIndex = 3;
            this.ctlMaxChars.TextAsDouble = 0D;
            this.ctlMaxChars.Change += new NumericTextBox.ChangeHandler(this.ctlMaxChars_Change);
            //
            // ctlMinChars
            //
            this.ctlMinChars.Location = new System.Drawing.Point(200, 95);
            this.ctlMinChars.MaxLength = 4;
            this.ctlMinChars.Name = "ctlMinChars";
            this.ctlMinChars.Size = new System.Drawing.Size(41, 20);
            this.ctlMinChars.TabIndex = 5;
            this.ctlMinChars.TextAsDouble = 0D;
            this.ctlMinChars.Change += new NumericTextBox.ChangeHandler(this.ctlMinChars_Change);
            //
            // lblMinChars
            //
            this.lblMinChars.BackColor = System.Drawing.SystemColors.Control;
            this.lblMinChars.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMinChars.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMinChars.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMinChars.Location = new System.Drawing.Point(24, 97);
            this.lblMinChars.Name = "lblMinChars";
            this.lblMinChars.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMinChars.Size = new System.Drawing.Size(169, 17);
            this.lblMinChars.TabIndex = 4;
            this.lblMinChars.Text = "Minimum Number of Characters";
            this.lblMinChars.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // lblMaxChars
            //
            this.lblMaxChars.BackColor = System.Drawing.SystemColors.Control;
            this.lblMaxChars.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblMaxChars.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblMaxChars.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblMaxChars.Location = new System.Drawing.Point(24, 73);
            this.lblMaxChars.Name = "lblMaxChars";
            this.lblMaxChars.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblMaxChars.Size = new System.Drawing.Size(169, 17);
            this.lblMaxChars.TabIndex = 2;
            this.lblMaxChars.Text = "Maximum Number of Characters";
            this.lblMaxChars.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // lblWidth
            //
            this.lblWidth.BackColor = System.Drawing.SystemColors.Control;
            this.lblWidth.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblWidth.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblWidth.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblWidth.Location = new System.Drawing.Point(96, 121);
            this.lblWidth.Name = "lblWidth";
            this.lblWidth.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblWidth.Size = new System.Drawing.Size(97, 17);
            this.lblWidth.TabIndex = 6;
            this.lblWidth.Text = "Width (pixels)";
            this.lblWidth.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // lblHeight
            //
            this.lblHeight.BackColor = System.Drawing.SystemColors.Control;
            this.lblHeight.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblHeight.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeight.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblHeight.Location = new System.Drawing.Point(99, 145);
            this.lblHeight.Name = "lblHeight";
            this.lblHeight.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblHeight.Size = new System.Drawing.Size(94, 17);
            this.lblHeight.TabIndex = 8;
            this.lblHeight.Text = "Height (pixels)";
            this.lblHeight.TextAlign = System.Drawing.ContentAlignment.TopRight;
            //
            // cmdCancel
            //
            this.cmdCancel.BackColor = System.Drawing.SystemColors.Control;
            this.cmdCancel.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdCancel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdCancel.Location = new System.Drawing.Point(208, 296);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdCancel.Size = new System.Drawing.Size(89, 25);
            this.cmdCancel.TabIndex = 3;
            this.cmdCancel.Text = "&Cancel";
            this.cmdCancel.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdCancel.UseVisualStyleBackColor = true;
            this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
            //
            // cmdOK
            //
            this.cmdOK.BackColor = System.Drawing.SystemColors.Control;
            this.cmdOK.Cursor = System.Windows.Forms.Cursors.Default;
            this.cmdOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cmdOK.ForeColor = System.Drawing.SystemColors.ControlText;
            this.cmdOK.Location = new System.Drawing.Point(104, 296);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmdOK.Size = new System.Drawing.Size(89, 25);
            this.cmdOK.TabIndex = 2;
            this.cmdOK.Text = "&OK";
            this.cmdOK.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.cmdOK.UseVisualStyleBackColor = true;
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            //
            // fraErrorString
            //
            this.fraErrorString.Controls.Add(this.txtErrorString);
            this.fraErrorString.Controls.Add(this.imgErrorStringTip);
            this.fraErrorString.Controls.Add(this.lblErrorString);
            this.fraErrorString.Location = new System.Drawing.Point(8, 200);
            this.fraErrorString.Name = "fraErrorString";
            this.fraErrorString.Size = new System.Drawing.Size(289, 81);
            this.fraErrorString.TabIndex = 1;
            this.fraErrorString.TabStop = false;
            this.fraErrorString.Text = "Error Message Settings";
            //
            // txtErrorString
            //
            this.txtErrorString.Location = new System.Drawing.Point(19, 39);
            this.txtErrorString.MaxLength = 0;
            this.txtErrorString.Name = "txtErrorString";
            this.txtErrorString.Size = new System.Drawing.Size(222, 20);
            this.txtErrorString.TabIndex = 1;
            this.txtErrorString.TextChanged += new System.EventHandler(this.txtErrorString_TextChanged);
            //
            // imgErrorStringTip
            //
            this.imgErrorStringTip.Cursor = System.Windows.Forms.Cursors.Default;
            this.imgErrorStringTip.Image = global::BRASATEC.ZaldeVia.Properties.Resources.LightBulb24;
            this.imgErrorStringTip.Location = new System.Drawing.Point(247, 37);
            this.imgErrorStringTip.Name = "imgErrorStringTip";
            this.imgErrorStringTip.Size = new System.Drawing.Size(24, 24);
            this.imgErrorStringTip.TabIndex = 14;
            this.imgErrorStringTip.TabStop = false;
            this.imgErrorStringTip.Click += new System.EventHandler(this.imgErrorStringTip_Click);
            //
            // lblErrorString
            //
            this.lblErrorString.BackColor = System.Drawing.SystemColors.Control;
            this.lblErrorString.Cursor = System.Windows.Forms.Cursors.Default;
            this.lblErrorString.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblErrorString.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblErrorString.Location = new System.Drawing.Point(16, 24);
            this.lblErrorString.Name = "lblErrorString";
            this.lblErrorString.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lblErrorString.Size = new System.Drawing.Size(217, 17);
            this.lblErrorString.TabIndex = 0;
            this.lblErrorString.Text = "Error Text";
            //
            // dlgRespondentSpecifySettings
            //
            this.AcceptButton = this.cmdOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.Control;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(307, 329);
            this.ControlBox = false;
            this.Controls.Add(this.fraEntrySettings);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.fraErrorString);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "dlgRespondentSpecifySettings";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Respondent Specify (\"Other Specify\") Settings";
            this.Load += new System.EventHandler(this.dlgRespondentSpecifySettings_Load);
            this.fraEntrySettings.ResumeLayout(false);
            this.fraErrorString.ResumeLayout(false);
            this.fraErrorString.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgErrorStringTip)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
