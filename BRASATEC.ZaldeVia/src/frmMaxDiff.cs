/*
 * A MaxDiff settings dialog edits copies until Apply runs: the prohibitions are edited in
 * m_oProhibitions, and the design settings in a clone of the exercise's parameters. OnLoad fills
 * the controls from the exercise and the study. Changes to the items box flow through
 * ShowItemChoices into the pair choices and the prohibitions list. OK and Generate Design both
 * call Apply, which validates the settings and asks the MaxDiff manager before it changes the
 * list, the parameters or the questions. Prohibitions hold zero-based positions among the
 * non-blank lines of the items box, so they follow line order, not item text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.MaxDiffDesign;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings of a MaxDiff exercise: its items (a predefined list of the study, chosen by name or
    /// made new, one item a line), items per set, number of sets (the exercise's questions) and versions,
    /// the design seed, and the prohibited item pairs. OK and Generate Design apply the settings, each
    /// change asked of the manager first (AllowListChange, AllowSetDesignParams, AllowSetNumQuestions),
    /// and list changes told to the study's listeners with the exercise as their source. Generate Design
    /// then writes the design file with CMaxDiffDesigner.
    /// </summary>
    public class frmMaxDiff : Form
    {
        private readonly ComboBox cboList;
        private readonly TextBox txtItems;
        private readonly NumericUpDown nudItemsPerSet;
        private readonly NumericUpDown nudSets;
        private readonly NumericUpDown nudVersions;
        private readonly NumericUpDown nudSeed;
        private readonly ComboBox cboItem1;
        private readonly ComboBox cboItem2;
        private readonly ListBox lstProhibitions;
        private readonly Button cmdCancel;
        /// <summary>
        /// Working copy of the prohibitions, taken in OnLoad and changed by Add and Remove; it
        /// reaches the exercise only through Apply. Each pair holds zero-based indexes into
        /// GetItems().
        /// </summary>
        private CMaxDiffProhibitions m_oProhibitions;

        public frmMaxDiff()
        {
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(560, 470);

            // This combo keeps the default editable style so that a name not yet in the study can
            // be typed; Apply then creates a list with that name.
            cboList = new ComboBox { Location = new Point(120, 10), Width = 170 };
            txtItems = new TextBox { Location = new Point(10, 60), Size = new Size(280, 360), Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = true };
            // Each call adds its label and box to Controls at once, ahead of the AddRange below.
            nudItemsPerSet = AddNumber("Items per set:", 10, 2, 100);
            nudSets = AddNumber("Number of sets:", 40, 1, 500);
            nudVersions = AddNumber("Number of versions:", 70, 1, 999);
            nudSeed = AddNumber("Design seed:", 100, 1, int.MaxValue);
            cboItem1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(310, 160), Width = 115 };
            cboItem2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(435, 160), Width = 115 };
            lstProhibitions = new ListBox { Location = new Point(310, 220), Size = new Size(240, 160) };
            var cmdAdd = new Button { Text = "Add", Location = new Point(310, 188), Size = new Size(75, 25) };
            var cmdRemove = new Button { Text = "Remove", Location = new Point(310, 385), Size = new Size(75, 25) };
            var cmdGenerate = new Button { Text = "Generate Design", Location = new Point(10, 435), Size = new Size(120, 25) };
            var cmdOK = new Button { Text = "OK", Location = new Point(390, 435), Size = new Size(75, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(475, 435), Size = new Size(75, 25) };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "List of items:", AutoSize = true, Location = new Point(10, 13) }, cboList,
                new Label { Text = "Items (one a line):", AutoSize = true, Location = new Point(10, 42) }, txtItems,
                new Label { Text = "Prohibited pairs (never in one set):", AutoSize = true, Location = new Point(310, 140) },
                cboItem1, cboItem2, cmdAdd, lstProhibitions, cmdRemove, cmdGenerate, cmdOK, cmdCancel
            });
            CancelButton = cmdCancel;

            // Choosing a list refills the items box, and its TextChanged then rebuilds the pair
            // choices.
            cboList.SelectedIndexChanged += (sender, e) => ShowListItems();
            txtItems.TextChanged += (sender, e) => ShowItemChoices();
            cmdAdd.Click += cmdAdd_Click;
            cmdRemove.Click += (sender, e) =>
            {
                // The list box rows are built in the same order as the prohibitions, so the
                // selected row index is the prohibition index.
                if (lstProhibitions.SelectedIndex >= 0)
                {
                    m_oProhibitions.Remove(lstProhibitions.SelectedIndex);
                    ShowItemChoices();
                }
            };
            cmdGenerate.Click += cmdGenerate_Click;
            cmdOK.Click += (sender, e) =>
            {
                if (Apply())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public CMaxDiffExercise Exercise { get; set; }

        /// <summary>
        /// The study is read from the global singleton on every access.
        /// </summary>
        private static CStudy Study
        {
            get { return CGlobalVariables.Singleton.Study; }
        }

        private NumericUpDown AddNumber(string strLabel, int lTop, int lMin, int lMax)
        {
            // Minimum and Maximum are set before Value is ever assigned. A later Value outside
            // that range throws, which is why OnLoad clamps the loaded values.
            var nud = new NumericUpDown { Location = new Point(450, lTop), Width = 100, Minimum = lMin, Maximum = lMax };
            Controls.Add(new Label { Text = strLabel, AutoSize = true, Location = new Point(310, lTop + 3) });
            Controls.Add(nud);
            return nud;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Text = "MaxDiff Exercise Settings - " + Exercise.Name;
            // Only predefined lists are offered; Apply refuses a name that belongs to a list of
            // another kind.
            foreach (IList oList in Study.ListManager)
            {
                if (oList is CPredefinedList)
                {
                    cboList.Items.Add(oList.Name);
                }
            }
            // The prohibitions must be taken before cboList.Text is set. Setting the text can
            // select an item, refill the items box and run ShowItemChoices, which reads
            // m_oProhibitions.
            m_oProhibitions = Exercise.DesignParams.ProhibitionsClone;
            // An exercise with no list yet suggests its own name plus "Items", so exercise
            // "Brands" gives "BrandsItems"; Apply creates that list.
            cboList.Text = Exercise.ListName == "" ? Exercise.Name + "Items" : Exercise.ListName;
            // This is called directly because a name that matches no combo item raises no
            // SelectedIndexChanged.
            ShowListItems();
            nudItemsPerSet.Value = Math.Max(nudItemsPerSet.Minimum, Exercise.DesignParams.NumItemsPerSet);
            // The set count comes from the manager's questions for this exercise, not from the
            // design settings.
            nudSets.Value = Math.Max(nudSets.Minimum, Study.MaxDiffManager.GetNumSetsById(Exercise.ExerciseId));
            nudVersions.Value = Math.Min(nudVersions.Maximum, Exercise.DesignParams.NumVersions);
            nudSeed.Value = Math.Max(nudSeed.Minimum, Exercise.DesignParams.DesignSeed);
        }

        private string[] GetItems()
        {
            // Blank lines and surrounding spaces are dropped, so item indexes count only non-blank
            // lines. For example, the lines "A", "", " B " give A at 0 and B at 1.
            return txtItems.Lines.Select(s => s.Trim()).Where(s => s != "").ToArray();
        }

        private void ShowListItems()
        {
            var oList = Study.ListManager.GetListByName(cboList.Text.Trim()) as CPredefinedList;
            // A name that is unknown or not a predefined list empties the box rather than keeping
            // the old items.
            txtItems.Lines = oList == null ? new string[0] : oList.Select(o => o.Text).ToArray();
        }

        /// <summary>
        /// Fills the item choices of a prohibition and shows the prohibited pairs by their items.
        /// </summary>
        private void ShowItemChoices()
        {
            string[] astrItems = GetItems();
            foreach (ComboBox cbo in new[] { cboItem1, cboItem2 })
            {
                cbo.Items.Clear();
                // Choices are numbered from 1 for display, but the combo index stays zero-based,
                // so SelectedIndex is the item index.
                cbo.Items.AddRange(astrItems.Select((s, i) => (object)((i + 1) + ". " + s)).ToArray());
            }
            lstProhibitions.Items.Clear();
            for (int i = 0; i < m_oProhibitions.Count; i++)
            {
                int lItem1, lItem2;
                m_oProhibitions.GetProhibition(i, out lItem1, out lItem2);
                lstProhibitions.Items.Add(ItemText(astrItems, lItem1) + " / " + ItemText(astrItems, lItem2));
            }
        }

        private static string ItemText(string[] astrItems, int lItem)
        {
            // A pair that points past the current items still shows its number, with empty text.
            // For example, index 4 with three items shows "5. ". Apply later refuses such a pair.
            return (lItem + 1) + ". " + (lItem < astrItems.Length ? astrItems[lItem] : "");
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            if (cboItem1.SelectedIndex < 0 || cboItem2.SelectedIndex < 0 || cboItem1.SelectedIndex == cboItem2.SelectedIndex)
            {
                MessageBox.Show(this, "Choose two different items.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The pair is stored as combo indexes, which are positions in GetItems().
            m_oProhibitions.Add(cboItem1.SelectedIndex, cboItem2.SelectedIndex);
            ShowItemChoices();
        }

        private void cmdGenerate_Click(object sender, EventArgs e)
        {
            if (!Apply())
            {
                return;
            }
            // The design file goes into the study's folder, named after the study plus the
            // exercise's suffix.
            string strFile = Study.Path + "\\" + Study.Name + Exercise.DesignFileNameSuffix;
            try
            {
                // The set count is read from the box; Apply has just passed the same value to
                // SetQuestions.
                new CMaxDiffDesigner().WriteDesignFile(strFile, Exercise, (int)nudSets.Value);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The applied settings are kept: the screen now closes with OK, which saves the study.
            cmdCancel.Enabled = false;
            // After a design is written, any way of closing, the close box included, reports OK.
            FormClosing += (o, args) => DialogResult = DialogResult.OK;
            MessageBox.Show(this, "The design was written to " + strFile + ".", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Checks the settings and, with the manager's leave, writes them into the list, the exercise's
        /// design settings and its questions. False when a setting is wrong or a change is refused.
        /// </summary>
        private bool Apply()
        {
            string[] astrItems = GetItems();
            string strListName = cboList.Text.Trim();
            string strError = "";
            // The name decides the path taken below: an existing predefined list is reused, an
            // unknown name means a new list whose name must pass the name manager, and a list of
            // another kind is refused.
            IList oFound = Study.ListManager.GetListByName(strListName);
            if (oFound != null && !(oFound is CPredefinedList))
            {
                strError = "The list '" + strListName + "' is not a predefined list.";
            }
            else if (oFound == null && !Study.NameManager.Verify(strListName, ENameType.Enum.LIST, ref strError))
            {
                // The name manager's own message is kept when it gave one; otherwise a general one
                // is used.
                strError = strError == "" ? "The list name '" + strListName + "' cannot be used." : strError;
            }
            else if (astrItems.Length < 2 || nudItemsPerSet.Value > astrItems.Length)
            {
                // With 3 items and 4 items per set this check fails; with 2 items and 2 per set it
                // passes.
                strError = "The exercise needs at least two items and as many as the items per set.";
            }
            else if (Enumerable.Range(0, m_oProhibitions.Count).Any(i => { int a, b; m_oProhibitions.GetProhibition(i, out a, out b); return Math.Max(a, b) >= astrItems.Length; }))
            {
                // A pair is out of range when its larger index reaches the item count, as pair (1,
                // 3) does with three items.
                strError = "A prohibition names an item that is no longer in the list.";
            }
            if (strError != "")
            {
                MessageBox.Show(this, strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // Validation has ruled out a list of another kind, so oList is either the existing
            // predefined list or null when a new one is needed.
            var oList = (CPredefinedList)oFound;
            // A list change means a new list, a different list name, or item texts that differ
            // from the list's in content or order.
            bool bListChange = oList == null || strListName != Exercise.ListName || !oList.Select(o => o.Text).SequenceEqual(astrItems);
            // The settings go into a clone, so the exercise is untouched if the manager refuses.
            CMaxDiffDesignParams oParams = Exercise.DesignParams.Clone();
            oParams.NumItems = astrItems.Length;
            oParams.NumItemsPerSet = (int)nudItemsPerSet.Value;
            oParams.NumVersions = (int)nudVersions.Value;
            oParams.DesignSeed = (int)nudSeed.Value;
            // The prohibitions are replaced only when they differ, so an unchanged set still
            // compares equal in the design-ID check below.
            if (!oParams.ProhibitionsClone.SameAs(m_oProhibitions))
            {
                oParams.Prohibitions = m_oProhibitions;
            }
            // Every permission is asked before anything is written, so a refusal returns false
            // with nothing changed. AllowListChange is asked only when the list actually changes.
            if ((bListChange && !Study.MaxDiffManager.AllowListChange(Exercise))
                || !Study.MaxDiffManager.AllowSetDesignParams(Exercise, oParams)
                || !Study.MaxDiffManager.AllowSetNumQuestions(Exercise, (int)nudSets.Value))
            {
                return false;
            }

            // A new list is added to the study and announced before any item is written, so
            // listeners learn of the list before the item messages.
            if (oList == null)
            {
                oList = new CPredefinedList(strListName);
                Study.ListManager.Add(oList);
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.NEW_LIST, strListName);
            }
            Exercise.ListName = strListName;
            // Items are matched by position. The first min(old, new) keep their objects and take
            // the new text; extra items are appended or the tail is removed. For example, 5 old
            // and 3 new rewrites indexes 0 to 2 and deletes 3 and 4.
            int lOldCount = oList.Count;
            for (int i = 0; i < Math.Min(lOldCount, astrItems.Length); i++)
            {
                oList[i].Text = astrItems[i];
            }
            if (astrItems.Length > lOldCount)
            {
                foreach (string strItem in astrItems.Skip(lOldCount))
                {
                    oList.Add(new CListItem { Text = strItem });
                }
                // The message carries the first new index and the number added; 3 old and 5 new
                // sends 3 and 2.
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.ADD_LIST_ITEMS, Exercise.Name, strListName, lOldCount, astrItems.Length - lOldCount);
            }
            else if (astrItems.Length < lOldCount)
            {
                var alDeleted = Enumerable.Range(astrItems.Length, lOldCount - astrItems.Length).ToList();
                // Items are removed from the end down, so the indexes still to be removed stay
                // valid.
                for (int i = lOldCount - 1; i >= astrItems.Length; i--)
                {
                    oList.Remove(i);
                }
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_LIST_ITEMS, Exercise.Name, strListName, alDeleted);
            }

            // A new design ID is made only when some setting changed, so an unchanged exercise
            // keeps its design ID.
            if (!oParams.Equals(Exercise.DesignParams))
            {
                oParams.NewDesignID();
            }
            Exercise.DesignParams = oParams;
            // The questions are set last, after the list and the parameters are in place.
            Study.MaxDiffManager.SetQuestions(Exercise.Name, (int)nudSets.Value, Study.QuestionManager.Count);
            return true;
        }
    }
}
