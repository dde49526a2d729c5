/*
 * Lets the user edit a question's skip list in a grid whose rows mirror the Skips array one to
 * one, so row i is Skips[i]. FillGrid rebuilds every row from Skips. SaveRow writes each cell
 * change back to its CSkip, and the m_bFilling flag stops filling from triggering a save. Add and
 * Delete change Skips first and then refill the grid. The Check button raises QueryVerify before
 * running Verify, which stops at the first bad skip. Initialize must run after the properties are
 * set, because it builds the Skip To choices from QuestionNames and QuestionView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits the skips of one question (QuestionView) in a grid: when the skip is evaluated, where
    /// it goes, whether it always skips, its logic and a comment. The edits go straight into the
    /// Skips array given, so the question needs no extra save. Initialize fills the grid once
    /// QuestionNames, QuestionTypes, Skips and QuestionView are set.
    /// </summary>
    public class SkipEditor : UserControl
    {
        public delegate void QueryVerifyHandler(object Sender, QueryVerifyEventArgs e);

        /// <summary>
        /// Raised before the editor checks the skips, so that the host can check and save the
        /// question first; bCancel stops the check.
        /// </summary>
        public class QueryVerifyEventArgs : EventArgs
        {
            public bool bCancel;
        }

        public event QueryVerifyHandler QueryVerify;

        /// <summary>
        /// These are the Skip To choices that are not question names, in the order they head the
        /// list; SaveRow maps a cell text back to an enum value by comparing against their display
        /// strings.
        /// </summary>
        private static readonly ESkipToType.Enum[] s_aeOtherTargets =
        {
            ESkipToType.Enum.NEXT_QUESTION,
            ESkipToType.Enum.END_OF_BLOCK,
            ESkipToType.Enum.NEXT_LOOP_ITERATION,
            ESkipToType.Enum.END_OF_LOOP
        };

        private readonly DataGridView grdSkips;
        private readonly DataGridViewComboBoxColumn colType;
        private readonly DataGridViewComboBoxColumn colSkipTo;
        private readonly DataGridViewCheckBoxColumn colAlways;
        private readonly DataGridViewTextBoxColumn colLogic;
        private readonly DataGridViewTextBoxColumn colComment;
        private readonly Button cmdAdd;
        private readonly Button cmdDelete;
        private readonly Button cmdCheck;
        /// <summary>
        /// True while FillGrid adds rows, so that the CellValueChanged handler does not write
        /// half-built rows back into Skips.
        /// </summary>
        private bool m_bFilling;

        public SkipEditor()
        {
            colType = new DataGridViewComboBoxColumn { HeaderText = "Skip Type", Width = 80 };
            colType.Items.AddRange(ESkipType.EnumToString(ESkipType.Enum.PRE_SKIP), ESkipType.EnumToString(ESkipType.Enum.POST_SKIP));
            colSkipTo = new DataGridViewComboBoxColumn { HeaderText = "Skip To", Width = 140 };
            colAlways = new DataGridViewCheckBoxColumn { HeaderText = "Always Skip", Width = 70 };
            colLogic = new DataGridViewTextBoxColumn { HeaderText = "Skip Logic", AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill };
            colComment = new DataGridViewTextBoxColumn { HeaderText = "Comment", Width = 140 };
            grdSkips = new DataGridView
            {
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Location = new Point(4, 4),
                Size = new Size(592, 260)
            };
            grdSkips.Columns.AddRange(new DataGridViewColumn[] { colType, colSkipTo, colAlways, colLogic, colComment });
            cmdAdd = new Button { Text = "Add", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(4, 270), Size = new Size(80, 25) };
            cmdDelete = new Button { Text = "Delete", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(90, 270), Size = new Size(80, 25) };
            cmdCheck = new Button { Text = "Check", Anchor = AnchorStyles.Bottom | AnchorStyles.Left, Location = new Point(176, 270), Size = new Size(80, 25) };
            Size = new Size(600, 300);
            Controls.AddRange(new Control[] { grdSkips, cmdAdd, cmdDelete, cmdCheck });

            // The properties start empty so that Initialize, FillGrid and Verify can run before
            // the host sets them.
            QuestionNames = new List<string>();
            QuestionTypes = new List<EQuestionType.Enum>();
            Skips = new CSkipArray();
            QuestionView = "";

            // A combo box or check box cell raises CellValueChanged only once its edit is
            // committed, so committing on every dirty change saves a choice at once rather than
            // when the cell is left.
            grdSkips.CurrentCellDirtyStateChanged += (sender, e) =>
            {
                if (grdSkips.IsCurrentCellDirty)
                {
                    grdSkips.CommitEdit(DataGridViewDataErrorContexts.Commit);
                }
            };
            // A negative RowIndex does not refer to a skip row, so it is ignored.
            grdSkips.CellValueChanged += (sender, e) =>
            {
                if (!m_bFilling && e.RowIndex >= 0)
                {
                    SaveRow(e.RowIndex);
                }
            };
            cmdAdd.Click += (sender, e) =>
            {
                // A new skip starts from this question and goes to the next question; the rebuilt
                // grid puts its row last, and that row's Skip Logic cell is made current for
                // typing.
                Skips.Add(new CSkip { SkipFrom = QuestionView, SkipToType = ESkipToType.Enum.NEXT_QUESTION });
                FillGrid();
                grdSkips.CurrentCell = grdSkips.Rows[grdSkips.Rows.Count - 1].Cells[colLogic.Index];
            };
            cmdDelete.Click += (sender, e) =>
            {
                if (grdSkips.CurrentRow != null)
                {
                    // The row index equals the Skips index because FillGrid adds one row per skip,
                    // in order.
                    Skips.Remove(grdSkips.CurrentRow.Index);
                    FillGrid();
                }
            };
            cmdCheck.Click += (sender, e) =>
            {
                // A fresh args object starts with bCancel false, so with no handler the check
                // always runs; Verify shows its own message when it finds a problem.
                var oArgs = new QueryVerifyEventArgs();
                QueryVerify?.Invoke(this, oArgs);
                if (!oArgs.bCancel && Verify())
                {
                    MessageBox.Show("No errors were found in the skip logic.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            };
        }

        public string HelpContextId { get; set; }

        /// <summary>The study's question names, in questionnaire order.</summary>
        public List<string> QuestionNames { get; set; }

        /// <summary>The types of the questions in QuestionNames, position for position.</summary>
        public List<EQuestionType.Enum> QuestionTypes { get; set; }

        /// <summary>The skips being edited.</summary>
        public CSkipArray Skips { get; set; }

        /// <summary>The name of the question whose skips these are.</summary>
        public string QuestionView { get; set; }

        /// <summary>
        /// Fills the skip targets and the grid from the properties.
        /// </summary>
        public void Initialize()
        {
            // Clearing first lets Initialize run again after QuestionNames or QuestionView change
            // without doubling the list.
            colSkipTo.Items.Clear();
            colSkipTo.Items.AddRange(s_aeOtherTargets.Select(e => (object)ESkipToType.EnumToString(e)).ToArray());
            // The question itself is left out, compared without regard to case, so its own name is
            // not offered as a target.
            colSkipTo.Items.AddRange(QuestionNames.Where(n => !String.Equals(n, QuestionView, StringComparison.OrdinalIgnoreCase)).Cast<object>().ToArray());
            FillGrid();
        }

        /// <summary>
        /// The question was renamed: its skips start from the new name.
        /// </summary>
        public void RenameQuestion(string strNewName)
        {
            // Replacing the entry in place keeps QuestionNames in step with QuestionTypes; if the
            // old name is not found, only QuestionView and the skips change, and the Skip To list
            // keeps its entries until Initialize runs again.
            int lIndex = QuestionNames.FindIndex(n => String.Equals(n, QuestionView, StringComparison.OrdinalIgnoreCase));
            if (lIndex >= 0)
            {
                QuestionNames[lIndex] = strNewName;
            }
            QuestionView = strNewName;
            Skips.SetSkipsFrom(strNewName);
        }

        /// <summary>
        /// Checks every skip: a skip that is not always taken needs logic, and a skip to a named
        /// question needs a question of the study other than this one. The first problem is shown
        /// and its row selected.
        /// </summary>
        public bool Verify()
        {
            for (int i = 0; i < Skips.Count; i++)
            {
                CSkip oSkip = Skips[i];
                string strError = null;
                // For example, skip 2 with Always Skip unchecked and logic of only spaces trims to
                // empty and fails with "Skip 2 needs skip logic…"; a skip that is always taken
                // needs no logic.
                if (!oSkip.AlwaysSkip && oSkip.Logic.Trim() == "")
                {
                    strError = "Skip " + (i + 1) + " needs skip logic, or Always Skip must be checked.";
                }
                else if (oSkip.SkipToType == ESkipToType.Enum.NAMED_QUESTION
                         && (String.Equals(oSkip.SkipTo, QuestionView, StringComparison.OrdinalIgnoreCase)
                             || !QuestionNames.Any(n => String.Equals(n, oSkip.SkipTo, StringComparison.OrdinalIgnoreCase))))
                {
                    // A named target fails if it is this question, or if no entry in QuestionNames
                    // matches it without regard to case.
                    strError = "Skip " + (i + 1) + " must skip to another question of the study.";
                }
                if (strError != null)
                {
                    // Skips can hold more entries than the grid has rows when FillGrid has not
                    // run, so a row is selected only if it exists.
                    if (i < grdSkips.Rows.Count)
                    {
                        grdSkips.CurrentCell = grdSkips.Rows[i].Cells[colSkipTo.Index];
                    }
                    MessageBox.Show(strError, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Only the first problem is reported, and the skips after it are not checked.
                    return false;
                }
            }
            return true;
        }

        private void FillGrid()
        {
            m_bFilling = true;
            grdSkips.Rows.Clear();
            foreach (CSkip oSkip in Skips)
            {
                string strSkipTo = oSkip.SkipToType == ESkipToType.Enum.NAMED_QUESTION ? oSkip.SkipTo : ESkipToType.EnumToString(oSkip.SkipToType);
                // A target that Initialize did not list, such as a question name not in
                // QuestionNames, is added so that the combo box cell has an item matching its
                // value.
                if (!colSkipTo.Items.Contains(strSkipTo))
                {
                    colSkipTo.Items.Add(strSkipTo);
                }
                grdSkips.Rows.Add(ESkipType.EnumToString(oSkip.SkipType), strSkipTo, oSkip.AlwaysSkip, oSkip.Logic, oSkip.Comment);
            }
            m_bFilling = false;
        }

        /// <summary>
        /// Rewrites every field of Skips[lRow] from the row's cells, whichever cell changed.
        /// </summary>
        private void SaveRow(int lRow)
        {
            CSkip oSkip = Skips[lRow];
            DataGridViewRow oRow = grdSkips.Rows[lRow];
            // Any text other than the pre-skip text, including an empty cell, makes the skip a
            // post-skip.
            oSkip.SkipType = (string)oRow.Cells[colType.Index].Value == ESkipType.EnumToString(ESkipType.Enum.PRE_SKIP)
                ? ESkipType.Enum.PRE_SKIP
                : ESkipType.Enum.POST_SKIP;
            string strSkipTo = (string)oRow.Cells[colSkipTo.Index].Value ?? "";
            // A text equal to one of the four fixed targets' display strings gives that target and
            // clears SkipTo; any other text, even an empty one, is taken as a question name.
            int lOther = Array.FindIndex(s_aeOtherTargets, e => ESkipToType.EnumToString(e) == strSkipTo);
            if (lOther >= 0)
            {
                oSkip.SkipToType = s_aeOtherTargets[lOther];
                oSkip.SkipTo = "";
            }
            else
            {
                oSkip.SkipToType = ESkipToType.Enum.NAMED_QUESTION;
                oSkip.SkipTo = strSkipTo;
            }
            // An unset check box cell holds no bool, so it counts as unchecked.
            oSkip.AlwaysSkip = oRow.Cells[colAlways.Index].Value is bool && (bool)oRow.Cells[colAlways.Index].Value;
            // Empty text cells hold null, which is saved as an empty string.
            oSkip.Logic = (string)oRow.Cells[colLogic.Index].Value ?? "";
            oSkip.Comment = (string)oRow.Cells[colComment.Index].Value ?? "";
        }
    }
}
