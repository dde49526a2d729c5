/*
 * Holds one CBC exercise's task display settings and carries them through four channels that must
 * stay in step. These are the study file (Load and Save, versioned, with a fixed line order), .NET
 * serialization (the info constructor and GetObjectData, keyed by name), the language file
 * (translatable texts only) and the questionnaire item tree built by GetQstObject. A new setting
 * needs a constructor default, a serialization key, a line in Clone, and a place at the end of
 * Save and Load under a new version. GetQstObject writes best-worst and concept-label items only
 * when the exercise and flags call for them.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;

    /// <summary>
    /// The look of a CBC exercise's choice tasks, like CCVATaskTemplate for CVA: the texts above and below the
    /// task, the corner labels of the task table, the concept labels, the best and worst labels of best-worst
    /// tasks, whether attribute labels are shown, and the error text. It writes the task part of the
    /// questionnaire file and is stored in the study file as a version line followed by its settings.
    /// </summary>
    [Serializable]
    public class CCBCTaskTemplate : StorableModel<CCBCTaskTemplate>
    {
        /// <summary>
        /// Load accepts versions 1 and 2, and Save always writes 2. Only version 2 files carry the
        /// settings from BestBackgroundColor through ConceptLabelsFormatting.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// Header1 to BottomCornerLabel are always written to the questionnaire through
        /// GetQstObjectTextFormat and translated under keys such as prefix + "CBCHeader1".
        /// </summary>
        public CFormattedText Header1 { get; set; }

        public CFormattedText Header2 { get; set; }

        public CFormattedText Footer { get; set; }

        public CFormattedText TopCornerLabel { get; set; }

        public CFormattedText BottomCornerLabel { get; set; }

        /// <summary>
        /// The Best and Worst labels reach the questionnaire only for exercises whose response type
        /// is BEST_WORST.
        /// </summary>
        public CFormattedText BestLabel { get; set; }

        public CFormattedText WorstLabel { get; set; }

        /// <summary>One label a concept (and one for a traditional none option), shown above the concepts.</summary>
        public List<string> ConceptLabels { get; set; }

        /// <summary>
        /// Controls both the concept_labels and repeat_labels items. When false, the labels stay
        /// stored and translated but are not written to the questionnaire.
        /// </summary>
        public bool ShowConceptLabelsChecked { get; set; }

        /// <summary>
        /// Written to the questionnaire as show_att_labels, 1 or 0.
        /// </summary>
        public bool IncludeAttLabels { get; set; }

        public string ErrorString { get; set; }

        /// <summary>Background colours of the best and worst rows of best-worst tasks ("" for none).</summary>
        public string BestBackgroundColor { get; set; }

        /// <summary>
        /// The colours are written exactly as entered, without ESTEP substitution, unlike the
        /// graphic paths.
        /// </summary>
        public string WorstBackgroundColor { get; set; }

        /// <summary>Best-worst answers are given with graphics instead of radio buttons: the checked and
        /// unchecked graphic of each column and the graphics' size.</summary>
        public bool BestWorstGraphicChecked { get; set; }

        /// <summary>
        /// The four graphic strings and their size are written only when BestWorstGraphicChecked is
        /// set on a best-worst exercise.
        /// </summary>
        public string BestChecked { get; set; }

        public string BestUnchecked { get; set; }

        public string WorstChecked { get; set; }

        public string WorstUnchecked { get; set; }

        public string BestWorstGraphicHeight { get; set; }

        public string BestWorstGraphicWidth { get; set; }

        /// <summary>Formatting of the level texts, of the attribute labels and their column width.</summary>
        public CFormattedText LevelText { get; set; }

        public CFormattedText AttLabels { get; set; }

        public string AttLabelWidth { get; set; }

        /// <summary>The concept labels are repeated below the concepts too; their formatting.</summary>
        public bool RepeatConceptLabels { get; set; }

        public CFormattedText ConceptLabelsFormatting { get; set; }

        public CCBCTaskTemplate()
        {
            // A new template starts with a default question header and Best and Worst labels,
            // while every other text is empty and every flag false. These are the same values a
            // version 1 file keeps for the settings it lacks.
            Header1 = new CFormattedText { Text = "If these were your only options, which would you choose?" };
            Header2 = new CFormattedText();
            Footer = new CFormattedText();
            TopCornerLabel = new CFormattedText();
            BottomCornerLabel = new CFormattedText();
            BestLabel = new CFormattedText { Text = "Best" };
            WorstLabel = new CFormattedText { Text = "Worst" };
            ConceptLabels = new List<string>();
            ShowConceptLabelsChecked = false;
            IncludeAttLabels = false;
            // Strings start empty rather than null. GetQstObject treats an empty ErrorString as
            // having no error text.
            ErrorString = "";
            BestBackgroundColor = "";
            WorstBackgroundColor = "";
            BestWorstGraphicChecked = false;
            BestChecked = "";
            BestUnchecked = "";
            WorstChecked = "";
            WorstUnchecked = "";
            BestWorstGraphicHeight = "";
            BestWorstGraphicWidth = "";
            LevelText = new CFormattedText();
            AttLabels = new CFormattedText();
            AttLabelWidth = "";
            RepeatConceptLabels = false;
            ConceptLabelsFormatting = new CFormattedText();
        }

        public CCBCTaskTemplate(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo is keyed by name, so these reads need not follow GetObjectData's
            // order. GetValue, GetBoolean and GetString throw SerializationException for a missing
            // key, so every key read here must be spelled exactly as GetObjectData writes it.
            Header1 = (CFormattedText)info.GetValue("Header1", typeof(CFormattedText));
            Header2 = (CFormattedText)info.GetValue("Header2", typeof(CFormattedText));
            Footer = (CFormattedText)info.GetValue("Footer", typeof(CFormattedText));
            TopCornerLabel = (CFormattedText)info.GetValue("TopCornerLabel", typeof(CFormattedText));
            BottomCornerLabel = (CFormattedText)info.GetValue("BottomCornerLabel", typeof(CFormattedText));
            BestLabel = (CFormattedText)info.GetValue("BestLabel", typeof(CFormattedText));
            WorstLabel = (CFormattedText)info.GetValue("WorstLabel", typeof(CFormattedText));
            ConceptLabels = (List<string>)info.GetValue("ConceptLabels", typeof(List<string>));
            ShowConceptLabelsChecked = info.GetBoolean("ShowConceptLabelsChecked");
            IncludeAttLabels = info.GetBoolean("IncludeAttLabels");
            ErrorString = info.GetString("ErrorString");
            BestBackgroundColor = info.GetString("BestBackgroundColor");
            WorstBackgroundColor = info.GetString("WorstBackgroundColor");
            BestWorstGraphicChecked = info.GetBoolean("BestWorstGraphicChecked");
            BestChecked = info.GetString("BestChecked");
            BestUnchecked = info.GetString("BestUnchecked");
            WorstChecked = info.GetString("WorstChecked");
            WorstUnchecked = info.GetString("WorstUnchecked");
            BestWorstGraphicHeight = info.GetString("BestWorstGraphicHeight");
            BestWorstGraphicWidth = info.GetString("BestWorstGraphicWidth");
            LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
            AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
            AttLabelWidth = info.GetString("AttLabelWidth");
            RepeatConceptLabels = info.GetBoolean("RepeatConceptLabels");
            ConceptLabelsFormatting = (CFormattedText)info.GetValue("ConceptLabelsFormatting", typeof(CFormattedText));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys must match the deserialization constructor. The formatted texts and the
            // label list are stored as whole objects, so their own types must be serializable too.
            info.AddValue("Header1", Header1);
            info.AddValue("Header2", Header2);
            info.AddValue("Footer", Footer);
            info.AddValue("TopCornerLabel", TopCornerLabel);
            info.AddValue("BottomCornerLabel", BottomCornerLabel);
            info.AddValue("BestLabel", BestLabel);
            info.AddValue("WorstLabel", WorstLabel);
            info.AddValue("ConceptLabels", ConceptLabels);
            info.AddValue("ShowConceptLabelsChecked", ShowConceptLabelsChecked);
            info.AddValue("IncludeAttLabels", IncludeAttLabels);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("BestBackgroundColor", BestBackgroundColor);
            info.AddValue("WorstBackgroundColor", WorstBackgroundColor);
            info.AddValue("BestWorstGraphicChecked", BestWorstGraphicChecked);
            info.AddValue("BestChecked", BestChecked);
            info.AddValue("BestUnchecked", BestUnchecked);
            info.AddValue("WorstChecked", WorstChecked);
            info.AddValue("WorstUnchecked", WorstUnchecked);
            info.AddValue("BestWorstGraphicHeight", BestWorstGraphicHeight);
            info.AddValue("BestWorstGraphicWidth", BestWorstGraphicWidth);
            info.AddValue("LevelText", LevelText);
            info.AddValue("AttLabels", AttLabels);
            info.AddValue("AttLabelWidth", AttLabelWidth);
            info.AddValue("RepeatConceptLabels", RepeatConceptLabels);
            info.AddValue("ConceptLabelsFormatting", ConceptLabelsFormatting);
        }

        /// <summary>
        /// The task part of the questionnaire file for the exercise: its attributes, exercise and design ids,
        /// the size of its design file (0 in preview or without random tasks), the fixed tasks' designs by question name, the texts and labels.
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CCbcExercise oExercise)
        {
            // Items are added in a fixed order: exercise data, design size, fixed designs, then
            // the template's texts and optional groups.
            var oFactory = new CQstItemFactory();
            var oQstObject = new CQstObject { QstType = "CBC" };

            oQstObject.AddItem("attributes", oExercise.AttManager.GetQstObject(oSymbolTables));
            oQstObject.AddItem("exercise_id", oFactory.GetNewLong(oExercise.ExerciseId));
            // The design id is written as a string, while exercise_id is written as a long.
            oQstObject.AddItem("design_id", oFactory.GetNewString(oExercise.CBCDesignParams.DesignId.ToString()));

            // Stays 0 in preview mode, when the exercise has no random tasks, or when the design
            // file is missing. The file name is the study path, a backslash, then the study name
            // followed by DesignFileNameSuffix. For example, path "C:\Studies" and name "Shoes"
            // give "C:\Studies\Shoes" plus the suffix.
            int lDesignLength = 0;
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW && oExercise.GetNumChoiceTasks(EQuestionType.Enum.CBC_RANDOM_TASK, null) > 0)
            {
                string strDesignFile = oStudy.Path + @"\" + oStudy.Name + oExercise.DesignFileNameSuffix;
                if (File.Exists(strDesignFile))
                {
                    // FileInfo.Length is a long, and Convert.ToInt32 throws OverflowException for
                    // a file of 2 GB or more.
                    lDesignLength = Convert.ToInt32(new FileInfo(strDesignFile).Length);
                }
            }
            oQstObject.AddItem("dsgn_bytes", oFactory.GetNewLong(lDesignLength));
            // The fixed task designs are keyed by the fixed-task question prefix that
            // GetCbcQTypePrefix returns for this exercise.
            oQstObject.AddItem("fixed_designs", oExercise.FixedTaskDesignManager.GetQstObject(oExercise.GetCbcQTypePrefix(EQuestionType.Enum.CBC_FIXED_TASK)));

            oQstObject.AddItem("header1", Header1.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", Header2.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("footer", Footer.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("top_corner_label", TopCornerLabel.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("bottom_corner_label", BottomCornerLabel.GetQstObjectTextFormat(oSymbolTables));
            // Booleans go to the questionnaire as longs, 1 or 0.
            oQstObject.AddItem("show_att_labels", oFactory.GetNewLong(IncludeAttLabels ? 1 : 0));

            // The label list is written only when labels are shown and at least one label exists.
            // Each label is run through ESTEP with the symbol tables first.
            if (ShowConceptLabelsChecked && ConceptLabels.Count > 0)
            {
                var oLabels = new CQstItemList();
                foreach (string strLabel in ConceptLabels)
                {
                    oLabels.AddItem(oFactory.GetNewString(ScriptMethods.ESTEP(strLabel, oSymbolTables)));
                }
                oQstObject.AddItem("concept_labels", oLabels);
            }

            // repeat_labels is written whenever labels are shown, even with an empty label list,
            // in which case concept_labels is absent.
            if (ShowConceptLabelsChecked)
            {
                oQstObject.AddItem("repeat_labels", oFactory.GetNewLong(RepeatConceptLabels ? 1 : 0));
            }

            // Other response types get no best-worst items, so labels, colours and graphics set
            // for them are kept but not written.
            if (oExercise.ResponseType == ECbcResponseType.Enum.BEST_WORST)
            {
                oQstObject.AddItem("best_label", BestLabel.GetQstObjectTextFormat(oSymbolTables));
                oQstObject.AddItem("worst_label", WorstLabel.GetQstObjectTextFormat(oSymbolTables));
                oQstObject.AddItem("best_bgcolor", oFactory.GetNewString(BestBackgroundColor));
                oQstObject.AddItem("worst_bgcolor", oFactory.GetNewString(WorstBackgroundColor));
                oQstObject.AddItem("use_best_worst_graphics", oFactory.GetNewLong(BestWorstGraphicChecked ? 1 : 0));
                // The graphic paths go through ESTEP, while the height and width are written as
                // entered.
                if (BestWorstGraphicChecked)
                {
                    oQstObject.AddItem("best_selected_graphic", oFactory.GetNewString(ScriptMethods.ESTEP(BestChecked, oSymbolTables)));
                    oQstObject.AddItem("best_unselected_graphic", oFactory.GetNewString(ScriptMethods.ESTEP(BestUnchecked, oSymbolTables)));
                    oQstObject.AddItem("worst_selected_graphic", oFactory.GetNewString(ScriptMethods.ESTEP(WorstChecked, oSymbolTables)));
                    oQstObject.AddItem("worst_unselected_graphic", oFactory.GetNewString(ScriptMethods.ESTEP(WorstUnchecked, oSymbolTables)));
                    oQstObject.AddItem("graphical_select_height", oFactory.GetNewString(BestWorstGraphicHeight));
                    oQstObject.AddItem("graphical_select_width", oFactory.GetNewString(BestWorstGraphicWidth));
                }
            }

            // The error text is substituted with ESTEP, like the labels and graphic paths.
            if (ErrorString != "")
            {
                oQstObject.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
            }

            return oQstObject;
        }

        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Each text is replaced by what ImportLanguage returns for the key prefix + "CBC…",
            // given the current text and a readable label built from strHrPrefix, such as
            // strHrPrefix + "Header 1 - ". Formatting, colours and graphics are not translated.
            Header1.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCHeader1", Header1.Text, strHrPrefix + "Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCHeader2", Header2.Text, strHrPrefix + "Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            Footer.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCFooter", Footer.Text, strHrPrefix + "Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            TopCornerLabel.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCTopCornerLabel", TopCornerLabel.Text, strHrPrefix + "Top Corner Label - ", oLangFile, dictUnusedTransIds, oCallback);
            BottomCornerLabel.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCBottomCornerLabel", BottomCornerLabel.Text, strHrPrefix + "Bottom Corner Label - ", oLangFile, dictUnusedTransIds, oCallback);
            BestLabel.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCBestLabel", BestLabel.Text, strHrPrefix + "Best Label - ", oLangFile, dictUnusedTransIds, oCallback);
            WorstLabel.Text = GlobalMethods.ImportLanguage(strPrefix + "CBCWorstLabel", WorstLabel.Text, strHrPrefix + "Worst Label - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorString = GlobalMethods.ImportLanguage(strPrefix + "CBCError", ErrorString, strHrPrefix + "Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            // Only existing labels are looked up, so a language file cannot add concept labels.
            // Index i maps to key number i + 1, so the first label is CBCConceptLabel1.
            for (int i = 0; i < ConceptLabels.Count; i++)
            {
                ConceptLabels[i] = GlobalMethods.ImportLanguage(strPrefix + "CBCConceptLabel" + (i + 1), ConceptLabels[i], strHrPrefix + "Concept Label " + (i + 1) + " - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // These keys must match LoadFromLangFile's keys exactly: with prefix P, the first
            // header is stored under P + "CBCHeader1".
            oLangFile.AddTransUnit(strPrefix + "CBCHeader1", Header1.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCHeader2", Header2.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCFooter", Footer.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCTopCornerLabel", TopCornerLabel.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCBottomCornerLabel", BottomCornerLabel.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCBestLabel", BestLabel.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCWorstLabel", WorstLabel.Text);
            oLangFile.AddTransUnit(strPrefix + "CBCError", ErrorString);
            // Writes one unit per label, numbered from 1 as LoadFromLangFile expects.
            for (int i = 0; i < ConceptLabels.Count; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "CBCConceptLabel" + (i + 1), ConceptLabels[i]);
            }
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            // Accepts only 1 and 2. A value of 0, a negative value or anything above
            // CurrentVersion throws, naming the stream line.
            if (lVersion < 1 || lVersion > CurrentVersion)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            Header1.Load(oStudyFile);
            Header2.Load(oStudyFile);
            Footer.Load(oStudyFile);
            TopCornerLabel.Load(oStudyFile);
            BottomCornerLabel.Load(oStudyFile);
            BestLabel.Load(oStudyFile);
            WorstLabel.Load(oStudyFile);
            // ConceptLabels is replaced by the list that was read, while the formatted texts load
            // into the objects the constructor created.
            ConceptLabels = oStudyFile.Stream.ReadLineList();
            ShowConceptLabelsChecked = oStudyFile.Stream.ReadLineBoolean();
            IncludeAttLabels = oStudyFile.Stream.ReadLineBoolean();
            ErrorString = oStudyFile.Stream.ReadTextBlock();

            // Version 1 files end here and keep the constructor's defaults for the rest.
            if (lVersion >= 2)
            {
                // The read order must match the second half of Save, from BestBackgroundColor to
                // ConceptLabelsFormatting.
                BestBackgroundColor = oStudyFile.Stream.ReadLine();
                WorstBackgroundColor = oStudyFile.Stream.ReadLine();
                BestWorstGraphicChecked = oStudyFile.Stream.ReadLineBoolean();
                BestChecked = oStudyFile.Stream.ReadLine();
                BestUnchecked = oStudyFile.Stream.ReadLine();
                WorstChecked = oStudyFile.Stream.ReadLine();
                WorstUnchecked = oStudyFile.Stream.ReadLine();
                BestWorstGraphicHeight = oStudyFile.Stream.ReadLine();
                BestWorstGraphicWidth = oStudyFile.Stream.ReadLine();
                LevelText.Load(oStudyFile);
                AttLabels.Load(oStudyFile);
                AttLabelWidth = oStudyFile.Stream.ReadLine();
                RepeatConceptLabels = oStudyFile.Stream.ReadLineBoolean();
                ConceptLabelsFormatting.Load(oStudyFile);
            }
        }

        /// <summary>
        /// Writes the settings in the order Load reads them.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // Always writes CurrentVersion and every field, so a template loaded from a version 1
            // file is saved back as version 2 with the defaults it received.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            Header1.Save(oStudyFile);
            Header2.Save(oStudyFile);
            Footer.Save(oStudyFile);
            TopCornerLabel.Save(oStudyFile);
            BottomCornerLabel.Save(oStudyFile);
            BestLabel.Save(oStudyFile);
            WorstLabel.Save(oStudyFile);
            oStudyFile.Stream.WriteLineList(ConceptLabels);
            oStudyFile.Stream.WriteLine(ShowConceptLabelsChecked);
            oStudyFile.Stream.WriteLine(IncludeAttLabels);
            // Written with WriteTextBlock to pair with Load's ReadTextBlock, while the other
            // strings are single lines.
            oStudyFile.Stream.WriteTextBlock(ErrorString);
            oStudyFile.Stream.WriteLine(BestBackgroundColor);
            oStudyFile.Stream.WriteLine(WorstBackgroundColor);
            oStudyFile.Stream.WriteLine(BestWorstGraphicChecked);
            oStudyFile.Stream.WriteLine(BestChecked);
            oStudyFile.Stream.WriteLine(BestUnchecked);
            oStudyFile.Stream.WriteLine(WorstChecked);
            oStudyFile.Stream.WriteLine(WorstUnchecked);
            oStudyFile.Stream.WriteLine(BestWorstGraphicHeight);
            oStudyFile.Stream.WriteLine(BestWorstGraphicWidth);
            LevelText.Save(oStudyFile);
            AttLabels.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(AttLabelWidth);
            oStudyFile.Stream.WriteLine(RepeatConceptLabels);
            ConceptLabelsFormatting.Save(oStudyFile);
        }

        public override CCBCTaskTemplate Clone()
        {
            // The formatted texts go through their own Clone, and ConceptLabels becomes a new
            // list, so adding or removing labels on the copy leaves this template's list as it is.
            return new CCBCTaskTemplate
            {
                Header1 = Header1.Clone(),
                Header2 = Header2.Clone(),
                Footer = Footer.Clone(),
                TopCornerLabel = TopCornerLabel.Clone(),
                BottomCornerLabel = BottomCornerLabel.Clone(),
                BestLabel = BestLabel.Clone(),
                WorstLabel = WorstLabel.Clone(),
                ConceptLabels = new List<string>(ConceptLabels),
                ShowConceptLabelsChecked = ShowConceptLabelsChecked,
                IncludeAttLabels = IncludeAttLabels,
                ErrorString = ErrorString,
                BestBackgroundColor = BestBackgroundColor,
                WorstBackgroundColor = WorstBackgroundColor,
                BestWorstGraphicChecked = BestWorstGraphicChecked,
                BestChecked = BestChecked,
                BestUnchecked = BestUnchecked,
                WorstChecked = WorstChecked,
                WorstUnchecked = WorstUnchecked,
                BestWorstGraphicHeight = BestWorstGraphicHeight,
                BestWorstGraphicWidth = BestWorstGraphicWidth,
                LevelText = LevelText.Clone(),
                AttLabels = AttLabels.Clone(),
                AttLabelWidth = AttLabelWidth,
                RepeatConceptLabels = RepeatConceptLabels,
                ConceptLabelsFormatting = ConceptLabelsFormatting.Clone()
            };
        }
    }
}
