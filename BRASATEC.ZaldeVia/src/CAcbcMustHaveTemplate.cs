/*
 * A must-have question template holds its texts and at-least/at-most labels. It keeps three
 * per-attribute lists (at-least text, at-most text, position) parallel to the exercise's attribute
 * list. HandleActionMessage inserts, deletes and swaps entries as list events arrive.
 * Load(oStudyFile, lNumAttributes) pads or trims them to the attribute count after reading. Save
 * writes the same count-and-triples layout that Load reads. GetQstObject, the language-file
 * methods and StudyVerify each walk the texts, the language methods also covering the numbered
 * per-attribute labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The look of an ACBC exercise's must-have questions, like CAcbcUnacceptableTemplate for the unacceptable
    /// ones, plus the "at least" / "at most" labels and their position: one text for all attributes, or one per
    /// attribute when LeastMostLabelPerAttributeMode is set. The per-attribute lists follow the attribute list
    /// (HandleActionMessage), and Load takes the attribute count to size them. Stored in the study file as a
    /// version line followed by the settings. The settings panel part (IAcbcQuestionTemplate) is another
    /// partial file of this class, with the panel it shows.
    /// </summary>
    [Serializable]
    public partial class CAcbcMustHaveTemplate : StorableModel<CAcbcMustHaveTemplate>, ITranslatable
    {
        /// <summary>
        /// Load accepts only this version line, so Save, Load and this number change together.
        /// </summary>
        private const int CurrentVersion = 1;

        /// <summary>
        /// These defaults seed the all-attributes labels, which in turn seed every per-attribute
        /// entry that is inserted or padded.
        /// </summary>
        private const string DefaultAtLeastLabel = "At least: ";
        private const string DefaultAtMostLabel = "At most: ";

        public CFormattedText Header1Text { get; set; }
        public CFormattedText Header2Text { get; set; }
        public CFormattedText BodyText { get; set; }
        public CFormattedText FooterText { get; set; }
        public string ErrorText { get; set; }
        public string SidePanel { get; set; }
        public string LabelSeparator { get; set; }
        public string NoneOfTheAbove { get; set; }
        public string NoRulesExistLabel { get; set; }
        public string RulesExistLabel { get; set; }

        /// <summary>
        /// The three per-attribute lists are indexed by attribute list index and are meant to stay
        /// the same length.
        /// </summary>
        public bool LeastMostLabelPerAttributeMode { get; set; }
        public string AtLeastLabelsAllAtts { get; set; }
        public string AtMostLabelsAllAtts { get; set; }
        public EAlign.Enum LeastMostLabelLocationAllAtts { get; set; }
        public List<string> AtLeastLabels { get; set; }
        public List<string> AtMostLabels { get; set; }
        public List<EAlign.Enum> LeastMostLabelLocations { get; set; }

        /// <summary>
        /// The per-attribute lists start empty and get their length from Load with an attribute
        /// count or from insert messages.
        /// </summary>
        public CAcbcMustHaveTemplate()
        {
            Header1Text = new CFormattedText { Text = "[%AcbcMustHaveText()%]" };
            Header2Text = new CFormattedText();
            BodyText = new CFormattedText();
            FooterText = new CFormattedText();
            ErrorText = "";
            SidePanel = "";
            LabelSeparator = " - ";
            NoneOfTheAbove = "None of these features is an absolute requirement.";
            NoRulesExistLabel = "We've noticed that so far you've selected XXXXXXs with certain characteristics shown below.  Would any of these features be an <b>absolute requirement</b>?";
            RulesExistLabel = "In addition to: <br><br>[%ACBCMustHaveRules()%]<br><br>Are there any other <b>absolute requirements</b>?";
            LeastMostLabelPerAttributeMode = false;
            AtLeastLabelsAllAtts = DefaultAtLeastLabel;
            AtMostLabelsAllAtts = DefaultAtMostLabel;
            LeastMostLabelLocationAllAtts = EAlign.Enum.LEFT;
            AtLeastLabels = new List<string>();
            AtMostLabels = new List<string>();
            LeastMostLabelLocations = new List<EAlign.Enum>();
        }

        /// <summary>
        /// Reads the same keys GetObjectData writes; a renamed key on one side makes GetValue throw
        /// SerializationException.
        /// </summary>
        public CAcbcMustHaveTemplate(SerializationInfo info, StreamingContext context)
        {
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            BodyText = (CFormattedText)info.GetValue("BodyText", typeof(CFormattedText));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            ErrorText = info.GetString("ErrorText");
            SidePanel = info.GetString("SidePanel");
            LabelSeparator = info.GetString("LabelSeparator");
            NoneOfTheAbove = info.GetString("NoneOfTheAbove");
            NoRulesExistLabel = info.GetString("NoRulesExistLabel");
            RulesExistLabel = info.GetString("RulesExistLabel");
            LeastMostLabelPerAttributeMode = info.GetBoolean("LeastMostLabelPerAttributeMode");
            AtLeastLabelsAllAtts = info.GetString("AtLeastLabelsAllAtts");
            AtMostLabelsAllAtts = info.GetString("AtMostLabelsAllAtts");
            LeastMostLabelLocationAllAtts = (EAlign.Enum)info.GetValue("LeastMostLabelLocationAllAtts", typeof(EAlign.Enum));
            AtLeastLabels = (List<string>)info.GetValue("AtLeastLabels", typeof(List<string>));
            AtMostLabels = (List<string>)info.GetValue("AtMostLabels", typeof(List<string>));
            LeastMostLabelLocations = (List<EAlign.Enum>)info.GetValue("LeastMostLabelLocations", typeof(List<EAlign.Enum>));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("BodyText", BodyText);
            info.AddValue("FooterText", FooterText);
            info.AddValue("ErrorText", ErrorText);
            info.AddValue("SidePanel", SidePanel);
            info.AddValue("LabelSeparator", LabelSeparator);
            info.AddValue("NoneOfTheAbove", NoneOfTheAbove);
            info.AddValue("NoRulesExistLabel", NoRulesExistLabel);
            info.AddValue("RulesExistLabel", RulesExistLabel);
            info.AddValue("LeastMostLabelPerAttributeMode", LeastMostLabelPerAttributeMode);
            info.AddValue("AtLeastLabelsAllAtts", AtLeastLabelsAllAtts);
            info.AddValue("AtMostLabelsAllAtts", AtMostLabelsAllAtts);
            info.AddValue("LeastMostLabelLocationAllAtts", LeastMostLabelLocationAllAtts);
            info.AddValue("AtLeastLabels", AtLeastLabels);
            info.AddValue("AtMostLabels", AtMostLabels);
            info.AddValue("LeastMostLabelLocations", LeastMostLabelLocations);
        }

        #region Questionnaire

        /// <summary>
        /// The must-have question part of the questionnaire file; the at-least/at-most labels go with the
        /// attributes (CAttributeArray).
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CAcbcExercise oExercise)
        {
            var oFactory = new CQstItemFactory();
            var oQstObject = new CQstObject { QstType = "ACBCMustHave" };

            // Each plain text passes through ScriptMethods.ESTEP with the symbol tables before it
            // goes into the item.
            oQstObject.AddItem("none_above", oFactory.GetNewString(ScriptMethods.ESTEP(NoneOfTheAbove, oSymbolTables)));
            oQstObject.AddItem("no_rules_text", oFactory.GetNewString(ScriptMethods.ESTEP(NoRulesExistLabel, oSymbolTables)));
            oQstObject.AddItem("rules_exist_text", oFactory.GetNewString(ScriptMethods.ESTEP(RulesExistLabel, oSymbolTables)));
            // The label separator is added only together with show_att_labels, when the exercise
            // shows attribute labels.
            if (oExercise.ShowAttLabels)
            {
                oQstObject.AddItem("show_att_labels", oFactory.GetNewLong(1));
                oQstObject.AddItem("label_separator", oFactory.GetNewString(ScriptMethods.ESTEP(LabelSeparator, oSymbolTables)));
            }
            // Side panel and error text are left out entirely when empty, rather than added as
            // empty strings.
            if (SidePanel != "")
            {
                oQstObject.AddItem("side_panel_text", oFactory.GetNewString(ScriptMethods.ESTEP(SidePanel, oSymbolTables)));
            }
            if (ErrorText != "")
            {
                oQstObject.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorText, oSymbolTables)));
            }
            // The four formatted texts are always added, each in its own format.
            oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("body", BodyText.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            return oQstObject;
        }

        #endregion

        #region Attribute list changes

        /// <summary>
        /// Keeps one at-least label, at-most label and position an attribute while the attribute list changes:
        /// inserted attributes get the all-attributes texts, deleted ones drop theirs, moved ones take theirs
        /// along.
        /// </summary>
        public void HandleActionMessage(CAttributeListManager oAttributeListManager, EEventMessage.Enum enumMsg, object[] varArgs)
        {
            // Only insert, delete and move messages change the per-attribute lists; all others
            // return at once.
            if (enumMsg != EEventMessage.Enum.ADD_LIST_ITEMS && enumMsg != EEventMessage.Enum.DELETE_LIST_ITEMS
                && enumMsg != EEventMessage.Enum.MOVE_LIST_ITEMS_UP && enumMsg != EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN)
            {
                return;
            }

            var oListManager = (CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
            // varArgs[1] names the list that changed, and messages for a list that is neither this
            // attribute list nor its parent are ignored.
            if (!oListManager.IsListOrIsParentList(Convert.ToString(varArgs[1]), oAttributeListManager.AttributeListName))
            {
                return;
            }

            switch (enumMsg)
            {
                case EEventMessage.Enum.ADD_LIST_ITEMS:
                    int lInsertIdx = Convert.ToInt32(varArgs[2]);
                    int lNumItems = Convert.ToInt32(varArgs[3]);
                    // Each insert uses the same index, so n new entries land together there.
                    // Adding 2 at index 1 to [A, B] gives [A, all, all, B], where "all" is the
                    // all-attributes text.
                    for (int i = 0; i < lNumItems; i++)
                    {
                        InsertAttribute(lInsertIdx);
                    }
                    break;
                case EEventMessage.Enum.DELETE_LIST_ITEMS:
                    // Indexes are removed from highest to lowest so each removal leaves the lower
                    // ones in place. Deleting {1, 3} from [a, b, c, d] removes 3 giving [a, b, c],
                    // then 1 giving [a, c].
                    foreach (int lIdx in ((IList<int>)varArgs[2]).OrderByDescending(i => i))
                    {
                        RemoveAttribute(lIdx);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_UP:
                    // Swaps run in the list's order. Moving ascending {1, 2} up on [a, b, c] swaps
                    // 1 with 0 for [b, a, c], then 2 with 1 for [b, c, a].
                    foreach (int lIdx in (IList<int>)varArgs[2])
                    {
                        SwapAttributes(lIdx, lIdx - 1);
                    }
                    break;
                case EEventMessage.Enum.MOVE_LIST_ITEMS_DOWN:
                    // Enumerable.Reverse yields the indexes last first without changing the list.
                    // Moving {0, 1} down on [a, b, c] swaps 1 with 2 for [a, c, b], then 0 with 1
                    // for [c, a, b].
                    foreach (int lIdx in ((IList<int>)varArgs[2]).Reverse())
                    {
                        SwapAttributes(lIdx, lIdx + 1);
                    }
                    break;
            }
        }

        /// <summary>
        /// List.Insert accepts an index equal to Count, so inserting at the end appends. A larger
        /// index leaves that list unchanged instead of throwing, each list being checked on its
        /// own.
        /// </summary>
        private void InsertAttribute(int lIdx)
        {
            if (lIdx <= AtLeastLabels.Count) AtLeastLabels.Insert(lIdx, AtLeastLabelsAllAtts);
            if (lIdx <= AtMostLabels.Count) AtMostLabels.Insert(lIdx, AtMostLabelsAllAtts);
            if (lIdx <= LeastMostLabelLocations.Count) LeastMostLabelLocations.Insert(lIdx, LeastMostLabelLocationAllAtts);
        }

        private void RemoveAttribute(int lIdx)
        {
            // An index at or past a list's end leaves that list unchanged.
            if (lIdx < AtLeastLabels.Count) AtLeastLabels.RemoveAt(lIdx);
            if (lIdx < AtMostLabels.Count) AtMostLabels.RemoveAt(lIdx);
            if (lIdx < LeastMostLabelLocations.Count) LeastMostLabelLocations.RemoveAt(lIdx);
        }

        private static void Swap<T>(List<T> lst, int lIdx1, int lIdx2)
        {
            // Out-of-range pairs do nothing; moving index 0 up gives -1, and that swap is skipped.
            if (lIdx1 >= 0 && lIdx2 >= 0 && lIdx1 < lst.Count && lIdx2 < lst.Count)
            {
                T oItem = lst[lIdx1];
                lst[lIdx1] = lst[lIdx2];
                lst[lIdx2] = oItem;
            }
        }

        private void SwapAttributes(int lIdx1, int lIdx2)
        {
            Swap(AtLeastLabels, lIdx1, lIdx2);
            Swap(AtMostLabels, lIdx1, lIdx2);
            Swap(LeastMostLabelLocations, lIdx1, lIdx2);
        }

        #endregion

        #region Translation and verification

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // The readable prefix goes into the progress and unused-ID reports, while the IDs come
            // from strPrefix and must match those SaveToLangFile writes.
            strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_MUST_HAVE) + " Question - ";
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "MustHaveHeader1", Header1Text.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "MustHaveHeader2", Header2Text.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "MustHaveFooter", FooterText.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorText = GlobalMethods.ImportLanguage(strPrefix + "MustHaveError", ErrorText, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            SidePanel = GlobalMethods.ImportLanguage(strPrefix + "MustHaveSidePanel", SidePanel, strHrPrefix + "Side Panel Text - ", oLangFile, dictUnusedTransIds, oCallback);
            BodyText.Text = GlobalMethods.ImportLanguage(strPrefix + "MustHaveBody", BodyText.Text, strHrPrefix + "Body Text - ", oLangFile, dictUnusedTransIds, oCallback);
            NoRulesExistLabel = GlobalMethods.ImportLanguage(strPrefix + "MustHaveNoRulesExistLabel", NoRulesExistLabel, strHrPrefix + "No Rules Exist Label - ", oLangFile, dictUnusedTransIds, oCallback);
            RulesExistLabel = GlobalMethods.ImportLanguage(strPrefix + "MustHaveRulesExistLabel", RulesExistLabel, strHrPrefix + "Rules Exist Label - ", oLangFile, dictUnusedTransIds, oCallback);
            LabelSeparator = GlobalMethods.ImportLanguage(strPrefix + "MustHaveLabelSeparator", LabelSeparator, strHrPrefix + "Label Separator - ", oLangFile, dictUnusedTransIds, oCallback);
            NoneOfTheAbove = GlobalMethods.ImportLanguage(strPrefix + "MustHaveNoneOfTheAbove", NoneOfTheAbove, strHrPrefix + "None of the Above Label - ", oLangFile, dictUnusedTransIds, oCallback);
            AtLeastLabelsAllAtts = GlobalMethods.ImportLanguage(strPrefix + "MustHaveAtLeast", AtLeastLabelsAllAtts, strHrPrefix + "At Least Label - ", oLangFile, dictUnusedTransIds, oCallback);
            AtMostLabelsAllAtts = GlobalMethods.ImportLanguage(strPrefix + "MustHaveAtMost", AtMostLabelsAllAtts, strHrPrefix + "At Most Label - ", oLangFile, dictUnusedTransIds, oCallback);
            // Per-attribute IDs are numbered from 1, such as "MustHaveAtLeast1", apart from the
            // unnumbered all-attributes ID. Only entries already in the lists are translated, and
            // positions have no text to translate.
            for (int i = 0; i < AtLeastLabels.Count; i++)
            {
                AtLeastLabels[i] = GlobalMethods.ImportLanguage(strPrefix + "MustHaveAtLeast" + (i + 1), AtLeastLabels[i], strHrPrefix + "At Least Label " + (i + 1) + " - ", oLangFile, dictUnusedTransIds, oCallback);
            }
            for (int i = 0; i < AtMostLabels.Count; i++)
            {
                AtMostLabels[i] = GlobalMethods.ImportLanguage(strPrefix + "MustHaveAtMost" + (i + 1), AtMostLabels[i], strHrPrefix + "At Most Label " + (i + 1) + " - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// The IDs written here are those LoadFromLangFile reads back, with per-attribute labels
        /// numbered from 1.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "MustHaveHeader1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "MustHaveHeader2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "MustHaveFooter", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "MustHaveError", ErrorText);
            oLangFile.AddTransUnit(strPrefix + "MustHaveSidePanel", SidePanel);
            oLangFile.AddTransUnit(strPrefix + "MustHaveBody", BodyText.Text);
            oLangFile.AddTransUnit(strPrefix + "MustHaveNoRulesExistLabel", NoRulesExistLabel);
            oLangFile.AddTransUnit(strPrefix + "MustHaveRulesExistLabel", RulesExistLabel);
            oLangFile.AddTransUnit(strPrefix + "MustHaveLabelSeparator", LabelSeparator);
            oLangFile.AddTransUnit(strPrefix + "MustHaveNoneOfTheAbove", NoneOfTheAbove);
            oLangFile.AddTransUnit(strPrefix + "MustHaveAtLeast", AtLeastLabelsAllAtts);
            oLangFile.AddTransUnit(strPrefix + "MustHaveAtMost", AtMostLabelsAllAtts);
            for (int i = 0; i < AtLeastLabels.Count; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "MustHaveAtLeast" + (i + 1), AtLeastLabels[i]);
            }
            for (int i = 0; i < AtMostLabels.Count; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "MustHaveAtMost" + (i + 1), AtMostLabels[i]);
            }
        }

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // Formatted texts verify themselves, and plain texts are checked for script through
            // VerifyScriptInText. Every result carries the prefix naming its text.
            strPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACBC_MUST_HAVE) + " Questions - ";
            Header1Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            Header2Text.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            FooterText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Footer - ");
            BodyText.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Body Text - ");
            ScriptMethods.VerifyScriptInText(ErrorText, oSymbolTables, oResults, strPrefix + "Error Text - ");
            ScriptMethods.VerifyScriptInText(SidePanel, oSymbolTables, oResults, strPrefix + "Side Panel Text - ");
            ScriptMethods.VerifyScriptInText(NoRulesExistLabel, oSymbolTables, oResults, strPrefix + "No Rules Exist Label - ");
            ScriptMethods.VerifyScriptInText(RulesExistLabel, oSymbolTables, oResults, strPrefix + "Rules Exist Label - ");
            ScriptMethods.VerifyScriptInText(LabelSeparator, oSymbolTables, oResults, strPrefix + "Label Separator - ");
            ScriptMethods.VerifyScriptInText(NoneOfTheAbove, oSymbolTables, oResults, strPrefix + "None of the Above Label - ");
        }

        #endregion

        #region Study file

        /// <summary>
        /// Loads the template; the per-attribute lists are then sized to lNumAttributes, new entries taking the
        /// all-attributes texts.
        /// </summary>
        public void Load(CStudyFile oStudyFile, int lNumAttributes)
        {
            // After reading, short lists are padded with the all-attributes values. Three stored
            // entries with five attributes gain two such entries.
            Load(oStudyFile);
            while (AtLeastLabels.Count < lNumAttributes) AtLeastLabels.Add(AtLeastLabelsAllAtts);
            while (AtMostLabels.Count < lNumAttributes) AtMostLabels.Add(AtMostLabelsAllAtts);
            while (LeastMostLabelLocations.Count < lNumAttributes) LeastMostLabelLocations.Add(LeastMostLabelLocationAllAtts);
            // Entries past the attribute count are dropped; six stored entries with four
            // attributes keep the first four.
            if (AtLeastLabels.Count > lNumAttributes) AtLeastLabels.RemoveRange(lNumAttributes, AtLeastLabels.Count - lNumAttributes);
            if (AtMostLabels.Count > lNumAttributes) AtMostLabels.RemoveRange(lNumAttributes, AtMostLabels.Count - lNumAttributes);
            if (LeastMostLabelLocations.Count > lNumAttributes) LeastMostLabelLocations.RemoveRange(lNumAttributes, LeastMostLabelLocations.Count - lNumAttributes);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Formatted texts load into the instances that already exist, so this runs on a
            // constructed template.
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            BodyText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            // Free texts are read as text blocks, while flags and enums are single lines.
            ErrorText = oStudyFile.Stream.ReadTextBlock();
            SidePanel = oStudyFile.Stream.ReadTextBlock();
            LabelSeparator = oStudyFile.Stream.ReadTextBlock();
            NoneOfTheAbove = oStudyFile.Stream.ReadTextBlock();
            NoRulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            RulesExistLabel = oStudyFile.Stream.ReadTextBlock();
            LeastMostLabelPerAttributeMode = oStudyFile.Stream.ReadLineBoolean();
            AtLeastLabelsAllAtts = oStudyFile.Stream.ReadTextBlock();
            AtMostLabelsAllAtts = oStudyFile.Stream.ReadTextBlock();
            LeastMostLabelLocationAllAtts = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();

            // The count is followed by that many interleaved triples of at-least text, at-most
            // text and position, read into fresh lists.
            int lCount = oStudyFile.Stream.ReadLineInt32();
            AtLeastLabels = new List<string>();
            AtMostLabels = new List<string>();
            LeastMostLabelLocations = new List<EAlign.Enum>();
            for (int i = 0; i < lCount; i++)
            {
                AtLeastLabels.Add(oStudyFile.Stream.ReadTextBlock());
                AtMostLabels.Add(oStudyFile.Stream.ReadTextBlock());
                LeastMostLabelLocations.Add((EAlign.Enum)oStudyFile.Stream.ReadLineInt32());
            }
        }

        /// <summary>
        /// Writes the settings in the order Load reads them; the per-attribute lists as one count and one
        /// (at least, at most, position) entry an attribute.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            BodyText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            oStudyFile.Stream.WriteTextBlock(ErrorText);
            oStudyFile.Stream.WriteTextBlock(SidePanel);
            oStudyFile.Stream.WriteTextBlock(LabelSeparator);
            oStudyFile.Stream.WriteTextBlock(NoneOfTheAbove);
            oStudyFile.Stream.WriteTextBlock(NoRulesExistLabel);
            oStudyFile.Stream.WriteTextBlock(RulesExistLabel);
            oStudyFile.Stream.WriteLine(LeastMostLabelPerAttributeMode);
            oStudyFile.Stream.WriteTextBlock(AtLeastLabelsAllAtts);
            oStudyFile.Stream.WriteTextBlock(AtMostLabelsAllAtts);
            oStudyFile.Stream.WriteLine((int)LeastMostLabelLocationAllAtts);

            // Only as many triples as the shortest list holds are written, so each stored entry is
            // complete. Lengths 4, 4 and 3 store 3 entries.
            int lCount = Math.Min(AtLeastLabels.Count, Math.Min(AtMostLabels.Count, LeastMostLabelLocations.Count));
            oStudyFile.Stream.WriteLine(lCount);
            for (int i = 0; i < lCount; i++)
            {
                oStudyFile.Stream.WriteTextBlock(AtLeastLabels[i]);
                oStudyFile.Stream.WriteTextBlock(AtMostLabels[i]);
                oStudyFile.Stream.WriteLine((int)LeastMostLabelLocations[i]);
            }
        }

        #endregion

        /// <summary>
        /// Formatted texts are cloned and the lists copied, so the copy's lists can change without
        /// touching the original; strings are shared, as they are immutable.
        /// </summary>
        public override CAcbcMustHaveTemplate Clone()
        {
            return new CAcbcMustHaveTemplate
            {
                Header1Text = Header1Text.Clone(),
                Header2Text = Header2Text.Clone(),
                BodyText = BodyText.Clone(),
                FooterText = FooterText.Clone(),
                ErrorText = ErrorText,
                SidePanel = SidePanel,
                LabelSeparator = LabelSeparator,
                NoneOfTheAbove = NoneOfTheAbove,
                NoRulesExistLabel = NoRulesExistLabel,
                RulesExistLabel = RulesExistLabel,
                LeastMostLabelPerAttributeMode = LeastMostLabelPerAttributeMode,
                AtLeastLabelsAllAtts = AtLeastLabelsAllAtts,
                AtMostLabelsAllAtts = AtMostLabelsAllAtts,
                LeastMostLabelLocationAllAtts = LeastMostLabelLocationAllAtts,
                AtLeastLabels = new List<string>(AtLeastLabels),
                AtMostLabels = new List<string>(AtMostLabels),
                LeastMostLabelLocations = new List<EAlign.Enum>(LeastMostLabelLocations)
            };
        }
    }
}
