/*
 * Runs the design tab of the settings control. Test Design validates and saves the exercise, then
 * points the global study and event manager at test copies. It simulates respondents on a cloned
 * exercise and writes the results to an Excel workbook. The `finally` block restores the original
 * study and event manager. The other handlers keep the design help label in step with the focused
 * control, set combo values across many grid rows from a context menu, and manage
 * alternative-specific relationships in a list view whose item tags hold attribute indexes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using FarPoint.Excel;
using BRASATEC.Forms.Controls;

namespace BRASATEC.ZaldeVia
{
    public partial class AcbcSettings : UserControl, IQuickPrint
    {
        /// <summary>
        /// Several steps return early. Returns before the `try` happen before any global state is
        /// swapped. Returns inside the `try` still run the `finally` block, which puts the original
        /// study and event manager back.
        /// </summary>
        private void cmdTestDesign_Click(object sender, EventArgs e)
        {
            // Both checks must pass before anything is saved. If either fails, the handler stops
            // with nothing changed.
            if (!Verify() || !VerifyLevelLists())
            {
                return;
            }

            // Save runs before the price check and before `Exercise` is cloned below, so the clone
            // is taken from the saved state.
            Save();

            if (!VerifyPriceForTestDesign())
            {
                return;
            }

            // we have to do this if we're going to run study.verify on our test so that validation boxes get updated
            IEventManager eventManagerOriginal = CGlobalVariables.Singleton.EventManager;
            // Both originals are captured before the swap so the `finally` block can restore them
            // on every path out of the `try`, including exceptions.
            CStudy originalStudy = CGlobalVariables.Singleton.Study;

            try
            {
                // The folder and workbook are named after the exercise. For an exercise named
                // Cars, this gives the folder `<study path>\Cars_testdesign` and the file
                // `Cars_testdesign.xlsx` inside it.
                string outputFolder = System.IO.Path.Combine(CGlobalVariables.Singleton.Study.Path, Exercise.Name + "_testdesign");
                string outputFile = System.IO.Path.Combine(outputFolder, Exercise.Name + "_testdesign.xlsx");
                // Events raised while the test study is built and run go to this new manager. The
                // original manager is reassigned in `finally`.
                CGlobalVariables.Singleton.EventManager = new CEventManager();

                // From here on, every `CGlobalVariables.Singleton.Study` call acts on the test
                // clone, not on the user's study.
                CGlobalVariables.Singleton.Study = originalStudy.GetTestClone();
                CAcbcExercise oTestExercise = Exercise.Clone();

                // clear out some stuff from oTestExercise that we don't want to save in CEL file or use for test design
                {
                    // These removals and resets are made on the cloned test exercise, before it is
                    // added to the test study.
                    oTestExercise.AttributeListManager.CondRelManager.RemoveAll();
                    oTestExercise.AttributeListManager.MergedRowManager.Groups.Clear();
                    oTestExercise.Analysis = null;
                    oTestExercise.DesignParams.NumCalibs = 0;
                }

                //add oTestExercise
                CAcbcExercise oNoProhibEx = null;   // used to construct fieldlogic along with oTestExercise
                Dictionary<string, List<string>> oFieldLogic;
                {
                    string dummy = "";
                    // The name is registered without verification before the exercise is added to
                    // the manager. `dummy` only satisfies the `ref` parameter and is not read
                    // afterwards.
                    CGlobalVariables.Singleton.Study.NameManager.AddNameNoVerify(oTestExercise.Name, ENameType.Enum.EXERCISE, ref dummy);
                    CGlobalVariables.Singleton.Study.AcbcManager.Add(oTestExercise);
                    CGlobalVariables.Singleton.Study.AcbcManager.UpdateQuestionList(oTestExercise, 2);

                    /* create FIELD_LOGIC sections for test design. There are two exercise versions so we only get the resp ids for ones that show prohibitions. */
                    CQuestionManager qm = CGlobalVariables.Singleton.Study.QuestionManager;
                    oFieldLogic = new Dictionary<string, List<string>>();
                    // A second exercise and the field logic are built only when prohibitions
                    // exist. Otherwise `oNoProhibEx` stays null and `oFieldLogic` stays empty.
                    if (oTestExercise.AttributeListManager.Prohibitions.Count > 0)
                    {
                        oNoProhibEx = oTestExercise.Clone();
                        oNoProhibEx.AttributeListManager.Prohibitions.RemoveAll();
                        string exName = "";
                        // The clone still carries the test exercise's name, so `AddMangle` writes
                        // a different name into `exName` for it to use.
                        CGlobalVariables.Singleton.Study.NameManager.AddMangle(oNoProhibEx.Name, ENameType.Enum.EXERCISE, ref dummy, ref exName);
                        oNoProhibEx.Name = exName;
                        CGlobalVariables.Singleton.Study.AcbcManager.Add(oNoProhibEx);
                        // `qIdx` is the question count before the second exercise's questions are
                        // appended, so it indexes the first appended question.
                        int qIdx = qm.Count;
                        CGlobalVariables.Singleton.Study.AcbcManager.UpdateQuestionList(oNoProhibEx, qm.Count);

                        int EvaluationQGridAdjust = 3;
                        // Each pass removes the question at `qIdx`, then removes the question that
                        // slid into that slot and inserts it at `EvaluationQGridAdjust`. The
                        // target then steps 3 and `qIdx` steps 1. For example, with `qIdx` 10, the
                        // questions at 10 and 11 are removed and the former 11 lands at 3. The
                        // former 12 then sits at 11, the next `qIdx`.
                        for (; EvaluationQGridAdjust < qm.Count && EvaluationQGridAdjust < qIdx; EvaluationQGridAdjust += 3, qIdx++)
                        {
                            // we move this item from the end of the questionnaire into the evaluation question grid area
                            qm.Remove(qIdx);
                            IQuestion q = qm[qIdx];
                            qm.Remove(qIdx);
                            qm.Insert(q, EvaluationQGridAdjust);
                        }

                        // sometimes we can end up with a page break where one shouldn't be, so remove it if it's there.
                        if (qm[EvaluationQGridAdjust].QuestionType == EQuestionType.Enum.PAGE_BREAK)
                        {
                            // After the loop, `EvaluationQGridAdjust` is the slot that would have
                            // received the next moved question. A page break at that slot is
                            // dropped.
                            qm.Remove(EvaluationQGridAdjust);
                        }

                        /* Generate the logic needed for all attribs affected by Prohibition logic. */
                        {
                            CProhibitionManager prohib = oTestExercise.AttributeListManager.Prohibitions;
                            // These are the distinct attribute indexes referenced by any
                            // prohibition. Each gets exactly one generated Perl function.
                            int[] usedAtts = prohib.SelectMany(p => p.GetUsedAtts()).Distinct().ToArray();
                            Dictionary<int, string> useValues = new Dictionary<int, string>();
                            // Field keys come from the helper's `GetByoKey`, which uses the test
                            // exercise's name.
                            CAcbcRespRecHelper respHelper = new CAcbcRespRecHelper {ExerciseName = oTestExercise.Name};
                            foreach (int att in usedAtts)
                            {
                                // Levels in the generated Perl are 1-based. An attribute with 4
                                // level prices starts with `@OriginalValues = (1..4)` and a
                                // `%UseValues` hash containing keys 1 through 4.
                                int numLevels = ((CAcbcAttribute)oTestExercise.AttributeListManager.Attributes[att]).LevelPrices.Count;
                                useValues[att] = "my @OriginalValues = (1.." + numLevels + ");\n";
                                useValues[att] += "my %UseValues = map {$_ => 1} @OriginalValues;\n";
                            }

                            foreach (CProhibition p in prohib)
                            {
                                // Each member `i` of a prohibition becomes the level to remove,
                                // and the other members form the condition. For example, take a
                                // prohibition pairing attribute 0 level 1 with attribute 2 level 3
                                // (0-based). Attribute 0's function gets "if (VALUE('key of att
                                // 2') == 4) delete $UseValues{'2'}", and attribute 2 gets the
                                // mirror rule.
                                for (int i = 0; i < p.Count; i++)
                                {
                                    const string and = " && ";
                                    // `andTemp` starts empty so the first clause has no leading "
                                    // && ". Every later clause is prefixed with it.
                                    string andTemp = "";
                                    string newcond = "";
                                    for (int j = 0; j < p.Count; j++)
                                    {
                                        if (i != j)
                                        {
                                            int attIdx1, levIdx1;
                                            p.GetAttLev(j, out attIdx1, out levIdx1);
                                            newcond += andTemp;
                                            andTemp = and;
                                            newcond += String.Format("VALUE('{0}') == {1}", respHelper.GetByoKey(attIdx1), levIdx1 + 1);
                                        }
                                    }
                                    int attIdx0, levIdx0;
                                    p.GetAttLev(i, out attIdx0, out levIdx0);
                                    // Every prohibition member's attribute is in `usedAtts`, so
                                    // this key was initialized above.
                                    useValues[attIdx0] += "if (" + newcond + ")\n{\n\tdelete $UseValues{'" + (levIdx0 + 1) + "'};\n}\n";
                                }
                            }

                            // Each function ends by choosing a level. If every level was deleted,
                            // it falls back to all original levels. If one remains, it returns
                            // that level. Otherwise it returns a random remaining level, where
                            // `$#Values + 1` is the element count.
                            foreach (int att in usedAtts)
                            {
                                string thisFunc = useValues[att];
                                thisFunc += "my @Values = ();\n";
                                thisFunc += "if (keys %UseValues == 0)\n{\n\t@Values = @OriginalValues;\n}\n";
                                thisFunc += "else\n{\n\t@Values = keys %UseValues;\n}\n";
                                thisFunc += "if (@Values == 1)\n{\n\treturn $Values[0];\n}\n";
                                thisFunc += "return $Values[$BRASATEC::ZALDEVIA::Perltools::SystemRandom->Next(int($#Values + 1))];\n";
                                // The field logic key is the attribute's field key, mapped to a
                                // single-element list holding the function text.
                                oFieldLogic[respHelper.GetByoKey(att)] = new List<string> { thisFunc };

                            }
                        }
                    }
                }

                // prepares test study by exporting and re-importing itself
                CGlobalVariables.Singleton.Study.PrepareTestStudy(originalStudy);
                
                // run study.verify on the test study
                CVerifyResultCollection verifyResult;
                // If verification fails, the handler returns here, and `finally` restores the
                // original study.
                if (!CGlobalVariables.Singleton.Study.StudyVerify(out verifyResult))
                {
                    return;
                }

                CVerifyResultCollection otherErrors = new CVerifyResultCollection();
                // Results are split by whether their message names the test exercise as a whole
                // word. Entries that do not are removed from `verifyResult`, and those with
                // `ErrorLevel` 2 are kept in `otherErrors`. The `i--` compensates for `RemoveAt`
                // shifting the next entry into slot `i`.
                for (int i = 0; i < verifyResult.Count; i++)
                {
                    if (!Regex.IsMatch(verifyResult[i].ErrorMessage, @"\b"+oTestExercise.Name+@"\b"))
                    {
                        if (verifyResult[i].ErrorLevel == 2)
                        {
                            otherErrors.Add(verifyResult[i]);
                        }
                        verifyResult.RemoveAt(i--);
                    }
                }
                // Errors that name the test exercise stop the run. Its warnings let the user
                // choose, and anything but Yes stops.
                if (verifyResult.ErrorCount > 0)
                {
                    CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResult, true, false, null, null);
                    return;
                }
                if (verifyResult.WarningCount > 0 && CGlobalVariables.Singleton.Study.ShowVerifyForm(verifyResult, true, true, "There are warnings in the questionnaire.  Are you sure you want to continue?", null) != DialogResult.Yes)
                {
                    return;
                }
                // Errors elsewhere in the questionnaire do not block the run. The user is only
                // asked whether to continue.
                if (otherErrors.ErrorCount > 0)
                {
                    StringBuilder sb = new StringBuilder("Constructed lists are ignored when running Test Design.\nThe following are errors in the questionnaire that could cause Test Design to not work.\n\n");
                    sb.AppendFormat("{0}\n\n", String.Join("\n", otherErrors.Select(err => err.ErrorMessage)));
                    sb.Append("Are you sure you want to continue?");
                    if (MessageBox.Show(sb.ToString(), "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                    {
                        return;
                    }
                }

                //test design folder and file name
                if (Directory.Exists(outputFolder))
                {
                    // An existing folder is checked for the read-only attribute before any file is
                    // written. The exception is reported by the `catch` below.
                    DirectoryInfo folderInfo = new DirectoryInfo(outputFolder);
                    if (folderInfo.Attributes.HasFlag(FileAttributes.ReadOnly))
                    {
                        throw new Exception(outputFolder + " is marked read-only, therefore no files can be written.");
                    }
                    // An existing workbook is deleted after the user confirms, so the save below
                    // writes a fresh file.
                    if (File.Exists(outputFile))
                    {
                        if (System.Windows.Forms.DialogResult.Yes != MessageBox.Show("The existing file\n\n" + outputFile + "\n\nwill be overwritten.  Are you sure you want to continue?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                        {
                            return;
                        }
                        var fileInfo = new FileInfo(outputFile);
                        // The file's existence is checked again before the read-only test and the
                        // delete.
                        if (fileInfo.Exists)
                        {
                            if (fileInfo.IsReadOnly)
                            {
                                throw new Exception(outputFile + " is marked read-only and cannot be overwritten.");
                            }
                            fileInfo.Delete();
                        }
                    }
                }
                else if (!FileMethods.CreateFolderAndParentFolders(outputFolder))
                {
                    // This exception and the read-only ones above all end in the `catch` block's
                    // message box, and the global state is then restored.
                    throw new Exception("The folder (" + outputFolder + ") does not exist and could not be created.  Please contact Northwind Labs for assistance.");
                }

                //spreadsheet to excel
                dlgAnalysisResults oCalcResults = new dlgAnalysisResults {
                    Text = Exercise.Name + " Test Design",
                    OutputFolder = outputFolder,
                    HelpContextId = "HID_WEB_DesignTab_2"
                };

                // `spread` wraps the dialog's grid, so results recorded through it are what the
                // dialog shows and what `SaveExcel` writes.
                CFarPointSpread spread = new CFarPointSpread { Spread = oCalcResults.fpGrid };

                CTestManager testManager = new CTestManager();
                // The progress form runs `Action`. It first simulates the configured number of
                // respondents using `oFieldLogic`, then records results for both exercises;
                // `oNoProhibEx` may be null.
                using (TextProgressForm oForm = new TextProgressForm { CancelEnable = true, ProgressBarStyle = ProgressBarStyle.Continuous})
                {
                    oForm.Action = () =>
                        {
                            testManager.TestStudy(oForm, null, CGlobalVariables.Singleton.Study, Exercise.TestDesignSettings.Respondents, oFieldLogic);
                            ComputeAndRecordTestResults(oForm, spread, testManager, oTestExercise, oNoProhibEx);
                        };
                    // Only an OK result from the progress form saves and shows the results. Any
                    // other result skips both.
                    if (oForm.ShowDialog(this) == DialogResult.OK)
                    {
                        for (int i = 0; i < oCalcResults.fpGrid.Sheets.Count; ++i)
                        {
                            // Every sheet is unprotected first, as `SaveExcel` is called on the
                            // same grid right after.
                            oCalcResults.fpGrid.Sheets[i].Protect = false;  // unprotect sheet so that we can save the sheet
                        }
                        // The flags save the workbook in OOXML format, as viewed, with custom
                        // column widths.
                        oCalcResults.fpGrid.SaveExcel(outputFile, ExcelSaveFlags.SaveAsViewed | ExcelSaveFlags.UseOOXMLFormat | ExcelSaveFlags.SaveCustomColumnWidth);
                        oCalcResults.ShowDialog(this);
                        oCalcResults.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                // Both originals are checked for null before being restored to the singleton.
                if (eventManagerOriginal != null)
                {
                    CGlobalVariables.Singleton.EventManager = eventManagerOriginal;
                }
                if (originalStudy != null)
                {
                    CGlobalVariables.Singleton.Study = originalStudy;
                }
            }
        }

        /// <summary>
        /// Leaving any design setting resets the help label to its default text.
        /// </summary>
        private void designSettings_Leave(object sender, EventArgs e)
        {
            lblDesignHelp.Text = "Help for Design Settings will be displayed here as the settings are selected.";
        }

        /// <summary>
        /// A control's `Tag` string becomes the help text. A sender that is not a `Control`, or has
        /// no `Tag`, shows the default text.
        /// </summary>
        private void designSettings_Enter(object sender, EventArgs e)
        {
            var control = sender as Control;
            if (control != null && control.Tag != null)
            {
                lblDesignHelp.Text = (string)control.Tag;
            } else
            {
                lblDesignHelp.Text = "Help for Design Settings will be displayed here as the settings are selected.";
            }
        }

        /// <summary>
        /// The format gets the screener count and that count minus 3, floored at 0. For example, 5
        /// screeners gives 2 and 2 screeners gives 0. A count of 0 shows a fixed message instead.
        /// </summary>
        private void txtNumUnacceptables_Enter(object sender, EventArgs e)
        {
            if (txtNumScreeners.TextAsLong == 0)
            {
                lblDesignHelp.Text = "No unacceptables will be included because the number of screener tasks is 0.";
            } else
            {
                lblDesignHelp.Text = String.Format(UnacceptablesHelpText, txtNumScreeners.Text, Math.Max(txtNumScreeners.TextAsLong - 3, 0));
            }
        }

        /// <summary>
        /// This is the same pattern as unacceptables, but subtracting 4. For example, 6 screeners
        /// gives 2 and 3 gives 0.
        /// </summary>
        private void txtNumMustHaves_Enter(object sender, EventArgs e)
        {
            if (txtNumScreeners.TextAsLong == 0)
            {
                lblDesignHelp.Text = "No must haves will be included because the number of screener tasks is 0.";
            }
            else
            {
                lblDesignHelp.Text = String.Format(MustHavesHelpText, txtNumScreeners.Text, Math.Max(txtNumScreeners.TextAsLong - 4, 0));
            }
        }

        /// <summary>
        /// Whether a change of a level list asks the user first. Locked (the BYO Levels list and the
        /// Include In BYO column cannot be edited without confirming) is PROMPT; Editable is IGNORE.
        /// </summary>
        private enum ContextMenuLevelListOption
        {
            /// <summary>
            /// `PROMPT` and `Locked` share the value 0, and `IGNORE` and `Editable` share 2, so a
            /// comparison cannot tell the aliases apart.
            /// </summary>
            PROMPT = 0,
            Locked = 0,
            CONTINUE = 1,
            IGNORE = 2,
            Editable = 2
        }

        /// <summary>
        /// Items are built only when the menu is empty, so a menu already filled by the right-click
        /// handler is kept. Column 0 is pre-seeded, so no submenu is built for it. Each other
        /// selected column gets one submenu.
        /// </summary>
        private void mnuAttributes_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (mnuAttributes.Items.Count == 0)
            {
                HashSet<int> columns = new HashSet<int> { 0 };
                foreach (DataGridViewCell c in dgvAttributes.SelectedCells)
                {
                    if (columns.Add(c.ColumnIndex))
                    {
                        // The row selector is a lambda, so the rows come from the selection at
                        // click time, not from when the menu was built.
                        mnuAttributes.Items.Add(BuildAttributeSubMenu(c.ColumnIndex, () => dgvAttributes.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.RowIndex)));
                    }
                }
            }
        }

        /// <summary>
        /// A right click always clears the menu first. On a cell, one submenu is built per distinct
        /// selected column other than column 0. On a column header other than column 0, one submenu
        /// applies to every row. Other hit types show nothing.
        /// </summary>
        private void dgvAttributes_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                mnuAttributes.Items.Clear();
                DataGridView.HitTestInfo testInfo = dgvAttributes.HitTest(e.X, e.Y);
                switch (testInfo.Type)
                {
                    case DataGridViewHitTestType.Cell:
                        HashSet<int> columns = new HashSet<int> { 0 };
                        foreach (DataGridViewCell c in dgvAttributes.SelectedCells)
                        {
                            if (columns.Add(c.ColumnIndex))
                            {
                                mnuAttributes.Items.Add(BuildAttributeSubMenu(c.ColumnIndex, () => dgvAttributes.SelectedCells.Cast<DataGridViewCell>().Select(cell => cell.RowIndex)));
                            }
                        }
                        mnuAttributes.Show(dgvAttributes, e.Location, ToolStripDropDownDirection.BelowRight);
                        break;
                    case DataGridViewHitTestType.ColumnHeader:
                        if (testInfo.ColumnIndex != 0)
                        {
                            mnuAttributes.Items.Add(BuildAttributeSubMenu(testInfo.ColumnIndex, () => dgvAttributes.Rows.Cast<DataGridViewRow>().Select(r => r.Index)));
                            mnuAttributes.Show(dgvAttributes, e.Location, ToolStripDropDownDirection.BelowRight);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Each writable cell is set through the combo editing control, so the grid's normal edit
        /// handling runs. `m_enumLevelListOption` is `PROMPT` until the first cell takes its value
        /// and `IGNORE` afterwards. `finally` resets it, clears the menu so it is rebuilt on the
        /// next opening, and restores the current cell.
        /// </summary>
        private void mnuAttributesSubMenu_Click(int column, int value, IEnumerable<int> rows)
        {
            DataGridViewCell currentCell = dgvAttributes.CurrentCell;
            m_enumLevelListOption = ContextMenuLevelListOption.PROMPT;
            try
            {
                foreach (int r in rows)
                {
                    if (!dgvAttributes[column, r].ReadOnly)
                    {
                        dgvAttributes.CurrentCell = dgvAttributes[column, r];
                        dgvAttributes.BeginEdit(false);
                        ((DataGridViewComboBoxEditingControl)dgvAttributes.EditingControl).SelectedIndex = value;
                        dgvAttributes.EndEdit();
                        // If the cell does not hold the chosen value after `EndEdit`, the
                        // remaining rows are skipped.
                        if ((int)dgvAttributes[column, r].Value != value)
                        {
                            return;
                        }
                        m_enumLevelListOption = ContextMenuLevelListOption.IGNORE;
                    }
                }
            }
            finally
            {
                m_enumLevelListOption = ContextMenuLevelListOption.PROMPT;
                mnuAttributes.Items.Clear();
                dgvAttributes.CurrentCell = currentCell;
            }
        }

        /// <summary>
        /// This is a two-stage flow on clones of the attribute list manager. The first dialog's
        /// result is assigned to `Exercise` on OK before the second dialog opens, so cancelling the
        /// second dialog keeps the first dialog's changes.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            Save();

            using (dlgAddACBCAltSpecRelationship dlg = new dlgAddACBCAltSpecRelationship())
            {
                dlg.AttributeListManager = Exercise.AttributeListManager.Clone();
                dlg.ListManager = ListManager;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.AttributeListManager = dlg.AttributeListManager;
                    using (dlgEditACBCAltSpecRelationship dlg2 = new dlgEditACBCAltSpecRelationship())
                    {
                        dlg2.ListManager = ListManager;
                        dlg2.AttributeListManager = Exercise.AttributeListManager.Clone();
                        // The second dialog gets the first dialog's adjusted primary index and a
                        // copy of its conditional indexes.
                        dlg2.PrimaryAttributeIdx = dlg.PrimaryAttributeIdxAdjusted;
                        dlg2.ConditionalAttributeIdxs = dlg.ConditionalAttributeIdxs.ToList();
                        if (dlg2.ShowDialog(this) == DialogResult.OK)
                        {
                            Exercise.AttributeListManager = dlg2.AttributeListManager;
                            LoadAltSpecTab();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This requires exactly one selected relationship, otherwise it beeps. The item's `Tag`
        /// list holds the primary attribute index first, then the conditional indexes. The list is
        /// copied so splitting it does not alter the `Tag` until OK.
        /// </summary>
        private void cmdEdit_Click(object sender, EventArgs e)
        {
            if (lvViewRelationships.SelectedIndices.Count != 1)
            {
                System.Media.SystemSounds.Beep.Play();
            } else
            {
                Save();

                var list = new List<int>((List<int>)lvViewRelationships.SelectedItems[0].Tag);
                int primaryAttributeIdx = list[0];
                list.RemoveAt(0);
                using (dlgEditACBCAltSpecRelationship dlg = new dlgEditACBCAltSpecRelationship())
                {
                    dlg.ListManager = ListManager;
                    dlg.AttributeListManager = Exercise.AttributeListManager.Clone();
                    dlg.PrimaryAttributeIdx = primaryAttributeIdx;
                    dlg.ConditionalAttributeIdxs = list.ToList();
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        Exercise.AttributeListManager = dlg.AttributeListManager;
                        list = dlg.ConditionalAttributeIdxs;
                        // The `Tag` is rebuilt in primary-first order before the tab is reloaded.
                        list.Insert(0, dlg.PrimaryAttributeIdx);
                        lvViewRelationships.SelectedItems[0].Tag = list;
                        LoadAltSpecTab();
                    }
                }
            }
        }

        /// <summary>
        /// With any selection this edits, so a multi-selection reaches the single-selection check
        /// and beeps. With none it adds.
        /// </summary>
        private void lvViewRelationships_DoubleClick(object sender, EventArgs e)
        {
            if (lvViewRelationships.SelectedIndices.Count > 0)
            {
                cmdEdit_Click(sender, e);
            }
            else
            {
                cmdAdd_Click(sender, e);
            }
        }

        private void cmdDelete_Click(object sender, EventArgs e)
        {
            Save();
            DeleteRelationship();
        }

        /// <summary>
        /// This needs exactly one selection. Only a primary attribute of type ACBC prompts and has
        /// its alternative-specific designs cleared. Other types are left unchanged with no
        /// message.
        /// </summary>
        private void DeleteRelationship()
        {
            if (lvViewRelationships.SelectedIndices.Count != 1)
            {
                System.Media.SystemSounds.Beep.Play();
            }
            else
            {
                int idx0 = ((List<int>)lvViewRelationships.SelectedItems[0].Tag)[0];
                EAttributeType.Enum attType = Exercise.AttributeListManager.Attributes[idx0].AttributeType;
                if (attType == EAttributeType.Enum.ACBC && MessageBox.Show(this, "Are you sure you want to delete this Alternative-Specific Relationship?  If you have specified missing level text in conditional display related to this Alternative-Specific design, it will be deleted.", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                {
                    ((CBaseAttribute)Exercise.AttributeListManager.Attributes[idx0]).AltSpecDesigns.Clear();
                    LoadAltSpecTab();
                }
            }
        }

        /// <summary>
        /// The tab is enabled only when an attribute list is selected in the combo; otherwise the
        /// controls are hidden and the list view is not rebuilt. It adds one row per attribute that
        /// has alternative-specific designs.
        /// </summary>
        private void LoadAltSpecTab()
        {
            bool altSpecEnabled = !String.IsNullOrEmpty((string)cboAttributeList.ComboBox.SelectedItem);
            lblAlternativeSpecificNote.Visible = !altSpecEnabled;

            lvViewRelationships.Visible = altSpecEnabled;
            cmdAdd.Visible = altSpecEnabled;
            cmdEdit.Visible = altSpecEnabled;
            cmdDelete.Visible = altSpecEnabled;
            cmdMissingLevelText.Visible = altSpecEnabled;

            if (!altSpecEnabled)
            {
                return;
            }

            lvViewRelationships.Items.Clear();
            CPredefinedList attList = ListManager.GetParentListByName(Exercise.AttributeListManager.AttributeListName);
            for (int i = 0; i < Exercise.AttributeListManager.Attributes.Count; i++)
            {
                CBaseAttribute a = Exercise.AttributeListManager.Attributes[i] as CBaseAttribute;
                if (a != null && a.AltSpecDesigns.Count > 0)
                {
                    // Each design contributes " / " followed by its sorted values as labels from
                    // `attList`, so the text starts with " / ". For example, designs with values
                    // {2,0} and {1} give " / label0, label2 / label1".
                    string condAttList = a.AltSpecDesigns.Aggregate("", (text, kvp) =>
                        {
                            text += " / ";
                            text += String.Join(", ", kvp.Value.OrderBy(l => l).Select(l => attList[l].Label));
                            return text;
                        });
                    // The `Tag` list is the attribute index followed by the design keys, which is
                    // the layout the edit and delete handlers read.
                    List<int> temp = a.AltSpecDesigns.Keys.ToList();
                    temp.Insert(0, i);
                    lvViewRelationships.Items.Add(
                        new ListViewItem(new string[] { attList[i].Label, condAttList })
                        {
                            Tag = temp
                        });
                }
            }
        }

        /// <summary>
        /// The Delete key behaves like the delete button, without calling `Save` first, and marks
        /// the key as handled.
        /// </summary>
        private void lvViewRelationships_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                DeleteRelationship();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The dialog works on clones of both managers, which replace the originals only on OK.
        /// </summary>
        private void cmdMissingLevelText_Click(object sender, EventArgs e)
        {
            using (ACBCAltSpecMissingLevelTextForm dlg = new ACBCAltSpecMissingLevelTextForm())
            {
                dlg.AttributeListManager = Exercise.AttributeListManager.Clone();
                dlg.ListManager = ListManager.Clone();
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    Exercise.AttributeListManager = dlg.AttributeListManager;
                    ListManager = dlg.ListManager;
                }
            }
        }

        /// <summary>
        /// Builds one "Set &lt;header&gt; To" submenu from the column template's combo items, which
        /// are label/value pairs. Blank labels are shown as `&lt;Blank&gt;`. Each item passes its
        /// value to the submenu click handler.
        /// </summary>
        private ToolStripMenuItem BuildAttributeSubMenu(int column, Func<IEnumerable<int>> func)
        {
            ToolStripMenuItem item = new ToolStripMenuItem("Set " + dgvAttributes.Columns[column].HeaderText + " To");
            DataGridViewIndexableComboBoxCell c = (DataGridViewIndexableComboBoxCell)dgvAttributes.Columns[column].CellTemplate;
            for (int i = 0; i < c.Items.Count; ++i)
            {
                // `kvp` is declared inside the loop, so each item's closure captures its own value
                // rather than the last one.
                KeyValuePair<string, int> kvp = (KeyValuePair<string, int>)c.Items[i];
                string label = kvp.Key;
                if (string.IsNullOrWhiteSpace(label))
                {
                    label = "<Blank>";
                }
                item.DropDownItems.Add(new ToolStripMenuItem(label, null, (o, args) => mnuAttributesSubMenu_Click(column, kvp.Value, func() /* call func here so that we can catch SelectedCells changes */)));
            }
            return item;
        }
    }
}
