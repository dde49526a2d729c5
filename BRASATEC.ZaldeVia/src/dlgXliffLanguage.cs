using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Asks which target language of an XLIFF file to load when the file holds translations into
    /// more than one. Languages are the choices; after OK SelectedLanguage is the chosen one.
    /// </summary>
    public class dlgXliffLanguage : Form
    {
        private readonly Label lblInstructions;
        private readonly ListBox lstLanguages;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        public dlgXliffLanguage(string strFileName)
        {
            lblInstructions = new Label
            {
                AutoSize = false,
                Location = new Point(8, 8),
                Size = new Size(264, 40),
                Text = "The file " + Path.GetFileName(strFileName) + " contains several target languages. Select the language to import."
            };
            lstLanguages = new ListBox { IntegralHeight = false, Location = new Point(8, 52), Size = new Size(264, 140) };
            cmdOK = new Button { Text = "OK", Enabled = false, Location = new Point(106, 200), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(192, 200), Size = new Size(80, 25) };

            Text = "Select Language";
            ClientSize = new Size(280, 233);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { lblInstructions, lstLanguages, cmdOK, cmdCancel });

            Languages = new string[0];
            Load += (sender, e) =>
            {
                lstLanguages.Items.Clear();
                lstLanguages.Items.AddRange(Languages);
                if (lstLanguages.Items.Count > 0)
                {
                    lstLanguages.SelectedIndex = 0;
                }
            };
            lstLanguages.SelectedIndexChanged += (sender, e) => cmdOK.Enabled = lstLanguages.SelectedIndex >= 0;
            lstLanguages.DoubleClick += (sender, e) => cmdOK.PerformClick();
            cmdOK.Click += (sender, e) =>
            {
                SelectedLanguage = (string)lstLanguages.SelectedItem;
                DialogResult = DialogResult.OK;
            };
        }

        public string[] Languages { get; set; }

        public string SelectedLanguage { get; private set; }
    }
}
