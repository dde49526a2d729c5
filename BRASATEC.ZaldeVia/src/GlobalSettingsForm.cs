/*
 * A modal dialog with a Format tab, holding a style combo box above a property grid, and a Server
 * Settings tab holding a second property grid. The property setters hand the caller's objects
 * straight to the grids, which edit them in place. The style list is filled on Load from the
 * subfolders of both style folders, so FormatSettings and both folder properties must be set
 * before the form is shown. OK writes the chosen style into the format settings and closes the
 * dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Compose > Survey Settings: the study's format settings (with the style chosen among the system styles
    /// and the user's styles library, a style being a folder of either) and its server settings. The caller
    /// passes copies and takes them back on OK.
    /// </summary>
    public class GlobalSettingsForm : Form
    {
        private readonly ComboBox cboStyle;
        private readonly PropertyGrid pgFormat;
        private readonly PropertyGrid pgServer;
        private CFormatSettings m_oFormatSettings;
        private CServerSettings m_oServerSettings;

        public GlobalSettingsForm()
        {
            Text = "Survey Settings";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 520);
            SystemStylesFolder = "";
            UserStylesFolder = "";

            var oTabs = new TabControl { Dock = DockStyle.Fill };
            var tabFormat = new TabPage("Format");
            var tabServer = new TabPage("Server Settings");

            var oStylePanel = new Panel { Dock = DockStyle.Top, Height = 34 };
            oStylePanel.Controls.Add(new Label { Text = "Style:", Location = new Point(6, 9), AutoSize = true });
            cboStyle = new ComboBox { Location = new Point(60, 6), Width = 300, DropDownStyle = ComboBoxStyle.DropDownList };
            oStylePanel.Controls.Add(cboStyle);
            pgFormat = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            tabFormat.Controls.Add(pgFormat);
            // The Fill grid is added before the Top panel because WinForms docks the last-added
            // control first. Reversing the order would let the grid cover the panel.
            tabFormat.Controls.Add(oStylePanel);

            pgServer = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false };
            tabServer.Controls.Add(pgServer);
            oTabs.TabPages.Add(tabFormat);
            oTabs.TabPages.Add(tabServer);

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Padding = new Padding(6) };
            var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own; cmdOK_Click sets it after copying the style.
            // Pressing Enter runs the same copy through AcceptButton.
            var cmdOK = new Button { Text = "OK" };
            cmdOK.Click += cmdOK_Click;
            oButtons.Controls.Add(cmdCancel);
            oButtons.Controls.Add(cmdOK);
            Controls.Add(oTabs);
            // The same docking rule applies here: the buttons, added last, take the bottom edge
            // before the tabs fill the rest.
            Controls.Add(oButtons);
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;

            // The list is filled on Load rather than in the constructor, so the folders and
            // FormatSettings set after construction are the ones used.
            Load += (sender, e) => FillStyles();
        }

        public CFormatSettings FormatSettings
        {
            get { return m_oFormatSettings; }
            set { m_oFormatSettings = value; pgFormat.SelectedObject = value; }
        }

        public CServerSettings ServerSettings
        {
            get { return m_oServerSettings; }
            set { m_oServerSettings = value; pgServer.SelectedObject = value; }
        }

        /// <summary>
        /// The program's Styles folder; empty when it does not exist.
        /// </summary>
        public string SystemStylesFolder { get; set; }

        /// <summary>
        /// The user's styles library; empty when none.
        /// </summary>
        public string UserStylesFolder { get; set; }

        private class StyleItem
        {
            public string Name;
            public bool IsUserStyle;
            /// <summary>
            /// The suffix distinguishes a user style from a system style of the same name in the
            /// list.
            /// </summary>
            public override string ToString() { return IsUserStyle ? Name + " (user)" : Name; }
        }

        private void FillStyles()
        {
            cboStyle.Items.Clear();
            foreach (var oItem in StylesIn(SystemStylesFolder, false).Concat(StylesIn(UserStylesFolder, true)))
            {
                cboStyle.Items.Add(oItem);
                // Both the name and the origin must match, so a user style named like a system
                // style is selected only when IsUserStyle agrees. If nothing matches, nothing is
                // selected.
                if (m_oFormatSettings != null && oItem.Name == m_oFormatSettings.Style && oItem.IsUserStyle == m_oFormatSettings.IsUserStyle)
                {
                    cboStyle.SelectedItem = oItem;
                }
            }
        }

        private static StyleItem[] StylesIn(string strFolder, bool bUser)
        {
            // A null, empty or missing folder contributes no styles instead of throwing.
            if (String.IsNullOrEmpty(strFolder) || !Directory.Exists(strFolder))
            {
                return new StyleItem[0];
            }
            // Each subfolder's name is a style. Names are sorted within each folder, and system
            // styles come before user styles because of the Concat order in FillStyles.
            return Directory.GetDirectories(strFolder).Select(s => new StyleItem { Name = Path.GetFileName(s), IsUserStyle = bUser }).OrderBy(o => o.Name).ToArray();
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            var oStyle = cboStyle.SelectedItem as StyleItem;
            // With no style selected, the format settings keep their current style, and the dialog
            // still closes with OK.
            if (oStyle != null && m_oFormatSettings != null)
            {
                m_oFormatSettings.Style = oStyle.Name;
                m_oFormatSettings.IsUserStyle = oStyle.IsUserStyle;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
