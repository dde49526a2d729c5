/*
 * Holds the layout settings, header, footer and error texts, and anchor labels of a pair-question
 * template, and moves them between four forms: a line-based study file, a language file of
 * translation units, a .NET ISerializable stream, and a CQstObject tree built by GetQstObject.
 * Save writes the version number and then each field in a fixed order, and
 * ReadStudyFileCurrentVersion reads them back in that same order. Load reads the version first and
 * hands off to a reader for that format, asking the study file before converting an older one. The
 * anchor collection and text objects are created by the parameterless constructor and loaded in
 * place, so Load needs them to exist already.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BRASATEC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Implements both the generic and the non-generic clone, and custom binary serialization
    /// through GetObjectData and the matching (SerializationInfo, StreamingContext) constructor.
    /// </summary>
    [Serializable]
    public class CACAParTemplate : ITranslatable, IPersistant, ICloneable<CACAParTemplate>, ICloneable, ISerializable
    {
        /// <summary>
        /// The current study serialization version.
        /// </summary>
        private const Int32 CurrentVersion = 3;

        #region Constructors

        /// <summary>
        /// Empty strings matter here because GetQstObject leaves out each string setting equal to
        /// "". The default anchors are nine entries: five labels, with an "&lt;hr&gt;" entry
        /// between each pair of them.
        /// </summary>
        public CACAParTemplate()
        {
            QuestWidth = "";
            AltColor1 = "";
            AltColor2 = "";
            ErrorString = "";
            CellPadding = "";
            LevelBorder = "";
            SortAttributes = false;                   

            Anchors = new CAnchorCollection();
            Anchors.AddNewAnchor("Strongly Prefer Left", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Somewhat Prefer Left", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Indifferent", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Somewhat Prefer Right", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Strongly Prefer Right", EAlign.Enum.DEFAULT);

            // The default first header is the only text with content besides OrText; the other
            // formatted texts start empty.
            Header1Text = new CFormattedText()
                { Text = "If these XXXXXXXXs were identical in <u>all other ways</u>, which would you prefer?" };
            Header2Text = new CFormattedText();
            AnchorText = new CFormattedText();
            LevelText = new CFormattedText();
            OrText = new CFormattedText() { Text = "or" };
            FooterText = new CFormattedText();
        }

        /// <summary>
        /// Each key read here must match the name written in GetObjectData. A key missing from the
        /// stream makes GetString or GetValue throw a SerializationException.
        /// </summary>
        public CACAParTemplate(SerializationInfo info, StreamingContext context)
        {
            QuestWidth = info.GetString("QuestWidth");
            AltColor1 = info.GetString("AltColor1");
            AltColor2 = info.GetString("AltColor2");
            ErrorString = info.GetString("ErrorString");
            CellPadding = info.GetString("CellPadding");
            LevelBorder = info.GetString("LevelBorder");
            SortAttributes = info.GetBoolean("SortAttributes");

            Anchors = (CAnchorCollection)info.GetValue("Anchors", typeof(CAnchorCollection));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            AnchorText = (CFormattedText)info.GetValue("AnchorText", typeof(CFormattedText));
            LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
            OrText = (CFormattedText)info.GetValue("OrText", typeof(CFormattedText));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
        }

        private void ObjectInvariant()
        {
        }

        #endregion

        #region Properties

        public String AltColor1 { get; set; }

        public String AltColor2 { get; set; }

        /// <summary>
        /// Each entry's position sets its translation id, so reordering the anchors changes which
        /// language-file text each one gets.
        /// </summary>
        public CAnchorCollection Anchors { get; set; }

        public CFormattedText AnchorText { get; set; }

        public String CellPadding { get; set; }

        /// <summary>
        /// A plain string, not a CFormattedText, so it is saved, translated and verified on its own
        /// rather than through a text object.
        /// </summary>
        public String ErrorString { get; set; }

        public CFormattedText FooterText { get; set; }

        public CFormattedText Header1Text { get; set; }

        public CFormattedText Header2Text { get; set; }

        public CFormattedText LevelText { get; set; }

        public CFormattedText OrText { get; set; }

        public int QstOffset { get; set; }

        public String LevelBorder { get; set; }

        public String QuestWidth { get; set; }

        /// <summary>
        /// Goes out to the question object only when true, as "sort_attributes" with value 1.
        /// </summary>
        public Boolean SortAttributes { get; set; }
        #endregion
        
        #region Serialization

        /// <summary>
        /// Each text is replaced by what ImportLanguage returns for its id, with the current text
        /// also passed in. The ids are the same ones SaveToLangFile writes, so the two methods must
        /// change together.
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<String, String> dictUnusedTransIds, IReportProgress oCallback, String strPrefix, String strHrPrefix)
        {
            // Templates
            strHrPrefix = strHrPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACA_PAIR) + " Question - ";
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "PARHeader1", Header1Text.Text, strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "PARHeader2", Header2Text.Text, strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "PARFooter", FooterText.Text, strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorString = GlobalMethods.ImportLanguage(strPrefix + "PARError", ErrorString, strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            LevelText.Text = GlobalMethods.ImportLanguage(strPrefix + "PARLevel", LevelText.Text, strHrPrefix + " Level Text - ", oLangFile, dictUnusedTransIds, oCallback);
            OrText.Text = GlobalMethods.ImportLanguage(strPrefix + "PAROr", OrText.Text, strHrPrefix + " Or Text - ", oLangFile, dictUnusedTransIds, oCallback);
            AnchorText.Text = GlobalMethods.ImportLanguage(strPrefix + "PARAnchor", AnchorText.Text, strHrPrefix + " Anchor Text - ", oLangFile, dictUnusedTransIds, oCallback);
            // Goes over the anchors already loaded, so their count sets how many anchor ids are
            // looked up. Ids are 1-based: with strPrefix "Q1_", the third anchor (index 2) uses
            // "Q1_PARAnchor_3".
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                Anchors[i].Text = GlobalMethods.ImportLanguage(strPrefix + "PARAnchor_" + (i + 1).ToString(), Anchors[i].Text, strHrPrefix + " Anchor " + (i + 1).ToString() + " Text - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// Writes one translation unit per text under the same ids LoadFromLangFile reads, plus one
        /// per anchor numbered from 1.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, String strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "PARHeader1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "PARHeader2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "PARFooter", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "PARError", ErrorString);
            oLangFile.AddTransUnit(strPrefix + "PARLevel", LevelText.Text);
            oLangFile.AddTransUnit(strPrefix + "PAROr", OrText.Text);
            oLangFile.AddTransUnit(strPrefix + "PARAnchor", AnchorText.Text);
            // For nine anchors this writes the ids PARAnchor_1 through PARAnchor_9 after the
            // prefix.
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "PARAnchor_" + (i + 1), Anchors[i].Text);
            }
        }
        
        /// <summary>
        /// Builds an "ACAPAR" question object from this template's settings and the counts in
        /// oAcaExercise. String settings that are "" are left out, and the error text is passed
        /// through ScriptMethods.ESTEP with the symbol tables. The anchor texts, their alignments
        /// and the anchor formatting are grouped into a separate "AnchorFormat" object.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables, CAcaExercise oAcaExercise)
        {
            CQstItemFactory factory = new CQstItemFactory();

            CQstObject oQstObject = new CQstObject() { QstType = "ACAPAR" };            

            // Each optional string setting is added only when it is not "", so an empty setting
            // leaves its key out entirely.
            if (this.QuestWidth != "")
            {
                oQstObject.AddItem("quest_width", factory.GetNewString(QuestWidth));
            }

            if (this.CellPadding != "")
            {
                oQstObject.AddItem("cellpadding", factory.GetNewString(CellPadding));
            }

            if (this.LevelBorder != "")
            {
                oQstObject.AddItem("border", factory.GetNewString(LevelBorder));
            }

            // These five counts come from the exercise, not from the template, so the same
            // template gives different values for different exercises.
            oQstObject.AddItem("max_atts", factory.GetNewLong(oAcaExercise.ParMaxAtts));
            oQstObject.AddItem("num_pairs", factory.GetNewLong(oAcaExercise.GetNumACAQuestions(EQuestionType.Enum.ACA_PAIR,null)));
            oQstObject.AddItem("pairs_per_stage", factory.GetNewLong(oAcaExercise.ParNumPairsPerStage));
            oQstObject.AddItem("atts_first_stage", factory.GetNewLong(oAcaExercise.ParNumAttsAtFirstStage));
            oQstObject.AddItem("atts_last_stage", factory.GetNewLong(oAcaExercise.ParNumAttsAtLastStage));

            // The error text is passed through ESTEP with the symbol tables before it is stored,
            // unlike the width and padding strings, which go in as they are.
            if (this.ErrorString != "")
            {
                oQstObject.AddItem("errtxt", factory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
            }

            if (this.SortAttributes)
            {
                oQstObject.AddItem("sort_attributes", factory.GetNewLong(1));
            }
            
            // Always added, even when both colors are "", unlike the optional string settings
            // above.
            oQstObject.AddItem("alt_colors", factory.GetNewAltColors(AltColor1, AltColor2));
            
            oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));

            // Anchor Header
            CQstObject oAnchorHeader = new CQstObject() { QstType = "AnchorFormat" };
            oAnchorHeader.AddItem("anchors", this.Anchors.GetQstObjectText(oSymbolTables));
            oAnchorHeader.AddItem("align", this.Anchors.GetQstObjectAlign(oSymbolTables));
            oAnchorHeader.AddItem("formatting", this.AnchorText.GetQstObjectFormat(oSymbolTables));

            oQstObject.AddItem("anchor_header", oAnchorHeader);
            oQstObject.AddItem("level_header", LevelText.GetQstObjectFlagFormat(oSymbolTables));
            oQstObject.AddItem("or_header", OrText.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            return oQstObject;
        }


        /// <summary>
        /// Reads the version line first and picks a reader for it. Only version 3, the current one,
        /// loads without a prompt. For versions 1 and 2, ShouldConvert is asked first, and a false
        /// answer throws StudyConversionCancelException before any field is read. Any other number
        /// throws, reporting the stream line.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int version = oStudyFile.Stream.ReadLineInt32();

            System.Action<CStudyFile> readAction;
            Boolean showConvert = true;

            switch (version)
            {
                case 3:
                    readAction = ReadStudyFileCurrentVersion;
                    showConvert = false;
                    break;
                case 2:
                    readAction = ReadStudyFileVersion2;
                    break;
                case 1:
                    readAction = ReadStudyFileVersion1;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The reader is chosen before this check, so a cancel leaves every property as it was;
            // only the version line has been read.
            if (showConvert && !oStudyFile.ShouldConvert())
            { 
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            readAction(oStudyFile);
        }

        /// <summary>
        /// Always writes the current version, 3, then the fields in exactly the order
        /// ReadStudyFileCurrentVersion reads them. Changing the order or the set of fields needs a
        /// new version number and a reader for the old layout.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(SortAttributes);
            oStudyFile.Stream.WriteLine(CellPadding);
            oStudyFile.Stream.WriteLine(LevelBorder);
            oStudyFile.Stream.WriteLine(QuestWidth);            
            oStudyFile.Stream.WriteLine(AltColor1);
            oStudyFile.Stream.WriteLine(AltColor2);
            Anchors.Save(oStudyFile);
            AnchorText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            LevelText.Save(oStudyFile);
            OrText.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ErrorString);
        }

        /// <summary>
        /// Mirrors Save line for line, after the version line that Load has already read.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            SortAttributes = oStudyFile.Stream.ReadLineBoolean();
            CellPadding = oStudyFile.Stream.ReadLine();
            LevelBorder = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            OrText.Load(oStudyFile);
            ErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// The oldest layout's leading values are read and thrown away: one boolean, five integers
        /// and one line. This moves the stream to the anchor and text sections, which are loaded as
        /// in the current format. SortAttributes, the string settings and ErrorString are not read
        /// from the file, so they keep their current values.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            OrText.Load(oStudyFile);
        }

        /// <summary>
        /// Same as version 1, except the first boolean is kept as SortAttributes. The discarded
        /// values are one boolean, five integers and one line.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            SortAttributes = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            OrText.Load(oStudyFile);
        }

        /// <summary>
        /// Checks the script in the headers, the or-text, the footer, each anchor (through
        /// Anchors.StudyVerify) and the error text. Each result is labelled with strPrefix followed
        /// by "Pairs Questions - " and a field name.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, String strPrefix)
        {
            strPrefix += "Pairs Questions - ";
            ScriptMethods.VerifyScriptInText(Header1Text.Text, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            ScriptMethods.VerifyScriptInText(Header2Text.Text, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            ScriptMethods.VerifyScriptInText(OrText.Text, oSymbolTables, oResults, strPrefix + "Or Text - ");
            ScriptMethods.VerifyScriptInText(FooterText.Text, oSymbolTables, oResults, strPrefix + "Footer - ");
            this.Anchors.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Anchor Text - ");
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
        }

        #endregion

        #region ICloneable<CACAParTemplate> Members

        /// <summary>
        /// The parameterless constructor builds the defaults, and the initializer then replaces
        /// them. The anchor collection and text objects are cloned through their own Clone, so
        /// editing the copy's texts does not change this instance. Strings are immutable, so
        /// sharing them is enough.
        /// </summary>
        public CACAParTemplate Clone()
        {
            return new CACAParTemplate()
                    {
                        Anchors = this.Anchors.Clone(),
                        AnchorText = this.AnchorText.Clone(),
                        AltColor1 = this.AltColor1,
                        AltColor2 = this.AltColor2,
                        CellPadding = this.CellPadding,
                        ErrorString = this.ErrorString,
                        FooterText = this.FooterText.Clone(),
                        Header1Text = this.Header1Text.Clone(),
                        Header2Text = this.Header2Text.Clone(),
                        LevelText = this.LevelText.Clone(),
                        OrText = this.OrText.Clone(),
                        LevelBorder = this.LevelBorder,
                        QuestWidth = this.QuestWidth,
                        SortAttributes = this.SortAttributes
                    };
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Explicit implementation for non-generic callers; returns the same copy as the typed
        /// Clone.
        /// </summary>
        Object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// Writes the fields under the key names the serialization constructor reads back, so a
        /// rename on either side must be made on both.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("QuestWidth", QuestWidth);
            info.AddValue("AltColor1", AltColor1);
            info.AddValue("AltColor2", AltColor2);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("CellPadding", CellPadding);
            info.AddValue("LevelBorder", LevelBorder);
            info.AddValue("SortAttributes", SortAttributes);
            info.AddValue("Anchors", Anchors);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("AnchorText", AnchorText);
            info.AddValue("LevelText", LevelText);
            info.AddValue("OrText", OrText);
            info.AddValue("FooterText", FooterText);
        }
        #endregion
    }
}
