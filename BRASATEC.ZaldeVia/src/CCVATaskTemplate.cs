/*
 * Holds the look and input settings of a CVA task, such as headers, widths, colors, anchors,
 * attribute randomization and single-concept input. GetQstObject merges these settings with the
 * exercise's attributes, design parameters, conditional relationships and null-level rules, plus
 * the study's mode and design file, into a questionnaire item tree. Save writes the fields to the
 * line-based study file in a fixed order, and ReadStudyFileCurrentVersion reads them back in that
 * same order. Load reads a leading version number and sends older files through a conversion
 * prompt and a separate reader. GetObjectData and the serialization constructor form a second,
 * key-based persistence path, and Clone copies the whole template.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC.Data;
    using System;
    using System.IO;
    using System.Runtime.Serialization;

    [Serializable]
    public class CCVATaskTemplate : StorableModel<CCVATaskTemplate>
    {
        /// <summary>
        /// Save writes this number as the first line, and Load's switch maps it to
        /// ReadStudyFileCurrentVersion. Any change to the field layout needs this number raised,
        /// plus a new case in Load, so that files written earlier keep their own reader.
        /// </summary>
        private const int CurrentVersion = 2;

        /// <summary>
        /// Builds a "CVA" CQstObject for one exercise. Most keys are added only when a setting is
        /// non-empty or not DEFAULT, so a missing key means "not set". The headers, footer, level
        /// text, attributes, ids, design byte count, colors and randomization bounds are added
        /// every time. Keys that depend on the task type are added only for pairwise or
        /// single-concept tasks.
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, CSymbolTables oSymbolTables, CCvaExercise oExercise)
        {
            int nMinRand = 0;
            int nMaxRand = 0;
            CQstObject oConditionalTextQstObj;
            // Stays 0 unless the study is not in preview, the design has tasks, and the design
            // file exists.
            int nDesignLength = 0;

            CAttributeManager oAttManager = oExercise.AttManager;
            CQstItemFactory oQstItemFactory = new CQstItemFactory();

            CQstObject oQstObject = new CQstObject();
            oQstObject.QstType = @"CVA";

            oQstObject.AddItem("attributes", oAttManager.GetQstObject(oSymbolTables));

            // An empty string leaves the key out, and the consumer then uses its own default. The
            // same rule holds for TaskWidth, CellPadding, LevelBorder and AttLabelWidth below.
            if (this.QuestWidth != @"")
            {
                oQstObject.AddItem("quest_width", oQstItemFactory.GetNewString(this.QuestWidth));
            }
            if (this.TaskWidth != @"")
            {
                oQstObject.AddItem("task_width", oQstItemFactory.GetNewString(this.TaskWidth));
            }
            if (this.TaskAlign != EAlign.Enum.DEFAULT)
            {
                // The alignment is written as the enum's name from EAlign.EnumToString,
                // lower-cased. DEFAULT writes no key at all.
                oQstObject.AddItem("task_align", oQstItemFactory.GetNewString(EAlign.EnumToString(this.TaskAlign).ToLower()));
            }
            // The label width is ignored while IncludeAttLabels is false, even if it holds a
            // value.
            if (this.IncludeAttLabels && this.AttLabelWidth != @"")
            {
                oQstObject.AddItem("label_width", oQstItemFactory.GetNewString(this.AttLabelWidth));
            }
            if (this.CellPadding != @"")
            {
                oQstObject.AddItem("cellpadding", oQstItemFactory.GetNewString(this.CellPadding));
            }
            oQstObject.AddItem("exercise_id", oQstItemFactory.GetNewLong(oExercise.ExerciseId));
            // The design id goes out as a string, built with ToString, while the exercise id goes
            // out as a long.
            oQstObject.AddItem("design_id", oQstItemFactory.GetNewString(oExercise.DesignParams.DesignId.ToString()));

            // "dsgn_bytes" is the byte size of the design file. That file is named by joining the
            // study path, a backslash, the study name and the exercise's suffix. For example, path
            // C:\data, name s1 and suffix _x.dat give C:\data\s1_x.dat. The size is 0 in preview,
            // when NumTasks is 0 or less, or when the file is missing.
            if (oStudy.StudyMode != EStudyMode.Enum.PREVIEW)
            {
                if (oExercise.DesignParams.NumTasks > 0)
                {
                    String strDesignFile = oStudy.Path + @"\" + oStudy.Name + oExercise.DesignFileNameSuffix;
                    if (File.Exists(strDesignFile))
                    {
                        FileInfo finfo = new FileInfo(strDesignFile);
                        // Convert.ToInt32 throws an OverflowException for a file larger than
                        // int.MaxValue bytes.
                        nDesignLength = Convert.ToInt32(finfo.Length);
                    }
                    else
                    {
                        nDesignLength = 0;
                    }
                }
                else
                {
                    nDesignLength = 0;
                }
            }
            else if (oStudy.StudyMode == EStudyMode.Enum.PREVIEW)
            {
                nDesignLength = 0;
            }

            oQstObject.AddItem("dsgn_bytes", oQstItemFactory.GetNewLong(nDesignLength));
            oQstObject.AddItem("alt_colors", oQstItemFactory.GetNewAltColors(this.Color1, this.Color2));
            if (this.LevelBorder != @"")
            {
                oQstObject.AddItem("border", oQstItemFactory.GetNewString(this.LevelBorder));
            }

            // Turns the 0-based attribute indexes into the 1-based bounds the output expects.
            // RANGE with FirstRandomAttribute 2 and LastRandomAttribute 4 gives min 3 and max 5.
            // ALL with 6 attributes gives min 1 and max 6. NONE gives 0 and 0, and any other enum
            // value also leaves both at 0.
            switch (this.RandomizeAttributes)
            {
                case ERandType.Enum.NONE:
                    nMinRand = 0;
                    nMaxRand = 0;
                    break;
                case ERandType.Enum.ALL:
                    nMinRand = 1;
                    nMaxRand = oAttManager.Count;
                    break;
                case ERandType.Enum.RANGE:
                    nMinRand = this.FirstRandomAttribute + 1;
                    nMaxRand = this.LastRandomAttribute + 1;
                    break;
            }

            oQstObject.AddItem("rand_atts_min", oQstItemFactory.GetNewLong(nMinRand));
            oQstObject.AddItem("rand_atts_max", oQstItemFactory.GetNewLong(nMaxRand));

            // Single-concept tasks get a "single_concept" sub-object. Radio input writes only its
            // type. Numeric input also writes min and max (0 and 100 by default from the
            // constructor), plus an optional alignment and label.
            if (oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.SINGLE)
            {
                CQstObject qoSingleConcept = new CQstObject();
                qoSingleConcept.QstType = "SingleConcept";

                if (this.SingleInputType == EInputType.Enum.RADIO)
                {
                    qoSingleConcept.AddItem("type", oQstItemFactory.GetNewString("radio"));
                }
                else
                {
                    qoSingleConcept.AddItem("type", oQstItemFactory.GetNewString("numeric"));
                    qoSingleConcept.AddItem("min", oQstItemFactory.GetNewLong(this.SingleMin));
                    qoSingleConcept.AddItem("max", oQstItemFactory.GetNewLong(this.SingleMax));

                    if (this.SingleInputAlignment != EAlign.Enum.DEFAULT)
                    {
                        qoSingleConcept.AddItem("align", oQstItemFactory.GetNewString(EAlign.EnumToString(this.SingleInputAlignment).ToLower()));
                    }

                    // The label text goes through ScriptMethods.ESTEP with the symbol tables
                    // before output. The label position is written only when a label exists, so
                    // the position is ignored for an empty label.
                    if (this.SingleInputLabel != "")
                    {
                        qoSingleConcept.AddItem("input_box_label", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(this.SingleInputLabel, oSymbolTables)));
                        qoSingleConcept.AddItem("label_position", oQstItemFactory.GetNewString(EInputLabelPosition.EnumToString(this.SingleInputLabelPosition)));
                    }
                }

                oQstObject.AddItem("single_concept", qoSingleConcept);
            }

            // The error text goes through the same ESTEP step as the input label, and it is left
            // out when empty.
            if (this.ErrorString != @"")
            {
                oQstObject.AddItem("errtxt", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorString, oSymbolTables)));
            }

            // Both headers and the footer are always added, even when their text is empty.
            oQstObject.AddItem("header1", this.Header1.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", this.Header2.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("level", this.LevelText.GetQstObjectFlagFormat(oSymbolTables));

            // Pairwise tasks take their anchor header from the pairwise anchors. Single-concept
            // tasks take it from the single anchors only with radio input. Numeric single-concept
            // tasks get no "anchor_header". Both variants carry the same three keys: anchors,
            // formatting and align.
            if (oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE)
            {
                CQstObject qoAnchorFormat = new CQstObject();
                qoAnchorFormat.QstType = "AnchorFormat";
                qoAnchorFormat.AddItem("anchors", this.PairwiseAnchors.GetQstObjectText(oSymbolTables));
                qoAnchorFormat.AddItem("formatting", this.PairwiseAnchorText.GetQstObjectFormat(oSymbolTables));
                qoAnchorFormat.AddItem("align", this.PairwiseAnchors.GetQstObjectAlign(oSymbolTables));
                oQstObject.AddItem("anchor_header", qoAnchorFormat);
            }
            else if (oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.SINGLE && this.SingleInputType == EInputType.Enum.RADIO)
            {
                CQstObject qoAnchorFormat = new CQstObject();
                qoAnchorFormat.QstType = "AnchorFormat";
                qoAnchorFormat.AddItem("anchors", this.SingleAnchors.GetQstObjectText(oSymbolTables));
                qoAnchorFormat.AddItem("formatting", this.SingleAnchorText.GetQstObjectFormat(oSymbolTables));
                qoAnchorFormat.AddItem("align", this.SingleAnchors.GetQstObjectAlign(oSymbolTables));
                oQstObject.AddItem("anchor_header", qoAnchorFormat);
            }

            if (this.IncludeAttLabels)
            {
                oQstObject.AddItem("labels", this.AttLabels.GetQstObjectFlagFormat(oSymbolTables));
            }

            // "or_header", the text placed between the two concepts, is added only for pairwise
            // tasks.
            if (oExercise.DesignParams.TaskType == ECvaWebTaskType.Enum.PAIRWISE)
            {
                oQstObject.AddItem("or_header", this.OrText.GetQstObjectTextFormat(oSymbolTables));
            }

            oQstObject.AddItem("footer", this.Footer.GetQstObjectTextFormat(oSymbolTables));

            // The cast assumes CondRelManager.GetQstObject returns a CQstObject. Any other item
            // type makes the cast throw InvalidCastException.
            if (oExercise.AttManager.CondRelManager.Count > 0)
            {
                oConditionalTextQstObj = (CQstObject)(oExercise.AttManager.CondRelManager.GetQstObject(oExercise.AttManager, oSymbolTables, oExercise));
                oQstObject.AddItem("conditional_text", oConditionalTextQstObj);
            }

            // Emitted only when null levels are used and not aligned across common attributes. The
            // list holds one entry per attribute, in the manager's enumeration order: the null
            // level, or -1 when the attribute has none. For example, three attributes where only
            // the second has null level 2 give [-1, 2, -1].
            if (oAttManager.ProhibitionManager.UseNullLevels && !oAttManager.ProhibitionManager.NullLevelsAlignCommonAttribs)
            {
                CQstItemList oShiftNullLevels = new CQstItemList();

                foreach (CAttribute oAttr in oAttManager)
                {
                    oShiftNullLevels.AddItem(oAttr.HasNullLevel() ? oQstItemFactory.GetNewLong(oAttr.GetNullLevel()) : oQstItemFactory.GetNewLong(-1));
                }

                oQstObject.AddItem("shift_null_levels", oShiftNullLevels);
            }

            return oQstObject;
        }

        /// <summary>
        /// The first line holds the format version. Version 2 is read directly. Version 1 is read
        /// only after the user agrees to convert, through ShouldConvert. Any other value throws and
        /// reports the stream's current line.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int nStudyFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readAction;
            bool askToConvert = true;

            switch (nStudyFileVersion)
            {
                case 1:
                    readAction = this.ReadStudyFileVersion1;
                    break;
                case 2:
                    readAction = this.ReadStudyFileCurrentVersion;
                    askToConvert = false;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The prompt comes before any field is read, so a cancel throws
            // StudyConversionCancelException and leaves every property of this template unchanged.
            if (askToConvert)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }

            readAction(oStudyFile);
        }

        /// <summary>
        /// The write order must match ReadStudyFileCurrentVersion line for line, because the reader
        /// has no field names to go by. Enums are written as their int values, so renumbering an
        /// enum changes how existing files load. The single input label is written as a text block
        /// and read back with ReadTextBlock.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            this.Header1.Save(oStudyFile);
            this.Header2.Save(oStudyFile);
            this.OrText.Save(oStudyFile);
            this.Footer.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(this.QuestWidth);
            oStudyFile.Stream.WriteLine(this.TaskWidth);
            oStudyFile.Stream.WriteLine(this.CellPadding);
            oStudyFile.Stream.WriteLine(this.LevelBorder);
            oStudyFile.Stream.WriteLine(this.Color1);
            oStudyFile.Stream.WriteLine(this.Color2);
            oStudyFile.Stream.WriteLine((int)this.TaskAlign);
            this.LevelText.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(this.IncludeAttLabels);
            oStudyFile.Stream.WriteLine(this.AttLabelWidth);
            this.AttLabels.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)this.RandomizeAttributes);
            oStudyFile.Stream.WriteLine(this.FirstRandomAttribute);
            oStudyFile.Stream.WriteLine(this.LastRandomAttribute);
            this.PairwiseAnchorText.Save(oStudyFile);
            this.PairwiseAnchors.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)this.SingleInputType);
            oStudyFile.Stream.WriteLine(this.SingleMin);
            oStudyFile.Stream.WriteLine(this.SingleMax);
            oStudyFile.Stream.WriteLine((int)this.SingleInputAlignment);
            oStudyFile.Stream.WriteTextBlock(Convert.ToString(this.SingleInputLabel));
            oStudyFile.Stream.WriteLine((int)this.SingleInputLabelPosition);
            this.SingleAnchorText.Save(oStudyFile);
            this.SingleAnchors.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(this.ErrorString);
        }

        /// <summary>
        /// The keys here must match those read by the serialization constructor. Enums are stored
        /// as enum values, not ints, unlike in Save.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Header1", this.Header1);
            info.AddValue("Header2", this.Header2);
            info.AddValue("OrText", this.OrText);
            info.AddValue("Footer", this.Footer);
            info.AddValue("QuestWidth", this.QuestWidth);
            info.AddValue("TaskWidth", this.TaskWidth);
            info.AddValue("CellPadding", this.CellPadding);
            info.AddValue("LevelBorder", this.LevelBorder);
            info.AddValue("TaskAlign", this.TaskAlign);
            info.AddValue("Color1", this.Color1);
            info.AddValue("Color2", this.Color2);
            info.AddValue("LevelText", this.LevelText);
            info.AddValue("IncludeAttLabels", this.IncludeAttLabels);
            info.AddValue("AttLabelWidth", this.AttLabelWidth);
            info.AddValue("AttLabels", this.AttLabels);
            info.AddValue("RandomizeAttributes", this.RandomizeAttributes);
            info.AddValue("FirstRandomAttribute", this.FirstRandomAttribute);
            info.AddValue("LastRandomAttribute", this.LastRandomAttribute);
            info.AddValue("PairwiseAnchorText", this.PairwiseAnchorText);
            info.AddValue("PairwiseAnchors", this.PairwiseAnchors);
            info.AddValue("SingleInputType", this.SingleInputType);
            info.AddValue("SingleMin", this.SingleMin);
            info.AddValue("SingleMax", this.SingleMax);
            info.AddValue("SingleInputLabel", this.SingleInputLabel);
            info.AddValue("SingleInputAlignment", this.SingleInputAlignment);
            info.AddValue("SingleInputLabelPosition", this.SingleInputLabelPosition);
            info.AddValue("SingleAnchorText", this.SingleAnchorText);
            info.AddValue("SingleAnchors", this.SingleAnchors);
            info.AddValue("ErrorString", this.ErrorString);
        }

        /// <summary>
        /// Reads fields in exactly the order Save writes them. Reordering either method alone
        /// shifts every later value onto the wrong property.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Header1.Load(oStudyFile);
            this.Header2.Load(oStudyFile);
            this.OrText.Load(oStudyFile);
            this.Footer.Load(oStudyFile);
            this.QuestWidth = oStudyFile.Stream.ReadLine();
            this.TaskWidth = oStudyFile.Stream.ReadLine();
            this.CellPadding = oStudyFile.Stream.ReadLine();
            this.LevelBorder = oStudyFile.Stream.ReadLine();
            this.Color1 = oStudyFile.Stream.ReadLine();
            this.Color2 = oStudyFile.Stream.ReadLine();
            this.TaskAlign = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            this.LevelText.Load(oStudyFile);
            this.IncludeAttLabels = oStudyFile.Stream.ReadLineBoolean();
            this.AttLabelWidth = oStudyFile.Stream.ReadLine();
            this.AttLabels.Load(oStudyFile);
            this.RandomizeAttributes = (ERandType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            this.LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            this.PairwiseAnchorText.Load(oStudyFile);
            this.PairwiseAnchors.Load(oStudyFile);
            this.SingleInputType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.SingleMin = oStudyFile.Stream.ReadLineInt32();
            this.SingleMax = oStudyFile.Stream.ReadLineInt32();
            this.SingleInputAlignment = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            this.SingleInputLabel = oStudyFile.Stream.ReadTextBlock();
            this.SingleInputLabelPosition = (EInputLabelPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.SingleAnchorText.Load(oStudyFile);
            this.SingleAnchors.Load(oStudyFile);
            this.ErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// The version 1 layout differs from the current one in the middle block. There, five ints,
        /// a boolean and three lines are read and discarded. The widths, padding, border, colors,
        /// task alignment and label width therefore keep the values already on this object, which
        /// are the constructor defaults for a new instance.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.Header1.Load(oStudyFile);
            this.Header2.Load(oStudyFile);
            this.OrText.Load(oStudyFile);
            this.Footer.Load(oStudyFile);

            // These reads only move the stream past the version 1 fields. Their values are not
            // stored.
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();

            this.LevelText.Load(oStudyFile);
            this.IncludeAttLabels = oStudyFile.Stream.ReadLineBoolean();
            // The line where version 2 keeps AttLabelWidth as a string holds an int in version 1,
            // and it is skipped.
            oStudyFile.Stream.ReadLineInt32();
            this.AttLabels.Load(oStudyFile);
            this.RandomizeAttributes = (ERandType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.FirstRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            this.LastRandomAttribute = oStudyFile.Stream.ReadLineInt32();
            this.PairwiseAnchorText.Load(oStudyFile);
            this.PairwiseAnchors.Load(oStudyFile);
            this.SingleInputType = (EInputType.Enum)oStudyFile.Stream.ReadLineInt32();
            this.SingleMin = oStudyFile.Stream.ReadLineInt32();
            this.SingleMax = oStudyFile.Stream.ReadLineInt32();
            // Version 1 has no SingleInputAlignment line between SingleMax and the label, so that
            // property keeps its current value.
            this.SingleInputLabel = oStudyFile.Stream.ReadTextBlock();
            this.SingleInputLabelPosition = (EInputLabelPosition.Enum)oStudyFile.Stream.ReadLineInt32();
            this.SingleAnchorText.Load(oStudyFile);
            this.SingleAnchors.Load(oStudyFile);
            this.ErrorString = oStudyFile.Stream.ReadLine();
        }

        public CFormattedText Footer { get; set; }

        public CFormattedText Header1 { get; set; }

        public CFormattedText Header2 { get; set; }

        public CFormattedText OrText { get; set; }

        public String QuestWidth { get; set; }

        public String TaskWidth { get; set; }

        public String CellPadding { get; set; }

        public String LevelBorder { get; set; }

        public EAlign.Enum TaskAlign { get; set; }

        /// <summary>
        /// Color1 and Color2 are always passed together to GetNewAltColors as "alt_colors", even
        /// when both are empty.
        /// </summary>
        public string Color1 { get; set; }

        public string Color2 { get; set; }

        public CFormattedText LevelText { get; set; }

        public Boolean IncludeAttLabels { get; set; }

        public String AttLabelWidth { get; set; }

        public CFormattedText AttLabels { get; set; }

        public ERandType.Enum RandomizeAttributes { get; set; }

        /// <summary>
        /// This index is 0-based and used only in RANGE mode, where GetQstObject adds one to it.
        /// The same holds for LastRandomAttribute.
        /// </summary>
        public int FirstRandomAttribute { get; set; }

        public int LastRandomAttribute { get; set; }

        public CFormattedText PairwiseAnchorText { get; set; }

        public CAnchorCollection PairwiseAnchors { get; set; }

        public EAlign.Enum SingleInputAlignment { get; set; }

        public EInputType.Enum SingleInputType { get; set; }

        /// <summary>
        /// SingleMin and SingleMax reach the output only for single-concept tasks with numeric
        /// input.
        /// </summary>
        public int SingleMin { get; set; }

        public int SingleMax { get; set; }

        public String SingleInputLabel { get; set; }

        public EInputLabelPosition.Enum SingleInputLabelPosition { get; set; }

        public CFormattedText SingleAnchorText { get; set; }

        public CAnchorCollection SingleAnchors { get; set; }

        public String ErrorString { get; set; }

        /// <summary>
        /// Calls Clone on every CFormattedText and CAnchorCollection, so the copy does not share
        /// those objects with this one. Strings and enum values are assigned directly. Every
        /// property Save writes is included here.
        /// </summary>
        public override CCVATaskTemplate Clone()
        {
            return new CCVATaskTemplate()
            {
                Footer = this.Footer.Clone(),
                Header1 = this.Header1.Clone(),
                Header2 = this.Header2.Clone(),
                OrText = this.OrText.Clone(),
                QuestWidth = this.QuestWidth,
                TaskWidth = this.TaskWidth,
                CellPadding = this.CellPadding,
                LevelBorder = this.LevelBorder,
                Color1 = this.Color1,
                Color2 = this.Color2,
                TaskAlign = this.TaskAlign,
                LevelText = this.LevelText.Clone(),
                IncludeAttLabels = this.IncludeAttLabels,
                AttLabelWidth = this.AttLabelWidth,
                AttLabels = this.AttLabels.Clone(),
                RandomizeAttributes = this.RandomizeAttributes,
                FirstRandomAttribute = this.FirstRandomAttribute,
                LastRandomAttribute = this.LastRandomAttribute,
                PairwiseAnchorText = this.PairwiseAnchorText.Clone(),
                PairwiseAnchors = this.PairwiseAnchors.Clone(),
                SingleInputAlignment = this.SingleInputAlignment,
                SingleInputType = this.SingleInputType,
                SingleMin = this.SingleMin,
                SingleMax = this.SingleMax,
                SingleInputLabel = this.SingleInputLabel,
                SingleInputLabelPosition = this.SingleInputLabelPosition,
                SingleAnchorText = this.SingleAnchorText.Clone(),
                SingleAnchors = this.SingleAnchors.Clone(),
                ErrorString = this.ErrorString
            };
        }

        /// <summary>
        /// Sets the defaults that a new template and the version 1 reader start from. Header1 holds
        /// the pairwise question, followed by an HTML comment that carries alternative
        /// single-concept wording. Each anchor collection holds five labels with "&lt;hr&gt;"
        /// entries between them, nine entries in all. Numeric single input defaults to 0 through
        /// 100, with the label on the RIGHT.
        /// </summary>
        public CCVATaskTemplate()
        {
            this.Header1 = new CFormattedText();
            this.Header1.Text = "Which of the following would you prefer?" + Environment.NewLine + "<!-- Single Concept Text: How likely would you be to buy the following? -->";
            this.Header2 = new CFormattedText();
            this.OrText = new CFormattedText();
            this.OrText.Text = "or";
            this.Footer = new CFormattedText();
            this.QuestWidth = "";
            this.TaskWidth = "";
            this.CellPadding = "";
            this.LevelBorder = "";
            this.TaskAlign = EAlign.Enum.DEFAULT;
            this.Color1 = "";
            this.Color2 = "";
            this.LevelText = new CFormattedText();
            this.IncludeAttLabels = false;
            this.AttLabelWidth = "";
            this.AttLabels = new CFormattedText();
            this.RandomizeAttributes = ERandType.Enum.NONE;
            this.FirstRandomAttribute = 0;
            this.LastRandomAttribute = 0;
            this.PairwiseAnchorText = new CFormattedText();
            this.PairwiseAnchors = new CAnchorCollection();
            this.PairwiseAnchors.AddNewAnchor("Strongly Prefer Left", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("Somewhat Prefer Left", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("Indifferent", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("Somewhat Prefer Right", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.PairwiseAnchors.AddNewAnchor("Strongly Prefer Right", EAlign.Enum.DEFAULT);
            this.SingleInputType = EInputType.Enum.NUMERIC;
            this.SingleMin = 0;
            this.SingleMax = 100;
            this.SingleInputLabel = "";
            this.SingleInputAlignment = EAlign.Enum.DEFAULT;
            this.SingleInputLabelPosition = EInputLabelPosition.Enum.RIGHT;
            this.SingleAnchorText = new CFormattedText();
            this.SingleAnchors = new CAnchorCollection();
            this.SingleAnchors.AddNewAnchor("Definitely Would Not Buy", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("Probably Would Not Buy", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("Might or Might Not Buy", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("Probably Would Buy", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            this.SingleAnchors.AddNewAnchor("Definitely Would Buy", EAlign.Enum.DEFAULT);
            this.ErrorString = "";
        }

        /// <summary>
        /// Restores every property by the keys GetObjectData writes. A missing key makes
        /// SerializationInfo throw a SerializationException, so renaming a key breaks data that was
        /// serialized earlier.
        /// </summary>
        public CCVATaskTemplate(SerializationInfo info, StreamingContext context)
        {
            this.Header1 = (CFormattedText)info.GetValue("Header1", typeof(CFormattedText));
            this.Header2 = (CFormattedText)info.GetValue("Header2", typeof(CFormattedText));
            this.OrText = (CFormattedText)info.GetValue("OrText", typeof(CFormattedText));
            this.Footer = (CFormattedText)info.GetValue("Footer", typeof(CFormattedText));
            this.QuestWidth = info.GetString("QuestWidth");
            this.TaskWidth = info.GetString("TaskWidth");
            this.CellPadding = info.GetString("CellPadding");
            this.LevelBorder = info.GetString("LevelBorder");
            this.TaskAlign = (EAlign.Enum)info.GetValue("TaskAlign", typeof(EAlign.Enum));
            this.Color1 = info.GetString("Color1");
            this.Color2 = info.GetString("Color2");
            this.LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
            this.IncludeAttLabels = info.GetBoolean("IncludeAttLabels");
            this.AttLabelWidth = info.GetString("AttLabelWidth");
            this.AttLabels = (CFormattedText)info.GetValue("AttLabels", typeof(CFormattedText));
            this.RandomizeAttributes = (ERandType.Enum)info.GetValue("RandomizeAttributes", typeof(ERandType.Enum));
            this.FirstRandomAttribute = info.GetInt32("FirstRandomAttribute");
            this.LastRandomAttribute = info.GetInt32("LastRandomAttribute");
            this.PairwiseAnchorText = (CFormattedText)info.GetValue("PairwiseAnchorText", typeof(CFormattedText));
            this.PairwiseAnchors = (CAnchorCollection)info.GetValue("PairwiseAnchors", typeof(CAnchorCollection));
            this.SingleInputType = (EInputType.Enum)info.GetValue("SingleInputType", typeof(EInputType.Enum));
            this.SingleMin = info.GetInt32("SingleMin");
            this.SingleMax = info.GetInt32("SingleMax");
            this.SingleInputLabel = info.GetString("SingleInputLabel");
            this.SingleInputAlignment = (EAlign.Enum)info.GetValue("SingleInputAlignment", typeof(EAlign.Enum));
            this.SingleInputLabelPosition = (EInputLabelPosition.Enum)info.GetValue("SingleInputLabelPosition", typeof(EInputLabelPosition.Enum));
            this.SingleAnchorText = (CFormattedText)info.GetValue("SingleAnchorText", typeof(CFormattedText));
            this.SingleAnchors = (CAnchorCollection)info.GetValue("SingleAnchors", typeof(CAnchorCollection));
            this.ErrorString = info.GetString("ErrorString");
        }
    }
}
