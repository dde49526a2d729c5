using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Compose > Write Questionnaire: the study's questionnaire as a list of its questions by page, where
    /// questions are moved up and down, page breaks added and questions deleted. Deleting asks the study's
    /// listeners first (DELETE_QUESTIONS), as every deletion in the study does, so they can refuse or follow.
    /// </summary>
    public class frmWriteQuest : Form
    {
        private readonly ListView lvQuestions;

        public frmWriteQuest()
        {
            Text = "Write Questionnaire";
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 460);

            lvQuestions = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
            lvQuestions.Columns.Add("Page", 50);
            lvQuestions.Columns.Add("Question", 240);
            lvQuestions.Columns.Add("Type", 200);

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 120, Padding = new Padding(6) };
            oButtons.Controls.Add(MakeButton("Move Up", (s, e) => MoveSelected(-1)));
            oButtons.Controls.Add(MakeButton("Move Down", (s, e) => MoveSelected(1)));
            oButtons.Controls.Add(MakeButton("Add Page Break", (s, e) => AddPageBreak()));
            oButtons.Controls.Add(MakeButton("Delete", (s, e) => DeleteSelected()));
            var cmdClose = MakeButton("Close", null);
            cmdClose.DialogResult = DialogResult.OK;
            oButtons.Controls.Add(cmdClose);
            Controls.Add(lvQuestions);
            Controls.Add(oButtons);
            CancelButton = cmdClose;

            Load += (sender, e) => FillList(0);
        }

        public CStudy Study { get; set; }

        private static Button MakeButton(string strText, EventHandler oClick)
        {
            var oButton = new Button { Text = strText, Width = 104 };
            if (oClick != null)
            {
                oButton.Click += oClick;
            }
            return oButton;
        }

        private void FillList(int lSelect)
        {
            CQuestionManager oQuestions = Study.QuestionManager;
            lvQuestions.BeginUpdate();
            lvQuestions.Items.Clear();
            int lPage = 1;
            for (int i = 0; i < oQuestions.Count; i++)
            {
                IQuestion oQuestion = oQuestions[i];
                bool bBreak = oQuestion.QuestionType == EQuestionType.Enum.PAGE_BREAK;
                lvQuestions.Items.Add(new ListViewItem(new[] { bBreak ? "" : lPage.ToString(), bBreak ? "---- page break ----" : oQuestion.Name, EQuestionType.EnumToString(oQuestion.QuestionType) }));
                if (bBreak)
                {
                    lPage++;
                }
            }
            lvQuestions.EndUpdate();
            if (lSelect >= 0 && lSelect < lvQuestions.Items.Count)
            {
                lvQuestions.Items[lSelect].Selected = true;
                lvQuestions.Items[lSelect].EnsureVisible();
            }
        }

        private int SelectedIndex
        {
            get { return lvQuestions.SelectedIndices.Count > 0 ? lvQuestions.SelectedIndices[0] : -1; }
        }

        private void MoveSelected(int lStep)
        {
            int lIdx = SelectedIndex;
            if (lIdx < 0 || lIdx + lStep < 0 || lIdx + lStep >= Study.QuestionManager.Count)
            {
                return;
            }
            if (lStep < 0)
            {
                Study.QuestionManager.MoveQuestionUp(lIdx);
            }
            else
            {
                Study.QuestionManager.MoveQuestionDown(lIdx);
            }
            FillList(lIdx + lStep);
        }

        /// <summary>
        /// Adds a page break after the selected question (at the end when none is selected).
        /// </summary>
        private void AddPageBreak()
        {
            int lIdx = SelectedIndex < 0 ? Study.QuestionManager.Count : SelectedIndex + 1;
            Study.QuestionManager.Insert(new CQuestion { QuestionType = EQuestionType.Enum.PAGE_BREAK }, lIdx);
            FillList(lIdx);
        }

        private void DeleteSelected()
        {
            int lIdx = SelectedIndex;
            if (lIdx < 0)
            {
                return;
            }
            IQuestion oQuestion = Study.QuestionManager[lIdx];
            if (oQuestion.QuestionType == EQuestionType.Enum.PAGE_BREAK)
            {
                Study.QuestionManager.Remove(lIdx);
                FillList(Math.Min(lIdx, Study.QuestionManager.Count - 1));
                return;
            }
            if (MessageBox.Show(this, "Delete question '" + oQuestion.Name + "'?", GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            var arrQuestions = new ArrayList { (int)oQuestion.QuestionType, oQuestion.Name };
            bool bCancel = false;
            string strError = "";
            CGlobalVariables.Singleton.EventManager.InitiateQueryMessage(EEventMessage.Enum.DELETE_QUESTIONS, ref bCancel, ref strError, arrQuestions);
            if (bCancel)
            {
                if (strError != "")
                {
                    MessageBox.Show(this, strError, GlobalStrings.ST_PROGRAM_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                return;
            }
            Study.QuestionManager.RemoveIncludingPageBreak(lIdx);
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_QUESTIONS, arrQuestions);
            FillList(Math.Min(lIdx, Study.QuestionManager.Count - 1));
        }
    }
}
