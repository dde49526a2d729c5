using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A dialog around RespondentFilterControl: after OK, RespFilter names the filters chosen.
    /// FilterManager is handed back as given.
    /// </summary>
    public class RespondentFilterForm : Form
    {
        private readonly RespondentFilterControl ctlRespondentFilter;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public RespondentFilterForm()
        {
            ctlRespondentFilter = new RespondentFilterControl { Dock = DockStyle.Fill };
            var pnlButtons = new Panel { Dock = DockStyle.Bottom, Size = new Size(520, 38) };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(348, 7), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(434, 7), Size = new Size(80, 25) };
            pnlButtons.Controls.AddRange(new Control[] { cmdOK, cmdCancel });

            Text = "Respondent Filter";
            ClientSize = new Size(520, 420);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.Add(ctlRespondentFilter);
            Controls.Add(pnlButtons);

            Load += (sender, e) => ctlRespondentFilter.LoadControl();
            cmdOK.Click += (sender, e) =>
            {
                ctlRespondentFilter.Save();
                DialogResult = DialogResult.OK;
            };
        }

        public CFilterManager FilterManager
        {
            get { return ctlRespondentFilter.FilterManager; }
            set { ctlRespondentFilter.FilterManager = value; }
        }

        public List<string> RespFilter
        {
            get { return ctlRespondentFilter.RespFilter; }
            set { ctlRespondentFilter.RespFilter = value == null ? new List<string>() : new List<string>(value); }
        }
    }
}
