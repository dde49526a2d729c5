using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.Web.Script.Serialization;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.IO;
using FarPoint.Win.Spread;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// This class defines how the anchored questions will appear on the page.
    /// </summary>
    [Serializable()]
    public class CACAImpTemplate: ITranslatable, IPersistant, ISerializable, ICloneable<CACAImpTemplate>
    {
        /// <summary>
        /// Save writes version 2. Load also reads version 1.
        /// </summary>
        const int CurrentVersion = 2;

        /// <summary>
        /// Sets the default texts. There are seven anchors that alternate scale labels with
        /// "&lt;hr&gt;" separators, and the width, padding, colour and error strings start empty,
        /// so GetQstObject leaves them out.
        /// </summary>
        public CACAImpTemplate()
        {
            //define the default text.
            ScaleHeaderText = new CFormattedText();

            RowLabelWidth = "";
            QuestWidth = "";
            LevelText = new CFormattedText();
            LevelText.Text = "[%ACABest()%]<br><i>---instead of---</i><br>[%ACAWorst()%]";
            Header2Text = new CFormattedText();
            Header1Text = new CFormattedText();
            Header1Text.Text = "If two XXXXXXXXs were acceptable in <u>all other ways</u>, how important would <u>this difference</u> be to you?";
            FooterText = new CFormattedText();
            ErrorString = "";
            CellPadding = "";
            AnchorText = new CFormattedText();
            //Anchor Text
            Anchors = new CAnchorCollection();
            AltColor2 = "";
            AltColor1 = "";
            Anchors.AddNewAnchor("Not Important", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Somewhat Important", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Very Important", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("<hr>", EAlign.Enum.DEFAULT);
            Anchors.AddNewAnchor("Extremely Important", EAlign.Enum.DEFAULT);
            
        }

        [System.Diagnostics.Contracts.ContractInvariantMethod]
        private void ObjectInvariant()
        {

        }

        #region Transaltable Aspects

        /// <summary>
        /// The key names must match those written in GetObjectData.
        /// </summary>
        public CACAImpTemplate(SerializationInfo info, StreamingContext context)
        {
            ScaleHeaderText = (CFormattedText)info.GetValue("ScaleHeaderText", typeof(CFormattedText));
            RowLabelWidth = info.GetString("RowLabelWidth");
            QuestWidth = info.GetString("QuestWidth");
            LevelText = (CFormattedText)info.GetValue("LevelText", typeof(CFormattedText));
            Header2Text = (CFormattedText)info.GetValue("Header2Text", typeof(CFormattedText));
            Header1Text = (CFormattedText)info.GetValue("Header1Text", typeof(CFormattedText));
            FooterText = (CFormattedText)info.GetValue("FooterText", typeof(CFormattedText));
            ErrorString = info.GetString("ErrorString");
            CellPadding = info.GetString("CellPadding");
            AnchorText = (CFormattedText)info.GetValue("AnchorText", typeof(CFormattedText));
            Anchors = (CAnchorCollection)info.GetValue("Anchors", typeof(CAnchorCollection));
            AltColor2 = info.GetString("AltColor2");
            AltColor1 = info.GetString("AltColor1");
        }

        /// <summary>
        /// The background color for even alternative rows.
        /// </summary>
        public string AltColor1 
        {
            get;
            set;
        }

        /// <summary>
        /// The background color for odd alternative rows.
        /// </summary>
        public string AltColor2 
        {
            get;
            set;
        }

        /// <summary>
        /// This is a collection of anchors.
        /// </summary>
        public CAnchorCollection Anchors 
        {
            get;
            set;
        }

        /// <summary>
        /// The formatting of the anchor titles.
        /// </summary>
        public CFormattedText AnchorText 
        {
            get;
            set;
        }

        /// <summary>
        /// The spacing within each cell.
        /// </summary>
        public string CellPadding 
        {
            get;
            set;
        }

        /// <summary>
        /// The text and formatting of the error message.
        /// </summary>
        public string ErrorString 
        {
            get;
            set;
        }

        /// <summary>
        /// The formatting of the footer.
        /// </summary>
        public CFormattedText FooterText 
        {
            get;
            set;
        }

        /// <summary>
        /// The text and formatting of the header.
        /// </summary>
        public CFormattedText Header1Text 
        {
            get;
            set;
        }

        /// <summary>
        /// The text and formatting of the sub header.
        /// </summary>
        public CFormattedText Header2Text 
        {
            get;
            set;
        }

        /// <summary>
        /// The text and formatting of the level header.
        /// </summary>
        public CFormattedText LevelText 
        {
            get;
            set;
        }

        /// <summary>
        /// The amount of space to offset the question number from the left edge of the page.
        /// </summary>
        public int QstOffset 
        {
            get;
            set;
        }

        /// <summary>
        /// The width of the difference question's table.
        /// </summary>
        public string QuestWidth 
        {
            get;
            set;
        }

        /// <summary>
        /// The width of the row label. If this is set to 100% then the label and cells will stack
        /// vertically.
        /// </summary>
        public string RowLabelWidth 
        {
            get;
            set;
        }

        /// <summary>
        /// The text and formatting of the scale's header.
        /// </summary>
        public CFormattedText ScaleHeaderText 
        {
            get;
            set;
        }

        /// <summary>
        /// Loads all the text strings from the language file into their respective data fields.
        /// </summary>
        /// <param name="oLangFile">The language file to read from.</param>
        /// <param name="dictUnusedTransIds">A dictionary of translation IDs to exclude from the load.</param>
        /// <param name="oCallback">The callback for reporting progress.</param>
        /// <param name="strPrefix">A string that is used to create the hierarchy of the question for reading from the
        /// language file. This is at the end of the hierarchy string.</param>
        /// <param name="strHrPrefix">A string that is used to create a descriptive hierarchy of the data for error 
        /// reporting.</param>
        public void LoadFromLangFile(ILanguageFile oLangFile, Dictionary<string, string> dictUnusedTransIds, IReportProgress oCallback, string strPrefix, string strHrPrefix)
        {
            // Extends only the human-readable label used in error reports. Translation ids use
            // strPrefix alone.
            strHrPrefix += EQuestionType.EnumToString(EQuestionType.Enum.ACA_IMPORTANCE) + " Question - ";

            // Each id must match the one SaveToLangFile writes. The current text is passed in as
            // the value to use when the file has none.
            Header1Text.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPHeader1", Header1Text.Text,
                                                         strHrPrefix + " Header 1 - ", oLangFile, dictUnusedTransIds, oCallback);
            Header2Text.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPHeader2", Header2Text.Text,
                                                         strHrPrefix + " Header 2 - ", oLangFile, dictUnusedTransIds, oCallback);
            FooterText.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPFooter", FooterText.Text,
                                                         strHrPrefix + " Footer - ", oLangFile, dictUnusedTransIds, oCallback);
            ErrorString = GlobalMethods.ImportLanguage(strPrefix + "IMPError", ErrorString,
                                                         strHrPrefix + " Error Text - ", oLangFile, dictUnusedTransIds, oCallback);
            LevelText.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPLevel", LevelText.Text,
                                                         strHrPrefix + " Level Text - ", oLangFile, dictUnusedTransIds, oCallback);
            ScaleHeaderText.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPScaleHeader", ScaleHeaderText.Text,
                                                         strHrPrefix + " Scale Header Text - ", oLangFile, dictUnusedTransIds, oCallback);
            AnchorText.Text = GlobalMethods.ImportLanguage(strPrefix + "IMPAnchor", AnchorText.Text,
                                                         strHrPrefix + " Anchor Text - ", oLangFile, dictUnusedTransIds, oCallback);
            // Anchor ids are one-based: the first anchor is "IMPAnchor_1". The anchor count is
            // taken from the collection as it is now, not from the language file.
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                Anchors[i].Text = GlobalMethods.ImportLanguage(strPrefix + "IMPAnchor_" + (i + 1).ToString(), Anchors[i].Text, strHrPrefix + " Anchor "+(i+1).ToString()+ " Text - ", oLangFile, dictUnusedTransIds, oCallback);
            }
        }

        /// <summary>
        /// Saves all the text strings from the items into the language file.
        /// </summary>
        /// <param name="oLangFile">The language file to write to.</param>
        /// <param name="oCallback">The callback for reporting progress.</param>
        /// <param name="strPrefix">A string used to create the unique language file transaltion unit.</param>
        public void SaveToLangFile(ILanguageFile oLangFile, IReportProgress oCallback, string strPrefix)
        {
            // These ids must stay in step with LoadFromLangFile, or translated text will not come
            // back in.
            oLangFile.AddTransUnit(strPrefix + "IMPHeader1", Header1Text.Text);
            oLangFile.AddTransUnit(strPrefix + "IMPHeader2", Header2Text.Text);
            oLangFile.AddTransUnit(strPrefix + "IMPFooter", FooterText.Text);
            oLangFile.AddTransUnit(strPrefix + "IMPError", ErrorString);
            oLangFile.AddTransUnit(strPrefix + "IMPLevel", LevelText.Text);
            oLangFile.AddTransUnit(strPrefix + "IMPScaleHeader", ScaleHeaderText.Text);
            oLangFile.AddTransUnit(strPrefix + "IMPAnchor", AnchorText.Text);
            for (int i = 0; i <= Anchors.Count - 1; i++)
            {
                // One-based, matching the ids read in LoadFromLangFile.
                oLangFile.AddTransUnit(strPrefix + "IMPAnchor_"+(i+1), Anchors[i].Text);
            }
        }

        #endregion

        #region CQstItem Methods

        /// <summary>
        /// Returns a JSON compatible object.
        /// </summary>
        /// <param name="oSymbolTables">the symbol tables for this study.</param>
        /// <returns>an object representing the item.</returns>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // Builds the question object for output. Empty string settings add no key at all, so
            // the output never carries an empty value for them.
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oHTMLObject = new CQstObject();
            oHTMLObject.QstType = "ACAIMP";
            if (QuestWidth != "")
                oHTMLObject.AddItem("quest_width", oFactory.GetNewString(QuestWidth));
            if (RowLabelWidth != "")
                oHTMLObject.AddItem("label_width", oFactory.GetNewString(RowLabelWidth));
            if (CellPadding != "")
                oHTMLObject.AddItem("cellpadding", oFactory.GetNewString(CellPadding));
            // The error text goes through ESTEP with the symbol tables before output. The other
            // plain strings are copied as they are.
            if(ErrorString != "")
                oHTMLObject.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(ErrorString, oSymbolTables)));

            // The alt_colors child is added only when at least one colour is set. Inside it, each
            // colour key appears only if that colour is non-empty.
            if(AltColor1 != "" || AltColor2 != "")
            {
                CQstObject oAltObject = new CQstObject();
                oAltObject.QstType = "ALT_COLORS";
                if(AltColor1 != "")
                    oAltObject.AddItem("bgcolor1", oFactory.GetNewString(AltColor1));
                if(AltColor2 != "")
                    oAltObject.AddItem("bgcolor2", oFactory.GetNewString(AltColor2));
                oHTMLObject.AddItem("alt_colors", oAltObject);
            }
            //add the header 1
            oHTMLObject.AddItem("header1", Header1Text.GetQstObjectTextFormat(oSymbolTables));
            //add the header 2
            oHTMLObject.AddItem("header2", Header2Text.GetQstObjectTextFormat(oSymbolTables));
            //add the scale header
            oHTMLObject.AddItem("scale_header", ScaleHeaderText.GetQstObjectTextFormat(oSymbolTables));
            //add the anchor header
            CQstObject oAnchorObject = new CQstObject();
            // Anchor texts, the shared formatting and the alignments go out as three separate
            // items of one AnchorFormat object.
            oAnchorObject.QstType = "AnchorFormat";
            oAnchorObject.AddItem("anchors", Anchors.GetQstObjectText(oSymbolTables));
            oAnchorObject.AddItem("formatting", AnchorText.GetQstObjectFormat(oSymbolTables));
            oAnchorObject.AddItem("align", Anchors.GetQstObjectAlign(oSymbolTables));
            oHTMLObject.AddItem("anchor_header", oAnchorObject);
            //add the level header
            oHTMLObject.AddItem("level_header", LevelText.GetQstObjectTextFormat(oSymbolTables));
            //add the footer
            oHTMLObject.AddItem("footer", FooterText.GetQstObjectTextFormat(oSymbolTables));
            return oHTMLObject;
        }

        #endregion

        #region Persistent Methods

        /// <summary>
        /// Version 2 loads with no prompt. Version 1 first asks ShouldConvert, and a refusal throws
        /// StudyConversionCancelException before anything is read. Any other version throws.
        /// </summary>
        public void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            // The prompt runs only while this stays true. The version 2 case clears it.
            bool isCurrentVersion = true;
            switch (iVersion)
            {
                case 1:
                    load = ReadStudyFileVersion1;
                    break;
                case 2:
                    load = ReadStudyFileCurrentVersion;
                    isCurrentVersion = false;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (isCurrentVersion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            load(oStudyFile);
        }

        public void Save(CStudyFile oStudyFile)
        {
            // always save the latest version
            oStudyFile.Stream.WriteLine(2);
            // The write order must match ReadStudyFileCurrentVersion line for line. The five
            // strings come first, then the formatted texts, and ErrorString comes last.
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
        /// Reads the body after the version line, in the exact order Save writes it.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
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
        /// Version 1 holds six leading lines that are read and thrown away. The five string
        /// settings keep whatever values they had before the call, which are the constructor's
        /// empty strings on a fresh object. No ErrorString line is read.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();

            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLine();

            // From here the layout matches version 2, apart from the missing ErrorString.
            Anchors.Load(oStudyFile);
            AnchorText.Load(oStudyFile);
            FooterText.Load(oStudyFile);
            Header1Text.Load(oStudyFile);
            Header2Text.Load(oStudyFile);
            LevelText.Load(oStudyFile);
            ScaleHeaderText.Load(oStudyFile);
        }

        #endregion

        #region Error Reporting and Verification Methods

        /// <summary>
        /// Checks the field for any errors.
        /// </summary>
        /// <param name="oStudy">The parent study that holds all the questions.</param>
        /// <param name="oSymbolTables">The study's symbol tables</param>
        /// <param name="oResults">A list of erros to add the errors to.</param>
        /// <param name="strPrefix">A prefix string used to identify the field that the script is stored in.</param>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            // Extends only the label shown with each verification result.
            strPrefix = strPrefix + "Importance Questions - ";
            ScriptMethods.VerifyScriptInText(Header1Text.Text, oSymbolTables, oResults, strPrefix + "Header 1 - ");
            ScriptMethods.VerifyScriptInText(Header2Text.Text, oSymbolTables, oResults, strPrefix + "Header 2 - ");
            ScriptMethods.VerifyScriptInText(ScaleHeaderText.Text, oSymbolTables, oResults, strPrefix + "Scale Header - ");
            ScriptMethods.VerifyScriptInText(LevelText.Text, oSymbolTables, oResults, strPrefix + "Level Text - ");
            ScriptMethods.VerifyScriptInText(FooterText.Text, oSymbolTables, oResults, strPrefix + "Footer - ");
            // The anchors check their own scripts and report under the anchor prefix.
            Anchors.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix + "Anchor Text - ");
            ScriptMethods.VerifyScriptInText(ErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Anchors and formatted texts are cloned, so editing the copy leaves this template
        /// unchanged. The strings are assigned directly.
        /// </summary>
        public CACAImpTemplate Clone()
        {
            return new CACAImpTemplate
                       {
                           AltColor1 = AltColor1,
                           AltColor2 = AltColor2,
                           Anchors = Anchors.Clone(),
                           AnchorText = AnchorText.Clone(),
                           CellPadding = CellPadding,
                           ErrorString = ErrorString,
                           FooterText = FooterText.Clone(),
                           Header1Text = Header1Text.Clone(),
                           Header2Text = Header2Text.Clone(),
                           LevelText = LevelText.Clone(),
                           QuestWidth = QuestWidth,
                           RowLabelWidth = RowLabelWidth,
                           ScaleHeaderText = ScaleHeaderText.Clone()
                       };
        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// The key names here must match those read by the serialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ScaleHeaderText", ScaleHeaderText);            
            info.AddValue("RowLabelWidth", RowLabelWidth);            
            info.AddValue("QuestWidth", QuestWidth);            
            info.AddValue("LevelText", LevelText);            
            info.AddValue("Header2Text", Header2Text);            
            info.AddValue("Header1Text", Header1Text);            
            info.AddValue("FooterText", FooterText);            
            info.AddValue("ErrorString", ErrorString);            
            info.AddValue("CellPadding", CellPadding);            
            info.AddValue("AnchorText", AnchorText);            
            info.AddValue("Anchors", Anchors);            
            info.AddValue("AltColor2", AltColor2);            
            info.AddValue("AltColor1", AltColor1);            
        }

        #endregion
    }
}
