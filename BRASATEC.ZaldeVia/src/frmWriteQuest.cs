using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Compose > Write Questionnaire: the study's questionnaire as a list of its questions by page, where
    /// questions and exercises are added after the selected row, edited, moved up and down, page breaks
    /// added and questions deleted. Deleting asks the study's listeners first (DELETE_QUESTIONS), as every
    /// deletion in the study does, so they can refuse or follow. Closing saves the study.
    /// </summary>
    public class frmWriteQuest : Form
    {
        /// <summary>
        /// The question types the Add list offers, in its order; the Start question comes with the study
        /// and the exercises' questions with their exercises, which follow these in the list.
        /// </summary>
        private static readonly EQuestionType.Enum[] m_aenumQuestionTypes =
        {
            EQuestionType.Enum.SELECT, EQuestionType.Enum.NUMERIC, EQuestionType.Enum.OPEN_END, EQuestionType.Enum.TEXT,
            EQuestionType.Enum.GRID, EQuestionType.Enum.CONSTANT_SUM, EQuestionType.Enum.RANKING, EQuestionType.Enum.FREE_FORMAT,
            EQuestionType.Enum.SEMANTIC_DIFF, EQuestionType.Enum.QUOTA, EQuestionType.Enum.TERMINATING
        };

        /// <summary>
        /// The exercise types the Add list offers after the questions; each is also the name a new exercise
        /// of the type is given (made unique by the name manager).
        /// </summary>
        private static readonly string[] m_astrExerciseTypes = { "CBC", "ACBC", "ACA", "CVA", "MaxDiff" };

        /// <summary>
        /// The tasks a new CBC exercise gets (random, fixed), as the CBC screen suggests for an exercise
        /// with none; a new CVA exercise gets as many tasks and a new MaxDiff exercise as many sets as the
        /// random tasks. The exercise's settings screen changes them.
        /// </summary>
        private const int m_lNewRandomTasks = 12;
        private const int m_lNewFixedTasks = 2;

        private readonly ListView lvQuestions;
        private readonly ComboBox cboAdd;

        static frmWriteQuest()
        {
            // The question editor's grid opens a question's texts so that their text and format can be changed.
            TypeDescriptor.AddAttributes(typeof(CFormattedText), new TypeConverterAttribute(typeof(ExpandableObjectConverter)));
        }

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

            lvQuestions.DoubleClick += (s, e) => EditSelected();

            var oButtons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 120, Padding = new Padding(6) };
            cboAdd = new ComboBox { Name = "cboAdd", DropDownStyle = ComboBoxStyle.DropDownList, Width = 104 };
            foreach (EQuestionType.Enum enumType in m_aenumQuestionTypes)
            {
                cboAdd.Items.Add(EQuestionType.EnumToString(enumType));
            }
            foreach (string strExerciseType in m_astrExerciseTypes)
            {
                cboAdd.Items.Add(strExerciseType + " Exercise");
            }
            cboAdd.SelectedIndex = 0;
            oButtons.Controls.Add(cboAdd);
            oButtons.Controls.Add(MakeButton("Add", (s, e) => AddSelectedType()));
            oButtons.Controls.Add(MakeButton("Edit...", (s, e) => EditSelected()));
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

            Load += (sender, e) => FillList(Study.QuestionManager.Count - 1);
            FormClosed += (sender, e) => new CStudyFile().Save(Study.Filename, Study);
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
        /// Where a new question goes: after the selected row, or at the end when none is selected.
        /// </summary>
        private int InsertIndex
        {
            get { return SelectedIndex < 0 ? Study.QuestionManager.Count : SelectedIndex + 1; }
        }

        /// <summary>
        /// Adds a page break after the selected question, named by the name manager as the program's
        /// other page breaks are.
        /// </summary>
        private void AddPageBreak()
        {
            string strError = "", strName = "";
            Study.NameManager.AddMangleIfVerified("PageBreak", ENameType.Enum.PAGE_BREAK, ref strError, ref strName);
            AddQuestion(EQuestionType.Enum.PAGE_BREAK, strName);
        }

        /// <summary>
        /// Adds what the Add list shows: a question of that type, named after the type by the name
        /// manager ("Select1", "Numeric1" ...), or an exercise.
        /// </summary>
        private void AddSelectedType()
        {
            int lItem = cboAdd.SelectedIndex;
            if (lItem >= m_aenumQuestionTypes.Length)
            {
                AddExercise(lItem - m_aenumQuestionTypes.Length);
                return;
            }
            string strError = "", strName = "";
            Study.NameManager.AddMangle(EQuestionType.EnumToString(m_aenumQuestionTypes[lItem]) + "1", ENameType.Enum.QUESTION, ref strError, ref strName);
            AddQuestion(m_aenumQuestionTypes[lItem], strName);
        }

        private void AddQuestion(EQuestionType.Enum enumType, string strName)
        {
            int lIdx = InsertIndex;
            IQuestion oQuestion = CQuestionManager.CreateQuestion(enumType);
            oQuestion.Name = strName;
            Study.QuestionManager.Insert(oQuestion, lIdx);
            FillList(lIdx);
        }

        /// <summary>
        /// Adds an exercise of the type m_astrExerciseTypes[lType] to its manager under a name from the name
        /// manager, and creates its questions after the selected row through the exercise's own hook, with
        /// the counts a new exercise starts with. The study tree then shows it.
        /// </summary>
        private void AddExercise(int lType)
        {
            int lIdx = InsertIndex;
            int lCount = Study.QuestionManager.Count;
            string strError = "", strName = "";
            Study.NameManager.AddMangle(m_astrExerciseTypes[lType], ENameType.Enum.EXERCISE, ref strError, ref strName);
            switch (lType)
            {
                case 0:
                    var oCbc = new CCbcExercise { Name = strName, ExerciseId = Study.CBCManager.GetNextExerciseId() };
                    Study.CBCManager.Add(oCbc);
                    oCbc.SetChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, m_lNewRandomTasks, lIdx);
                    oCbc.SetChoiceTasks(EQuestionType.Enum.CBC_FIXED_TASK, m_lNewFixedTasks, lIdx);
                    oCbc.FixedTaskDesignManager.SetNumConjointTasks(m_lNewFixedTasks);
                    break;
                case 1:
                    var oAcbc = new CAcbcExercise { Name = strName, ExerciseId = Study.AcbcManager.GetNextExerciseId() };
                    Study.AcbcManager.Add(oAcbc);
                    Study.AcbcManager.UpdateQuestionList(oAcbc, lIdx);
                    break;
                case 2:
                    var oAca = new CAcaExercise { Name = strName, ExerciseId = Study.ACAManager.GetNextExerciseId() };
                    Study.ACAManager.Add(oAca);
                    int lParMaxAtts, lParFirstStage, lParLastStage, lParPairsPerStage, lParQuestions, lCalMaxAtts, lCalQuestions;
                    oAca.GetRecommendedACAPairSettings(out lParMaxAtts, out lParFirstStage, out lParLastStage, out lParPairsPerStage, out lParQuestions);
                    oAca.GetRecommendedACACalSettings(out lCalMaxAtts, out lCalQuestions);
                    oAca.ParMaxAtts = lParMaxAtts;
                    oAca.ParNumAttsAtFirstStage = lParFirstStage;
                    oAca.ParNumAttsAtLastStage = lParLastStage;
                    oAca.ParNumPairsPerStage = lParPairsPerStage;
                    oAca.CalMaxAtts = lCalMaxAtts;
                    oAca.SetNumACAQuestions(EQuestionType.Enum.ACA_PAIR, lParQuestions, lIdx);
                    oAca.SetNumACAQuestions(EQuestionType.Enum.ACA_CALIBRATION, lCalQuestions, lIdx);
                    break;
                case 3:
                    var oCva = new CCvaExercise { Name = strName, ExerciseId = Study.CVAManager.GetNextExerciseId() };
                    Study.CVAManager.Add(oCva);
                    oCva.SetQuestions(m_lNewRandomTasks, lIdx);
                    break;
                default:
                    var oMaxDiff = new CMaxDiffExercise { Name = strName, ExerciseId = Study.MaxDiffManager.GetNextExerciseId() };
                    Study.MaxDiffManager.Add(oMaxDiff);
                    Study.MaxDiffManager.SetQuestions(strName, m_lNewRandomTasks, lIdx);
                    break;
            }
            // The exercise's last new row is selected, so that what is added next follows the exercise.
            FillList(lIdx + Study.QuestionManager.Count - lCount - 1);
            Study.UpdateTreeView();
        }

        /// <summary>
        /// Opens the selected row's editor: a ranking question's own screen, an exercise question's
        /// exercise settings, or for the other questions a grid of the question's settings and texts.
        /// Each edits a copy that replaces the question on OK. Page breaks have nothing to edit.
        /// </summary>
        private void EditSelected()
        {
            int lIdx = SelectedIndex;
            if (lIdx < 0 || Study.QuestionManager[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
            {
                return;
            }
            IQuestion oQuestion = Study.QuestionManager[lIdx];
            if (GlobalMethods.IsExerciseQuestionType(oQuestion.QuestionType))
            {
                if (ShowExerciseSettings(oQuestion) == DialogResult.OK)
                {
                    Study.UpdateTreeView();
                }
                FillList(Math.Min(lIdx, Study.QuestionManager.Count - 1));
                return;
            }
            IQuestion oCopy = oQuestion.Clone();
            if (oQuestion.QuestionType == EQuestionType.Enum.RANKING)
            {
                using (var frmRanking = new frmRANKINGForm { RankQuest = (CRankingQuestion)oCopy, ListManager = Study.ListManager, QuestionNames = Study.QuestionManager.GetQuestionNames(), QuestionTypes = Study.QuestionManager.GetQuestionTypes() })
                {
                    if (frmRanking.ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }
                }
            }
            else if (!EditInGrid(oQuestion.Name, oCopy))
            {
                return;
            }
            // A grid has a variable for each member of its list along VariableDir, which the list's messages keep in step.
            var oGrid = oCopy as CGridQuestion;
            CPredefinedList oVarList = oGrid == null ? null : Study.ListManager.GetParentListByName(oGrid.VariableDir == EGridDirection.Enum.ROWS ? oGrid.RowListName : oGrid.ColListName);
            if (oVarList != null)
            {
                oGrid.Variables.ChangeList(oVarList.Count);
            }
            Study.QuestionManager[lIdx] = oCopy;
            FillList(lIdx);
        }

        /// <summary>
        /// The settings screen of the exercise an exercise question belongs to, as the study tree opens it.
        /// </summary>
        private DialogResult ShowExerciseSettings(IQuestion oQuestion)
        {
            string strExercise = GlobalMethods.ExerciseNameFromQName(oQuestion.Name);
            EQuestionType.Enum enumType = oQuestion.QuestionType;
            if (CCBCManager.IsCBC(enumType))
            {
                return GlobalMethods.ShowCbcSettingsDlg(Study.CBCManager.ExerciseByName(strExercise).ExerciseId);
            }
            if (CAcbcManager.IsAcbcQType(enumType))
            {
                return GlobalMethods.ShowAcbcSettingsDlg(Study.AcbcManager.ExerciseByName(strExercise).ExerciseId);
            }
            if (enumType == EQuestionType.Enum.CVA)
            {
                return GlobalMethods.ShowCvaSettingsDlg(Study.CVAManager.ExerciseByName(strExercise).ExerciseId);
            }
            if (enumType == EQuestionType.Enum.MAXDIFF)
            {
                return GlobalMethods.ShowMaxDiffSettingsDlg(Study.MaxDiffManager.ExerciseByName(strExercise).ExerciseId);
            }
            return GlobalMethods.ShowACASettingsDlg(Study.ACAManager.ExerciseByName(strExercise).ExerciseId);
        }

        /// <summary>
        /// Shows the question copy's settings and texts in a property grid. OK renames the question through
        /// the study's listeners when its name was changed (a refused name keeps the dialog open).
        /// </summary>
        private bool EditInGrid(string strOldName, IQuestion oCopy)
        {
            using (var dlg = new Form { Text = EQuestionType.EnumToString(oCopy.QuestionType) + " Question - " + strOldName, StartPosition = FormStartPosition.CenterParent, ShowInTaskbar = false, MinimizeBox = false, ClientSize = new Size(460, 520) })
            {
                var pgQuestion = new PropertyGrid { Dock = DockStyle.Fill, ToolbarVisible = false, SelectedObject = oCopy };
                var pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
                var cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                var cmdOK = new Button { Text = "OK" };
                cmdOK.Click += (s, e) =>
                {
                    // The Start question keeps its name, as the question manager keeps it on a rename.
                    if (oCopy.QuestionType == EQuestionType.Enum.START)
                    {
                        oCopy.Name = strOldName;
                    }
                    if (oCopy.Name == strOldName || GlobalMethods.RenameQuestion(strOldName, oCopy.Name, dlg))
                    {
                        dlg.DialogResult = DialogResult.OK;
                    }
                };
                pnlButtons.Controls.Add(cmdCancel);
                pnlButtons.Controls.Add(cmdOK);
                dlg.Controls.Add(pgQuestion);
                dlg.Controls.Add(pnlButtons);
                dlg.AcceptButton = cmdOK;
                dlg.CancelButton = cmdCancel;
                return dlg.ShowDialog(this) == DialogResult.OK;
            }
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
                Study.NameManager.RemoveName(oQuestion.Name);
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
