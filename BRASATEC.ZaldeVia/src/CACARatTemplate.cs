/*
 * Holds the layout settings, header, scale-header, footer and error texts, and anchor labels of a
 * rating-question template, and moves them between four forms: a line-based study file, a language
 * file of translation units, a .NET ISerializable stream, and a CQstObject tree built by
 * GetQstObject. Save writes the version number and then each field in a fixed order that
 * ReadStudyFileCurrentVersion reads back. Load reads the version first and picks a reader for it,
 * asking the study file before converting an older format. The anchor collection and text objects
 * are created by the parameterless constructor and loaded in place.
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
    public class CACARatTemplate : ITranslatable, IPersistant, ICloneable<CACARatTemplate>, ICloneable, ISerializable
    {
        /// <summary>
        /// The current study serialization version.
        /// </summary>
        private const Int32 CurrentVersion = 3;
        
        #region Constructors

        /// <summary>
        /// String settings start as "" so GetQstObject leaves them out. The default anchors are
        /// seven entries: four labels, with an "&lt;hr&gt;" entry between each pair of them.
        /// RandomizeLevelOrder is not set here, so it starts false.
        /// </summary>
        public CACARatTemplate()
        {
            QuestWidth = "";
            RowLabelWidth = "";
            CellPadding = "";
            AltColor1 = "";
            AltColor2 = "";
            ErrorString = "";

            Anchors = new CAnchorCollection();
            Anchors.AddNewAnchor("Not Desirable", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Somewhat Desirable", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Very Desirable", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Extremely Desirable", EAlign.Enum.DEFAULT);

            // The default header holds a "[%...%]" expression, which StudyVerify checks through
            // VerifyScriptInText like the other texts.
            Header1Text = new CFormattedText() { Text = "Please rate the following [%ACAAttribute()%]s in terms of how desirable they are." };
            Header2Text = new CFormattedText();
            ScaleHeaderText = new CFormattedText();
            AnchorText = new CFormattedText();
            LevelText = new CFormattedText();
            FooterText = new CFormattedText();
        }

        /// <summary>
        /// Each key read here must match the name written in GetObjectData. A missing key makes
        /// GetString or GetValue throw a SerializationException.
        /// </summary>
        public CACARatTemplate(SerializationInfo info, StreamingContext context)
        {
            QuestWidth = info.GetString("QuestWidth");
            RowLabelWidth = info.GetString("RowLabelWidth");
            CellPadding = info.GetString("CellPadding");
            AltColor1 = info.GetString("AltColor1");
            AltColor2 = info.GetString("AltColor2");
            ErrorString = info.GetString("ErrorString");

            Anchors = (CAnchorCollection)info.GetValue("Anchors", typeof(CAnchorCollection));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            ScaleHeaderText = (CFormattedText)info.GetValue("ScaleHeaderText", typeof(CFormattedText));
            AnchorText = (CFormattedText)info.GetValue("AnchorText", typeof(CFormattedText));
            LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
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

        public String ErrorString { get; set; }

        public CFormattedText FooterText { get; set; }

        public CFormattedText Header1Text { get; set; }

        public CFormattedText Header2Text { get; set; }

        public CFormattedText LevelText { get; set; }

        public int QstOffset { get; set; }

        public String QuestWidth { get; set; }

        /// <summary>
        /// Goes out to the question object only when true, as "randomize_levels" with value 1, and
        /// is the first value after the version in the study file.
        /// </summary>
        public Boolean RandomizeLevelOrder { get; set; }

        public String RowLabelWidth { get; set; }

        public CFormattedText ScaleHeaderText { get; set; }

        #endregion
        
        #region Serialization

        /// <summary>
        /// Each text is replaced by what ImportLanguage returns for its id, with the current text
        /// also passed in. The ids match those SaveToLangFile writes, with a "RAT" prefix where the
        /// pair template uses "PAR".
        /// </summary>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<String, String> dictUnusedTransIds, IReportProgress oCallback, String strPrefix, String strHrPrefix)
        {
            // Templates
            strHrPrefix = strHrPrefix + EQuestionType.EnumToString(EQuestionType.Enum.ACA_RATING) + " Question - ";
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "RATHeader1", Header1Text.Text, strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "RATHeader2", Header2Text.Text, strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "RATFooter", FooterText.Text, strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorString = GlobalMethods.ImportLanguage(strPrefix + "RATError", ErrorString, strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            LevelText.Text = GlobalMethods.ImportLanguage(strPrefix + "RATLevel", LevelText.Text, strHrPrefix + " Level Text - ", oLangFile, dictUnusedTransIds, oCallback);
            ScaleHeaderText.Text = GlobalMethods.ImportLanguage(strPrefix + "RATScaleHeader", ScaleHeaderText.Text, strHrPrefix + " Scale Header Text - ", oLangFile, dictUnusedTransIds, oCallback);
            AnchorText.Text = GlobalMethods.ImportLanguage(strPrefix + "RATAnchor", AnchorText.Text, strHrPrefix + " Anchor Text - ", oLangFile, dictUnusedTransIds, oCallback);
            // Goes over the anchors already loaded, and the ids are 1-based. With strPrefix "Q1_",
            // the fourth anchor (index 3) uses "Q1_RATAnchor_4".
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                Anchors[i].Text = GlobalMethods.ImportLanguage(strPrefix + "RATAnchor_" + (i + 1).ToString(), Anchors[i].Text, strHrPrefix + " Anchor " + (i + 1).ToString() + " Text - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// Writes one unit per text under the ids LoadFromLangFile reads, including the scale
        /// header, which the pair template does not have.
        /// </summary>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, String strPrefix)
        {
            oLangFile.AddTransUnit(strPrefix + "RATHeader1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "RATHeader2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "RATFooter", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "RATError", ErrorString);
            oLangFile.AddTransUnit(strPrefix + "RATLevel", LevelText.Text);
            oLangFile.AddTransUnit(strPrefix + "RATScaleHeader", ScaleHeaderText.Text);
            oLangFile.AddTransUnit(strPrefix + "RATAnchor", AnchorText.Text);
            // With the seven default anchors this writes RATAnchor_1 through RATAnchor_7 after the
            // prefix.
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                oLangFile.AddTransUnit(strPrefix + "RATAnchor_" + (i + 1), Anchors[i].Text);
            }
        }        
        
        /// <summary>
        /// Builds an "ACARAT" question object from the template alone; unlike the pair template, no
        /// exercise is passed in and no count items are added. String settings that are "" are left
        /// out, the error text goes through ESTEP, and the anchors are grouped under an
        /// "AnchorFormat" sub-object.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory factory = new CQstItemFactory();

            CQstObject oQstObject = new CQstObject() { QstType = "ACARAT" };            

            // Each optional string setting is added only when it is not "", so an empty setting
            // leaves its key out entirely.
            if (this.QuestWidth != "")
            {
                oQstObject.AddItem("quest_width", factory.GetNewString(QuestWidth));
            }

            if (this.RowLabelWidth != "")
            {
                oQstObject.AddItem("label_width", factory.GetNewString(RowLabelWidth));
            }

            if (this.CellPadding != "")
            {
                oQstObject.AddItem("cellpadding", factory.GetNewString(CellPadding));
            }

            if (this.ErrorString != "")
            {
                oQstObject.AddItem("errtxt", factory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));
            }

            if (this.RandomizeLevelOrder)
            {
                oQstObject.AddItem("randomize_levels", factory.GetNewLong(1));
            }

            // Always added, even when both colors are "", unlike the optional strings above.
            oQstObject.AddItem("alt_colors", factory.GetNewAltColors(AltColor1, AltColor2));
            oQstObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            oQstObject.AddItem("scale_header", ScaleHeaderText.GetQstObjectTextFormat(oSymbolTables));

            // Anchor Header
            CQstObject oAnchorHeader = new CQstObject() { QstType = "AnchorFormat" };
            oAnchorHeader.AddItem("anchors", this.Anchors.GetQstObjectText(oSymbolTables));
            oAnchorHeader.AddItem("align", this.Anchors.GetQstObjectAlign(oSymbolTables));
            oAnchorHeader.AddItem("formatting", this.AnchorText.GetQstObjectFormat(oSymbolTables));

            oQstObject.AddItem("anchor_header", oAnchorHeader);
            oQstObject.AddItem("level_header", LevelText.GetQstObjectFlagFormat(oSymbolTables));
            oQstObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            return oQstObject;
        }


        /// <summary>
        /// Reads the version line and picks a reader for it. Version 3 loads directly. Versions 1
        /// and 2 first ask ShouldConvert, and a false answer throws StudyConversionCancelException
        /// with nothing else read. Any other number throws, reporting the stream line.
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

            // The reader is chosen before this check, so a cancel leaves every property unchanged.
            if (showConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            readAction(oStudyFile);
        }

        /// <summary>
        /// Always writes version 3, then the fields in the order ReadStudyFileCurrentVersion reads
        /// them. Note that the order differs from the pair template's: QuestWidth comes before
        /// RowLabelWidth, and ScaleHeaderText comes last among the text objects.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(RandomizeLevelOrder);
            oStudyFile.Stream.WriteLine(CellPadding);
            oStudyFile.Stream.WriteLine(QuestWidth);
            oStudyFile.Stream.WriteLine(RowLabelWidth);            
            oStudyFile.Stream.WriteLine(AltColor1);
            oStudyFile.Stream.WriteLine(AltColor2);
            Anchors.Save(oStudyFile);
            AnchorText.Save(oStudyFile);
            FooterText.Save(oStudyFile);
            Header1Text.Save(oStudyFile);
            Header2Text.Save(oStudyFile);
            LevelText.Save(oStudyFile);
            ScaleHeaderText.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ErrorString);
        }

        /// <summary>
        /// Mirrors Save line for line, after the version line already read by Load.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            RandomizeLevelOrder = oStudyFile.Stream.ReadLineBoolean();
            CellPadding = oStudyFile.Stream.ReadLine();
            QuestWidth = oStudyFile.Stream.ReadLine();
            RowLabelWidth = oStudyFile.Stream.ReadLine();
            AltColor1 = oStudyFile.Stream.ReadLine();
            AltColor2 = oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            ScaleHeaderText.Load(oStudyFile);
            ErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// The oldest layout starts with six values that are read and dropped, alternating between
        /// integer lines and plain lines. This moves the stream to the anchor and text sections.
        /// RandomizeLevelOrder, the string settings and ErrorString keep their current values.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            ScaleHeaderText.Load(oStudyFile);
        }

        /// <summary>
        /// Same as version 1 but preceded by the RandomizeLevelOrder boolean, which is kept; the
        /// six values after it are dropped.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            RandomizeLevelOrder = oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            ScaleHeaderText.Load(oStudyFile);
        }

        /// <summary>
        /// Checks the script in both headers, the scale header, the footer, each anchor and the
        /// error text. Results are labelled with strPrefix followed by "Rating Questions - " and a
        /// field name.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, String strPrefix)
        {
            strPrefix += "Rating Questions - ";
            ScriptMethods.VerifyScriptInText(Header1Text.Text, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            ScriptMethods.VerifyScriptInText(Header2Text.Text, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            ScriptMethods.VerifyScriptInText(ScaleHeaderText.Text, oSymbolTables, oResults, strPrefix + "Scale Header - ");
            ScriptMethods.VerifyScriptInText(FooterText.Text, oSymbolTables, oResults, strPrefix + "Footer - ");
            this.Anchors.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Anchor Text - ");
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
        }

        #endregion

        #region ICloneable<CACARatTemplate> Members

        /// <summary>
        /// The default constructor's values are replaced by the initializer. The text objects and
        /// the anchor collection are cloned through their own Clone, so the copy's texts can be
        /// edited on their own, and the strings and RandomizeLevelOrder are copied as values.
        /// </summary>
        public CACARatTemplate Clone()
        {
            return new CACARatTemplate()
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
                            QuestWidth = this.QuestWidth,
                            RandomizeLevelOrder = this.RandomizeLevelOrder,
                            RowLabelWidth = this.RowLabelWidth,
                            ScaleHeaderText = this.ScaleHeaderText.Clone()
                        };
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Explicit implementation for non-generic callers; returns the typed copy.
        /// </summary>
        Object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ISerializable Members

        /// <summary>
        /// The key names must match those read in the serialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("QuestWidth", QuestWidth);
            info.AddValue("RowLabelWidth", RowLabelWidth);
            info.AddValue("CellPadding", CellPadding);
            info.AddValue("AltColor1", AltColor1);
            info.AddValue("AltColor2", AltColor2);
            info.AddValue("ErrorString", ErrorString);
            info.AddValue("Anchors", Anchors);
            info.AddValue("Header1Text", Header1Text);
            info.AddValue("Header2Text", Header2Text);
            info.AddValue("ScaleHeaderText", ScaleHeaderText);
            info.AddValue("AnchorText", AnchorText);
            info.AddValue("LevelText", LevelText);
            info.AddValue("FooterText", FooterText);
        }
        #endregion
    }
}
