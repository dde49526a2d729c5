/*
 * Keeps a study's ordered question list, in which page breaks are ordinary entries, so an entry's
 * page is one plus the number of page breaks before it. Next to the list it holds question
 * randomizations, page randomizations, randomized block sets and loops. Each of these is stored as
 * pairs of anchor question names, which are turned into list positions or page numbers on demand
 * through case-insensitive name dictionaries. The class answers event-manager messages, builds the
 * print tree and the printed report, and forwards translation, preview and test preparation to
 * each question. It also saves and loads a versioned line-based layout, builds per-page output
 * objects and verifies the whole structure. Most range queries first call OrderRandomSequences to
 * put anchors in list order; StudyVerify does that once and then blocks further reordering until
 * it finishes.
 */
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// CQuestionManager encapsulates functionality related to managing questions in a study.
    ///
    /// The member functions work mostly with array indexes, but a few of the member functions
    /// also work with symbols.
    /// </summary>
    public class CQuestionManager : IEventListener, IManageExportSymbols, IPrintStudy, ITranslatable, IPersistant,IEnumerable<IQuestion>
    {
        /// <summary>
        /// Save writes this as the first line and Load compares against it; numbers 1 to 4 are sent
        /// to their own readers. A change to the saved layout needs a new number here, with the
        /// present reader kept for files that carry the old one.
        /// </summary>
        private const int CurrentVersion = 5;
        /// <summary>
        /// The ordered entries, page breaks included. Positions matter: page numbers,
        /// position-based randomizations and loop regions are all derived from where entries sit,
        /// so any insert, removal or move shifts them.
        /// </summary>
        private List<IQuestion> m_aoQuestions;
        /// <summary>
        /// Filled in by the event manager during Register and handed back in Unregister; it stays 0
        /// until Register runs, and Clone does not copy it.
        /// </summary>
        private int m_lEventListenerId;
        /// <summary>
        /// When true, OrderRandomSequences returns at once. StudyVerify sets it after ordering
        /// once, so the checks it runs (some of them in parallel) do not replace RandomPages and
        /// RandomQuestions while others read them. It is cleared again in a finally block.
        /// </summary>
        private bool m_bDontOrderRandom;

        /// <summary>
        /// Every collection and print setting starts as a fresh object, so no property is null
        /// before Load or Clone replaces them.
        /// </summary>
        public CQuestionManager()
        {
            m_lEventListenerId = 0;
            QuotaQstOffset = 0;
            RandomBlocksQstOffset = 0;
            m_aoQuestions = new List<IQuestion>();
            // The range collections hold anchor names only. Positions and pages are recomputed
            // from those names on each query, so moving questions changes their ranges without
            // touching these objects.
            RandomQuestions = new CRandomSequenceArray();
            RandomPages = new CRandomSequenceArray();
            RandomBlocks = new CRandomizedBlockArray();
            Loops = new CLoopArray();
            // One print-settings object per checkbox node of the print tree. GetTreeViewNodes,
            // SetTreeViewNodes, Save and each reader visit them in their own fixed order, and
            // those orders must stay matched pairwise.
            QuestionsPS = new CPrintSettings();
            SettingPS = new CPrintSettings();
            SettingsDetailsPS = new CPrintSettings();
            SettingsLabelsPS = new CPrintSettings();
            SettingsListLogicPS = new CPrintSettings();
            SettingsSkipsPS = new CPrintSettings();
            SettingsErrorTextPS = new CPrintSettings();
            SettingsHeadPS = new CPrintSettings();
            SettingsJavaScriptPS = new CPrintSettings();
            QuestionListPS = new CPrintSettings();
            RandomizationPS = new CPrintSettings();
            SkipsPS = new CPrintSettings();
            ShowQuestionNamesGPS = new CPrintSettings();
            ShowVariableNamesGPS = new CPrintSettings();
            LoopsPS = new CPrintSettings();
        }

        #region IEventListener Implementation
        /// <summary>
        /// Handles two conversion messages itself, then passes every message, those two included,
        /// to each question and to the four range collections. For RENAME_QUESTION, varArgs[0]
        /// holds the old name and varArgs[1] the new one.
        /// </summary>
        public void ActionMessage(EEventMessage.Enum enumMessage, object[] varArgs)
        {
            switch (enumMessage)
            {
                // varArgs[0] is the study file being converted. The new start question goes to
                // position 0, the first page, which is where VerifyStartQuestion requires it to
                // be.
                case EEventMessage.Enum.ADD_START_QUESTION:
                    {
                        CStudyFile oStudyFile = (CStudyFile)(varArgs[0]);
                        IQuestion oQuestion = new CStartQuestion();
                        Insert(oQuestion, 0);
                        oStudyFile.AddConversionNote("A 'Start' question is now required.  It has been created for you.");
                        break;
                    }
                // The anchor name and the quota question come from the study file's conversion
                // cache. The name manager supplies a unique name based on "Quota", and only when
                // it succeeds is the question inserted.
                case EEventMessage.Enum.CONVERT_QUOTA_MANAGER:
                    {
                        CStudyFile oStudyFile = (CStudyFile)(varArgs[0]);
                        string strAnchor = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_ANCHOR));
                        IQuestion oQuestion = (IQuestion)oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_QUESTION);
                        string strMangledName = "", strError = "";
                        if (((CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager")).AddMangleIfVerified("Quota", ENameType.Enum.QUESTION, ref strError, ref strMangledName))
                        {
                            oQuestion.Name = strMangledName;
                            // GetQuestionIndex compares names case-sensitively and returns -1 when
                            // the anchor is gone. The insert position lIdx + 1 then becomes 0, so
                            // the quota lands at the top of the first page and the note asks the
                            // user to move it.
                            int lIdx = GetQuestionIndex(strAnchor);
                            Insert(oQuestion, lIdx + 1);
                            string strNote = "Quota Control now shows up in the question list.  A quota named '" + strMangledName + "' has been created for you.";
                            if (lIdx == -1)
                            {
                                strNote += "  Because the quota anchor question did not exist, the quota was placed on the first page.  Please move it to the appropriate location in the question list.";
                            }
                            oStudyFile.AddConversionNote(strNote);
                            // Stores the chosen name under the quota-name cache key and adds a
                            // null-valued entry keyed by the QUOTA_MANAGER token number.
                            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_QUOTA_NAME, strMangledName);
                            oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.QUOTA_MANAGER).ToString(), null);
                        }
                        else
                        {
                            // On failure nothing is inserted and the user only gets this warning;
                            // the forwarding below still runs for the message.
                            MessageBox.Show("There was a problem with the new name for the Quota when converting it.  " + strError +
                                "  The Quota will not be converted.", "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        break;
                    }
            }
            // The rename is applied before each question's own HandleActionMessage, so every
            // question already carries its new name when it handles the message.
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                // Start questions keep their name. Every other entry whose name equals the old
                // name, ignoring case, is renamed, and that includes a page break with that name.
                if (enumMessage == EEventMessage.Enum.RENAME_QUESTION && oQuestion.QuestionType != EQuestionType.Enum.START)
                {
                    if (String.Compare(oQuestion.Name, Convert.ToString(varArgs[0]), StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        oQuestion.Name = Convert.ToString(varArgs[1]);
                    }
                }
                oQuestion.HandleActionMessage(enumMessage, varArgs);
            }
            // The range collections receive the message after all questions have handled it, so
            // they see the question list in its final state.
            RandomBlocks.HandleActionMessage(enumMessage, varArgs);
            RandomPages.HandleActionMessage(enumMessage, varArgs);
            RandomQuestions.HandleActionMessage(enumMessage, varArgs);
            Loops.HandleActionMessage(enumMessage, varArgs);
            return;
                        }

        /// <summary>
        /// Lets this manager veto a pending change through bCancel. This method itself only ever
        /// sets bCancel to true and never resets it, so a cancel set earlier stays. For list
        /// messages, each question is asked whether the change invalidates it, and one yes/no
        /// dialog names all affected questions.
        /// </summary>
        public void QueryMessage(EEventMessage.Enum enumMessage, ref bool bCancel, ref string strError, object[] varArgs)
        {

            switch (enumMessage)
            {
                // All six list messages take the same path; only the dialog wording chosen below
                // differs.
                case EEventMessage.Enum.DELETE_LISTS:
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                case EEventMessage.Enum.CHANGE_PARENT_LIST:
                    // Names of the questions the change would invalidate. With none, no dialog
                    // appears and the change goes ahead as far as this manager is concerned.
                    List<string> oQuestions = m_aoQuestions.Where(t => t.DoesMessageInvalidate(enumMessage, varArgs)).Select(t => t.Name).ToList();
                    if (oQuestions.Count > 0)
                    {
                        switch (enumMessage)
                        {
                            case EEventMessage.Enum.ADD_LIST_ITEMS:
                                QueryAddListItem(oQuestions, ref bCancel);
                                break;
                            case EEventMessage.Enum.DELETE_LIST_ITEMS:
                                QueryDeleteListItems(oQuestions, ref bCancel);
                                break;
                            case EEventMessage.Enum.DELETE_LISTS:
                                QueryDeleteLists(oQuestions, ref bCancel);
                                break;
                            case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                            case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                                QueryMoveListItems(oQuestions, ref bCancel);
                                break;
                            case EEventMessage.Enum.CHANGE_PARENT_LIST:
                                QueryChangeParentList(oQuestions, ref bCancel);
                                break;    
                        }

                    }
                    break;
                case EEventMessage.Enum.DELETE_QUESTIONS:
                    // varArgs[0] alternates type code and name, the layout
                    // RemoveWithPrefixIncludingPageBreak returns, so stepping by 2 from 0 visits
                    // only the type codes. Example: [START, "Start", TEXT, "Q1"] is checked at
                    // positions 0 and 2.
                    ArrayList arrQuestions = (ArrayList)varArgs[0];
                    for (int lIdx = 0; lIdx < arrQuestions.Count; lIdx += 2)
                    {
                        EQuestionType.Enum enumType = (EQuestionType.Enum)Convert.ToInt32(arrQuestions[lIdx]);
                        if (enumType == EQuestionType.Enum.START)
                        {
                            MessageBox.Show(EQuestionType.EnumToString(enumType) + " questions cannot be deleted.",
                                "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            bCancel = true;
                            // Returning here skips the RandomBlocks and Loops queries, because the
                            // deletion is already refused.
                            return;
                        }
                    }
                    break;
            }

            // Both collections are queried for every message, even after a dialog above has set
            // bCancel. strError is passed without ref, so text they put into it does not reach
            // this method's caller.
            RandomBlocks.HandleQueryMessage(enumMessage, ref bCancel, strError, varArgs);
            Loops.HandleQueryMessage(enumMessage, ref bCancel, strError, varArgs);

            return;
        }

        /// <summary>
        /// Must run before any message can reach this manager; the event manager fills
        /// m_lEventListenerId.
        /// </summary>
        public void Register()
        {
            CGlobalVariables.Singleton.EventManager.RegisterAsListener(this, ref m_lEventListenerId);
        }


        public void Unregister()
        {
            CGlobalVariables.Singleton.EventManager.UnregisterAsListener(ref m_lEventListenerId);
        }

        #endregion

        #region IEventListener Helper Methods

        /// <summary>
        /// Builds a single message: the description, a blank line, each affected question name on
        /// its own line, another blank line, then the question for the user. Only a No answer sets
        /// bCancel; Yes leaves it as it was.
        /// </summary>
        private static void QueryUser(string strDescription, string strQuestionForUser, IEnumerable<string> oQuestions, ref bool bCancel)
        {
            var strBuilder = new System.Text.StringBuilder(strDescription + Environment.NewLine + Environment.NewLine);

            foreach (var q in oQuestions)
            {
                strBuilder.AppendLine(q);
            }

            strBuilder.Append(Environment.NewLine + strQuestionForUser);

            if (MessageBox.Show(strBuilder.ToString(), "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                bCancel = true;
            }
        }

        /// <summary>
        /// Each Query helper below only supplies QueryUser's wording for one list message.
        /// </summary>
        private static void QueryAddListItem(IEnumerable<string> oQuestions, ref bool bCancel)
        {
            QueryUser("The following questions are using the list to which the item will be added:",
                        "Are you sure you want to add the list member(s)?", oQuestions, ref bCancel);
        }

        private static void QueryChangeParentList(IEnumerable<string> oQuestions, ref bool bCancel)
        {
            QueryUser("The following questions use the constructed list whose parent is about to be changed:",
                        "Are you sure you want to change the parent list?", oQuestions, ref bCancel);
        }

        private static void QueryDeleteListItems(IEnumerable<string> oQuestions, ref bool bCancel)
        {
            QueryUser("The following questions are using one or more of the list members that are about to be deleted:",
                        "Are you sure you want to delete the specified list members?", oQuestions, ref bCancel);
        }

        private static void QueryDeleteLists(IEnumerable<string> oQuestions, ref bool bCancel)
        {
            QueryUser("The following questions are using one or more of the lists that are about to be deleted:",
                        "Are you sure you want to delete the specified lists?", oQuestions, ref bCancel);
        }

        private static void QueryMoveListItems(IEnumerable<string> oQuestions, ref bool bCancel)
        {
            QueryUser("The following questions are using one or more of the list members that are about to be moved:",
                        "Are you sure you want to move the specified list members?", oQuestions, ref bCancel);
        }
        #endregion

        #region IManageExportSymbols Implementation
        public void GetFriendlyItems(List<string> oItems)
        {
        }

        /// <summary>
        /// Runs the question's own LoadUploadSymbols once per loop iteration around it, passing the
        /// loop suffix such as ".1.2", so symbols inside loops are added once per iteration.
        /// oCallback must also implement IProgressMeter, or the cast throws InvalidCastException.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            var meter = (BRASATEC.Application.IProgressMeter)oCallback;
            IterateQuestionsWithLoops(meter, (index, loopsuffix) =>
            {
                // Checked on every call because the iterator only checks between list positions,
                // and a single position inside a loop region can trigger many calls.
                if (meter.CheckForCancel()) return;
                m_aoQuestions[index].LoadUploadSymbols(oSymbolTable, oCallback, enumType, loopsuffix);
            });
        }

        public void GetAllSymbolNames(List<string> oItems)
        {
        }

        #endregion

        #region IPrintStudy Implementation

        /// <summary>
        /// Backs the "Settings" group node, whose checkbox GetTreeViewNodes hides.
        /// </summary>
        public CPrintSettings SettingPS { get; set; }

        /// <summary>
        /// Builds the print tree that SetTreeViewNodes reads back node by node in the same order.
        /// The top level gets the Questions node and, for TEXT printing, the Skip Section node
        /// after it. Under Questions come Settings, then Question List with one subtree per entry,
        /// then for TEXT Randomization and Loops.
        /// </summary>
        public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            CCheckTreeViewNode oQuestsRoot = QuestionsPS.GetCheckTreeViewNode();
            oQuestsRoot.Name = "Questions";
            colTreeViewNodes.Add(oQuestsRoot);

            CCheckTreeViewNode oSettingsRoot = SettingPS.GetCheckTreeViewNode();
            oSettingsRoot.Name = "Settings";
            oSettingsRoot.CheckBox = false;
            oQuestsRoot.Children.Add(oSettingsRoot);

            CCheckTreeViewNode oNode;
            // TEXT printing offers seven per-question detail switches; any other method offers
            // only the two name-display switches. SetTreeViewNodes branches the same way, so both
            // calls must be made with the same method.
            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                oNode = SettingsDetailsPS.GetCheckTreeViewNode();
                oNode.Name = "Question Details";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsLabelsPS.GetCheckTreeViewNode();
                oNode.Name = "Header Labels";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsListLogicPS.GetCheckTreeViewNode();
                oNode.Name = "Constructed List Logic";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsSkipsPS.GetCheckTreeViewNode();
                oNode.Name = "Skip Logic";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsErrorTextPS.GetCheckTreeViewNode();
                oNode.Name = "Error Text";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsHeadPS.GetCheckTreeViewNode();
                oNode.Name = "HTML <head> Tag";
                oSettingsRoot.Children.Add(oNode);

                oNode = SettingsJavaScriptPS.GetCheckTreeViewNode();
                oNode.Name = "Custom JavaScript Verification";
                oSettingsRoot.Children.Add(oNode);
            }
            else
            {
                oNode = ShowQuestionNamesGPS.GetCheckTreeViewNode();
                oNode.Name = "Show Question Names";
                oSettingsRoot.Children.Add(oNode);

                oNode = ShowVariableNamesGPS.GetCheckTreeViewNode();
                oNode.Name = "Show Variable Names";
                oSettingsRoot.Children.Add(oNode);
            }

            CCheckTreeViewNode oListRoot = QuestionListPS.GetCheckTreeViewNode();
            oListRoot.Name = "Question List";
            oQuestsRoot.Children.Add(oListRoot);

            // Every entry, page breaks included, appends its own nodes. SetTreeViewNodes later
            // lets each entry take them back in the same list order, so the list must not change
            // between the two calls.
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                ((IPrintStudy)oQuestion).GetTreeViewNodes(oListRoot.Children, enumMethod);
            }

            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                oNode = RandomizationPS.GetCheckTreeViewNode();
                oNode.Name = "Randomization";
                oQuestsRoot.Children.Add(oNode);

                oNode = SkipsPS.GetCheckTreeViewNode();
                // Skip Section is a sibling of Questions at the top level, whereas Randomization
                // and Loops sit under Questions.
                oNode.Name = "Skip Section";
                colTreeViewNodes.Add(oNode);

                oNode = LoopsPS.GetCheckTreeViewNode();
                oNode.Name = "Loops";
                oQuestsRoot.Children.Add(oNode);
            }
        }


        /// <summary>
        /// Prints the Questions section when its node is checked, or always when bForce is set, and
        /// then the Skip Section under its own check. The | operator here only combines two
        /// booleans, giving the same result as ||.
        /// </summary>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            if (QuestionsPS.Checked | bForce)
            {
                // Adds a key for each checked detail switch so each question's PrintToFile can see
                // it; RemovePrintSettings takes the keys out before the section ends.
                // Hashtable.Add throws ArgumentException if the caller's dictionary already holds
                // one of those keys.
                AddPrintSettings(dictSettings);
                if (QuestionListPS.Checked | bForce)
                {
                    oFile.Header1("Questions");
                    // Only checked entries are printed, unless bForce is set. Page breaks survive
                    // only between printed questions, as GetPrintedQuestions explains.
                    IList<IQuestion> oPrintedQuestions = GetPrintedQuestions(EPrintMethod.Enum.TEXT, bForce);

                    oFile.Header2("Question List");
                    oFile.WriteLine("");
                    for (int lIdx = 0; lIdx < oPrintedQuestions.Count; lIdx++)
                    {
                        IQuestion oQuestion = oPrintedQuestions[lIdx];
                        // Page breaks are left out of the name list. A blank line precedes every
                        // entry after position 0, and since the filtered list never starts with a
                        // page break, that means every name but the first.
                        if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            if (lIdx != 0)
                            {
                                oFile.WriteLine("");
                            }
                            oFile.WriteLine("\t" + oQuestion.Name + " (" + EQuestionType.EnumToString(oQuestion.QuestionType) + ")");
                        }
                    }

                    // Only entries with at least one data field are listed. A blank line is
                    // written before the next non-break entry whenever the previous one was
                    // listed, even if the next one is not. Example: A (2), B (0), C (3) prints A,
                    // a blank line, then C.
                    oFile.Header2("Data Field Usage");
                    bool bPreviousWritten = false;
                    for (int lIdx = 0; lIdx < oPrintedQuestions.Count; lIdx++)
                    {
                        IQuestion oQuestion = oPrintedQuestions[lIdx];
                        if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            if (lIdx != 0 & bPreviousWritten)
                            {
                                oFile.WriteLine("");
                            }
                            bPreviousWritten = false;
                            int lCiWSize = oQuestion.CiWSize;
                            if (lCiWSize >= 1)
                            {
                                oFile.WriteLine("\t" + oQuestion.Name + " (" + lCiWSize + ")");
                                bPreviousWritten = true;
                            }
                        }
                    }

                    // Page breaks are printed here too, through their own PrintToFile, with one
                    // blank line between consecutive entries.
                    oFile.Header2("Questionnaire");
                    for (int lIdx = 0; lIdx < oPrintedQuestions.Count; lIdx++)
                    {
                        IPrintStudy oIPrintStudy = (IPrintStudy)oPrintedQuestions[lIdx];
                        if (lIdx != 0)
                        {
                            oFile.WriteLine("");
                        }
                        oIPrintStudy.PrintToFile(oFile, dictSettings, bForce);
                    }
                }

                // These two sections depend only on their own checkboxes; bForce does not turn
                // them on.
                if (RandomizationPS.Checked)
                {
                    PrintStudyRandomize(oFile);
                }

                if (LoopsPS.Checked)
                {
                    PrintStudyLoops(oFile, dictSettings);
                }
                // Runs before the Skip Section, so the detail keys added above are gone from the
                // caller's dictionary by the time this method returns.
                RemovePrintSettings(dictSettings);
            }
            // Lists pre-skips and then post-skips for every question that has any, with a blank
            // line after each. It walks the full list, not the filtered one.
            if (SkipsPS.Checked | bForce)
            {
                oFile.Header1("Skip Section");
                foreach (IQuestion oQuestion in m_aoQuestions)
                {
                    if (oQuestion.Skips.Count > 0)
                    {
                        oQuestion.Skips.PrintToFile(oFile, dictSettings, bForce,
                            ESkipType.Enum.PRE_SKIP, false);
                        oQuestion.Skips.PrintToFile(oFile, dictSettings, bForce,
                            ESkipType.Enum.POST_SKIP, false);
                        oFile.WriteLine("");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the tree built by GetTreeViewNodes back into the print settings. Each node is
        /// removed from the front of its collection once used, so the next reader of that
        /// collection finds its own node at index 0. Returns true if any SetCheckTreeViewNode call,
        /// including each question's, returned true.
        /// </summary>
        public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
        {
            CCheckTreeViewNode oNode;
            bool bReturn = false;

            CCheckTreeViewNode oQuestsRoot = (CCheckTreeViewNode)colTreeViewNodes[0];
            // Removing the consumed node lets whatever reads this collection next start at index
            // 0; every node below is removed after use for the same reason.
            colTreeViewNodes.RemoveAt(0);

            if (QuestionsPS.SetCheckTreeViewNode(oQuestsRoot))
            {
                bReturn = true;
            }

            CCheckTreeViewNode oSettingsRoot = (CCheckTreeViewNode)oQuestsRoot.Children[0];
            oQuestsRoot.Children.RemoveAt(0);

            if (SettingPS.SetCheckTreeViewNode(oSettingsRoot))
            {
                bReturn = true;
            }

            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsDetailsPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsLabelsPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsListLogicPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsSkipsPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsErrorTextPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsHeadPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (SettingsJavaScriptPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }
            }
            else
            {
                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (ShowQuestionNamesGPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oSettingsRoot.Children[0];
                oSettingsRoot.Children.RemoveAt(0);
                if (ShowVariableNamesGPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }
            }

            CCheckTreeViewNode oListRoot = (CCheckTreeViewNode)oQuestsRoot.Children[0];
            oQuestsRoot.Children.RemoveAt(0);
            if (QuestionListPS.SetCheckTreeViewNode(oListRoot))
            {
                bReturn = true;
            }

            // Each entry consumes its own nodes from the Question List children in list order,
            // mirroring how they were added.
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (((IPrintStudy)oQuestion).SetTreeViewNodes(oListRoot.Children, enumMethod))
                {
                    bReturn = true;
                }
            }

            if (enumMethod == EPrintMethod.Enum.TEXT)
            {
                oNode = (CCheckTreeViewNode)oQuestsRoot.Children[0];
                oQuestsRoot.Children.RemoveAt(0);
                if (RandomizationPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                // Skip Section is taken from the top-level collection again, which now starts with
                // it because the Questions node was removed at the top.
                oNode = (CCheckTreeViewNode)colTreeViewNodes[0];
                colTreeViewNodes.RemoveAt(0);
                if (SkipsPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }

                oNode = (CCheckTreeViewNode)oQuestsRoot.Children[0];
                oQuestsRoot.Children.RemoveAt(0);
                if (LoopsPS.SetCheckTreeViewNode(oNode))
                {
                    bReturn = true;
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Prints the three randomization kinds. Question randomizations show their anchor names,
        /// with "Undefined" only for an empty name. Page randomizations and blocks show the
        /// anchors' page numbers and then their names, with "Undefined" for any anchor that no
        /// longer matches a question exactly.
        /// </summary>
        private void PrintStudyRandomize(IPrintToFile oFile)
        {
            oFile.Header2("Randomization");
            int lCurQIdx1, lCurQIdx2;

            if (RandomQuestions.Count > 0)
            {
                oFile.Label1("Randomize Questions on a Page");

                for (int lIdx = 0; lIdx < RandomQuestions.Count; lIdx++)
                {
                    if (RandomQuestions[lIdx].Question1 != "")
                    {
                        oFile.WriteText(RandomQuestions[lIdx].Question1);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" to ");
                    if (RandomQuestions[lIdx].Question2 != "")
                    {
                        oFile.WriteText(RandomQuestions[lIdx].Question2);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteLine("");
                }
            }
            if (RandomPages.Count > 0)
            {
                oFile.Label1("Randomize Pages");
                for (int lIdx = 0; lIdx < RandomPages.Count; lIdx++)
                {
                    // GetQuestionIndex is case-sensitive, so an anchor that differs from the
                    // question's name only in case prints as Undefined here.
                    lCurQIdx1 = GetQuestionIndex(RandomPages[lIdx].Question1);
                    lCurQIdx2 = GetQuestionIndex(RandomPages[lIdx].Question2);
                    oFile.WriteText("Page ");
                    if (lCurQIdx1 >= 0)
                    {
                        oFile.WriteText(GetPageNum(lCurQIdx1).ToString());
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" to ");
                    if (lCurQIdx2 >= 0)
                    {
                        oFile.WriteText(GetPageNum(lCurQIdx2).ToString());
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" (");
                    if (lCurQIdx1 >= 0)
                    {
                        oFile.WriteText(RandomPages[lIdx].Question1);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" to ");
                    if (lCurQIdx2 >= 0)
                    {
                        oFile.WriteText(RandomPages[lIdx].Question2);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteLine(")");
                }
            }
            if (RandomBlocks.Count > 0)
            {
                oFile.Label1("Randomize Blocks");
                for (int lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
                {
                    if (lSetIdx > 0)
                    {
                        oFile.WriteLine();
                    }
                    // Sets and blocks are numbered from 1 for display.
                    oFile.Label2("Set " + (lSetIdx + 1));
                    CRandomizedBlock oRandomBlock = RandomBlocks[lSetIdx];
                    // A set that is not randomized names its constructed list here; a randomized
                    // set prints nothing on this line.
                    if (oRandomBlock.Randomize == false)
                    {
                        oFile.WriteText("Using Constructed List '" + oRandomBlock.ConstructedList + "'");
                    }
                    oFile.WriteLine();
                    for (int lIdx = 0; lIdx < oRandomBlock.Blocks.Count; lIdx++)
                    {
                        oFile.WriteTab();
                        oFile.WriteText("Block " + (lIdx + 1) + " is page ");
                        lCurQIdx1 = GetQuestionIndex(oRandomBlock.Blocks[lIdx].Question1);
                        lCurQIdx2 = GetQuestionIndex(oRandomBlock.Blocks[lIdx].Question2);
                        if (lCurQIdx1 >= 0)
                        {
                            oFile.WriteText(GetPageNum(lCurQIdx1).ToString());
                        }
                        else
                        {
                            oFile.ErrorText("Undefined");
                        }
                        oFile.WriteText(" to page ");
                        if (lCurQIdx2 >= 0)
                        {
                            oFile.WriteText(GetPageNum(lCurQIdx2).ToString());
                        }
                        else
                        {
                            oFile.ErrorText("Undefined");
                        }
                        oFile.WriteText(" (");
                        if (lCurQIdx1 >= 0)
                        {
                            oFile.WriteText(oRandomBlock.Blocks[lIdx].Question1);
                        }
                        else
                        {
                            oFile.ErrorText("Undefined");
                        }
                        oFile.WriteText(" to ");
                        if (lCurQIdx2 >= 0)
                        {
                            oFile.WriteText(oRandomBlock.Blocks[lIdx].Question2);
                        }
                        else
                        {
                            oFile.ErrorText("Undefined");
                        }
                        oFile.WriteLine(")");
                    }
                }
            }
        }

        /// <summary>
        /// Prints the Loops heading even when there are no loops. For each loop it then prints its
        /// name, the members of its list, and its anchor page range and names, with "Undefined" for
        /// a missing list or anchor.
        /// </summary>
        private void PrintStudyLoops(IPrintToFile oFile, Hashtable dictSettings)
        {
            oFile.Header2("Loops");
            CListManager oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            if (Loops.Count > 0)
            {
                foreach (CLoop oLoop in Loops)
                {
                    oFile.Header3("Loop Name: " + oLoop.Name);
                    oFile.Label1("Loop Items");
                    IList oList = oListMgr.GetListByName(oLoop.ListName);
                    if (oList == null)
                    {
                        oFile.ErrorText("Undefined");
                        oFile.WriteLine("");
                    }
                    else
                    {
                        IPrintStudy oIPrintStudy = (IPrintStudy)oList;
                        // The list-question-view key is present only for this one list print and
                        // is removed right after, leaving dictSettings as it was. Hashtable.Add
                        // throws ArgumentException if the key is already there.
                        dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW, null);
                        oIPrintStudy.PrintToFile(oFile, dictSettings, true);
                        dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_LIST_QUESTION_VIEW);
                    }
                    oFile.WriteLine("");
                    int lCurQIdx1 = GetQuestionIndex(oLoop.AnchorQuestions.Question1);
                    int lCurQIdx2 = GetQuestionIndex(oLoop.AnchorQuestions.Question2);

                    oFile.WriteText("Page ");
                    if (lCurQIdx1 >= 0)
                    {
                        oFile.WriteText(GetPageNum(lCurQIdx1).ToString());
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" to ");
                    if (lCurQIdx2 >= 0)
                    {
                        oFile.WriteText(GetPageNum(lCurQIdx2).ToString());
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" (");
                    if (lCurQIdx1 >= 0)
                    {
                        oFile.WriteText(oLoop.AnchorQuestions.Question1);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteText(" to ");
                    if (lCurQIdx2 >= 0)
                    {
                        oFile.WriteText(oLoop.AnchorQuestions.Question2);
                    }
                    else
                    {
                        oFile.ErrorText("Undefined");
                    }
                    oFile.WriteLine(")");
                }
            }
        }

        /// <summary>
        /// Each checked switch adds one key with a null value. The key's presence is the signal;
        /// the value is never read here.
        /// </summary>
        private void AddPrintSettings(IDictionary dictSettings)
        {
            if (SettingsDetailsPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS, null);
            }
            if (SettingsLabelsPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS, null);
            }
            if (SettingsListLogicPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_LIST_LOGIC, null);
            }
            if (SettingsSkipsPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC, null);
            }
            if (SettingsErrorTextPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT, null);
            }
            if (SettingsHeadPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG, null);
            }
            if (SettingsJavaScriptPS.Checked)
            {
                dictSettings.Add(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION, null);
            }
        }

        /// <summary>
        /// Removes whichever detail keys are present, so it works however many keys
        /// AddPrintSettings added.
        /// </summary>
        private static void RemovePrintSettings(IDictionary dictSettings)
        {
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEADER_LABELS);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_LIST_LOGIC))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_LIST_LOGIC);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_SKIP_LOGIC);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_HEAD_TAG);
            }
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION))
            {
                dictSettings.Remove(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_JAVASCRIPT_VERIFICATION);
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Counts every entry, page breaks included; QuestionCount excludes them.
        /// </summary>
        public int Count
        {
            get
            {
                return m_aoQuestions.Count;
            }
        }

        /// <summary>
        /// Indexes the raw list, page breaks included. The setter replaces an entry without
        /// touching the name manager or the range collections.
        /// </summary>
        public IQuestion this[int lIndex]
        {
            get
            {
                return m_aoQuestions[lIndex];
            }
            set
            {
                m_aoQuestions[lIndex] = value;
            }
        }

        /// <summary>
        /// Entries that are not page breaks; unlike GetCiwSize, loop iterations do not multiply
        /// this count.
        /// </summary>
        public int QuestionCount
        {
            get
            {
                return m_aoQuestions.Count(x => x.QuestionType != EQuestionType.Enum.PAGE_BREAK);
            }
        }

        public int QuotaQstOffset { get; set; }

        public CRandomizedBlockArray RandomBlocks { get; set; }

        public int RandomBlocksQstOffset { get; set; }

        public int LoopQstOffset { get; set; }

        /// <summary>
        /// OrderRandomSequences assigns new arrays to RandomPages and RandomQuestions, so a
        /// reference taken before ordering may no longer be the manager's array afterwards.
        /// </summary>
        public CRandomSequenceArray RandomPages { get; set; }

        public CRandomSequenceArray RandomQuestions { get; set; }

        public CLoopArray Loops { get; set; }

        public CPrintSettings QuestionsPS { get; set; }

        public CPrintSettings SettingsDetailsPS { get; set; }

        public CPrintSettings SettingsLabelsPS { get; set; }

        public CPrintSettings SettingsListLogicPS { get; set; }

        public CPrintSettings SettingsSkipsPS { get; set; }

        public CPrintSettings SettingsErrorTextPS { get; set; }

        public CPrintSettings SettingsHeadPS { get; set; }

        public CPrintSettings SettingsJavaScriptPS { get; set; }

        public CPrintSettings QuestionListPS { get; set; }

        public CPrintSettings RandomizationPS { get; set; }

        public CPrintSettings ShowVariableNamesGPS { get; set; }

        public CPrintSettings ShowQuestionNamesGPS { get; set; }

        public CPrintSettings SkipsPS { get; set; }

        public CPrintSettings LoopsPS { get; set; }
        #endregion
        #region Public Methods
        /// <summary>
        /// Each entry loads its own translations in list order with the same prefixes; nothing is
        /// added at manager level.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                ((ITranslatable)oQuestion).LoadFromLangFile(oLangFile, dictUnusedTransIds, oCallback, strPrefix,
                                           strHrPrefix);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                ((ITranslatable)oQuestion).SaveToLangFile(oLangFile, oCallback, strPrefix);
            }
        }

        /// <summary>
        /// Converts a random sequence array from question names to page numbers
        /// </summary>
        /// <param name="oSequenceArray">A Random Sequence Array</param>
        /// <param name="bRemoveMissing">True if missing questions should be removed
        /// from the random sequence array (i.e. a missing question's index is -1)</param>
        public CTupleArray RandomSequenceArrayToPageNums(CRandomSequenceArray oSequenceArray, bool bRemoveMissing)
        {
            var dictPageNums = GetQuestionNamesWithPageNum();
            var oTuples = RandomSequenceArrayToQuestionIdxs(oSequenceArray, bRemoveMissing);
            foreach (var oT in oTuples)
            {
                if (oT[0] != -1) oT[0] = dictPageNums[m_aoQuestions[oT[0]].Name];
                if (oT[1] != -1) oT[1] = dictPageNums[m_aoQuestions[oT[1]].Name];
            }

            return oTuples;
        }

        public void Add(IQuestion oQuestion)
        {
            m_aoQuestions.Add(oQuestion);
        }

        /// <summary>
        /// True when both questions' pages fall inside the same block, inclusive at both ends, of
        /// any randomized block set. Example: a block on pages 3 to 5 covers questions on pages 3
        /// and 5, but not a pair on pages 3 and 6.
        /// </summary>
        public bool AreQuestionsInSameRandomBlock(int lIdx1, int lIdx2)
        {
            // Ordering first makes each block's pair read start to end, so the range test below
            // does not see a start that comes after its end.
            OrderRandomSequences();

            if (lIdx1 >= 0 && lIdx2 >= 0)
            {
                int lPage1 = GetPageNum(lIdx1);
                int lPage2 = GetPageNum(lIdx2);

                for (int lSeqIdx = 0; lSeqIdx <= RandomBlocks.Count - 1; lSeqIdx++)
                {
                    CTupleArray oTupleArray = RandomSequenceArrayToPageNums(RandomBlocks[lSeqIdx].Blocks, true);
                    if (oTupleArray.Any(t => lPage1 >= t[0] && lPage1 <= t[1] && lPage2 >= t[0] && lPage2 <= t[1]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test against page randomizations, which OrderRandomSequences sorts by the position
        /// of their earlier anchor. Because of that sort, the scan can stop at the first range
        /// starting after either page: no later range can contain it.
        /// </summary>
        public bool AreQuestionsInvolvedInSamePageRandomizationByIdx(int lIdx1, int lIdx2)
        {
            OrderRandomSequences();
            bool bRetVal = false;

            if (lIdx1 >= 0 && lIdx2 >= 0)
            {
                int lPage1 = GetPageNum(lIdx1);
                int lPage2 = GetPageNum(lIdx2);

                CTupleArray oTupleArray = RandomSequenceArrayToPageNums(RandomPages, true);
                foreach (CTuple oTuple in oTupleArray)
                {
                    if (lPage1 >= oTuple[0] && lPage1 <= oTuple[1] &&
                        lPage2 >= oTuple[0] && lPage2 <= oTuple[1])
                    {
                        bRetVal = true;
                        break;
                    }
                    if (lPage1 < oTuple[0])
                    {
                        break;
                    }
                    if (lPage2 < oTuple[0])
                    {
                        break;
                    }
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Clones each entry, range collection and print setting through its own Clone. The copy
        /// gets a listener id of 0, is not registered with the event manager and starts with
        /// reordering allowed.
        /// </summary>
        public CQuestionManager Clone()
        {
            CQuestionManager oNewQuestionManager = new CQuestionManager();
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oNewQuestionManager.Add(oQuestion.Clone());
            }
            oNewQuestionManager.RandomPages = RandomPages.Clone();
            oNewQuestionManager.RandomQuestions = RandomQuestions.Clone();
            oNewQuestionManager.RandomBlocks = RandomBlocks.Clone();
            oNewQuestionManager.Loops = Loops.Clone();
            oNewQuestionManager.QuestionsPS = QuestionsPS.Clone();
            oNewQuestionManager.SettingPS = SettingPS.Clone();
            oNewQuestionManager.SettingsDetailsPS = SettingsDetailsPS.Clone();
            oNewQuestionManager.SettingsLabelsPS = SettingsLabelsPS.Clone();
            oNewQuestionManager.SettingsListLogicPS = SettingsListLogicPS.Clone();
            oNewQuestionManager.SettingsSkipsPS = SettingsSkipsPS.Clone();
            oNewQuestionManager.SettingsErrorTextPS = SettingsErrorTextPS.Clone();
            oNewQuestionManager.SettingsHeadPS = SettingsHeadPS.Clone();
            oNewQuestionManager.SettingsJavaScriptPS = SettingsJavaScriptPS.Clone();
            oNewQuestionManager.QuestionListPS = QuestionListPS.Clone();
            oNewQuestionManager.RandomizationPS = RandomizationPS.Clone();
            oNewQuestionManager.SkipsPS = SkipsPS.Clone();
            oNewQuestionManager.ShowQuestionNamesGPS = ShowQuestionNamesGPS.Clone();
            oNewQuestionManager.ShowVariableNamesGPS = ShowVariableNamesGPS.Clone();
            oNewQuestionManager.LoopsPS = LoopsPS.Clone();
            return oNewQuestionManager;
        }

        /// <summary>
        /// Gets the number of data fields used by the questionnaire, counting each question
        /// once per visit of the loops around it. Returns -1 on overflow.
        /// </summary>
        public int GetCiwSize()
        {
            // With loops present, each question's data fields are multiplied by the number of
            // times its enclosing loops repeat it.
            CTupleArray oPages;
            List<int> oPageLoopIdxs;
            List<CLoop> oLoops;
            int i, j, NEWCiw = 0;
            int lLoopVisitCount;

            //if no Loops found do old way, and calculate like normal
            if (Loops.Count == 0)
            {
                // Enumerable.Sum over int uses checked arithmetic, so in this path an overflow
                // throws OverflowException rather than returning -1.
                return m_aoQuestions.Sum(t => t.CiWSize);
            }

            CListManager oListMgr = (CListManager)(CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));

            // Orders the Random Sequences so that random sequences are always performed from
            // left to right
            OrderRandomSequences();

            // Case-insensitive map from name to page; page breaks are not in it.
            CQuestionManager.QuestionDictionaryHelper oQuestsAndPageNums = GetQuestionNamesWithPageNum();


            // Inclusive test of a page number against a loop's page range.
            Func<CTuple, int, bool> oCheckPageNum = (CTuple oT1, int iPageNum) =>
            {
                if ((iPageNum >= oT1[0]) && (iPageNum <= oT1[1]))
                {
                    return true;
                }
                else return false;
            };

            //combine all the loops anchors into a RandomSequence
            CRandomSequenceArray oLoopsAnchors = new CRandomSequenceArray();
            NEWCiw = 0;
            foreach (CLoop oLoop in Loops)
            {
                // Collects each loop's anchor pair. They are converted below with missing anchors
                // kept as -1, so the page range at position j still belongs to Loops[j].
                oLoopsAnchors.Add(oLoop.AnchorQuestions);
            }
            //convert the questions to Page Numbers
            oPages = RandomSequenceArrayToPageNums(oLoopsAnchors, false);
            oPageLoopIdxs = new List<int>();

            for (i = 0; i < m_aoQuestions.Count; i++)
            {
                if (m_aoQuestions[i].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                {
                    // create a list of loops at this page
                    int tempCiW = m_aoQuestions[i].CiWSize;
                    // Reused for each question; it holds the positions in Loops of the loops whose
                    // page range contains this question's page.
                    oPageLoopIdxs.Clear();
                    for (j = 0; j < Loops.Count; j++)
                    {
                        if (oCheckPageNum(oPages[j], oQuestsAndPageNums[m_aoQuestions[i].Name]))
                        {
                            oPageLoopIdxs.Add(j);
                        }
                    }
                    // Orders the enclosing loops outermost first. Between two different ranges,
                    // the one that starts earlier or ends later sorts first, and equal ranges
                    // compare as 0. The product computed below does not depend on this order.
                    oPageLoopIdxs.TimSort((lIdxA, lIdxB) =>
                            {
                                if ((oPages[lIdxA][0] != oPages[lIdxB][0]) || (oPages[lIdxA][1] != oPages[lIdxB][1]))
                                {
                                    if ((oPages[lIdxA][0] < oPages[lIdxB][0]) || (oPages[lIdxA][1] > oPages[lIdxB][1]))
                                    { return -1; }
                                    return 1;
                                }
                                else
                                    return 0; //they are equal
                            });



                    // Reversed so the innermost loop comes first, as GetLoopsGivenPredicate also
                    // returns them.
                    oLoops = oPageLoopIdxs.Select(k => Loops[k]).Reverse().ToList();
                    // An empty list becomes null, so the multiplier below stays 1 for questions
                    // outside every loop.
                    oLoops = oLoops.Count == 0 ? null : oLoops;

                    lLoopVisitCount = 1;
                    if (oLoops != null)
                    {
                        // Multiplies the member counts of the parent lists of all enclosing loops;
                        // a missing parent list counts as 1. Example: a question with 3 fields
                        // inside loops over lists of 4 and 5 members adds 3 * 4 * 5 = 60.
                        lLoopVisitCount = oLoops.Select(oLoop => oListMgr.GetParentListByName(oLoop.ListName))
                            .Aggregate(1, (current, oPlist) => current * ((oPlist != null) ? oPlist.Count : 1));
                    }

                    NEWCiw += (tempCiW * lLoopVisitCount);
                    // Integer arithmetic here is unchecked, so passing int.MaxValue wraps to a
                    // negative number. That ends the count with -1, which VerifyCiWSize reports as
                    // too many data fields.
                    if (NEWCiw < 0) //check overflow 
                    {
                        NEWCiw = -1;
                        break;
                    }
                }
            }


            return NEWCiw;
        }
        /// <summary>
        /// Gets the first index of a question whose name begins with the specified prefix.
        /// </summary>
        public int GetFirstIdxOfPrefix(string strPrefix)
        {
            // Prefix matching ignores case and null entries are skipped; the result is -1 when
            // nothing matches.
            return m_aoQuestions.FindIndex(x => x != null && x.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the last index of a question whose name begins with the specified prefix.
        /// </summary>
        public int GetLastIdxOfPrefix(string strPrefix)
        {
            return m_aoQuestions.FindLastIndex(x => x != null && x.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the first index of a question whose type is the specified type.
        /// </summary>
        public int GetFirstIdxOfQuestType(EQuestionType.Enum enumType)
        {
            return m_aoQuestions.FindIndex(x => x != null && x.QuestionType == enumType);
        }

        /// <summary>
        /// Gets the last index of a question whose type is the specified type.
        /// </summary>
        public int GetLastIdxOfQuestType(EQuestionType.Enum enumType)
        {
            return m_aoQuestions.FindLastIndex(x => x != null && x.QuestionType == enumType);
        }

        /// <summary>
        /// Gets the first page of a question whose name begins with the specified prefix.
        /// </summary>
        public int GetFirstPageOfPrefix(string strPrefix)
        {
            // -1 when no question has the prefix; otherwise the page of the first match.
            int lCurPage;

            int lCurQIdx = GetFirstIdxOfPrefix(strPrefix);
            if (lCurQIdx > -1)
            {
                lCurPage = GetPageNum(lCurQIdx);
            }
            else
            {
                lCurPage = -1;
            }
            return lCurPage;
        }

        /// <summary>
        /// Gets the last page of a question whose name begins with the specified prefix.
        /// </summary>
        public int GetLastPageOfPrefix(string strPrefix)
        {
            int lCurPage;

            int lCurQIdx = GetLastIdxOfPrefix(strPrefix);
            if (lCurQIdx > -1)
            {
                lCurPage = GetPageNum(lCurQIdx);
            }
            else
            {
                lCurPage = -1;
            }
            return lCurPage;
        }

        public int GetMaxQuestionNumFromPrefix(string strPrefix)
        {
            // Parses the part of each matching name after the prefix as an integer and returns the
            // largest, or 0 when nothing matches. Example: Q1, Q7 and Q3 with prefix "Q" give 7.
            // Convert.ToInt32 throws FormatException when the rest of a matching name is not a
            // number, as in "Qa".
            var list = m_aoQuestions.Where(q => q != null && q.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase))
                .Select(q => GetQuestionNumGivenPrefix(q.Name, strPrefix)).ToList();
            return !list.Any() ? 0 : list.Max();
        }

        /// <summary>
        /// Gets the index of the first question whose index is after the current index.
        /// </summary>
        public int GetNextQuestionIdx(int lCurIdxExclusive)
        {
            // The start position is excluded. Returns -1 when it is already the last position;
            // otherwise the first later entry that is not a page break, or -1 if there is none.
            if ((lCurIdxExclusive + 1) >= m_aoQuestions.Count)
            {
                return -1;
            }
            else
            {
                return m_aoQuestions.FindIndex(lCurIdxExclusive + 1,
                                    x => x != null && (x.QuestionType != EQuestionType.Enum.PAGE_BREAK || x.QuestionType == EQuestionType.Enum.QUOTA));
            }
        }

        /// <summary>
        /// Gets the index of the first question with type enumType whose index is after the current index.
        /// </summary>
        public int GetNextQuestionOfType(EQuestionType.Enum enumType, int lCurIdxExclusive)
        {
            // Uses the same exclusive start as GetNextQuestionIdx and matches the type exactly.
            if ((lCurIdxExclusive + 1) >= m_aoQuestions.Count)
            {
                return -1;
            }
            else
            {
                return m_aoQuestions.FindIndex(lCurIdxExclusive + 1,
                                    x => x != null && x.QuestionType == enumType);
            }
        }

        /// <summary>
        /// Gets the index of the first question with prefix strPrefix whose index is after the current index.
        /// </summary>
        public int GetNextQuestionWithPrefix(string strPrefix, int lCurIdxExclusive)
        {
            // Case-insensitive prefix match after the exclusive start; IsPrefixInQuestionNumOrder
            // walks a prefix step by step with it.
            if ((lCurIdxExclusive + 1) >= m_aoQuestions.Count)
            {
                return -1;
            }
            else
            {
                return m_aoQuestions.FindIndex(lCurIdxExclusive + 1,
                                    x => x != null && x.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// Gets the number of pages with a question whose name begins with the specified prefix.
        /// </summary>
        public int GetNumPagesWithPrefix(string strPrefix)
        {
            // Counts each page at most once: the flag is set at the page's first match and cleared
            // at every page break. Example: A1, A2, break, B1, break, A3 with prefix "A" gives 2.
            bool bAlreadyFound = false;
            int lNumPages = 0;
            for (int lIdx = 0; lIdx <= m_aoQuestions.Count - 1; lIdx++)
            {
                if (m_aoQuestions[lIdx].Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase) &
                    bAlreadyFound == false)
                {
                    lNumPages++;
                    bAlreadyFound = true;
                }
                if (m_aoQuestions[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    bAlreadyFound = false;
                }
            }
            return lNumPages;
        }

        /// <summary>
        /// Gets the number of questions with a certain type.
        /// </summary>
        public int GetNumQuestionsOfType(EQuestionType.Enum enumType)
        {
            return m_aoQuestions.Count(x => x != null && x.QuestionType == enumType);
        }

        /// <summary>
        /// Gets the number of questions with a question whose name begins with the specified prefix.
        /// </summary>
        public int GetNumQuestionsWithPrefix(string strPrefix)
        {
            return m_aoQuestions.Count(x => x != null && x.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the names of all questions whose name begins with the specified prefix.
        /// </summary>
        public IList<string> GetQuestionNamesWithPrefix(string strPrefix)
        {
            return m_aoQuestions.Where(t => t.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase)).Select(t => t.Name).ToList();
        }

        /// <summary>
        /// Gets the number of pages in the questionnaire.
        /// </summary>
        public int GetPageCount()
        {
            // One more page than there are page breaks, so an empty list still reports 1 page.
            return 1 + m_aoQuestions.Count(x => x != null && x.QuestionType == EQuestionType.Enum.PAGE_BREAK);
        }

        /// <summary>
        /// Gets the page number for the question at the specified index.
        /// </summary>
        public int GetPageNum(int lQuestionIndex)
        {
            // -1 passes straight through, so chained calls such as
            // GetPageNum(GetQuestionIndex(name)) give -1 for a missing name.
            if (lQuestionIndex == -1)
            {
                return -1;
            }

            // Counts page breaks strictly before the position and adds 1. Example: Q1, break, Q2
            // gives page 1 for positions 0 and 1 and page 2 for position 2, so a page break
            // belongs to the page it closes.
            return m_aoQuestions.Take(lQuestionIndex).Where(q => q != null && q.QuestionType == EQuestionType.Enum.PAGE_BREAK).Count() + 1;
        }

        /// <summary>
        /// Gets the questions that should be printed in an HTML version of this list.
        /// </summary>
        public IList<IQuestion> GetPrintedQuestions(EPrintMethod.Enum enumPrintMethod, bool bForce)
        {
            // Each entry is asked for its print-tree nodes, and its first node's Checked state
            // decides whether it prints, unless bForce is set. A page break is held back and added
            // only just before the next printed question, and only after some question has been
            // printed. The result therefore never starts or ends with a page break, and a run of
            // breaks between printed questions keeps only the last. Example: Q1, break B1,
            // unchecked Q2, break B2, Q3 gives Q1, B2, Q3.
            IQuestion oPageBreakQuestion = null;
            bool bPageBreakQuestionNotSet = false;
            bool bQuestionPrinted = false;

            var printedQuestions = new List<IQuestion>();

            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (oQuestion.QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    if (bQuestionPrinted)
                    {
                        oPageBreakQuestion = oQuestion;
                        bPageBreakQuestionNotSet = true;
                    }
                }
                else
                {
                    IPrintStudy oIPrintStudy = (IPrintStudy)oQuestion;
                    ArrayList oNodes = new ArrayList();
                    oIPrintStudy.GetTreeViewNodes(oNodes, enumPrintMethod);
                    CCheckTreeViewNode oTreeViewNode = (CCheckTreeViewNode)oNodes[0];
                    if (oTreeViewNode.Checked | bForce)
                    {
                        if (bPageBreakQuestionNotSet == true)
                        {
                            printedQuestions.Add(oPageBreakQuestion);
                            bPageBreakQuestionNotSet = false;
                        }
                        printedQuestions.Add(oQuestion);
                        bQuestionPrinted = true;
                    }
                }
            }

            return printedQuestions;
        }

        /// <summary>
        /// Returns the first entry whose variable symbol names include strSymbol, ignoring case, or
        /// null when none does.
        /// </summary>
        public IQuestion GetQuestionFromSymbol(CListManager oListMgr, string strSymbol)
        {
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                var list = new List<string>();
                oQuestion.AddVariableSymbolNames(oListMgr, ref list);
                if (list.Any(t => String.Compare(strSymbol, t, StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return oQuestion;
                }

            }

            return null;
        }

        /// <summary>
        /// Returns the index of a question given its name.
        /// </summary>
        public int GetQuestionIndex(string strName)
        {
            // Exact, case-sensitive comparison, unlike the OrdinalIgnoreCase dictionaries used
            // elsewhere in this class; returns -1 when no entry has the name.
            return m_aoQuestions.FindIndex(x => x.Name.Equals(strName));
        }

        /// <summary>
        /// Returns a list of the question names in the question list, without page breaks.
        /// </summary>
        public List<string> GetQuestionNames()
        {
            return m_aoQuestions.Where(q => q.QuestionType != EQuestionType.Enum.PAGE_BREAK).Select(q => q.Name).ToList();
        }

        /// <summary>
        /// Returns array of question names, with suffix name decoration for loops.
        /// </summary>
        public List<string> GetQuestionNamesWithLoopSuffixes()
        {
            var oQuestNames = new List<string>();
            // A new TextProgressForm serves as the progress meter. Names repeat once per loop
            // iteration with the iteration suffix, for example Q5.1 and Q5.2 for a loop over two
            // members.
            IterateQuestionsWithLoops(new TextProgressForm(), (int index, string strLoopSuffix) =>
            {
                if (m_aoQuestions[index].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                {
                    oQuestNames.Add(m_aoQuestions[index].Name + strLoopSuffix);
                }
            });

            return oQuestNames;
        }

        /// <summary>
        /// Pages are counted from 1, and page iPageNum starts just after the (iPageNum - 1)th
        /// page break.
        /// </summary>
        public int GetNumQuestionsOnPage(int iPageNum)
        {
            // Finds the position where the page starts, then counts entries up to the next page
            // break. Example: Q1, Q2, break, Q3 gives 2 for page 1, 1 for page 2, and 0 for page 3
            // or any page that does not exist, because lFirstIdx then stays at the end of the
            // list.
            if (iPageNum == -1)
            {
                return -1;
            }
            int lPageCount = 1;
            int lFirstIdx = iPageNum == 1 ? 0 : m_aoQuestions.Count;
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                if (m_aoQuestions[lIdx] != null && m_aoQuestions[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    lPageCount++;
                    if (lPageCount == iPageNum)
                    {
                        lFirstIdx = lIdx + 1;
                        break;
                    }
                }
            }

            int lEndIndx;
            for (lEndIndx = lFirstIdx; lEndIndx < m_aoQuestions.Count; lEndIndx++)
            {
                if (m_aoQuestions[lEndIndx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    break;
                }
            }
            return (lEndIndx - lFirstIdx);
        }

        /// <summary>
        /// Case-insensitive map from each non-break name to its page, counting from 1.
        /// Dictionary.Add throws ArgumentException when a name repeats, including names that differ
        /// only in case.
        /// </summary>
        public QuestionDictionaryHelper GetQuestionNamesWithPageNum()
        {
            var oQuestionNamesAndPageNums = new QuestionDictionaryHelper(m_aoQuestions.Count, StringComparer.OrdinalIgnoreCase);
            int lPageNum = 1;
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                {
                    oQuestionNamesAndPageNums.Add(oQuestion.Name, lPageNum);
                }
                else
                {
                    lPageNum++;
                }
            }
            return oQuestionNamesAndPageNums;
        }


        /// <summary>
        /// Case-insensitive map from every entry's name, page breaks included, to its position; a
        /// repeated name throws ArgumentException.
        /// </summary>
        public QuestionDictionaryHelper GetQuestionNamesWithIndex()
        {
            var oQuestionNamesAndIndices = new QuestionDictionaryHelper(m_aoQuestions.Count, StringComparer.OrdinalIgnoreCase);
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                oQuestionNamesAndIndices.Add(m_aoQuestions[lIdx].Name, lIdx);
            }
            return oQuestionNamesAndIndices;
        }

        /// <summary>
        /// Dictionary wrapper whose lookup of an absent key gives -1 instead of throwing, so
        /// callers can look up anchor names that may be empty or stale and then test for -1. For
        /// the same reason TryGetValue always returns true, and the pair-based Contains and Remove
        /// look only at the key.
        /// </summary>
        public class QuestionDictionaryHelper : IDictionary<string, int>
        {
            private readonly Dictionary<string, int> m_dictionary;
            public QuestionDictionaryHelper()
            {
                m_dictionary = new Dictionary<string, int>();
            }

            public QuestionDictionaryHelper(int capacity, IEqualityComparer<string> comparer)
            {
                m_dictionary = new Dictionary<string, int>(capacity, comparer);
            }

            public IEnumerator<KeyValuePair<string, int>> GetEnumerator()
            {
                return m_dictionary.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public void Add(KeyValuePair<string, int> item)
            {
                m_dictionary.Add(item.Key, item.Value);
            }

            public void Clear()
            {
                m_dictionary.Clear();
            }

            public bool Contains(KeyValuePair<string, int> item)
            {
                return m_dictionary.ContainsKey(item.Key);
            }

            public void CopyTo(KeyValuePair<string, int>[] array, int arrayIndex)
            {
                foreach (KeyValuePair<string, int> pair in m_dictionary)
                {
                    array[arrayIndex++] = pair;
                }
            }

            public bool Remove(KeyValuePair<string, int> item)
            {
                return m_dictionary.Remove(item.Key);
            }

            public int Count
            {
                get { return m_dictionary.Count; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            public bool ContainsKey(string key)
            {
                return m_dictionary.ContainsKey(key);
            }

            public void Add(string key, int value)
            {
                m_dictionary.Add(key, value);
            }

            public bool Remove(string key)
            {
                return m_dictionary.Remove(key);
            }

            /// <summary>
            /// Always reports success; an absent key yields -1, which every caller in this class
            /// treats as missing.
            /// </summary>
            public bool TryGetValue(string key, out int value)
            {
                if (!m_dictionary.TryGetValue(key, out value))
                {
                    value = -1;
                }
                return true;
            }

            /// <summary>
            /// The getter goes through TryGetValue, so it never throws KeyNotFoundException; the
            /// setter adds a new key or overwrites an existing one.
            /// </summary>
            public int this[string key]
            {
                get
                {
                    int keyValue;
                    TryGetValue(key, out keyValue);
                    return keyValue;
                }
                set
                {
                    m_dictionary[key] = value;
                }
            }

            public ICollection<string> Keys
            {
                get { return m_dictionary.Keys; }
            }

            public ICollection<int> Values
            {
                get { return m_dictionary.Values; }
            }
        }

        public int GetQuestionNumGivenPrefix(string strName, string strPrefix)
        {
            // Cuts off as many characters as the prefix has, without checking that the name really
            // starts with it, and parses the rest. Example: ("Q12", "Q") gives 12. A rest that is
            // not numeric throws FormatException.
            return Convert.ToInt32(strName.Substring(strPrefix.Length)); ;
        }

        public List<EQuestionType.Enum> GetQuestionTypes()
        {
            return m_aoQuestions.Where(q => q.QuestionType != EQuestionType.Enum.PAGE_BREAK).Select(q => q.QuestionType).ToList();
        }

        /// <summary>
        /// Each entry appends its variable symbol names to one shared list; duplicates are kept.
        /// </summary>
        public List<string> GetQuestionSymbols(CListManager oListMgr)
        {
            var oStrings = new List<string>();
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oQuestion.AddVariableSymbolNames(oListMgr, ref oStrings);
            }

            return oStrings;
        }

        /// <summary>
        /// A helper function that runs at a high-level to get all skips in the question
        /// manager.  The supporting question classes only know their skips, but skip manager
        /// associates them with the appropriate questions.
        /// </summary>
        public CSkipArray GetSkips()
        {
            // Skips are cloned, so changes to the returned array do not reach the questions;
            // SetSkips writes skips back.
            var oSkips = new CSkipArray();
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                CSkipArray oQuestionSkips = oQuestion.Skips;
                for (int lIdx = 0; lIdx < oQuestionSkips.Count; lIdx++)
                {
                    oSkips.Add(oQuestionSkips[lIdx].Clone());
                }
            }
            return oSkips;
        }

        /// <summary>
        /// Get all loops given a question name / array index.
        /// </summary>
        /// <param name="strQName">Question name.</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenQuestionName(string strQName)
        {
            return GetLoopsGivenIndex(GetQuestionIndex(strQName));
        }

        /// <summary>
        /// Get all loops given a question array index.
        /// </summary>
        /// <param name="iQuestIdx">Question index.</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenIndex(int iQuestIdx)
        {
            // Returns null, not an empty list, for position 0 or below (which covers -1 from a
            // missing name), for a position above Count and for a page break entry. Otherwise it
            // returns the loops around the entry's page.
            if (iQuestIdx <= 0 || iQuestIdx > Count || m_aoQuestions[iQuestIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
            {
                return null;
            }
            
            return GetLoopsGivenPageNum(GetPageNum(iQuestIdx));
        }

        /// <summary>
        /// Get all loops given a page number.
        /// </summary>
        /// <param name="iPageNum">Page number.</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenPageNum(int iPageNum)
        {
            // Inclusive test of the page against each loop's anchor page range.
            Predicate<CTuple> predicate = (CTuple oT1) => iPageNum >= oT1[0] && iPageNum <= oT1[1];
            return GetLoopsGivenPredicate(predicate);
        }

        /// <summary>
        /// Get all loops given a random question group by (Index).
        /// </summary>
        /// <param name="iRdmQuestIdx">Random question index</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenRandomQuestionsGroup(int iRdmQuestIdx)
        {
            // Converts without dropping missing anchors, so position iRdmQuestIdx still matches
            // RandomQuestions. A loop qualifies when the randomization's page span lies inside its
            // range.
            CTupleArray oRdmPages = RandomSequenceArrayToPageNums(RandomQuestions, false);
            CTuple oT2 = oRdmPages[iRdmQuestIdx];

            Predicate<CTuple> predicate = (CTuple oT1) => oT2[0] >= oT1[0] && oT2[1] <= oT1[1];
            return GetLoopsGivenPredicate(predicate);
        }

        /// <summary>
        /// Get all loops given a random pages group by (Index).
        /// </summary>
        /// <param name="iRdmPageGrpIdx">Random page group index</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenRandomPagesGroup(int iRdmPageGrpIdx)
        {
            // Same test as for question groups, applied to an entry of RandomPages.
            CTupleArray oRdmPages = RandomSequenceArrayToPageNums(RandomPages, false);
            CTuple oT2 = oRdmPages[iRdmPageGrpIdx];

            Predicate<CTuple> predicate = (CTuple oT1) => oT2[0] >= oT1[0] && oT2[1] <= oT1[1];
            return GetLoopsGivenPredicate(predicate);
        }

        /// <summary>
        /// Get all loops give a random block set by (Index).
        /// </summary>
        /// <param name="iSetIdx">Random block set index.</param>
        /// <returns>List of loops</returns>
        public List<CLoop> GetLoopsGivenRandomBlockSet(int iSetIdx)
        {
            // Blocks with a missing anchor are dropped before the test. A loop qualifies only when
            // every remaining block lies inside it, and an empty set matches no loop.
            CTupleArray oRandomBlockPages = RandomSequenceArrayToPageNums(RandomBlocks[iSetIdx].Blocks, true);

            Predicate<CTuple> predicate = delegate(CTuple oT1)
            {
                //all elements from oRandomBlockPages must be inside oT1
                int lIdx = 0;
                bool bRetValue = oRandomBlockPages.Count > 0;
                for (; lIdx < oRandomBlockPages.Count && bRetValue; lIdx++)
                {
                    CTuple oT2 = oRandomBlockPages[lIdx];
                    bool bInside = (oT2[0] >= oT1[0] && oT2[1] <= oT1[1]);
                    bRetValue = bInside;
                }
                return bRetValue;
            };

            return GetLoopsGivenPredicate(predicate);
        }

        /// <summary>
        /// Get all loops from a page and predicate method.
        /// </summary>
        /// <param name="predicate">Predicate method taking a RandomSequence object to test loops.</param>
        /// <returns>List of loops</returns>
        private List<CLoop> GetLoopsGivenPredicate(Predicate<CTuple> predicate)
        {
            // Builds each loop's anchor page range with missing anchors kept as -1, so oPages[i]
            // belongs to Loops[i] and the predicate sees one range per loop.
            CRandomSequenceArray oLoopsAnchors = new CRandomSequenceArray();

            foreach (CLoop oLoop in Loops)
            {
                oLoopsAnchors.Add(oLoop.AnchorQuestions);
            }

            CTupleArray oPages = RandomSequenceArrayToPageNums(oLoopsAnchors, false);
            List<int> oPageLoopIdxs = new List<int>();

            for (int i = 0; i < Loops.Count; i++)
            {
                if (predicate(oPages[i]))
                {
                    oPageLoopIdxs.Add(i);
                }
            }

            // Sorts the matching loops outermost first: between two different ranges, the one that
            // starts earlier or ends later comes first. The reverse below then returns them
            // innermost first. Example: loop A on pages 2 to 6 and loop B on pages 3 to 4, both
            // around page 3, give [B, A].
            oPageLoopIdxs.TimSort(delegate(int i, int j)
            {
                if ((oPages[i][0] != oPages[j][0]) || (oPages[i][1] != oPages[j][1]))
                {
                    if ((oPages[i][0] < oPages[j][0]) || (oPages[i][1] > oPages[j][1]))
                    { return -1; }
                    else
                    {
                        if ((oPages[i][0] > oPages[j][0]) || (oPages[i][1] < oPages[j][1]))
                        { return 1; }
                    }
                }
                    return 0;
                });

            List<CLoop> oLoops = oPageLoopIdxs.Select(i => Loops[i]).Reverse().ToList();
            // Returns null rather than an empty list when no loop matches; every caller in this
            // class checks for null.
            return oLoops.Count == 0 ? null : oLoops;

        }

        /// <summary>
        /// Get the maximum number of loops at any ask location.
        /// </summary>
        /// <returns>Maximum number of loops</returns>
        public int GetMaximumLoopDepth()
        {
            // Looks up the enclosing loops of every position in parallel through PLINQ, whose
            // indexed Select keeps each element's original position; the collections must not
            // change while it runs. Max over an empty sequence throws InvalidOperationException,
            // so an empty question list throws here.
            return m_aoQuestions.AsParallel().Select((q, i) =>
            {
                var loops = GetLoopsGivenIndex(i);
                return loops == null ? 0 : loops.Count;
            }).Max();
        }

        public HashSet<string> GetAllUsedLists()
        {
            // Collects every list name used by any question plus the parent of each constructed
            // list. The HashSet removes duplicates using the default case-sensitive comparer.
            return new HashSet<string>(m_aoQuestions.Select(q => q.GetUsedLists()).Where(lst => lst != null && lst.Count > 0).
                SelectMany(IncludeParentListNames));
        }

        /// <summary>
        /// Lazily yields, for each name, the parent list's name first when the list is constructed
        /// and has a parent, then the name itself. Only one level of parent is added.
        /// </summary>
        private static IEnumerable<string> IncludeParentListNames(IEnumerable<string> lst)
        {
            var iCListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            foreach (var list in lst)
            {
                IList oList = iCListMgr.GetListByName(list);
                if (oList != null && oList.ListType == EListType.Enum.CONSTRUCTED)
                {
                    oList = iCListMgr.GetParentListByName(oList.Name);
                    if (oList != null)
                    {
                        yield return oList.Name;
                    }
                }

                yield return list;
            }
        }

        /// <summary>
        /// Insert a new question at the specified index.
        /// </summary>
        public void Insert(IQuestion oQuestion, int lIndex)
        {
            // Shifts later entries up by one, which also moves their pages when the inserted entry
            // is a page break. Anchors are names, so the range collections need no update.
            m_aoQuestions.Insert(lIndex, oQuestion);
        }

        /// <summary>
        /// Moves a question down.
        /// </summary>
        public void MoveQuestionDown(int lIndex)
        {
            m_aoQuestions.MoveDown(lIndex);
        }

        /// <summary>
        /// Determines whether there are any questions with the specified prefix between question indexes
        /// </summary>
        public bool HasPrefixBetween(string strPrefix, int lFirstIdxExclusive, int lLastIdxExclusive)
        {
            // Both bounds are exclusive. Example: (2, 5) checks positions 3 and 4, while bounds
            // next to each other check nothing and give false.
            bool bRetVal = false;
            if ((lFirstIdxExclusive + 1) < lLastIdxExclusive)
            {
                for (int lIdx = lFirstIdxExclusive + 1; lIdx <= lLastIdxExclusive - 1; lIdx++)
                {
                    if (m_aoQuestions[lIdx].Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase))
                    {
                        bRetVal = true;
                        break;
                    }
                }
            }
            return bRetVal;

        }

        public bool IsFirstQuestionOfFirstBlockInRandomBlockSet(int lIdx)
        {
            // True when the question's page is the start page of the first block, as stored, of
            // some set and the question is the first entry on that page. The first set whose first
            // block starts on that page decides the result.
            OrderRandomSequences();

            if (lIdx >= 0)
            {
                int lPage = GetPageNum(lIdx);
                for (int lSeqIdx = 0; lSeqIdx < RandomBlocks.Count; lSeqIdx++)
                {
                    CTupleArray oTupleArray = RandomSequenceArrayToPageNums(RandomBlocks[lSeqIdx].Blocks, true);
                    if (oTupleArray.Count > 0 && lPage == oTupleArray[0][0])
                    {
                        return IsFirstQuestionOnPage(lIdx);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Position 0, or any entry right after a page break, starts a page. For any other
        /// position, lIdx - 1 is read from the list.
        /// </summary>
        public bool IsFirstQuestionOnPage(int lIdx)
        {
            bool bRetVal = false;
            if (lIdx == 0)
            {
                bRetVal = true;
            }
            else if (m_aoQuestions[lIdx - 1].QuestionType == EQuestionType.Enum.PAGE_BREAK)
            {
                bRetVal = true;
            }
            return bRetVal;
        }

        /// <summary>
        /// Checks whether the specified prefix is partially within a random block.
        /// </summary>
        public bool IsPrefixPartiallyInRandomBlock(string strPrefix, ref int lBadSetIdx)
        {
            // Takes the span from the page of the prefix's first match to the page of its last
            // match. It then flags the first set in which that span straddles a block edge
            // (DoTuplesOverlap) or strictly contains a block (AreTuplesContained). lBadSetIdx is
            // written only when true is returned. With no match the span is (-1, -1).
            OrderRandomSequences();

            CTuple oQuestMinMaxPage = new CTuple();
            oQuestMinMaxPage.Initialize(2);

            int lFirstIdx = GetFirstIdxOfPrefix(strPrefix);
            int lLastIdx = GetLastIdxOfPrefix(strPrefix);

            oQuestMinMaxPage[0] = GetPageNum(lFirstIdx);
            oQuestMinMaxPage[1] = GetPageNum(lLastIdx);

            for (int lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
            {
                CTupleArray oBlockMinMaxPageNums = RandomSequenceArrayToPageNums(RandomBlocks[lSetIdx].Blocks, true);
                if (DoTuplesOverlap(oQuestMinMaxPage, oBlockMinMaxPageNums))
                {
                    lBadSetIdx = lSetIdx;
                    return true;
                }
                if (AreTuplesContained(oQuestMinMaxPage, oBlockMinMaxPageNums))
                {
                    lBadSetIdx = lSetIdx;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks whether the prefix is in question name increasing order.
        /// </summary>
        public bool IsPrefixInQuestionNumOrder(string strPrefix)
        {
            // Starts at the question named prefix plus "1" and requires the following prefixed
            // questions, in list order, to be numbered 2, 3 and so on up to the highest number.
            // Example: Q1, Q2, Q3 passes; Q1, Q3, Q2 fails when the second match is 3 instead of
            // 2. A highest number of 1 or less passes at once.
            bool bRetVal = true;
            int lMaxNumInPrefixA, lMaxNumInPrefixB;
            lMaxNumInPrefixA = GetMaxQuestionNumFromPrefix(strPrefix);

            if (lMaxNumInPrefixA > 1)
            {
                // strPrefix + 1 appends the digit 1, so prefix "Q" looks up "Q1". If that question
                // is missing the position is -1, and the search below starts from position 0.
                int lQIdxA = GetQuestionIndex(strPrefix + 1);
                for (int lNumInPrefixA = 2; lNumInPrefixA <= lMaxNumInPrefixA; lNumInPrefixA++)
                {
                    int lQIdxB = GetNextQuestionWithPrefix(strPrefix, lQIdxA);
                    if (lQIdxB== -1)
                    {
                        bRetVal = false;
                        break;
                    }
                    else
                    {
                        lMaxNumInPrefixB = GetQuestionNumGivenPrefix(m_aoQuestions[lQIdxB].Name, strPrefix);
                        if (lNumInPrefixA != lMaxNumInPrefixB)
                        {
                            bRetVal = false;
                            break;
                        }
                        lQIdxA = lQIdxB;
                    }
                }
            }
            return bRetVal;
        }

        public bool IsQuestionInvolvedInLoop(string strQuestion)
        {
            int lIdx = GetQuestionIndex(strQuestion);
            return IsQuestionInvolvedInLoopByIdx(lIdx);
        }

        /// <summary>
        /// True when the entry's page lies inside any loop's anchor range; loops with a missing
        /// anchor are left out.
        /// </summary>
        public bool IsQuestionInvolvedInLoopByIdx(int iIdx)
        {
            bool bRetVal = false;

            if (iIdx >= 0 && iIdx < Count)
            {
                OrderRandomSequences();
                int lPage = GetPageNum(iIdx);

                CRandomSequenceArray oAnchors = new CRandomSequenceArray();
                foreach (CLoop oLoop in Loops)
                {
                    oAnchors.Add(oLoop.AnchorQuestions);
                }

                CTupleArray oTupleArray = RandomSequenceArrayToPageNums(oAnchors, true);
                if (oTupleArray.Any(t => lPage >= t[0] && lPage <= t[1]))
                {
                    bRetVal = true;
                }
            }
            return bRetVal;
        }

        public int FindBlockSetForQuestionName(string strQuestion)
        {
            int lIdx = GetQuestionIndex(strQuestion);
            return FindBlockSetForQuestionIdx(lIdx);
        }

        /// <summary>
        /// Returns the first set with a block containing the entry's page, or -1 for an invalid
        /// position or when no set has one; blocks with missing anchors are ignored.
        /// </summary>
        public int FindBlockSetForQuestionIdx(int lQIdx)
        {
            if (lQIdx >= 0 && lQIdx < Count)
            {
                OrderRandomSequences();

                var lPage = this.GetPageNum(lQIdx);

                for (var lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
                {
                    var oTupleArray = RandomSequenceArrayToPageNums(RandomBlocks[lSetIdx].Blocks, true);
                    if (oTupleArray.Any(t => lPage >= t[0] && lPage <= t[1]))
                    {
                        return lSetIdx;
                    }
                }
            }
            return -1;
        }

        public bool IsQuestionInvolvedInPageRandomization(string strQuestion)
        {
            int lIdx = GetQuestionIndex(strQuestion);
            return IsQuestionInvolvedInPageRandomizationByIdx(lIdx);
        }


        /// <summary>
        /// Same early-stopping scan as AreQuestionsInvolvedInSamePageRandomizationByIdx, applied to
        /// a single page.
        /// </summary>
        public bool IsQuestionInvolvedInPageRandomizationByIdx(int lIdx)
        {
            bool bRetVal = false;

            if (lIdx >= 0 && lIdx < Count)
            {
                OrderRandomSequences();
                int lPage = GetPageNum(lIdx);
                CTupleArray oTupleArray = RandomSequenceArrayToPageNums(RandomPages, true);
                foreach (CTuple oTuple in oTupleArray)
                {
                    if (lPage >= oTuple[0] && lPage <= oTuple[1])
                    {
                        bRetVal = true;
                        break;
                    }
                    if (lPage < oTuple[0])
                    {
                        break;
                    }
                }
            }
            return bRetVal;
        }


        /// <summary>
        /// Like the check above, except that on a range's first page the first entry of that page
        /// does not count; every other entry on that page or on later pages of the range does.
        /// Example: for a range on pages 3 to 4, the question opening page 3 gives false and the
        /// second question on page 3 gives true.
        /// </summary>
        public bool IsQuestionInvolvedInPageRandomizationExceptFirstByIdx(int lIdx)
        {
            OrderRandomSequences();
            bool bRetVal = false;

            if (lIdx >= 0)
            {
                int lPage = GetPageNum(lIdx);
                CTupleArray oTupleArray = RandomSequenceArrayToPageNums(RandomPages, true);
                foreach (CTuple oTuple in oTupleArray)
                {
                    if (lPage == oTuple[0])
                    {
                        if (IsFirstQuestionOnPage(lIdx))
                        {
                            continue;
                        }
                        bRetVal = true;
                        break;
                    }
                    if (lPage > oTuple[0] && lPage <= oTuple[1])
                    {
                        bRetVal = true;
                        break;
                    }
                    if (lPage < oTuple[0])
                    {
                        break;
                    }
                }
            }
            return bRetVal;
        }

        public bool IsQuestionInvolvedInQuestionRandomization(string strQuestion)
        {
            int lIdx = GetQuestionIndex(strQuestion);
            return IsQuestionInvolvedInQuestionRandomizationByIdx(lIdx);
        }


        /// <summary>
        /// Compares list positions rather than pages, inclusive at both ends. Because the ranges
        /// are sorted, the scan stops at the first range starting after lIdx.
        /// </summary>
        public bool IsQuestionInvolvedInQuestionRandomizationByIdx(int lIdx)
        {
            bool bRetVal = false;

            if (lIdx >= 0)
            {
                OrderRandomSequences();
                CTupleArray oTupleArray = RandomSequenceArrayToQuestionIdxs(RandomQuestions, true);
                foreach (CTuple oTuple in oTupleArray)
                {
                    if ((lIdx >= oTuple[0]) && (lIdx <= oTuple[1]))
                    {
                        bRetVal = true;
                        break;
                    }
                    if (lIdx < oTuple[0])
                    {
                        break;
                    }
                }
            }
            else
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// The strict lower bound leaves out the start anchor itself. Example: range 4 to 7 gives
        /// false for 4 and true for 5 through 7.
        /// </summary>
        public bool IsQuestionInvolvedInQuestionRandomizationExceptFirstByIdx(int lIdx)
        {
            OrderRandomSequences();
            bool bRetVal = false;

            if (lIdx >= 0)
            {
                CTupleArray oTupleArray = RandomSequenceArrayToQuestionIdxs(RandomQuestions, true);
                foreach (CTuple oTuple in oTupleArray)
                {
                    if ((lIdx > oTuple[0]) && (lIdx <= oTuple[1]))
                    {
                        bRetVal = true;
                        break;
                    }
                    if (lIdx < oTuple[0])
                    {
                        break;
                    }
                }
            }
            else
            {
                bRetVal = false;
            }
            return bRetVal;
        }

        /// <summary>
        /// Moves a question up.
        /// </summary>
        public void MoveQuestionUp(int lIndex)
        {
            m_aoQuestions.MoveUp(lIndex);
        }

        /// <summary>
        /// Determines whether two questions are on the same page, given their indices.
        /// </summary>
        /// <param name="lIdx1">Index of first question</param>
        /// <param name="lIdx2">Index of second question</param>
        public bool OnSamePage(int lIdx1, int lIdx2)
        {
            // Two positions are on the same page unless a page break lies strictly between them.
            // Example: Q1, break, Q2 gives false for (0, 2); equal or adjacent positions always
            // give true.
            int lMinIdx = Math.Min(lIdx1, lIdx2);
            int lMaxIdx = Math.Max(lIdx2, lIdx1);
            for (int lIdx = lMinIdx + 1; lIdx <= lMaxIdx - 1; lIdx++)
            {
                if (this[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    return false;
                }
            }
            return true;

        }

        /// <summary>
        /// Determines whether two questions are on the same page, given their names
        /// </summary>
        /// <param name="strName1">Name of first question</param>
        /// <param name="strName2">Name of second question</param>
        public bool OnSamePageByName(string strName1, string strName2)
        {
            // A name that matches no question, compared case-sensitively, gives false.
            int lQuestIdx1 = GetQuestionIndex(strName1);
            if (lQuestIdx1 == -1)
            {
                return false;
            }
            int lQuestIdx2 = GetQuestionIndex(strName2);
            if (lQuestIdx2 == -1)
            {
                return false;
            }
            return OnSamePage(lQuestIdx1, lQuestIdx2);
        }


        /// <summary>
        /// The randomizations should always be ordered from left to right on a survey.
        /// Additionally, anchor questions for randomizations are placed in the order in which
        /// they appear in the question list.
        /// </summary>
        public void OrderRandomSequences()
        {
            // Rebuilds RandomPages and RandomQuestions in the order in which each entry's earlier
            // anchor appears in the question list, swapping pairs so that Question1 is the earlier
            // anchor. Entries neither of whose anchors exactly matches a question name are not
            // carried into the new arrays, so they are dropped. Randomized blocks and loops are
            // only swapped in place, never reordered or dropped.
            if (m_bDontOrderRandom)
            {
                return;
            }

            int lIdx;
            CRandomSequenceArray oRandomAtTopSeq = new CRandomSequenceArray();
            CRandomSequenceArray oRandomAtTopQues = new CRandomSequenceArray();


            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                string strQuestion = oQuestion.Name;
                // Runs backwards so Remove(lIdx) does not shift entries not yet visited. Once
                // moved, an entry cannot match again, so each is added exactly once, at whichever
                // of its anchors comes first in the list.
                for (lIdx = RandomPages.Count - 1; lIdx >= 0; lIdx--)
                {
                    if (strQuestion == RandomPages[lIdx].Question1)
                    {
                        oRandomAtTopSeq.Add(RandomPages[lIdx]);
                        RandomPages.Remove(lIdx);
                    }
                    else if (strQuestion == RandomPages[lIdx].Question2)
                    {
                        // Question2 was met first in the list, so Swap makes it Question1.
                        RandomPages[lIdx].Swap();
                        oRandomAtTopSeq.Add(RandomPages[lIdx]);
                        RandomPages.Remove(lIdx);
                    }
                }
                for (lIdx = RandomQuestions.Count - 1; lIdx >= 0; lIdx--)
                {
                    if (strQuestion == RandomQuestions[lIdx].Question1)
                    {
                        oRandomAtTopQues.Add(RandomQuestions[lIdx]);
                        RandomQuestions.Remove(lIdx);
                    }
                    else if (strQuestion == RandomQuestions[lIdx].Question2)
                    {
                        RandomQuestions[lIdx].Swap();
                        oRandomAtTopQues.Add(RandomQuestions[lIdx]);
                        RandomQuestions.Remove(lIdx);
                    }
                }
            }
            RandomPages = oRandomAtTopSeq;
            RandomQuestions = oRandomAtTopQues;

            //The anchor questions inside RandomBlocks are reordered as they appear in the question list
            QuestionDictionaryHelper dictOrderedQuestions = GetQuestionNamesWithIndex();
            // Anchors are looked up case-insensitively. A missing Question2 (-1) leaves the pair
            // alone, and a missing Question1 is -1, which is never greater, so that pair is not
            // swapped either.
            for (int i = 0; i < RandomBlocks.Count; i++)
            {
                for (int j = 0; j < RandomBlocks[i].Blocks.Count; j++)
                {
                    CRandomSequence crs = RandomBlocks[i].Blocks[j];
                    int idx2 = dictOrderedQuestions[crs.Question2];
                    if (idx2 >= 0 && dictOrderedQuestions[crs.Question1] > idx2)
                        crs.Swap();
                }
            }

            //Same with loops
            foreach (CLoop oLoop in Loops)
            {
                // The same rule applied to each loop's anchor pair.
                int idx2 = dictOrderedQuestions[oLoop.AnchorQuestions.Question2];
                if (idx2 >= 0 && dictOrderedQuestions[oLoop.AnchorQuestions.Question1] > idx2)
                    oLoop.AnchorQuestions.Swap();
            }
        }


        /// <summary>
        /// Prepares a question manager for previewing.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            // Each entry prepares itself against the original and preview studies in list order.
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oQuestion.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
            }
        }

        /// <summary>
        /// Prepares a question manager for testing.
        /// </summary>
        public void PrepareTestStudy(CStudy oOrigStudy, CStudy oTestStudy)
        {
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oQuestion.PrepareTestStudy(oOrigStudy, oTestStudy);
            }
        }

        /// <summary>
        /// Removes the question at the specified index.
        /// </summary>
        public void Remove(int lIndex)
        {
            if (m_aoQuestions.Count > 0)
            {
                m_aoQuestions.RemoveAt(lIndex);
            }
            else
            {
                m_aoQuestions = new List<IQuestion>(new IQuestion[1]);
            }
        }

        /// <summary>
        /// Removes all questions in the array.
        /// </summary>
        public void RemoveAll()
        {
            // Replaces the list with a new empty one; the range collections keep their anchors,
            // which then match nothing.
            m_aoQuestions = new List<IQuestion>();
        }

        /// <summary>
        /// Removes a question from the question list and deletes one of its associated page breaks.
        /// </summary>
        public void RemoveIncludingPageBreak(int lIndex)
        {
            // After removing the entry, drops one neighbouring page break so the list does not end
            // with a break, begin with one or hold two in a row. Example: removing position 2 from
            // Q1, break, Q2, break, Q3 leaves Q1, break, break, Q3, and removing the second break
            // gives Q1, break, Q3.
            Remove(lIndex);

            // Delete one of the page breaks associated with the question.
            if (m_aoQuestions.Count > 0)
            {
                // The removed entry was the last one, so lIndex now equals Count and the entry
                // before it is the new last entry. Example: removing position 2 from Q1, break, Q2
                // leaves only Q1.
                if (lIndex == Count)
                {
                    if (m_aoQuestions[lIndex - 1].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                    {
                        Remove(lIndex - 1);
                    }
                }
                else if (lIndex == 0)
                {
                    if (m_aoQuestions[lIndex].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                    {
                        Remove(lIndex);
                    }
                }
                else if (m_aoQuestions[lIndex].QuestionType == EQuestionType.Enum.PAGE_BREAK
                    && m_aoQuestions[lIndex - 1].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    Remove(lIndex);
                }
            }
        }

        /// <summary>
        /// Removes all questions with the specified prefix and type and deletes one of their associated page breaks.
        /// </summary>
        /// <returns>ArrayList of deleted questions</returns>
        public ArrayList RemoveWithPrefixIncludingPageBreak(string strPrefix, EQuestionType.Enum enumQType)
        {
            // Collects the matches first, as type and name pairs, so the list is not changed while
            // foreach walks it. The returned list keeps that alternating layout, the one
            // QueryMessage reads for DELETE_QUESTIONS.
            var oDeletedQuestions = new ArrayList();

            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (oQuestion.QuestionType == enumQType
                    && oQuestion.Name.StartsWith(strPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    oDeletedQuestions.Add(enumQType);
                    oDeletedQuestions.Add(oQuestion.Name);
                }
            }

            // Starts at 1 and steps by 2 to read the names. Each name is looked up again because
            // earlier removals shift positions.
            for (int lIdx = 1; lIdx <= oDeletedQuestions.Count; lIdx += 2)
            {
                int lQIdx = GetQuestionIndex(Convert.ToString(oDeletedQuestions[lIdx]));
                RemoveIncludingPageBreak(lQIdx);
            }
            return oDeletedQuestions;
        }

        /// <summary>
        /// Set the skips from a skip manager to the question manager.  The SkipManager
        /// uses a different interface to populate skips on most of the questions.
        /// </summary>
        public void SetSkips(CSkipArray oSkips)
        {
            // Replaces every entry's skips with those in oSkips whose source is that entry's name.
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oQuestion.Skips = oSkips.GetSkipsFrom(oQuestion.Name);
            }
        }

        public static bool IsACBCQuestion(IQuestion question)
        {
            if (question == null)
            {
                return false;
            }

            switch (question.QuestionType)
            {
                case EQuestionType.Enum.ACBC_BYO:
                case EQuestionType.Enum.ACBC_SCREENING:
                case EQuestionType.Enum.ACBC_MUST_HAVE:
                case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                case EQuestionType.Enum.ACBC_CHOICE_TASK:
                case EQuestionType.Enum.ACBC_CALIBRATION:
                    return true;
            }

            return false;
        }

        public static bool IsACAQuestion(IQuestion question)
        {
            if (question == null)
            {
                return false;
            }

            switch (question.QuestionType)
            {
                case EQuestionType.Enum.ACA_RATING:
                case EQuestionType.Enum.ACA_IMPORTANCE:
                case EQuestionType.Enum.ACA_PAIR:
                case EQuestionType.Enum.ACA_CALIBRATION:
                case EQuestionType.Enum.ACA_UNACCEPTABLE:
                    return true;

            }

            return false;
        }

        public static bool IsCBCQuestion(IQuestion question)
        {
            if (question == null)
            {
                return false;
            }

            switch (question.QuestionType)
            {
                case EQuestionType.Enum.CBC_RANDOM_TASK:
                case EQuestionType.Enum.CBC_FIXED_TASK:
                    return true;
            }

            return false;
        }
        #endregion
        #region GetQstObject Methods
        /// <summary>
        /// Gets an IQstItem representation of the question and random sequence managers.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // Builds one object per page in list order. Each page carries its questions, each
            // tagged with its page number, plus several optional items: quest_rand (question
            // randomizations on the page, as positions counted from 1 within the page), page_rand
            // (the page randomization the page belongs to), block (1-based set and block numbers)
            // and loops (innermost first). Question randomizations are consumed in list order, so
            // RandomQuestions needs to be sorted the way OrderRandomSequences leaves it.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();

            CTupleArray oRandomQuestions = RandomSequenceArrayToQuestionIdxs(RandomQuestions, false);
            CTupleArray oRandomPages = RandomSequenceArrayToPageNums(RandomPages, false);


            CQstItemList oQstItemPgLst = new CQstItemList();
            int lQstNdx = 0;
            // lPgNum is raised at the top of each pass, so the first page is 1.
            int lPgNum = 0;
            int lTplIdx = 0;
            int lPgIdx = 0;

            while (lQstNdx < m_aoQuestions.Count)
            {
                lPgNum++;

                // Page description.
                CQstObject oPage = new CQstObject();
                oPage.QstType = "Page";

                // Random questions on the same page.
                if (lTplIdx < oRandomQuestions.Count)
                {
                    // Get the indices of questions found on the current page.
                    int lLookAhead = lQstNdx;
                    // Finds the last position on the current page. If no break follows, lLookAhead
                    // stops at Count, one past the last position, which still admits every
                    // remaining randomization.
                    for (; lLookAhead < m_aoQuestions.Count; lLookAhead++)
                    {
                        if (m_aoQuestions[lLookAhead].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                        {
                            --lLookAhead;
                            break;
                        }
                    }

                    CTupleArray oTupleArray = new CTupleArray();
                    // Takes each remaining randomization whose end position is on or before this
                    // page's last position, and renumbers it relative to the page. Example: on a
                    // page starting at position 5, a randomization on positions 6 to 8 becomes 2
                    // to 4.
                    while (oRandomQuestions[lTplIdx][1] <= lLookAhead)
                    {
                        // Adjust question indices for current page.
                        CTuple oTupleRand = new CTuple();
                        oTupleRand.Initialize(2);
                        oTupleRand[0] = oRandomQuestions[lTplIdx][0] - lQstNdx + 1;
                        oTupleRand[1] = oRandomQuestions[lTplIdx][1] - lQstNdx + 1;
                        oTupleArray.Add(oTupleRand);

                        // Reached the end of the random question sequence.
                        lTplIdx++;
                        // Stops once all randomizations are used, because the while test would
                        // otherwise index past the end.
                        if (lTplIdx >= oRandomQuestions.Count)
                        {
                            break;
                        }
                    }

                    // Add an object describing random questions on the same page.
                    if (oTupleArray.Count > 0)
                    {
                        oPage.AddItem("quest_rand", oTupleArray.GetQstObject(oSymbolTables));
                    }
                }

                // Random pages that this page participates in.
                if (lPgIdx < oRandomPages.Count)
                {
                    // Page is part of the random page sequence.
                    if (oRandomPages[lPgIdx][0] <= lPgNum)
                    {
                        // A page gets the current page randomization once the randomization's
                        // start page is reached, and lPgIdx moves on after its end page. Example:
                        // a range from page 3 to page 5 is attached to pages 3, 4 and 5.
                        oPage.AddItem("page_rand", oRandomPages[lPgIdx].GetQstObject(oSymbolTables));

                    }

                    // Reached the end of the random page sequence.
                    if (lPgNum >= oRandomPages[lPgIdx][1])
                    {
                        lPgIdx++;
                    }
                }

                // List of questions on this page.
                CQstItemList oQstItemList = new CQstItemList();
                // Stops at the next page break and steps past it, so the next page starts after
                // the break and no break ever appears in a question list.
                for (; lQstNdx < m_aoQuestions.Count; lQstNdx++)
                {
                    if (m_aoQuestions[lQstNdx].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                    {
                        lQstNdx++;
                        break;
                    }

                    CQstNamedObject oQuestion = (CQstNamedObject)m_aoQuestions[lQstNdx].GetQstObjectForPageListSection(oSymbolTables);
                    oQuestion.AddItem("page", oQstItemFactory.GetNewLong(lPgNum));
                    oQstItemList.AddItem(oQuestion);
                }
                oPage.AddItem("questions", oQstItemList);

                // Check to see if we should add the "block" for this page.
                bool bPageOfBlock = false;
                // Attaches the first block, across all sets, whose page range contains this page;
                // a page gets at most one block entry.
                for (int lSeqIdx = 0; lSeqIdx < RandomBlocks.Count; lSeqIdx++)
                {
                    CTupleArray oBlockPages = RandomSequenceArrayToPageNums(RandomBlocks[lSeqIdx].Blocks, false);
                    for (int lBlockIdx = 0; lBlockIdx < oBlockPages.Count; lBlockIdx++)
                    {
                        if (lPgNum >= oBlockPages[lBlockIdx][0] && lPgNum <= oBlockPages[lBlockIdx][1])
                        {
                            CQstObject oBlock = new CQstObject();
                            oBlock.AddItem("set", oQstItemFactory.GetNewLong(lSeqIdx + 1));
                            oBlock.AddItem("index", oQstItemFactory.GetNewLong(lBlockIdx + 1));
                            oPage.AddItem("block", oBlock);

                            bPageOfBlock = true;
                            break;
                        }
                    }

                    if (bPageOfBlock)
                    {
                        break;
                    }
                }

                // Get list of loops for this page
                var oLoops = GetLoopsGivenPageNum(lPgNum);
                // null means no loop covers the page, in which case no loops entry is added.
                if (oLoops != null)
                {
                    CQstItemList oLoopsListItem = new CQstItemList();
                    foreach (var loop in oLoops)
                    {
                        oLoopsListItem.AddItem(oQstItemFactory.GetNewString(loop.Name));
                    }
                    oPage.AddItem("loops", oLoopsListItem);
                }

                // Add the page to the page list.
                oQstItemPgLst.AddItem(oPage);
            }

            return oQstItemPgLst;
        }

        /// <summary>
        /// Returns an IQstItem representing the Quotas found in the study.
        /// </summary>
        /// <returns>An IQstItem</returns>
        public IQstItem GetQuotaQstObject()
        {
            // Quota names are listed in question-list order. create_time is the number of whole
            // seconds since the application's Epoch value, cast to int.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();

            // Quotas overview.
            CQstObject oQtaOverview = new CQstObject();
            oQtaOverview.QstType = "Quotas";

            // Time of creation.
            oQtaOverview.AddItem("create_time",
                oQstItemFactory.GetNewLong((int)(DateTime.Now.Subtract(CGlobalVariables.Singleton.Epoch).TotalSeconds)));

            // List of quota names.
            CQstItemList colstrQtaNames = new CQstItemList();
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (oQuestion.QuestionType == EQuestionType.Enum.QUOTA)
                {
                    colstrQtaNames.AddItem(oQstItemFactory.GetNewString(oQuestion.Name));
                }
            }
            oQtaOverview.AddItem("quota_names", colstrQtaNames);

            return oQtaOverview;
        }

        /// <summary>
        /// Gets an IQstItem representation of the random block sequence managers.
        /// </summary>
        public IQstItem GetRandomBlocksQstObject(CSymbolTables oSymbolTable)
        {
            // One entry per set, keyed "1", "2" and so on. Block page pairs keep missing anchors
            // as -1. A randomized set gets random = 1; any other set gets its constructed list's
            // name.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();

            CQstObject oBlockOverview = new CQstObject();
            oBlockOverview.QstType = "Blocks";
            oBlockOverview.ObfuscateKeys = false;

            for (int lIdx = 0; lIdx < RandomBlocks.Count; lIdx++)
            {
                CQstObject oBlock = new CQstObject();
                CRandomizedBlock oRndBlk = RandomBlocks[lIdx];

                CTupleArray oBlocksStartLast = RandomSequenceArrayToPageNums(oRndBlk.Blocks, false);
                oBlock.AddItem("blocks", oBlocksStartLast.GetQstObject(oSymbolTable));
                if (oRndBlk.Randomize)
                {
                    oBlock.AddItem("random", oQstItemFactory.GetNewLong(1));
                }
                else
                {
                    oBlock.AddItem("list_name", oQstItemFactory.GetNewString(oRndBlk.ConstructedList));
                }

                oBlockOverview.AddItem((lIdx + 1).ToString(), oBlock);
            }

            return oBlockOverview;
        }

        /// <summary>
        /// Gets an IQstItem representation of the loop sequence managers.
        /// </summary>
        public IQstItem GetLoopQstObject(CSymbolTables oSymbolTable)
        {
            // One entry per loop, keyed by its name, holding the loop's anchor page pair (missing
            // anchors as -1) and its list name.
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oLoops = new CQstObject
            {
                QstType = "Loops", 
                ObfuscateKeys = false
            };

            foreach (CLoop oLoop in Loops)
            {
                CQstObject oLoopElement = new CQstObject();

                CRandomSequenceArray oLoopArray = new CRandomSequenceArray();
                oLoopArray.Add(oLoop.AnchorQuestions);
                CTupleArray oAnchors = RandomSequenceArrayToPageNums(oLoopArray, false);
                oLoopElement.AddItem("anchors", oAnchors[0].GetQstObject(oSymbolTable));
                oLoopElement.AddItem("list_name", oQstItemFactory.GetNewString(oLoop.ListName));

                oLoops.AddItem(oLoop.Name, oLoopElement);
            }

            return oLoops;
        }
        #endregion
        #region Load and Save Methods
        /// <summary>
        /// Reads the version line first. For an older version the study file is asked whether to
        /// convert; if it declines, StudyConversionCancelException is thrown before anything more
        /// is read.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> act;
            bool outdated = true;

            switch (lVersion)
            {
                case CQuestionManager.CurrentVersion:
                    act = ReadStudyFileCurrentVersion;
                    outdated = false;
                    break;

                case 4:
                    act = ReadStudyFileVersion4;
                    break;

                case 3:
                    act = ReadStudyFileVersion3;
                    break;

                case 2:
                    act = ReadStudyFileVersion2;
                    break;

                case 1:
                    act = ReadStudyFileVersion1;
                    break;

                default:
                    // The message gives the stream's current line so the offending version line
                    // can be located.
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (outdated && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            act(oStudyFile);
        }

        /// <summary>
        /// Writes the version, the entry count, then for each entry its type code line followed by
        /// its own data, and finally the four range collections and the print settings.
        /// ReadStudyFileCurrentVersion reads in exactly this order, so the two methods must change
        /// together, with CurrentVersion raised.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CQuestionManager.CurrentVersion);

            oStudyFile.Stream.WriteLine(m_aoQuestions.Count);
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                oStudyFile.Stream.WriteLine((int)oQuestion.QuestionType);
                oQuestion.Save(oStudyFile);
            }

            RandomQuestions.Save(oStudyFile);
            RandomPages.Save(oStudyFile);
            RandomBlocks.Save(oStudyFile);
            Loops.Save(oStudyFile);

            QuestionsPS.Save(oStudyFile);
            SettingPS.Save(oStudyFile);

            SettingsDetailsPS.Save(oStudyFile);
            SettingsLabelsPS.Save(oStudyFile);
            SettingsListLogicPS.Save(oStudyFile);
            SettingsSkipsPS.Save(oStudyFile);
            SettingsErrorTextPS.Save(oStudyFile);
            SettingsHeadPS.Save(oStudyFile);
            SettingsJavaScriptPS.Save(oStudyFile);

            QuestionListPS.Save(oStudyFile);
            RandomizationPS.Save(oStudyFile);
            SkipsPS.Save(oStudyFile);
            LoopsPS.Save(oStudyFile);
            ShowQuestionNamesGPS.Save(oStudyFile);
            ShowVariableNamesGPS.Save(oStudyFile);
        }

        /// <summary>
        /// A new question of the class that holds the type (an exercise question or page break carries the
        /// type it is given); null for a type no class holds.
        /// </summary>
        public static IQuestion CreateQuestion(EQuestionType.Enum enumQuestionType)
        {
            switch (enumQuestionType)
            {
                case EQuestionType.Enum.START:
                    return new CStartQuestion();
                case EQuestionType.Enum.TEXT:
                    return new CTextQuestion();
                case EQuestionType.Enum.TERMINATING:
                    return new CTerminatingQuestion();
                case EQuestionType.Enum.NUMERIC:
                    return new CNumericQuestion();
                case EQuestionType.Enum.OPEN_END:
                    return new COpenEndQuestion();
                case EQuestionType.Enum.FREE_FORMAT:
                    return new CFreeFormatQuestion();
                case EQuestionType.Enum.CBC_RANDOM_TASK:
                case EQuestionType.Enum.CBC_FIXED_TASK:
                    {
                        // CCBCQuestion serves both CBC types, so the requested type is stored on
                        // it; every branch below that sets QuestionType does so for the same
                        // reason.
                        var oCBCQuestion = new CCBCQuestion();
                        oCBCQuestion.QuestionType = enumQuestionType;
                        return oCBCQuestion;
                    }
                case EQuestionType.Enum.CVA:
                    {
                        var cvaQuestion = new CCvaQuestion();
                        cvaQuestion.QuestionType = enumQuestionType;
                        return cvaQuestion;
                    }
                case EQuestionType.Enum.ACA_RATING:
                case EQuestionType.Enum.ACA_IMPORTANCE:
                case EQuestionType.Enum.ACA_PAIR:
                case EQuestionType.Enum.ACA_CALIBRATION:
                    {
                        var acaQuestion = new CAcaQuestion();
                        acaQuestion.QuestionType = enumQuestionType;
                        return acaQuestion;
                    }
                case EQuestionType.Enum.MAXDIFF:
                    {
                        var maxDiffQuestion = new CMaxDiffQuestion();
                        maxDiffQuestion.QuestionType = enumQuestionType;
                        return maxDiffQuestion;
                    }
                case EQuestionType.Enum.ACBC_BYO:
                case EQuestionType.Enum.ACBC_SCREENING:
                case EQuestionType.Enum.ACBC_MUST_HAVE:
                case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                case EQuestionType.Enum.ACBC_CHOICE_TASK:
                case EQuestionType.Enum.ACBC_CALIBRATION:
                    {
                        var oAcbcQuestion = new CAcbcQuestion();
                        oAcbcQuestion.QuestionType = enumQuestionType;
                        return oAcbcQuestion;
                    }
                case EQuestionType.Enum.SELECT:
                    return new CSelectQuestion();
                case EQuestionType.Enum.GRID:
                    return new CGridQuestion();
                case EQuestionType.Enum.CONSTANT_SUM:
                    return new CConstantSumQuestion();
                case EQuestionType.Enum.RANKING:
                    return new CRankingQuestion();
                case EQuestionType.Enum.QUOTA:
                    return new CQuotaQuestion();
                case EQuestionType.Enum.PAGE_BREAK:
                    {
                        var questPageBreak = new CQuestion();
                        questPageBreak.QuestionType = enumQuestionType;
                        return questPageBreak;
                    }
                case EQuestionType.Enum.SEMANTIC_DIFF:
                    return new CSemanticDiffQuestion();
            }
            return null;
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // After the data is read, each name-managed entry registers its name with the name
            // manager. Questions are added without verification, and a rejected name throws. Page
            // breaks go through a possibly mangled name that replaces their own.
            string strError = "", strMangledName = "";

            int lQuestions = oStudyFile.Stream.ReadLineInt32();
            // The list is filled to the saved count with nulls first, and each slot is then
            // replaced. A type code CreateQuestion has no class for leaves the slot null, and the
            // Load call after it then fails.
            m_aoQuestions = lQuestions > 0 ? new List<IQuestion>(new IQuestion[lQuestions]) : new List<IQuestion>();
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                EQuestionType.Enum enumQuestionType = (EQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
                m_aoQuestions[lIdx] = CreateQuestion(enumQuestionType);
                m_aoQuestions[lIdx].Load(oStudyFile);
            }

            // The sections are read in the order Save writes them.
            RandomQuestions.Load(oStudyFile);
            RandomPages.Load(oStudyFile);
            RandomBlocks.Load(oStudyFile);
            Loops.Load(oStudyFile);

            QuestionsPS.Load(oStudyFile);
            SettingPS.Load(oStudyFile);

            SettingsDetailsPS.Load(oStudyFile);
            SettingsLabelsPS.Load(oStudyFile);
            SettingsListLogicPS.Load(oStudyFile);
            SettingsSkipsPS.Load(oStudyFile);
            SettingsErrorTextPS.Load(oStudyFile);
            SettingsHeadPS.Load(oStudyFile);
            SettingsJavaScriptPS.Load(oStudyFile);

            QuestionListPS.Load(oStudyFile);
            RandomizationPS.Load(oStudyFile);
            SkipsPS.Load(oStudyFile);
            LoopsPS.Load(oStudyFile);
            ShowQuestionNamesGPS.Load(oStudyFile);
            ShowVariableNamesGPS.Load(oStudyFile);

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (GlobalMethods.IsQTypeManagedByNameMgr(oQuestion.QuestionType))
                {
                    // A page break is renamed to whatever name the manager accepts, so its saved
                    // name may change on load.
                    if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        if (oNameMgr.AddNameNoVerify(oQuestion.Name, ENameType.Enum.QUESTION, ref strError) == false)
                            throw new Exception("The question name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                    else
                    {
                        if (oNameMgr.AddMangleIfVerified(oQuestion.Name, ENameType.Enum.PAGE_BREAK, ref strError, ref strMangledName) == true) oQuestion.Name = strMangledName;
                        else
                            throw new Exception("The page break name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                }
            }
        }

        /// <summary>
        /// Version 4 has no loops section and no LoopsPS line, so Loops and LoopsPS keep their
        /// current values, which are empty for a new manager. Question objects are created inline
        /// rather than through CreateQuestion.
        /// </summary>
        private void ReadStudyFileVersion4(CStudyFile oStudyFile)
        {
            string strError = "", strMangledName = "";

            int lQuestions = oStudyFile.Stream.ReadLineInt32();
            m_aoQuestions = lQuestions > 0 ? new List<IQuestion>(new IQuestion[lQuestions]) : new List<IQuestion>();
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                EQuestionType.Enum enumQuestionType = (EQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumQuestionType)
                {
                    case EQuestionType.Enum.START:
                        m_aoQuestions[lIdx] = new CStartQuestion();
                        break;
                    case EQuestionType.Enum.TEXT:
                        m_aoQuestions[lIdx] = new CTextQuestion();
                        break;
                    case EQuestionType.Enum.TERMINATING:
                        m_aoQuestions[lIdx] = new CTerminatingQuestion();
                        break;
                    case EQuestionType.Enum.NUMERIC:
                        m_aoQuestions[lIdx] = new CNumericQuestion();
                        break;
                    case EQuestionType.Enum.OPEN_END:
                        m_aoQuestions[lIdx] = new COpenEndQuestion();
                        break;
                    case EQuestionType.Enum.FREE_FORMAT:
                        m_aoQuestions[lIdx] = new CFreeFormatQuestion();
                        break;
                    case EQuestionType.Enum.CBC_RANDOM_TASK:
                    case EQuestionType.Enum.CBC_FIXED_TASK:
                        {
                            var oCBCQuestion = new CCBCQuestion();
                            oCBCQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oCBCQuestion;
                        }
                        break;
                    case EQuestionType.Enum.CVA:
                        {
                            var cvaQuestion = new CCvaQuestion();
                            cvaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = cvaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACA_RATING:
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                    case EQuestionType.Enum.ACA_PAIR:
                    case EQuestionType.Enum.ACA_CALIBRATION:
                        {
                            var acaQuestion = new CAcaQuestion();
                            acaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = acaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.MAXDIFF:
                        {
                            var maxDiffQuestion = new CMaxDiffQuestion();
                            maxDiffQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = maxDiffQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACBC_BYO:
                    case EQuestionType.Enum.ACBC_SCREENING:
                    case EQuestionType.Enum.ACBC_MUST_HAVE:
                    case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                    case EQuestionType.Enum.ACBC_CHOICE_TASK:
                    case EQuestionType.Enum.ACBC_CALIBRATION:
                        {
                            var oAcbcQuestion = new CAcbcQuestion();
                            oAcbcQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oAcbcQuestion;
                        }
                        break;
                    case EQuestionType.Enum.SELECT:
                        m_aoQuestions[lIdx] = new CSelectQuestion();
                        break;
                    case EQuestionType.Enum.GRID:
                        m_aoQuestions[lIdx] = new CGridQuestion();
                        break;
                    case EQuestionType.Enum.CONSTANT_SUM:
                        m_aoQuestions[lIdx] = new CConstantSumQuestion();
                        break;
                    case EQuestionType.Enum.RANKING:
                        m_aoQuestions[lIdx] = new CRankingQuestion();
                        break;
                    case EQuestionType.Enum.QUOTA:
                        m_aoQuestions[lIdx] = new CQuotaQuestion();
                        break;
                    case EQuestionType.Enum.PAGE_BREAK:
                        {
                            var questPageBreak = new CQuestion();
                            questPageBreak.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = questPageBreak;
                        }
                        break;
                }
                m_aoQuestions[lIdx].Load(oStudyFile);
            }

            RandomQuestions.Load(oStudyFile);
            RandomPages.Load(oStudyFile);
            RandomBlocks.Load(oStudyFile);

            QuestionsPS.Load(oStudyFile);
            SettingPS.Load(oStudyFile);

            SettingsDetailsPS.Load(oStudyFile);
            SettingsLabelsPS.Load(oStudyFile);
            SettingsListLogicPS.Load(oStudyFile);
            SettingsSkipsPS.Load(oStudyFile);
            SettingsErrorTextPS.Load(oStudyFile);
            SettingsHeadPS.Load(oStudyFile);
            SettingsJavaScriptPS.Load(oStudyFile);

            QuestionListPS.Load(oStudyFile);
            RandomizationPS.Load(oStudyFile);
            SkipsPS.Load(oStudyFile);
            ShowQuestionNamesGPS.Load(oStudyFile);
            ShowVariableNamesGPS.Load(oStudyFile);

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (GlobalMethods.IsQTypeManagedByNameMgr(oQuestion.QuestionType))
                {
                    if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        if (oNameMgr.AddNameNoVerify(oQuestion.Name, ENameType.Enum.QUESTION, ref strError) == false)
                            throw new Exception("The question name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                    else
                    {
                        if (oNameMgr.AddMangleIfVerified(oQuestion.Name, ENameType.Enum.PAGE_BREAK, ref strError, ref strMangledName) == true) oQuestion.Name = strMangledName;
                        else
                            throw new Exception("The page break name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                }
            }
        }

        /// <summary>
        /// Version 3 also lacks randomized blocks, so RandomBlocks keeps its current value, like
        /// Loops and LoopsPS.
        /// </summary>
        private void ReadStudyFileVersion3(CStudyFile oStudyFile)
        {
            string strError = "", strMangledName = "";

            int lQuestions = oStudyFile.Stream.ReadLineInt32();
            m_aoQuestions = lQuestions > 0 ? new List<IQuestion>(new IQuestion[lQuestions]) : new List<IQuestion>(new IQuestion[1]);
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                EQuestionType.Enum enumQuestionType = (EQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumQuestionType)
                {
                    case EQuestionType.Enum.START:
                        m_aoQuestions[lIdx] = new CStartQuestion();
                        break;
                    case EQuestionType.Enum.TEXT:
                        m_aoQuestions[lIdx] = new CTextQuestion();
                        break;
                    case EQuestionType.Enum.TERMINATING:
                        m_aoQuestions[lIdx] = new CTerminatingQuestion();
                        break;
                    case EQuestionType.Enum.NUMERIC:
                        m_aoQuestions[lIdx] = new CNumericQuestion();
                        break;
                    case EQuestionType.Enum.OPEN_END:
                        m_aoQuestions[lIdx] = new COpenEndQuestion();
                        break;
                    case EQuestionType.Enum.FREE_FORMAT:
                        m_aoQuestions[lIdx] = new CFreeFormatQuestion();
                        break;
                    case EQuestionType.Enum.CBC_RANDOM_TASK:
                    case EQuestionType.Enum.CBC_FIXED_TASK:
                        {
                            var oCBCQuestion = new CCBCQuestion();
                            oCBCQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oCBCQuestion;
                        }
                        break;
                    case EQuestionType.Enum.CVA:
                        {
                            var cvaQuestion = new CCvaQuestion();
                            cvaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = cvaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACA_RATING:
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                    case EQuestionType.Enum.ACA_PAIR:
                    case EQuestionType.Enum.ACA_CALIBRATION:
                        {
                            var acaQuestion = new CAcaQuestion();
                            acaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = acaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.MAXDIFF:
                        {
                            var maxDiffQuestion = new CMaxDiffQuestion();
                            maxDiffQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = maxDiffQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACBC_BYO:
                    case EQuestionType.Enum.ACBC_SCREENING:
                    case EQuestionType.Enum.ACBC_MUST_HAVE:
                    case EQuestionType.Enum.ACBC_UNACCEPTABLE:
                    case EQuestionType.Enum.ACBC_CHOICE_TASK:
                    case EQuestionType.Enum.ACBC_CALIBRATION:
                        {
                            var oAcbcQuestion = new CAcbcQuestion();
                            oAcbcQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oAcbcQuestion;
                        }
                        break;
                    case EQuestionType.Enum.SELECT:
                        m_aoQuestions[lIdx] = new CSelectQuestion();
                        break;
                    case EQuestionType.Enum.GRID:
                        m_aoQuestions[lIdx] = new CGridQuestion();
                        break;
                    case EQuestionType.Enum.CONSTANT_SUM:
                        m_aoQuestions[lIdx] = new CConstantSumQuestion();
                        break;
                    case EQuestionType.Enum.RANKING:
                        m_aoQuestions[lIdx] = new CRankingQuestion();
                        break;
                    case EQuestionType.Enum.QUOTA:
                        m_aoQuestions[lIdx] = new CQuotaQuestion();
                        break;
                    case EQuestionType.Enum.PAGE_BREAK:
                        {
                            var questPageBreak = new CQuestion();
                            questPageBreak.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = questPageBreak;
                        }
                        break;
                }
                m_aoQuestions[lIdx].Load(oStudyFile);
            }

            RandomQuestions.Load(oStudyFile);
            RandomPages.Load(oStudyFile);

            QuestionsPS.Load(oStudyFile);
            SettingPS.Load(oStudyFile);

            SettingsDetailsPS.Load(oStudyFile);
            SettingsLabelsPS.Load(oStudyFile);
            SettingsListLogicPS.Load(oStudyFile);
            SettingsSkipsPS.Load(oStudyFile);
            SettingsErrorTextPS.Load(oStudyFile);
            SettingsHeadPS.Load(oStudyFile);
            SettingsJavaScriptPS.Load(oStudyFile);

            QuestionListPS.Load(oStudyFile);
            RandomizationPS.Load(oStudyFile);
            SkipsPS.Load(oStudyFile);
            ShowQuestionNamesGPS.Load(oStudyFile);
            ShowVariableNamesGPS.Load(oStudyFile);

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (GlobalMethods.IsQTypeManagedByNameMgr(oQuestion.QuestionType))
                {
                    if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        if (oNameMgr.AddNameNoVerify(oQuestion.Name, ENameType.Enum.QUESTION, ref strError) == false)
                            throw new Exception("The question name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                    else
                    {
                        if (oNameMgr.AddMangleIfVerified(oQuestion.Name, ENameType.Enum.PAGE_BREAK, ref strError, ref strMangledName) == true) oQuestion.Name = strMangledName;
                        else
                            throw new Exception("The page break name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                }
            }
        }

        /// <summary>
        /// Version 2 has no CVA or ACBC types. After the names are registered, conversion cache
        /// entries are added. When the cache holds the convert-password-question key, the
        /// access-method and cookie-name tokens are added; otherwise, when no start question
        /// exists, the access-method and add-start-link tokens are added.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            string strError = "", strMangledName = "";

            int lQuestions = oStudyFile.Stream.ReadLineInt32();
            m_aoQuestions = lQuestions > 0 ? new List<IQuestion>(new IQuestion[lQuestions]) : new List<IQuestion>(new IQuestion[1]);
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                EQuestionType.Enum enumQuestionType = (EQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumQuestionType)
                {
                    case EQuestionType.Enum.START:
                        m_aoQuestions[lIdx] = new CStartQuestion();
                        break;
                    case EQuestionType.Enum.TEXT:
                        m_aoQuestions[lIdx] = new CTextQuestion();
                        break;
                    case EQuestionType.Enum.TERMINATING:
                        m_aoQuestions[lIdx] = new CTerminatingQuestion();
                        break;
                    case EQuestionType.Enum.NUMERIC:
                        m_aoQuestions[lIdx] = new CNumericQuestion();
                        break;
                    case EQuestionType.Enum.OPEN_END:
                        m_aoQuestions[lIdx] = new COpenEndQuestion();
                        break;
                    case EQuestionType.Enum.FREE_FORMAT:
                        m_aoQuestions[lIdx] = new CFreeFormatQuestion();
                        break;
                    case EQuestionType.Enum.CBC_RANDOM_TASK:
                    case EQuestionType.Enum.CBC_FIXED_TASK:
                        {
                            var oCBCQuestion = new CCBCQuestion();
                            oCBCQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oCBCQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACA_RATING:
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                    case EQuestionType.Enum.ACA_PAIR:
                    case EQuestionType.Enum.ACA_CALIBRATION:
                        {
                            var acaQuestion = new CAcaQuestion();
                            acaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = acaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.MAXDIFF:
                        {
                            var maxDiffQuestion = new CMaxDiffQuestion();
                            maxDiffQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = maxDiffQuestion;
                        }
                        break;
                    case EQuestionType.Enum.SELECT:
                        m_aoQuestions[lIdx] = new CSelectQuestion();
                        break;
                    case EQuestionType.Enum.GRID:
                        m_aoQuestions[lIdx] = new CGridQuestion();
                        break;
                    case EQuestionType.Enum.CONSTANT_SUM:
                        m_aoQuestions[lIdx] = new CConstantSumQuestion();
                        break;
                    case EQuestionType.Enum.RANKING:
                        m_aoQuestions[lIdx] = new CRankingQuestion();
                        break;
                    case EQuestionType.Enum.QUOTA:
                        m_aoQuestions[lIdx] = new CQuotaQuestion();
                        break;
                    case EQuestionType.Enum.PAGE_BREAK:
                        {
                            var questPageBreak = new CQuestion();
                            questPageBreak.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = questPageBreak;
                        }
                        break;
                }
                m_aoQuestions[lIdx].Load(oStudyFile);
            }

            RandomQuestions.Load(oStudyFile);
            RandomPages.Load(oStudyFile);

            QuestionsPS.Load(oStudyFile);
            SettingPS.Load(oStudyFile);

            SettingsDetailsPS.Load(oStudyFile);
            SettingsLabelsPS.Load(oStudyFile);
            SettingsListLogicPS.Load(oStudyFile);
            SettingsSkipsPS.Load(oStudyFile);
            SettingsErrorTextPS.Load(oStudyFile);
            SettingsHeadPS.Load(oStudyFile);
            SettingsJavaScriptPS.Load(oStudyFile);

            QuestionListPS.Load(oStudyFile);
            RandomizationPS.Load(oStudyFile);
            SkipsPS.Load(oStudyFile);
            ShowQuestionNamesGPS.Load(oStudyFile);
            ShowVariableNamesGPS.Load(oStudyFile);

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (GlobalMethods.IsQTypeManagedByNameMgr(oQuestion.QuestionType))
                {
                    if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        if (oNameMgr.AddNameNoVerify(oQuestion.Name, ENameType.Enum.QUESTION, ref strError) == false)
                            throw new Exception("The question name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                    else
                    {
                        if (oNameMgr.AddMangleIfVerified(oQuestion.Name, ENameType.Enum.PAGE_BREAK, ref strError, ref strMangledName) == true) oQuestion.Name = strMangledName;
                        else
                            throw new Exception("The page break name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                }
            }

            // Convert the password question to a start link if it exists, else add a start link.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_CONVERT_PASSWORD_Q_TO_START_Q))
            {
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ACCESS_METHOD).ToString(), null);
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.COOKIE_NAME).ToString(), null);
            }
            else if (GetNumQuestionsOfType(EQuestionType.Enum.START) == 0)
            {
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ACCESS_METHOD).ToString(), null);
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ADD_START_LINK).ToString(), null);
            }
        }

        /// <summary>
        /// Version 1 holds only the questions and the question and page randomizations. No print
        /// settings are read, so all of them keep their current values. It ends with the same
        /// conversion-cache step as version 2.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            string strError = "", strMangledName = "";

            int lQuestions = oStudyFile.Stream.ReadLineInt32();
            m_aoQuestions = lQuestions > 0 ? new List<IQuestion>(new IQuestion[lQuestions]) : new List<IQuestion>(new IQuestion[1]);
            for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
            {
                EQuestionType.Enum enumQuestionType = (EQuestionType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumQuestionType)
                {
                    case EQuestionType.Enum.START:
                        m_aoQuestions[lIdx] = new CStartQuestion();
                        break;
                    case EQuestionType.Enum.TEXT:
                        m_aoQuestions[lIdx] = new CTextQuestion();
                        break;
                    case EQuestionType.Enum.TERMINATING:
                        m_aoQuestions[lIdx] = new CTerminatingQuestion();
                        break;
                    case EQuestionType.Enum.NUMERIC:
                        m_aoQuestions[lIdx] = new CNumericQuestion();
                        break;
                    case EQuestionType.Enum.OPEN_END:
                        m_aoQuestions[lIdx] = new COpenEndQuestion();
                        break;
                    case EQuestionType.Enum.FREE_FORMAT:
                        m_aoQuestions[lIdx] = new CFreeFormatQuestion();
                        break;
                    case EQuestionType.Enum.CBC_RANDOM_TASK:
                    case EQuestionType.Enum.CBC_FIXED_TASK:
                        {
                            var oCBCQuestion = new CCBCQuestion();
                            oCBCQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = oCBCQuestion;
                        }
                        break;
                    case EQuestionType.Enum.ACA_RATING:
                    case EQuestionType.Enum.ACA_IMPORTANCE:
                    case EQuestionType.Enum.ACA_PAIR:
                    case EQuestionType.Enum.ACA_CALIBRATION:
                        {
                            var acaQuestion = new CAcaQuestion();
                            acaQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = acaQuestion;
                        }
                        break;
                    case EQuestionType.Enum.MAXDIFF:
                        {
                            var maxDiffQuestion = new CMaxDiffQuestion();
                            maxDiffQuestion.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = maxDiffQuestion;
                        }
                        break;
                    case EQuestionType.Enum.SELECT:
                        m_aoQuestions[lIdx] = new CSelectQuestion();
                        break;
                    case EQuestionType.Enum.GRID:
                        m_aoQuestions[lIdx] = new CGridQuestion();
                        break;
                    case EQuestionType.Enum.CONSTANT_SUM:
                        m_aoQuestions[lIdx] = new CConstantSumQuestion();
                        break;
                    case EQuestionType.Enum.RANKING:
                        m_aoQuestions[lIdx] = new CRankingQuestion();
                        break;
                    case EQuestionType.Enum.PAGE_BREAK:
                        {
                            var questPageBreak = new CQuestion();
                            questPageBreak.QuestionType = enumQuestionType;
                            m_aoQuestions[lIdx] = questPageBreak;
                        }
                        break;
                }
                m_aoQuestions[lIdx].Load(oStudyFile);
            }

            RandomQuestions.Load(oStudyFile);
            RandomPages.Load(oStudyFile);

            CNameManager oNameMgr = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
            foreach (IQuestion oQuestion in m_aoQuestions)
            {
                if (GlobalMethods.IsQTypeManagedByNameMgr(oQuestion.QuestionType))
                {
                    if (oQuestion.QuestionType != EQuestionType.Enum.PAGE_BREAK)
                    {
                        if (oNameMgr.AddNameNoVerify(oQuestion.Name, ENameType.Enum.QUESTION, ref strError) == false)
                            throw new Exception("The question name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                    else
                    {
                        if (oNameMgr.AddMangleIfVerified(oQuestion.Name, ENameType.Enum.PAGE_BREAK, ref strError, ref strMangledName) == true) oQuestion.Name = strMangledName;
                        else
                            throw new Exception("The page break name '" + oQuestion.Name + "' is invalid for the following reason: \n\n" + strError);
                    }
                }
            }

            // Convert the password question to a start link if it exists, else add a start link.
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_CONVERT_PASSWORD_Q_TO_START_Q))
            {
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ACCESS_METHOD).ToString(), null);
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.COOKIE_NAME).ToString(), null);
            }
            else if (GetNumQuestionsOfType(EQuestionType.Enum.START) == 0)
            {
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ACCESS_METHOD).ToString(), null);
                oStudyFile.AddConversionCacheItem(((int)EStudyToken.Enum.ADD_START_LINK).ToString(), null);
            }
        }
        #endregion
        #region Verify Methods
        /// <summary>
        /// Orders the randomizations once, then blocks reordering for the rest of the run, so the
        /// parallel question checks and the range checks see stable arrays. The checks run in this
        /// order: data field count, page breaks, start question, terminating questions, each
        /// question in parallel, then question randomizations, page randomizations, blocks and
        /// loops.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
        {
            CVerifyResultCollection[] oEachResults;

            OrderRandomSequences();

            // Set only after ordering, because OrderRandomSequences would otherwise return at
            // once.
            m_bDontOrderRandom = true;

            try
            {
                VerifyCiWSize(oResults);
                VerifyPageBreaks(oResults);
                VerifyStartQuestion(oStudy, oResults);
                VerifyTerminating(oStudy, oResults);

                // Built once and only read inside the parallel loop.
                var oQstsAndPageNums = GetQuestionNamesWithPageNum();

                oEachResults = new CVerifyResultCollection[m_aoQuestions.Count];

                // Each question writes into its own collection in slot i. The slots are merged
                // afterwards in list order, so the order of results does not depend on thread
                // timing.
                Parallel.For(0, m_aoQuestions.Count, i =>
                {
                    oEachResults[i] = new CVerifyResultCollection();
                    m_aoQuestions[i].StudyVerify(oStudy, oSymbolTables, i,
                        oQstsAndPageNums[m_aoQuestions[i].Name], oEachResults[i]);
                });

                foreach (var coll in oEachResults.Where(c => c.Count > 0))
                {
                    oResults.AddRange(coll);
                }
                
                VerifyRandomQuestions(oResults);
                VerifyRandomPages(oResults);
                VerifyRandomBlocks(oResults);
                VerifyLoops(oResults);
            }
            finally
            {
                // Cleared in finally, so an exception during verification does not leave
                // reordering blocked.
                m_bDontOrderRandom = false;
            }
        }

        /// <summary>
        /// Looks up each anchor case-insensitively and pairs the two positions. With bRemoveMissing
        /// true, a pair with a missing anchor is left out, so tuple positions no longer match
        /// oSequenceArray positions; callers that index both side by side pass false.
        /// </summary>
        private CTupleArray RandomSequenceArrayToQuestionIdxs(CRandomSequenceArray oSequenceArray, bool bRemoveMissing)
        {
            var oTuples = new CTupleArray();
            var indexes = GetQuestionNamesWithIndex();

            for (int lIdx = 0; lIdx < oSequenceArray.Count; lIdx++)
            {
                int lIdx1 = indexes[oSequenceArray[lIdx].Question1];
                int lIdx2 = indexes[oSequenceArray[lIdx].Question2];

                if (!bRemoveMissing || (lIdx1 != -1 && lIdx2 != -1))
                {
                    CTuple oTuple = new CTuple();
                    oTuple.Initialize(2);
                    oTuple[0] = lIdx1;
                    oTuple[1] = lIdx2;
                    oTuples.Add(oTuple);
                }
            }
            return oTuples;
        }

        /// <summary>
        /// -1 from GetCiwSize means the count overflowed. Otherwise the count is compared with the
        /// licensed size unless the license is unlimited. Example: 5000 fields under a license size
        /// of 4000 gives an error naming both numbers.
        /// </summary>
        private void VerifyCiWSize(ICollection<CVerifyResult> oResults)
        {
            int lCiWSize = GetCiwSize();
            if (lCiWSize == -1) // overflow happened
            {
                oResults.Add(new CVerifyResult
                {
                    ErrorLevel = 2,
                    ErrorMessage =
                        "You have exceeded the maximum number of data fields allowed for BRASATEC Web.  Please contact Bluefield Research for more information."
                });
            }
            else if (!CGlobalVariables.Singleton.LicenseManager.IsCiWUnlimited)
            {
                // license info
                int lLicenseSize = CGlobalVariables.Singleton.LicenseManager.CiwSize;
                if (lCiWSize > lLicenseSize)
                {
                    oResults.Add(new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage =
                            String.Format(
                                "The number of data fields ({0}) is greater than the license size ({1}).  The questionnaire will not run in any mode.  Make sure that all of the licenses that you have purchased are listed on the 'About / License' dialog.  You may also reduce the number of data fields or contact Bluefield Research to upgrade the license size.",
                                lCiWSize, lLicenseSize)
                    });
                }
            }
        }

        private static void VerifyNoOverlappingSequences(string strError, CTupleArray oTuples,
            CRandomSequenceArray oRandoms, ICollection<CVerifyResult> oResults)
        {

            // Go over all the saved tuples
            for (int lIdx = 0; lIdx < oTuples.Count; lIdx++)
            {
                // Frame 1 : lIdx
                int lMinIdx = oTuples[lIdx][0];
                // Compares every pair i < j and reports when tuple j's start or end lies inside
                // tuple i's inclusive range. Example: (2, 4) and (4, 6) are reported because 4
                // lies within 2 to 4. The message takes anchor names from oRandoms at the same
                // positions, so oTuples must line up with oRandoms.
                int lMaxIdx = oTuples[lIdx][1];

                // lIdx2 is frame 2
                for (int lIdX2 = lIdx + 1; lIdX2 <= oTuples.Count - 1; lIdX2++)
                {
                    int lMinIdx2 = oTuples[lIdX2][0];
                    int lMaxIdX2 = oTuples[lIdX2][1];
                    if ((lMinIdx2 >= lMinIdx && lMinIdx2 <= lMaxIdx)
                        || (lMaxIdX2 >= lMinIdx && lMaxIdX2 <= lMaxIdx))
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage =
                                String.Format(strError, oRandoms[lIdx].Question1,
                                               oRandoms[lIdx].Question2,
                                               oRandoms[lIdX2].Question1,
                                               oRandoms[lIdX2].Question2)
                        };
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// Reports when either anchor is on page 1. A missing anchor gives position -1 and page -1,
        /// so it is not reported here.
        /// </summary>
        private void VerifyNoRandomsOnFirstPage(string strMsg, CRandomSequenceArray oRandomSequences,
            ICollection<CVerifyResult> oResults)
        {
            for (int lIdx = 0; lIdx < oRandomSequences.Count; lIdx++)
            {
                if (GetPageNum(GetQuestionIndex(oRandomSequences[lIdx].Question1)) == 1
                    || GetPageNum(GetQuestionIndex(oRandomSequences[lIdx].Question2)) == 1)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage =
                            String.Format(strMsg, oRandomSequences[lIdx].Question1,
                                           oRandomSequences[lIdx].Question2)
                    };
                    oResults.Add(oResult);
                }
            }
        }

        /// <summary>
        /// Applies three rules to a non-empty list: no page break at position 0, none directly
        /// after another, and none at the end.
        /// </summary>
        private void VerifyPageBreaks(ICollection<CVerifyResult> oResults)
        {
            if (Count > 0)
            {
                if (this[0].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "Page breaks are not allowed before the first question."
                    };
                    oResults.Add(oResult);
                }
                for (int lIdx = 0; lIdx <= Count - 2; lIdx++)
                {
                    if (this[lIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK
                        && this[lIdx + 1].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage = "Consecutive page breaks are not allowed."
                        };
                        oResults.Add(oResult);
                    }
                }
                if (this[Count - 1].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "Page breaks are not allowed after the last question."
                    };
                    oResults.Add(oResult);
                }
            }
        }

        /// <summary>
        /// Reports once when any page break comes before the first start question, meaning that
        /// question is not on page 1. Without a start question there is nothing to check.
        /// </summary>
        private void VerifyStartQuestion(CStudy oStudy, ICollection<CVerifyResult> oResults)
        {
            int lIdx = GetFirstIdxOfQuestType(EQuestionType.Enum.START);
            if (lIdx >= 0)
            {
                for (int lPrevIdx = 0; lPrevIdx <= lIdx; lPrevIdx++)
                {
                    if (this[lPrevIdx].QuestionType == EQuestionType.Enum.PAGE_BREAK
                        )
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage =
                                String.Format(
                                    "\"Questionnaire Access and Passwords\" questions must be on the first page.")
                        };
                        oResults.Add(oResult);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With bAllowBothEmpty, a sequence whose anchors are both empty passes. Otherwise each
        /// empty anchor is reported separately, adding the anchor's previous question name when one
        /// is kept. Randomizations are numbered from 1 in the messages.
        /// </summary>
        private static void VerifyRandomHasQuestions(CRandomSequenceArray oRandomSequences, bool bAllowBothEmpty,
            string strPrefix, ICollection<CVerifyResult> oResults)
        {
            for (int lIdx = 0; lIdx < oRandomSequences.Count; lIdx++)
            {
                CRandomSequence oSequence = oRandomSequences[lIdx];
                if (!bAllowBothEmpty || (oSequence.Question1 != "" || oSequence.Question2 != ""))
                {
                    if (oSequence.Question1 == "")
                    {
                        var oResult = new CVerifyResult();
                        oResult.ErrorLevel = 2;
                        System.Text.StringBuilder oMessage = new System.Text.StringBuilder(strPrefix + String.Format(
                            "Randomization {0} Anchor Question {1} is not fully specified.", lIdx + 1, 1));
                        if (oSequence.PreviousQuestion1 != "")
                        {
                            oMessage.Append("  " + String.Format(
                               "At one time the missing anchor was a question named '{0}'.", oSequence.PreviousQuestion1));
                        }
                        oResult.ErrorMessage = oMessage.ToString();
                        oResults.Add(oResult);
                    }

                    if (oSequence.Question2 == "")
                    {
                        var oResult = new CVerifyResult();
                        oResult.ErrorLevel = 2;
                        var oMessage = new System.Text.StringBuilder(strPrefix + String.Format(
                            "Randomization {0} Anchor Question {1} is not fully specified.", lIdx + 1, 2));
                        if (oSequence.PreviousQuestion2 != "")
                        {
                            oMessage.Append("  " + String.Format(
                               "At one time the missing anchor was a question named '{0}'.", oSequence.PreviousQuestion2));
                        }
                        oResult.ErrorMessage = oMessage.ToString();
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// With bOnSamePage true both anchors must be on one page; with false they must be on
        /// different pages. A name that matches no question makes OnSamePageByName return false, so
        /// it is reported in the first mode and passes in the second.
        /// </summary>
        private void VerifyRandomOnSamePage(bool bOnSamePage, CRandomSequenceArray oRandomSequences, string strPrefix,
            ICollection<CVerifyResult> oResults)
        {
            for (int lIdx = 0; lIdx < oRandomSequences.Count; lIdx++)
            {
                if (bOnSamePage != OnSamePageByName(oRandomSequences[lIdx].Question1,
                    oRandomSequences[lIdx].Question2))
                {
                    var oResult = new CVerifyResult();
                    oResult.ErrorLevel = 2;
                    string strMessage = bOnSamePage
                        ? "The anchor questions '{0}' and '{1}' are on different pages. This randomization requires anchor questions on the same page."
                        : "The anchor questions '{0}' and '{1}' are on the same page. This randomization requires anchor questions on different pages.";
                    oResult.ErrorMessage = strPrefix + String.Format(
                        strMessage, oRandomSequences[lIdx].Question1,
                        oRandomSequences[lIdx].Question2);
                    oResults.Add(oResult);
                }
            }
        }

        /// <summary>
        /// Runs in stages and stops after any stage that raised the error count, so later stages
        /// only see sets that passed the earlier ones. The stages are: list and content checks,
        /// overlap within each set, overlap between pairs of sets, and first-page use.
        /// </summary>
        private void VerifyRandomBlocks(CVerifyResultCollection oResults)
        {
            var oBlockTuples = new List<CTupleArray>();
            string strMsgPrefix = "";
            CRandomizedBlock oRndBlock;
            int lCurError = oResults.ErrorCount;

            for (int lIdx = 0; lIdx < RandomBlocks.Count; lIdx++)
            {
                oRndBlock = RandomBlocks[lIdx];
                // A set that is not randomized must name the constructed list it uses.
                if (oRndBlock.Randomize == false && oRndBlock.ConstructedList == "")
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage =
                            "Randomize Blocks - Set " + (lIdx + 1) + " - " + "A list must be specified."
                    };
                    oResults.Add(oResult);
                }
            }

            for (int lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
            {
                strMsgPrefix = "Randomize Blocks - Set " + (lSetIdx + 1) + " - ";
                oRndBlock = RandomBlocks[lSetIdx];

                //check if block will be populated
                if (oRndBlock.Blocks.Count == 0)
                {
                    // An empty set gets a level-1 result and skips the anchor check.
                    oResults.Add(new CVerifyResult()
                    {
                        ErrorLevel = 1,
                        ErrorMessage = strMsgPrefix +
                        "The randomized block set does not contain any blocks. Please delete the set or add blocks."
                    });
                    continue;
                }

                // Sets that are not randomized may contain blocks with both anchors empty.
                bool bAllow = !oRndBlock.Randomize;
                VerifyRandomHasQuestions(oRndBlock.Blocks, bAllow, strMsgPrefix, oResults);
            }

            if (oResults.ErrorCount != lCurError) return;
            lCurError = oResults.ErrorCount;

            for (int lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
            {
                strMsgPrefix = "Randomize Blocks - Set " + (lSetIdx + 1) + " - ";
                // Works on a copy with empty anchors removed, so positions in the copy and in its
                // page tuples line up for the messages.
                CRandomSequenceArray oRandomBlockCopy = RandomBlocks[lSetIdx].Blocks.Clone();
                oRandomBlockCopy.RemoveEmpty();
                oBlockTuples.Add(RandomSequenceArrayToPageNums(oRandomBlockCopy, false));
                VerifyNoOverlappingSequences(
                    strMsgPrefix +
                    "The randomization '{0}' to '{1}' overlaps pages with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.",
                    oBlockTuples[lSetIdx], oRandomBlockCopy, oResults);
            }

            if (oResults.ErrorCount != lCurError) return;

            for (int lSetIdx1 = 0; lSetIdx1 <= RandomBlocks.Count - 2; lSetIdx1++)
            {
                for (int lSetIdx2 = lSetIdx1 + 1; lSetIdx2 <= RandomBlocks.Count - 1; lSetIdx2++)
                {
                    strMsgPrefix = "Randomize Blocks - Set " + (lSetIdx1 + 1) + " and Set " + (lSetIdx2 + 1) +
                                   " - ";
                    // The two sets' tuples and sequences are joined in the same order, so
                    // positions still line up. Pairs within one set already passed the previous
                    // stage, so only pairs spanning the two sets can add errors here.
                    var oMergedTuples = oBlockTuples[lSetIdx1].Clone();
                    oMergedTuples.Append(oBlockTuples[lSetIdx2].Clone());
                    var oRandomBlockCopyMerged = RandomBlocks[lSetIdx1].Blocks.Clone();
                    oRandomBlockCopyMerged.Append(RandomBlocks[lSetIdx2].Blocks.Clone());
                    oRandomBlockCopyMerged.RemoveEmpty();
                    VerifyNoOverlappingSequences(
                        strMsgPrefix +
                        "The randomization '{0}' to '{1}' overlaps pages with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.",
                        oMergedTuples, oRandomBlockCopyMerged, oResults);
                }
            }

            // This stage runs whatever the pairwise stage found.
            for (int lSetIdx = 0; lSetIdx < RandomBlocks.Count; lSetIdx++)
            {
                strMsgPrefix = "Randomize Blocks - Set " + (lSetIdx + 1) + " - ";
                CRandomizedBlock oRndBlockCopy = RandomBlocks[lSetIdx].Clone();
                oRndBlockCopy.Blocks.RemoveEmpty();
                VerifyNoRandomsOnFirstPage(
                    strMsgPrefix +
                    "The randomization '{0}' to '{1}' involves the first page.  Randomization may not involve the first page in the questionnaire.",
                    oRndBlockCopy.Blocks, oResults);
            }
        }

        /// <summary>
        /// Stops after the anchor check or the different-page check if either one reported errors.
        /// Past that point, overlap, partial overlap with randomized blocks and first-page use are
        /// all checked.
        /// </summary>
        private void VerifyRandomPages(CVerifyResultCollection oResults)
        {
            int lCurErrors = oResults.ErrorCount;
            VerifyRandomHasQuestions(RandomPages, false, "Randomize Pages - ", oResults);
            if (oResults.ErrorCount != lCurErrors) return;
            VerifyRandomOnSamePage(false, RandomPages, "Randomize Pages - ", oResults);
            if (oResults.ErrorCount != lCurErrors) return;
            var oRandomPagesMinMax = RandomSequenceArrayToPageNums(RandomPages, false);
            VerifyNoOverlappingSequences(
                "Randomize Pages - The randomization '{0}' to '{1}' overlaps pages with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.",
                oRandomPagesMinMax, RandomPages, oResults);
            VerifyNoPartialOverlapWithRandomBlocks(oRandomPagesMinMax, RandomPages, "Randomize Pages - ",
                "The randomization '{0}' to '{1}' is partially in a random block of Randomized Blocks Set {2}.  The entire randomization must be contained in a single block.",
                oResults);
            VerifyNoRandomsOnFirstPage(
                "Randomize Pages - The randomization '{0}' to '{1}' involves the first page.  Randomization may not involve the first page in the questionnaire.",
                RandomPages, oResults);
        }

        /// <summary>
        /// Checks each loop's list and anchors first. Any error there ends the method before the
        /// page-range checks, which need valid anchors.
        /// </summary>
        private void VerifyLoops(CVerifyResultCollection oResults)
        {
            int lStartResultErrors = oResults.ErrorCount;

            var oLoopsAnchors = new CRandomSequenceArray();
            var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            CPredefinedList oParentList;

            // Verify that loop has a list
            // Combine all the loops anchors into a RandomSequence
            foreach (CLoop oLoop in Loops)
            {
                // An empty name is reported here, and the list lookup below still runs for it.
                if (oLoop.ListName == "")
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "Loops - " + oLoop.Name + " - " + "A list must be specified."
                    };
                    oResults.Add(oResult);
                }

                IList oList = oListMgr.GetListByName(oLoop.ListName);

                if (oList == null)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "Loops - " + oLoop.Name + " - The list '" + oLoop.ListName + "' does not exist."
                    };
                    oResults.Add(oResult);
                    oParentList = null;
                }
                else if (oList.ListType == EListType.Enum.PREDEFINED)
                {
                    oParentList = (CPredefinedList)oList;
                }
                else
                {
                    // For a list that is not predefined, the members come from its parent list, so
                    // the parent must exist and have members.
                    oParentList = oListMgr.GetParentListByName(oList.Name);
                    if (oParentList == null)
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage = "Loops - " + oLoop.Name + " - The parent list does not exist."
                        };
                        oResults.Add(oResult);
                    }
                }

                // A loop needs at least one list member to repeat over.
                if (oParentList != null && oParentList.Count == 0)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = "Loops - " + oLoop.Name + " - " + "The list '" + oLoop.ListName + "'" +
                                       " (or parent list) does not contain any list members." +
                                       " Lists or parent lists used with loops must have at least 1 member."
                    };
                    oResults.Add(oResult);
                }

                CRandomSequence oLoopAnchorQuestions = oLoop.AnchorQuestions;

                if (oLoopAnchorQuestions.Question1 == "")
                {
                    var strMessage = "Loops - " + String.Format(
                        "Loop {0} Anchor Question {1} is not fully specified.", oLoop.Name, 1);
                    if (oLoopAnchorQuestions.PreviousQuestion1 != "")
                    {
                        strMessage += "  " + String.Format(
                           "At one time the missing anchor was a question named '{0}'.",
                           oLoopAnchorQuestions.PreviousQuestion1);
                    }
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strMessage
                    };
                    oResults.Add(oResult);
                }

                if (oLoopAnchorQuestions.Question2 == "")
                {
                    var strMessage = "Loops - " + String.Format(
                        "Loop {0} Anchor Question {1} is not fully specified.", oLoop.Name, 2);
                    if (oLoopAnchorQuestions.PreviousQuestion2 != "")
                    {
                        strMessage += "  " + String.Format(
                           "At one time the missing anchor was a question named '{0}'.",
                           oLoopAnchorQuestions.PreviousQuestion2);
                    }
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strMessage
                    };
                    oResults.Add(oResult);
                }
                oLoopsAnchors.Add(oLoopAnchorQuestions);
            }

            if (lStartResultErrors != oResults.ErrorCount)
            {
                return;
            }

            // Missing anchors are kept as -1, so oLoopsPages[i] stays aligned with Loops[i] for
            // the checks below.
            CTupleArray oLoopsPages = RandomSequenceArrayToPageNums(oLoopsAnchors, false);

            // Verify loops do not overlap
            VerifyNoPartialOverlapLoops(oLoopsPages, Loops, "Loops - ", oResults);


            // Verify random blocks with loops
            for (int lIdx = 0; lIdx < oLoopsPages.Count; lIdx++)
            {
                // Each loop is checked against every randomized block set and every page
                // randomization.
                CTuple oTuple = oLoopsPages[lIdx];
                VerifyRandomBlocksWithLoops(oTuple, "Loops - ", Loops[lIdx].Name, oResults);
                VerifyRandomizationInLoops(oTuple, "Loops - ", Loops[lIdx].Name, oResults);
            }
        }

        /// <summary>
        /// Reports a pair when exactly one of loop 1's anchors lies within loop 2's range and loop
        /// 2 does not lie wholly inside loop 1. Example: pages 2 to 5 and 4 to 7 are reported; 2 to
        /// 8 and 3 to 4 are nested and pass in either order.
        /// </summary>
        private static void VerifyNoPartialOverlapLoops(CTupleArray oPages, CLoopArray oLoops, string strPrefix, ICollection<CVerifyResult> oResults)
        {
            for (int lIdx1 = 0; lIdx1 < oLoops.Count - 1; lIdx1++)
            {
                CTuple loop1Anchors = oPages[lIdx1];
                for (int lIdx2 = lIdx1 + 1; lIdx2 < oLoops.Count; lIdx2++)
                {
                    CTuple loop2Anchors = oPages[lIdx2];
                    bool bLoop2A1Between = (loop2Anchors[0] >= loop1Anchors[0] && loop2Anchors[0] <= loop1Anchors[1]);
                    bool bLoop2A2Between = (loop2Anchors[1] >= loop1Anchors[0] && loop2Anchors[1] <= loop1Anchors[1]);
                    bool bLoop1A1Between = (loop1Anchors[0] >= loop2Anchors[0] && loop1Anchors[0] <= loop2Anchors[1]);
                    bool bLoop1A2Between = (loop1Anchors[1] >= loop2Anchors[0] && loop1Anchors[1] <= loop2Anchors[1]);

                    if (((bLoop1A1Between && !bLoop1A2Between) || (!bLoop1A1Between && bLoop1A2Between))
                        && !(bLoop2A1Between && bLoop2A2Between))
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage = strPrefix + "Loop '" + oLoops[lIdx1].Name + "' overlaps Loop '" +
                                           oLoops[lIdx2].Name + "'. Loops may not overlap."
                        };
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// Passes when every block of the set lies inside the loop, which includes an empty set. If
        /// exactly one block lies inside, the loop must span exactly that block. Otherwise it
        /// reports when any block contains just one of the loop's end pages, so a loop lying inside
        /// a single block passes. Example: a loop on 3 to 4 with blocks 3 to 6 and 7 to 9 passes; a
        /// loop on 3 to 7 with the same blocks is reported.
        /// </summary>
        private static void VerifyRandomBlocksWithLoops(CTuple oTuple, CTupleArray oTuples, string strErrorMessage, ICollection<CVerifyResult> oResults)
        {
            var bMembership = new bool[oTuples.Count];
            var bB1OrB2Inside = new bool[oTuples.Count];
            for (int lIdx = 0; lIdx < oTuples.Count; lIdx++)
            {
                CTuple oT2 = oTuples[lIdx];
                bool bInside = (oT2[0] >= oTuple[0] && oT2[1] <= oTuple[1]);
                bool bB1Between = (oTuple[0] >= oT2[0] && oTuple[0] <= oT2[1]);
                bool bB2Between = (oTuple[1] >= oT2[0] && oTuple[1] <= oT2[1]);

                bMembership[lIdx] = bInside;
                bB1OrB2Inside[lIdx] = ((bB1Between || bB2Between) && !(bB1Between && bB2Between));
            }
            int lInsideCount = bMembership.Count(b => b);
            // all blocks are relative to it
            if (lInsideCount == bMembership.Length) { return; }

            if (lInsideCount == 1)
            {
                int lIdx = Array.FindIndex(bMembership, (b => b));
                CTuple oT2 = oTuples[lIdx];
                if (oTuple[0] != oT2[0] || oTuple[1] != oT2[1])
                {
                    oResults.Add(
                        new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage = strErrorMessage
                        });
                }
                return;
            }

            if (bB1OrB2Inside.Count(b => b) > 0)
            {
                oResults.Add(
                    new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strErrorMessage
                    });
            }
        }

        /// <summary>
        /// Loops on a single page are skipped. A randomization wholly inside the loop passes, and
        /// so does one that encloses the loop or lies outside it. One with exactly one end page
        /// inside the loop is reported.
        /// </summary>
        private static void VerifyRandomizationInLoops(CTuple oTuple, CTuple oRandomPage, string strErrorMessage, ICollection<CVerifyResult> oResults)
        {
            if (oTuple[0] == oTuple[1]) return;

            if (oRandomPage[0] >= oTuple[0] && oRandomPage[1] <= oTuple[1])
            { return; } // the randomization lies entirely within the loop

            bool bB1Between = (oRandomPage[0] >= oTuple[0] && oRandomPage[0] <= oTuple[1]);
            bool bB2Between = (oRandomPage[1] >= oTuple[0] && oRandomPage[1] <= oTuple[1]);
            if (bB1Between ^ bB2Between)
            {
                oResults.Add(
                    new CVerifyResult
                    {
                        ErrorLevel = 2,
                        ErrorMessage = strErrorMessage
                    });
            }
        }

        /// <summary>
        /// Runs the check above once per randomized block set, dropping blocks with missing
        /// anchors; the message numbers sets from 1.
        /// </summary>
        private void VerifyRandomBlocksWithLoops(CTuple oTuple, string strPrefix, string strLoopName, ICollection<CVerifyResult> oResults)
        {
            for (int lIdx = 0; lIdx < RandomBlocks.Count; lIdx++)
            {
                CTupleArray oBlockMinMaxPageNums = RandomSequenceArrayToPageNums(RandomBlocks[lIdx].Blocks, true);
                VerifyRandomBlocksWithLoops(oTuple, oBlockMinMaxPageNums,
                    strPrefix + String.Format("Some blocks from Randomized Blocks Set '{0}' " +
                    "are not contained in Loop '{1}' or Loop '{1}' is overlapping some blocks from Randomized Blocks Set '{0}'.  " +
                    "All blocks from Randomized Block Sets must be completely contained in Loops or Loops must be completely contained in a block.",
                    (lIdx + 1), strLoopName), oResults);
            }
        }

        /// <summary>
        /// Page randomizations keep missing anchors, so position lRand still matches RandomPages
        /// for the message.
        /// </summary>
        private void VerifyRandomizationInLoops(CTuple oTuple, string strPrefix, string strLoopName, ICollection<CVerifyResult> oResults)
        {
            // Verify Randomized pages
            CTupleArray oRandomizedOnPage = RandomSequenceArrayToPageNums(RandomPages, false);
            for (int lRand = 0; lRand < oRandomizedOnPage.Count; lRand++)
            {
                VerifyRandomizationInLoops(oTuple, oRandomizedOnPage[lRand],
                    strPrefix + String.Format("The randomization '{0}' to '{1}' is partially in Loop '{2}'. Randomizations must be entirely in a Loop.", (RandomPages[lRand].Question1), RandomPages[lRand].Question2, strLoopName), oResults);

            }
        }

        private void VerifyNoPartialOverlapWithRandomBlocks(CTupleArray oTuples, CRandomSequenceArray oRandoms,
            string strPrefix, string strVerifyError,
            ICollection<CVerifyResult> oResults)
        {
            // Go over all tuples to check, one at a time
            for (int lTCheck = 0; lTCheck < oTuples.Count; lTCheck++)
            {
                // Against each random block
                for (int lRndBlk = 0; lRndBlk < RandomBlocks.Count; lRndBlk++)
                {
                    // Reports each tuple that has exactly one end inside some block of a set, once
                    // for each such set. Example: a randomization on pages 2 to 5 against a block
                    // on 4 to 8 is reported; one on 4 to 6 lies inside the block and passes.
                    CTupleArray oBlockMinMaxPageNums = RandomSequenceArrayToPageNums(
                        RandomBlocks[lRndBlk].Blocks, true);
                    // If any overlapping is happening, flag it.
                    if (DoTuplesOverlap(oTuples[lTCheck], oBlockMinMaxPageNums))
                    {
                        var oResult = new CVerifyResult
                        {
                            ErrorLevel = 2,
                            ErrorMessage = strPrefix + String.Format(strVerifyError, oRandoms[lTCheck].Question1,
                                oRandoms[lTCheck].Question2, lRndBlk + 1)
                        };
                        oResults.Add(oResult);
                    }
                }
            }
        }

        /// <summary>
        /// Same staged order as VerifyRandomPages, except that overlap is measured on list
        /// positions and there is no block check.
        /// </summary>
        private void VerifyRandomQuestions(CVerifyResultCollection oResults)
        {
            int lCurErrorCount = oResults.ErrorCount;
            VerifyRandomHasQuestions(RandomQuestions, false, "Randomize Questions on a Page - ", oResults);
            if (oResults.ErrorCount != lCurErrorCount) return;
            VerifyRandomOnSamePage(true, RandomQuestions, "Randomize Questions on a Page - ", oResults);
            if (oResults.ErrorCount != lCurErrorCount) return;
            var oQuestionIdxs = RandomSequenceArrayToQuestionIdxs(RandomQuestions, false);
            VerifyNoOverlappingSequences(
                "Randomize Questions on a Page - The randomization '{0}' to '{1}' overlaps with the randomization '{2}' to {3}'.  Randomization sequences may not overlap.",
                oQuestionIdxs, RandomQuestions, oResults);
            VerifyNoRandomsOnFirstPage(
                "Randomize Questions on a Page - The randomization '{0}' to '{1}' involves the first page.  Randomization may not involve the first page in the questionnaire.",
                RandomQuestions, oResults);
        }

        /// <summary>
        /// Skipped in preview mode. Each terminating question must be the only entry on its page.
        /// Separately, a warning is added when no terminating question has Terminate set.
        /// </summary>
        private void VerifyTerminating(CStudy oStudy, ICollection<CVerifyResult> oResults)
        {
            bool bHasOne = false;
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                for (int lIdx = 0; lIdx < m_aoQuestions.Count; lIdx++)
                {
                    bool bOneAlone = true;
                    if (m_aoQuestions[lIdx].QuestionType == EQuestionType.Enum.TERMINATING)
                    {
                        // A neighbour on either side that is not a page break shares the page with
                        // the terminating question.
                        if (lIdx > 0 && m_aoQuestions[lIdx - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            bOneAlone = false;
                        }
                        if (lIdx + 1 < m_aoQuestions.Count
                            && m_aoQuestions[lIdx + 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            bOneAlone = false;
                        }

                        if (bOneAlone == false)
                        {
                            var oResult = new CVerifyResult
                            {
                                ErrorLevel = 2,
                                ErrorMessage =
                                    "Question '" + m_aoQuestions[lIdx].Name + "' - " +
                                    String.Format(
                                        "A {0} question may not have any other questions on the same page.",
                                        EQuestionType.EnumToString(EQuestionType.Enum.TERMINATING))
                            };
                            oResults.Add(oResult);
                        }
                    }
                }

                // Every TERMINATING entry is cast to CTerminatingQuestion, the class
                // CreateQuestion makes for that type.
                var terminateQs =
                    m_aoQuestions.Where(t => t.QuestionType == EQuestionType.Enum.TERMINATING)
                        .Select(t => (CTerminatingQuestion) t);
                if (terminateQs.Any(oQuest => oQuest.Terminate))
                {
                    bHasOne = true;
                }
                if (!bHasOne)
                {
                    var oResult = new CVerifyResult
                    {
                        ErrorLevel = 1,
                        ErrorMessage = "The questionnaire does not contain a Terminate / Link question marked as terminating."
                    };
                    oResults.Add(oResult);
                }
            }
        }
        #endregion

        /// <summary>
        /// Enumerates the live list; changing the list during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<IQuestion> GetEnumerator()
        {
            return m_aoQuestions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gets all the questions on a page. The page number starts at 1 and increases by one after each
        /// page break.
        /// </summary>
        public IEnumerable<IQuestion> GetQuestionsOnPage(int iPageNum)
        {
            // Yields lazily, so the list is read only when enumerated. The page break that closes
            // the page is yielded too, because the yield comes before the counter moves on.
            // Example: Q1, break, Q2 gives Q1 and the break for page 1, and Q2 for page 2.
            int pageCount = 1;
            for (int i = 0; i < m_aoQuestions.Count; i++)
            {
                if (pageCount == iPageNum)
                {
                    yield return m_aoQuestions[i];
                }

                if (m_aoQuestions[i].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                {
                    pageCount++;
                }

                if (pageCount > iPageNum)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Calls function once with an empty suffix for each entry outside loops, and once per loop
        /// iteration for each entry inside a loop region. The suffix, such as ".2" or ".1.3", lists
        /// the iteration of each enclosing loop from the outermost inward. A loop's iteration count
        /// is the member count of its list's parent. A region runs from the start of the opening
        /// anchor's page to the end of the closing anchor's page. After a region the outer index
        /// jumps to its end, so its entries are not visited again outside the loop.
        /// </summary>
        private void IterateQuestionsWithLoops(BRASATEC.Application.IProgressMeter meter, Action<int, string> function)
        {
            var oListMgr = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            var oQuestionNamesAndPageNums = GetQuestionNamesWithPageNum();
            var oQuestionNamesAndPosition = GetQuestionNamesWithIndex();

            for (int index = 0; index < m_aoQuestions.Count; index++)
            {
                if (meter.CheckForCancel()) return;

                var loopList = GetLoopsGivenIndex(index);
                if (loopList == null)
                {
                    function(index, "");
                    continue;
                }

                // Each frame is (loop, current iteration counted from 1, iteration count); the
                // frame on top of loopStack is the loop being expanded.
                var loopStack = new Stack<Tuple<CLoop, int, int>>(); // loop, loopIndex, loopVisits
                // Temporary holder that puts advanced frames back onto loopStack in their original
                // order.
                var loopRevStack = new Stack<Tuple<CLoop, int, int>>(); // loop, loopIndex, loopVisits
                // When not -1, the next iteration starts from this position instead of the loop's
                // opening page, so an outer loop resumes after an inner loop's region.
                int blockAnchorInd = -1; //block anchor's index

                // loopList is innermost first, so pushing it reversed leaves the innermost loop on
                // top.
                foreach (var loop in loopList.AsEnumerable().Reverse())
                {
                    var lPlist = oListMgr.GetParentListByName(loop.ListName);
                    loopStack.Push(new Tuple<CLoop, int, int>(loop, 1, lPlist.Count));
                }

                while (loopStack.Count > 0)
                {
                    Tuple<CLoop, int, int> currentLoopAndVisits = loopStack.Pop();
                    bool loopInOtherLoopFound = false;

                    // Runs the frame's remaining iterations, stopping early once an inner loop has
                    // been found and pushed, because that inner loop is expanded first.
                    for (int lpLevel = currentLoopAndVisits.Item2;
                        lpLevel <= currentLoopAndVisits.Item3 &&
                        !loopInOtherLoopFound; lpLevel++)
                    {
                        int startInd;

                        // A pending resume position replaces the start of the opening page for
                        // this one iteration only.
                        if (blockAnchorInd != -1)
                        {
                            startInd = blockAnchorInd;
                            blockAnchorInd = -1;
                        }
                        else
                        {
                            // Moves back to the first entry on the opening anchor's page.
                            startInd = oQuestionNamesAndPosition[currentLoopAndVisits.Item1.AnchorQuestions.Question1];
                            while (startInd > 0
                                && m_aoQuestions[startInd - 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                            {
                                startInd--;
                            }
                        }

                        // Moves forward to the last entry on the closing anchor's page.
                        int endInd = oQuestionNamesAndPosition[currentLoopAndVisits.Item1.AnchorQuestions.Question2];
                        while (endInd < m_aoQuestions.Count - 1
                            && m_aoQuestions[endInd + 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                        {
                            endInd++;
                        }

                        // Joins the iterations of the frames below in loopStack from the bottom
                        // up, then appends this iteration. Example: an outer frame at iteration 2
                        // and this loop at 3 give ".2.3". With no frames below, the join is empty
                        // and the result is ".3".
                        var index0 = string.Join(".", loopStack.Reverse().Select(x => x.Item2)) + "." + lpLevel;
                        if (!index0.StartsWith("."))
                        {
                            index0 = "." + index0;
                        }

                        for (int x = startInd; x <= endInd && !loopInOtherLoopFound; x++)
                        {
                            // Loops around this position that are neither on the stack nor the
                            // current loop are inner loops not yet expanded.
                            List<CLoop> xList = GetLoopsGivenIndex(x) ?? new List<CLoop>();
                            xList = xList.Except(loopStack.Select(y => y.Item1)).ToList();
                            xList.Remove(currentLoopAndVisits.Item1);

                            if (xList.Count > 0)
                            {
                                // The current frame goes back with its current iteration, so it
                                // resumes once the inner loops finish. The inner loops are pushed
                                // so that the innermost ends up on top.
                                loopStack.Push(new Tuple<CLoop, int, int>(currentLoopAndVisits.Item1, lpLevel,
                                    currentLoopAndVisits.Item3));
                                foreach (var loop in xList.AsEnumerable().Reverse())
                                {
                                    var lPlist = oListMgr.GetParentListByName(loop.ListName);
                                    loopStack.Push(new Tuple<CLoop, int, int>(loop, 1, lPlist.Count));
                                }

                                loopInOtherLoopFound = true;
                            }
                            else
                            {
                                function(x, index0);
                            }
                        }
                    }

                    // The loop has finished and an enclosing frame remains; what happens next
                    // depends on whether the two loops close on the same page.
                    if (!loopInOtherLoopFound && loopStack.Count > 0)
                    {
                        int peekPageOfCurrentLoop = oQuestionNamesAndPageNums[currentLoopAndVisits.Item1.AnchorQuestions.Question2];
                        int popPageOfCurrentLoop = oQuestionNamesAndPageNums[loopStack.Peek().Item1.AnchorQuestions.Question2];

                        // Same closing page: no entries lie between the two endings, so the
                        // enclosing frames are advanced here. A frame at its last iteration is
                        // dropped, and the check moves up while the closing page stays the same.
                        // The first frame with iterations left moves to its next iteration.
                        if (peekPageOfCurrentLoop == popPageOfCurrentLoop)
                        {
                            // UPDATE: loopDepth
                            while (loopStack.Count > 0)
                            {
                                // Frames popped here are either dropped or staged in loopRevStack
                                // with their iteration raised by one.
                                Tuple<CLoop, int, int> loopUpdate2 = loopStack.Pop();
                                bool bStackFrame2Used = (loopUpdate2.Item2 == loopUpdate2.Item3);
                                if (!bStackFrame2Used)
                                {
                                    loopRevStack.Push(new Tuple<CLoop, int, int>(loopUpdate2.Item1,
                                        loopUpdate2.Item2 + 1, loopUpdate2.Item3));
                                }
                                if (loopStack.Count == 0)
                                {
                                    break;
                                }
                                if (bStackFrame2Used)
                                {
                                    popPageOfCurrentLoop = oQuestionNamesAndPageNums[loopStack.Peek().Item1.AnchorQuestions.Question2];
                                    if (peekPageOfCurrentLoop != popPageOfCurrentLoop) break;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            while (loopRevStack.Count > 0)
                            {
                                loopStack.Push(loopRevStack.Pop());
                            }
                        }
                        else
                        {
                            // Different closing pages: the enclosing loop's current iteration
                            // still has entries after this loop's region. The resume position is
                            // found by scanning forward from the position after this loop's
                            // closing anchor.
                            blockAnchorInd = oQuestionNamesAndPosition[currentLoopAndVisits.Item1.AnchorQuestions.Question2] + 1;
                            while ((blockAnchorInd < m_aoQuestions.Count - 1
                                && m_aoQuestions[blockAnchorInd + 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                                || m_aoQuestions[blockAnchorInd].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                            {
                                blockAnchorInd++;
                            }
                        }
                    }
                }
                // loopList is innermost first, so Last is the outermost loop. The index jumps to
                // the last entry of that loop's closing page, and the for loop's increment then
                // moves past it.
                index = oQuestionNamesAndPosition[loopList.Last().AnchorQuestions.Question2];
                while (index < m_aoQuestions.Count - 1
                    && m_aoQuestions[index + 1].QuestionType != EQuestionType.Enum.PAGE_BREAK)
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// True when some tuple lies strictly inside oTuple, with neither end touching. Example:
        /// (2, 8) contains (3, 5) but not (2, 5).
        /// </summary>
        private static bool AreTuplesContained(CTuple oTuple, IEnumerable<CTuple> oTuples)
        {
            foreach (CTuple oT2 in oTuples)
            {
                if (oT2[0] > oTuple[0] && oT2[1] < oTuple[1])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when exactly one end of oTuple falls inside some tuple, inclusive at both ends.
        /// Example: (2, 5) against (4, 8) is true; (4, 6) lies inside (4, 8) and gives false; (1,
        /// 9) encloses it and also gives false.
        /// </summary>
        private static bool DoTuplesOverlap(CTuple oTuple, IEnumerable<CTuple> oTuples)
        {
            foreach (CTuple oT2 in oTuples)
            {
                bool bB1Between = false;
                bool bB2Between = false;
                if (oTuple[0] >= oT2[0] && oTuple[0] <= oT2[1]) { bB1Between = true; }
                if (oTuple[1] >= oT2[0] && oTuple[1] <= oT2[1]) { bB2Between = true; }
                if ((bB1Between && !bB2Between) || (!bB1Between && bB2Between)) { return true; }
            }
            return false;
        }
    }
}
