using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.Forms.Controls;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The analysis settings screen whose pages a form manager (IAnaFormMgr, e.g.
    /// MaxDiffAnaFormMgr) builds: the manager adds a node to Tree and its page to Panel for each
    /// group of settings. Selecting a node shows its page once the page being left verifies. OK
    /// verifies the shown page and has every page save into ExerciseAna.
    /// </summary>
    public class AnalysisSettingsForm : BRASATECMemoryForm, IAnalysisSettingsUI
    {
        private readonly IAnaFormMgr m_oFormMgr;
        private readonly EAnalysisSettings.Enum m_enumSettings;
        private readonly SplitContainer splSettings;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;
        private readonly Button cmdReset;
        private readonly Button cmdHelp;

        public AnalysisSettingsForm(IAnaFormMgr oFormMgr, EAnalysisSettings.Enum enumSettings)
        {
            m_oFormMgr = oFormMgr;
            m_enumSettings = enumSettings;

            Tree = new NavigationTreeView { Dock = DockStyle.Fill };
            Panel = new MultiPanel { Dock = DockStyle.Fill };
            splSettings = new SplitContainer
            {
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(8, 8),
                Size = new Size(744, 500),
                SplitterDistance = 200,
                FixedPanel = FixedPanel.Panel1
            };
            splSettings.Panel1.Controls.Add(Tree);
            splSettings.Panel2.Controls.Add(Panel);

            cmdHelp = new Button { Text = "Help", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(8, 516), Size = new Size(80, 25) };
            cmdReset = new Button { Text = "Reset", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(94, 516), Size = new Size(80, 25) };
            cmdOK = new Button { Text = "OK", Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(586, 516), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Location = new Point(672, 516), Size = new Size(80, 25) };

            Text = "Analysis Settings";
            ClientSize = new Size(760, 550);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[] { splSettings, cmdHelp, cmdReset, cmdOK, cmdCancel });

            Tree.BeforeSelect += Tree_BeforeSelect;
            Tree.AfterSelect += (sender, e) => Panel.SelectedPage = ((NavigationTreeNode)e.Node)?.Panel;
            cmdOK.Click += cmdOK_Click;
            cmdReset.Click += cmdReset_Click;
            cmdHelp.Click += (sender, e) => ShowHelp();
            HelpRequested += (sender, e) =>
            {
                ShowHelp();
                e.Handled = true;
            };
        }

        /// <summary>
        /// The pages' navigation.
        /// </summary>
        public NavigationTreeView Tree { get; private set; }

        /// <summary>
        /// Holds the pages; the page of the selected node is shown.
        /// </summary>
        public MultiPanel Panel { get; private set; }

        #region IAnalysisSettingsUI

        public IExercise Exercise { private get; set; }

        /// <summary>
        /// The settings the pages edit in place; set before the form is shown.
        /// </summary>
        public IExerciseAna ExerciseAna { get; set; }

        public CFilterManager FilterManager { get; set; }

        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_oFormMgr.Init(this, m_enumSettings);
            // Of the pages, only the filter list's column widths are kept between sessions.
            RespondentFilter?.LoadControlProperties(MemoryFormName(), "ctlRespondentFilter");
        }

        protected override void SaveWinProperties()
        {
            base.SaveWinProperties();
            RespondentFilter?.SaveControlProperties(MemoryFormName(), "ctlRespondentFilter");
        }

        private RespondentFilterControl RespondentFilter
        {
            get { return Panel.Controls.Cast<Control>().SelectMany(oPage => oPage.Controls.OfType<RespondentFilterControl>()).FirstOrDefault(); }
        }

        private void Tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (Tree.VerifySelectedNode())
            {
                Tree.SelectedNavigationNode?.FireNavigationUpdate();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            if (!Tree.VerifySelectedNode())
            {
                return;
            }
            Tree.Save();
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Every page goes back to the settings it was opened with.
        /// </summary>
        private void cmdReset_Click(object sender, EventArgs e)
        {
            foreach (NavigationTreeNode oNode in Tree.Nodes)
            {
                oNode.Reset?.Invoke();
                oNode.FireNavigationUpdate();
            }
        }

        private void ShowHelp()
        {
            object oHelpId = null;
            if (Tree.SelectedNavigationNode != null && Tree.SelectedNavigationNode.PropertyBag.TryGetValue("helpid", out oHelpId))
            {
                Program.ShowHelpTopic(this, (string)oHelpId);
            }
        }
    }
}
