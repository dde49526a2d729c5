/*
 * Shows two list views: the attributes, and the levels of the selected attribute. Both are rebuilt
 * from AttributeManager by ShowAttributes and ShowLevels after every change, and the selection is
 * set again afterwards. Renames are written straight into the manager. Add, delete, move and
 * preference-order changes go only through Change, and the lists are redrawn only if it reports
 * success. Prohibitions are edited on a clone inside a modal dialog, so leaving it never alters
 * the live manager. The m_bLoading flag stops the refill of the ranking list from being read as a
 * user choice.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the attributes and levels of a conjoint exercise in place in its attribute manager:
    /// attributes on the left, the levels of the selected attribute on the right, each with add,
    /// delete and move buttons (names are edited in the lists). Each change is asked of and made by
    /// the exercise of ExerciseKey through the study's messages; its attribute manager's Handle*
    /// methods keep prohibitions and conditional relationships in step. "Prohibitions..."
    /// edits the prohibitions; a change that would invalidate a design file is asked of the
    /// ProhibitionsUIUser first.
    /// </summary>
    public class Attributes : UserControl
    {
        private readonly Label lblAttributes;
        private readonly ListView lvAttributes;
        private readonly Label lblLevels;
        private readonly ListView lvLevels;
        private readonly Button cmdAddAtt;
        private readonly Button cmdDeleteAtt;
        private readonly Button cmdAttUp;
        private readonly Button cmdAttDown;
        private readonly Button cmdAddLev;
        private readonly Button cmdDeleteLev;
        private readonly Button cmdLevUp;
        private readonly Button cmdLevDown;
        private readonly Button cmdProhibitions;
        private readonly Label lblRanking;
        private readonly ComboBox cboRanking;
        /// <summary>
        /// This is true only while ShowLevels is filling the lists. During that time cboRanking's
        /// SelectedIndexChanged sends no APRIORI_ATTRIBUTES change for a value that was only being
        /// displayed.
        /// </summary>
        private bool m_bLoading;

        public Attributes()
        {
            lblAttributes = new Label { Text = "Attributes", AutoSize = true, Location = new Point(6, 6) };
            lvAttributes = CreateList(new Point(6, 24), "Attribute");
            lblLevels = new Label { Text = "Levels", AutoSize = true, Location = new Point(380, 6) };
            lvLevels = CreateList(new Point(380, 24), "Level");

            cmdAddAtt = CreateButton("Add", new Point(6, 390));
            cmdDeleteAtt = CreateButton("Delete", new Point(80, 390));
            cmdAttUp = CreateButton("Up", new Point(154, 390));
            cmdAttDown = CreateButton("Down", new Point(228, 390));
            cmdAddLev = CreateButton("Add", new Point(380, 390));
            cmdDeleteLev = CreateButton("Delete", new Point(454, 390));
            cmdLevUp = CreateButton("Up", new Point(528, 390));
            cmdLevDown = CreateButton("Down", new Point(602, 390));
            cmdProhibitions = new Button { Text = "Prohibitions...", Location = new Point(6, 430), Size = new Size(110, 25) };
            lblRanking = new Label { Text = "Preference Order:", AutoSize = true, Location = new Point(380, 434) };
            cboRanking = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(480, 430), Width = 150 };
            cboRanking.Items.AddRange(new object[] { "None", "Worst to Best", "Best to Worst" });

            Controls.AddRange(new Control[] { lblAttributes, lvAttributes, lblLevels, lvLevels, cmdAddAtt, cmdDeleteAtt, cmdAttUp, cmdAttDown,
                                              cmdAddLev, cmdDeleteLev, cmdLevUp, cmdLevDown, cmdProhibitions, lblRanking, cboRanking });
            Size = new Size(761, 470);

            // The levels are rebuilt on every selection change; with no selection, the level list
            // empties and its buttons are disabled.
            lvAttributes.SelectedIndexChanged += (sender, e) => ShowLevels();
            lvAttributes.AfterLabelEdit += lvAttributes_AfterLabelEdit;
            lvLevels.AfterLabelEdit += lvLevels_AfterLabelEdit;
            cmdAddAtt.Click += cmdAddAtt_Click;
            cmdDeleteAtt.Click += cmdDeleteAtt_Click;
            cmdAttUp.Click += (sender, e) => MoveAttribute(-1);
            cmdAttDown.Click += (sender, e) => MoveAttribute(1);
            cmdAddLev.Click += cmdAddLev_Click;
            cmdDeleteLev.Click += cmdDeleteLev_Click;
            cmdLevUp.Click += (sender, e) => MoveLevel(-1);
            cmdLevDown.Click += (sender, e) => MoveLevel(1);
            cmdProhibitions.Click += cmdProhibitions_Click;
            cboRanking.SelectedIndexChanged += cboRanking_SelectedIndexChanged;
            // The ranking row starts hidden; the owner shows it by setting AllowLevelRanking to
            // true.
            AllowLevelRanking = false;
        }

        #region Properties

        /// <summary>
        /// The key of the exercise, which names its attributes in messages and help.
        /// </summary>
        public string ExerciseKey { get; set; }

        /// <summary>
        /// The attributes edited, in place.
        /// </summary>
        public CAttributeManager AttributeManager { get; set; }

        public IAttributesUIUser AttributesUIUser { get; set; }

        public ICondRelUIUser CondRelUIUser { get; set; }

        public IProhibitionsUIUser ProhibitionsUIUser { get; set; }

        /// <summary>
        /// Whether an attribute's levels get an a priori preference order.
        /// </summary>
        public bool AllowLevelRanking
        {
            get { return cboRanking.Visible; }
            // The label and the list are always shown or hidden together.
            set { lblRanking.Visible = cboRanking.Visible = value; }
        }

        /// <summary>
        /// Alternative-specific and partial-profile designs: shown beside the attributes.
        /// </summary>
        public bool CBCAltSpecDesign { get; set; }

        public bool CBCPartialProfile { get; set; }

        /// <summary>
        /// The attributes rotated in a partial-profile design (0-based).
        /// </summary>
        public int CBCPartialProfileStartIdx { get; set; }

        /// <summary>
        /// The range is inclusive, as ShowAttributes tests with &lt;=: a start of 2 and an end of 4
        /// mark the third, fourth and fifth attributes listed.
        /// </summary>
        public int CBCPartialProfileEndIdx { get; set; }

        #endregion

        /// <summary>
        /// Shows the attributes of AttributeManager.
        /// </summary>
        public void Initialize()
        {
            // Selects the first attribute if there is one. If AttributeManager is null or empty,
            // the lists stay empty and the edit buttons are disabled.
            ShowAttributes(0);
        }

        #region Handlers

        private void lvAttributes_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null label means the edit was cancelled; the name is left unchanged.
            if (e.Label == null || AttributeManager == null)
            {
                return;
            }
            // The name is written directly; unlike structural edits, it sends no Change message.
            AttributeManager[e.Item].Text = e.Label;
        }

        private void lvLevels_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // The level belongs to the attribute selected on the left, since that attribute's
            // levels are the ones listed.
            int lAtt = SelectedAttribute();
            if (e.Label == null || lAtt < 0)
            {
                return;
            }
            AttributeManager[lAtt].GetLevel(e.Item).Text = e.Label;
        }

        private void cmdAddAtt_Click(object sender, EventArgs e)
        {
            if (AttributeManager == null)
            {
                return;
            }
            // The new attribute is appended at index Count: with 3 attributes, lAtt is 3 and its
            // name is "Attribute 4". The message arguments are that index and a one-element array.
            int lAtt = AttributeManager.Count;
            CAttribute oAttribute = new CAttribute { Text = "Attribute " + (lAtt + 1) };
            if (!Change(EEventMessage.Enum.ADD_ATTRIBUTES, lAtt, new[] { oAttribute }))
            {
                return;
            }
            // The list is rebuilt with the new attribute selected, and an in-place rename starts
            // on it at once.
            ShowAttributes(lAtt);
            lvAttributes.Items[lAtt].BeginEdit();
        }

        private void cmdDeleteAtt_Click(object sender, EventArgs e)
        {
            int lAtt = SelectedAttribute();
            if (lAtt < 0)
            {
                return;
            }
            if (!Change(EEventMessage.Enum.DELETE_ATTRIBUTES, new List<int> { lAtt }))
            {
                return;
            }
            // After a delete, the selection stays at the same index or moves to the last
            // attribute. With 3 attributes, deleting index 2 leaves 2 and selects index 1.
            // Deleting the only attribute gives -1, so nothing is selected.
            ShowAttributes(Math.Min(lAtt, AttributeManager.Count - 1));
        }

        private void cmdAddLev_Click(object sender, EventArgs e)
        {
            int lAtt = SelectedAttribute();
            if (lAtt < 0)
            {
                return;
            }
            int lLev = AttributeManager[lAtt].LevelCount;
            // As with attributes, the level is appended at index LevelCount and named by its
            // 1-based position, so a third level is "Level 3".
            if (!Change(EEventMessage.Enum.ADD_LEVELS, lAtt, lLev, new[] { new CLevel { Text = "Level " + (lLev + 1) } }))
            {
                return;
            }
            ShowLevels();
            // ShowLevels clears the level selection, so the new level is selected again here
            // before its rename starts.
            lvLevels.Items[lLev].Selected = true;
            lvLevels.Items[lLev].BeginEdit();
        }

        private void cmdDeleteLev_Click(object sender, EventArgs e)
        {
            int lAtt = SelectedAttribute();
            int lLev = SelectedLevel();
            if (lAtt < 0 || lLev < 0)
            {
                return;
            }
            if (!Change(EEventMessage.Enum.DELETE_LEVELS, lAtt, new List<int> { lLev }))
            {
                return;
            }
            // After a level is deleted, no level is selected, so move and delete wait for a new
            // selection.
            ShowLevels();
        }

        private void cmdProhibitions_Click(object sender, EventArgs e)
        {
            if (AttributeManager == null || AttributeManager.Count < 2)
            {
                MessageBox.Show(FindForm(), "Prohibitions need at least two attributes.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The current prohibitions are kept to compare against once the dialog closes.
            CProhibitionManager oOriginal = AttributeManager.ProhibitionManager;
            // Editing happens on a clone, so Cancel or a failed check leaves AttributeManager
            // untouched.
            CAttributeManager oCopy = AttributeManager.Clone();
            using (Form dlg = new Form { Text = "Prohibitions", ClientSize = new Size(600, 400), StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false })
            using (AdvancedProhibitions ctlProhibitions = new AdvancedProhibitions { Dock = DockStyle.Fill })
            {
                var pnlButtons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
                var cmdOK = new Button { Text = "OK", Location = new Point(424, 6), Size = new Size(80, 25) };
                var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(510, 6), Size = new Size(80, 25) };
                pnlButtons.Controls.AddRange(new Control[] { cmdOK, cmdCancel });
                dlg.Controls.Add(ctlProhibitions);
                dlg.Controls.Add(pnlButtons);
                dlg.CancelButton = cmdCancel;

                // With no ProhibitionsUIUser, the control allows one concept per task and does not
                // allow prohibiting all levels.
                ctlProhibitions.MaxConcepts = ProhibitionsUIUser == null ? 1 : ProhibitionsUIUser.MaxConceptsPerTask;
                ctlProhibitions.AllowProhibitAllLevels = ProhibitionsUIUser != null && ProhibitionsUIUser.AllowProhibitAllLevels;
                ctlProhibitions.HelpContextId = ProhibitionsUIUser?.PairsTabHelpId;
                // The control is initialised, given the clone and loaded, in that order.
                ctlProhibitions.Initialize();
                ctlProhibitions.AttributeManager = oCopy;
                ctlProhibitions.Load_Renamed();
                // OK closes the dialog only when Verify(false) passes, and only after Save; a
                // failed check keeps the dialog open.
                cmdOK.Click += (o, args) =>
                {
                    if (ctlProhibitions.Verify(false))
                    {
                        ctlProhibitions.Save();
                        dlg.DialogResult = DialogResult.OK;
                    }
                };

                // The clone's prohibitions are copied back only if all three conditions hold,
                // tested in order. AllowProhibitionChange is asked only when OK was pressed and
                // ChangesConjointDesign returned true.
                if (dlg.ShowDialog(FindForm()) == DialogResult.OK
                    && oCopy.ProhibitionManager.ChangesConjointDesign(oOriginal)
                    && AllowProhibitionChange())
                {
                    // The clone's prohibition manager object itself takes the place of the live
                    // one.
                    AttributeManager.ProhibitionManager = oCopy.ProhibitionManager;
                }
            }
        }

        private void cboRanking_SelectedIndexChanged(object sender, EventArgs e)
        {
            int lAtt = SelectedAttribute();
            if (m_bLoading || lAtt < 0)
            {
                return;
            }
            // The old order is kept so it can be restored if the change is refused.
            EAprioriRanking.Enum enumOld = AttributeManager[lAtt].APrioriRanking;
            // Index 1 means worst to best, 2 best to worst, and any other index, including -1,
            // means none. This is the reverse of the mapping ShowLevels uses.
            switch (cboRanking.SelectedIndex)
            {
                case 1: AttributeManager[lAtt].APrioriRanking = EAprioriRanking.Enum.WORST_TO_BEST; break;
                case 2: AttributeManager[lAtt].APrioriRanking = EAprioriRanking.Enum.BEST_TO_WORST; break;
                default: AttributeManager[lAtt].APrioriRanking = EAprioriRanking.Enum.NONE; break;
            }
            // The new order is set before the message goes out. If the change is refused, the old
            // value is restored and ShowLevels resets the list under m_bLoading, so no second
            // message is sent.
            if (!Change(EEventMessage.Enum.APRIORI_ATTRIBUTES, lAtt))
            {
                AttributeManager[lAtt].APrioriRanking = enumOld;
                ShowLevels();
            }
        }

        #endregion

        #region Private Methods

        private bool AllowProhibitionChange()
        {
            // Without a ProhibitionsUIUser, the change is always allowed.
            return ProhibitionsUIUser == null || ProhibitionsUIUser.AllowProhibitionsInvalidateDesignFile();
        }

        /// <summary>
        /// Sends a change of the attributes as the message enumMessage {ExerciseKey, aArgs...} to
        /// the study's listeners: the exercise may refuse it (its reason is shown), else it makes
        /// the change and keeps its design and everything tied to its attributes in step. Returns
        /// whether it was made.
        /// </summary>
        private bool Change(EEventMessage.Enum enumMessage, params object[] aArgs)
        {
            // ExerciseKey always comes first. For example, moving level 0 of attribute 2 up sends
            // {ExerciseKey, 2, [0]}.
            object[] aMessage = new object[] { ExerciseKey }.Concat(aArgs).ToArray();
            bool bCancel = false;
            string strError = "";
            // Listeners may set bCancel and strError through the ref arguments. An empty reason
            // cancels without showing a message.
            CGlobalVariables.Singleton.EventManager.InitiateQueryMessage(enumMessage, ref bCancel, ref strError, aMessage);
            if (bCancel)
            {
                if (!string.IsNullOrEmpty(strError))
                {
                    MessageBox.Show(FindForm(), strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                return false;
            }
            // The action message goes out only after the query has not been cancelled, so a
            // refused change is never made.
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(enumMessage, aMessage);
            return true;
        }

        private void MoveAttribute(int lStep)
        {
            int lAtt = SelectedAttribute();
            // Moves past either end are ignored: with 4 attributes, Up on index 0 or Down on index
            // 3 does nothing.
            if (lAtt < 0 || lAtt + lStep < 0 || lAtt + lStep >= AttributeManager.Count)
            {
                return;
            }
            if (!Change(lStep < 0 ? EEventMessage.Enum.MOVE_ATTRIBUTES_UP : EEventMessage.Enum.MOVE_ATTRIBUTES_DOWN, new List<int> { lAtt }))
            {
                return;
            }
            // The selection follows the moved attribute to its new index.
            ShowAttributes(lAtt + lStep);
        }

        private void MoveLevel(int lStep)
        {
            int lAtt = SelectedAttribute();
            int lLev = SelectedLevel();
            // The same bounds apply within the selected attribute's levels; for example, Down on
            // the last level does nothing.
            if (lAtt < 0 || lLev < 0 || lLev + lStep < 0 || lLev + lStep >= AttributeManager[lAtt].LevelCount)
            {
                return;
            }
            if (!Change(lStep < 0 ? EEventMessage.Enum.MOVE_LEVELS_UP : EEventMessage.Enum.MOVE_LEVELS_DOWN, lAtt, new List<int> { lLev }))
            {
                return;
            }
            ShowLevels();
            // ShowLevels cleared the selection, so the moved level is selected again at its new
            // index.
            lvLevels.Items[lLev + lStep].Selected = true;
        }

        /// <summary>
        /// Lists the attributes (marking those rotated in a partial-profile design) and selects one.
        /// </summary>
        private void ShowAttributes(int lSelect)
        {
            lvAttributes.BeginUpdate();
            lvAttributes.Items.Clear();
            int lCount = AttributeManager == null ? 0 : AttributeManager.Count;
            for (int i = 0; i < lCount; i++)
            {
                var oItem = lvAttributes.Items.Add(AttributeManager[i].Text);
                // Only attributes inside the inclusive start-to-end range are marked, and only
                // when CBCPartialProfile is true.
                if (CBCPartialProfile && i >= CBCPartialProfileStartIdx && i <= CBCPartialProfileEndIdx)
                {
                    oItem.ForeColor = Color.DarkBlue;
                    oItem.ToolTipText = "Rotated in the partial-profile design";
                }
            }
            lvAttributes.EndUpdate();
            // An index out of range, such as -1 or Count after the last attribute is deleted,
            // leaves nothing selected.
            if (lSelect >= 0 && lSelect < lCount)
            {
                lvAttributes.Items[lSelect].Selected = true;
            }
            ShowLevels();
        }

        private void ShowLevels()
        {
            // The flag is cleared in finally, so an exception while filling cannot leave ranking
            // changes blocked.
            m_bLoading = true;
            try
            {
                int lAtt = SelectedAttribute();
                lvLevels.BeginUpdate();
                lvLevels.Items.Clear();
                if (lAtt >= 0)
                {
                    CAttribute oAttribute = AttributeManager[lAtt];
                    for (int j = 0; j < oAttribute.LevelCount; j++)
                    {
                        lvLevels.Items.Add(oAttribute.GetLevel(j).Text);
                    }
                    // Setting the index here raises SelectedIndexChanged, which returns early
                    // because m_bLoading is true.
                    cboRanking.SelectedIndex = oAttribute.APrioriRanking == EAprioriRanking.Enum.WORST_TO_BEST ? 1
                        : oAttribute.APrioriRanking == EAprioriRanking.Enum.BEST_TO_WORST ? 2 : 0;
                }
                lvLevels.EndUpdate();
                lblLevels.Text = lAtt >= 0 ? "Levels of Attribute " + (lAtt + 1) : "Levels";
                // The level buttons depend only on an attribute being selected. Their handlers
                // check for a selected level themselves.
                cmdAddLev.Enabled = cmdDeleteLev.Enabled = cmdLevUp.Enabled = cmdLevDown.Enabled = cboRanking.Enabled = lAtt >= 0;
                cmdDeleteAtt.Enabled = cmdAttUp.Enabled = cmdAttDown.Enabled = lAtt >= 0;
            }
            finally
            {
                m_bLoading = false;
            }
        }

        private int SelectedAttribute()
        {
            // Returns -1 when nothing is selected; MultiSelect is off, so at most one item is
            // selected.
            return lvAttributes.SelectedIndices.Count == 1 ? lvAttributes.SelectedIndices[0] : -1;
        }

        private int SelectedLevel()
        {
            return lvLevels.SelectedIndices.Count == 1 ? lvLevels.SelectedIndices[0] : -1;
        }

        private static ListView CreateList(Point oLocation, string strColumn)
        {
            // LabelEdit allows in-place renaming, which raises AfterLabelEdit. HideSelection is
            // off, so the selection stays visible while a button has focus.
            var lvList = new ListView
            {
                View = View.Details,
                FullRowSelect = true,
                HideSelection = false,
                MultiSelect = false,
                LabelEdit = true,
                ShowItemToolTips = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable,
                Location = oLocation,
                Size = new Size(360, 360)
            };
            lvList.Columns.Add(strColumn, 336);
            return lvList;
        }

        private static Button CreateButton(string strText, Point oLocation)
        {
            return new Button { Text = strText, Location = oLocation, Size = new Size(70, 25) };
        }

        #endregion
    }
}
