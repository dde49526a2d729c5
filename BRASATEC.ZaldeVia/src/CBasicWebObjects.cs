/*
 * Defines two storable objects: a transition-page browser setting and a skip rule between
 * questions. Each one turns its settings into a CQstObject tree through GetQstObject. Each also
 * writes and reads itself line by line in a versioned study file through Save and Load, supports
 * .NET serialization through GetObjectData and a matching constructor, and adds problems to a
 * CVerifyResultCollection through StudyVerify. The study file stores no field names, so Save and
 * the current-version reader must list the fields in the same order. CSkip can also copy itself to
 * and from clipboard XML, and it keeps its question names in step with rename and delete messages.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia;

/// <summary>
/// Holds the settings for a transition page that opens a separate browser window, either full
/// screen with a close text or at a fixed width and height, with two headers, a body and a footer
/// of formatted text.
/// </summary>
[Serializable()]
[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class CSimpleBrowser : StorableModel<CSimpleBrowser>
{
    public CFormattedText Body { get; set; }
    public string CloseText { get; set; }
    public CFormattedText Footer { get; set; }
    public CFormattedText Header1 { get; set; }
    public CFormattedText Header2 { get; set; }
    /// <summary>
    /// ScreenHeight and ScreenWidth reach the output only when UseFullScreen is false.
    /// </summary>
    public int ScreenHeight { get; set; }
    public int ScreenWidth { get; set; }
    public bool UseFullScreen { get; set; }
    public bool UseSimpleBrowser { get; set; }

    /// <summary>
    /// Written first by Save and checked by Load; version 1 is the only layout Load accepts.
    /// </summary>
    private const int CurrentVersion = 1;

    /// <summary>
    /// Builds a "SimpleBrowser" object whose size items depend on UseFullScreen, plus a nested
    /// "Filler" object under "transitional_text" that holds the four formatted texts. Each text is
    /// rendered with the given symbol tables.
    /// </summary>
    public IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
        CQstItemFactory oFactory = new CQstItemFactory();
        CQstObject oQstObj = new CQstObject();
        oQstObj.QstType = "SimpleBrowser";
        // Full screen emits "fullscreen" = 1 and the close text after ESTEP has processed it
        // against the symbol tables. Width and height are left out in this case, and the else
        // branch leaves the close text out.
        if (this.UseFullScreen == true)
        {
            oQstObj.AddItem("fullscreen", oFactory.GetNewLong(1));
            oQstObj.AddItem("closetext", oFactory.GetNewString(ScriptMethods.ESTEP(this.CloseText, oSymbolTables)));
        }
        else
        {
            oQstObj.AddItem("width", oFactory.GetNewLong(this.ScreenWidth));
            oQstObj.AddItem("height", oFactory.GetNewLong(this.ScreenHeight));
        }
        CQstObject oTransFiller = new CQstObject();
        oTransFiller.QstType = "Filler";
        oTransFiller.AddItem("header1", this.Header1.GetQstObjectTextFormat(oSymbolTables));
        oTransFiller.AddItem("header2", this.Header2.GetQstObjectTextFormat(oSymbolTables));
        oTransFiller.AddItem("body", this.Body.GetQstObjectTextFormat(oSymbolTables));
        oTransFiller.AddItem("footer", this.Footer.GetQstObjectTextFormat(oSymbolTables));
        oQstObj.AddItem("transitional_text", oTransFiller);
        return oQstObj;
    }

    /// <summary>
    /// Reads the version line, then picks the reader for that layout. Any version other than 1
    /// throws and reports the stream's current line.
    /// </summary>
    public override void Load(CStudyFile oStudyFile)
    {
        int version = oStudyFile.Stream.ReadLineInt32();

        Action<CStudyFile> oAction = null;
        bool bCurrentVersion = true;
        if (version == 1)
        {
            oAction = ReadStudyFileCurrentVersion;
            // The flag is cleared for the current layout, so the user is not asked to confirm a
            // conversion.
            bCurrentVersion = false;
        }
        else
        {
            throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
        }

        // For an older layout, ShouldConvert asks whether to go on. A refusal throws
        // StudyConversionCancelException and none of the fields are read.
        if (bCurrentVersion && oStudyFile.ShouldConvert() == false)
        {
            //this operation was cancelled
            throw new StudyConversionCancelException("The study load has been canceled.");
        }

        oAction(oStudyFile);
    }

    /// <summary>
    /// The field order here must match ReadStudyFileCurrentVersion exactly. The four texts write
    /// themselves through their own Save, after the scalar lines.
    /// </summary>
    public override void Save(CStudyFile oStudyFile)
    {
        oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
        oStudyFile.Stream.WriteLine(this.UseSimpleBrowser);
        oStudyFile.Stream.WriteLine(this.UseFullScreen);
        oStudyFile.Stream.WriteLine(this.ScreenWidth.ToString());
        oStudyFile.Stream.WriteLine(this.ScreenHeight.ToString());
        oStudyFile.Stream.WriteLine(this.CloseText);
        this.Header1.Save(oStudyFile);
        this.Header2.Save(oStudyFile);
        this.Body.Save(oStudyFile);
        this.Footer.Save(oStudyFile);
    }

    /// <summary>
    /// The keys written here must match the names read by the serialization constructor.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("Body", this.Body);
        info.AddValue("CloseText", this.CloseText);
        info.AddValue("Footer", this.Footer);
        info.AddValue("Header1", this.Header1);
        info.AddValue("Header2", this.Header2);
        info.AddValue("ScreenHeight", this.ScreenHeight);
        info.AddValue("ScreenWidth", this.ScreenWidth);
        info.AddValue("UseFullScreen", this.UseFullScreen);
        info.AddValue("UseSimpleBrowser", this.UseSimpleBrowser);
    }

    /// <summary>
    /// Reads the version-1 layout that Save writes: two booleans, width, height, close text, and
    /// then the four formatted texts in the order header 1, header 2, body, footer.
    /// </summary>
    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
        this.UseSimpleBrowser = oStudyFile.Stream.ReadLineBoolean();
        this.UseFullScreen = oStudyFile.Stream.ReadLineBoolean();
        this.ScreenWidth = oStudyFile.Stream.ReadLineInt32();
        this.ScreenHeight = oStudyFile.Stream.ReadLineInt32();
        this.CloseText = oStudyFile.Stream.ReadLine();
        this.Header1.Load(oStudyFile);
        this.Header2.Load(oStudyFile);
        this.Body.Load(oStudyFile);
        this.Footer.Load(oStudyFile);
    }

    /// <summary>
    /// Checks the texts only when the simple browser is turned on. Each message is prefixed with
    /// the path of the setting so the user can find it.
    /// </summary>
    public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults)
    {
        if (this.UseSimpleBrowser == true)
        {
            this.Header1.StudyVerify(oStudy, oSymbolTables, oResults, "Study Settings - Browser Settings - Transition Page Header 1 - ");
            this.Header2.StudyVerify(oStudy, oSymbolTables, oResults, "Study Settings - Browser Settings - Transition Page Header 2 - ");
            this.Body.StudyVerify(oStudy, oSymbolTables, oResults, "Study Settings - Browser Settings - Transition Page Body - ");
            this.Footer.StudyVerify(oStudy, oSymbolTables, oResults, "Study Settings - Browser Settings - Transition Page Footer- ");

            // The close text is checked only in full screen, because GetQstObject emits it only in
            // that case.
            if (this.UseFullScreen == true)
            {
                ScriptMethods.VerifyScriptInText(this.CloseText, oSymbolTables, oResults, "Study Settings - Browser Settings - Close Text - ");
            }
        }
    }

    /// <summary>
    /// The strings and value types are copied as they are. Each CFormattedText gets its own Clone.
    /// </summary>
    public override CSimpleBrowser Clone()
    {
        CSimpleBrowser clone = new CSimpleBrowser
        {
            Body = Body.Clone(),
            CloseText = CloseText,
            Footer = Footer.Clone(),
            Header1 = Header1.Clone(),
            Header2 = Header2.Clone(),
            ScreenHeight = ScreenHeight,
            ScreenWidth = ScreenWidth,
            UseFullScreen = UseFullScreen,
            UseSimpleBrowser = UseSimpleBrowser
        };
        return clone;
    }
    /// <summary>
    /// Returns a copy with all five texts blank, keeping the size and mode flags, so the window can
    /// be shown without its content.
    /// </summary>
    public CSimpleBrowser GetPreviewClone()
    {
        CSimpleBrowser clone = this.Clone();
        clone.Body.Text = "";
        clone.Footer.Text = "";
        clone.Header1.Text = "";
        clone.Header2.Text = "";
        clone.CloseText = "";
        return clone;
    }

    /// <summary>
    /// Defaults to a 512 x 384 window with full screen and the browser turned off, two ready-made
    /// headers about pop-up blocking, and an empty body and footer.
    /// </summary>
    public CSimpleBrowser()
    {
        this.UseSimpleBrowser = false;
        this.UseFullScreen = false;
        this.ScreenWidth = 512;
        this.ScreenHeight = 384;
        this.Header1 = new CFormattedText() { Text = "Clicking on the 'Next' button below will create a new browser window." };
        this.Header2 = new CFormattedText() { Text = "If the new window does not appear, you might have pop-up blocking software installed on your computer.  Try holding down the 'CTRL' key while clicking 'Next'.  You might also try disabling your pop-up blocking software." };
        this.Body = new CFormattedText();
        this.Footer = new CFormattedText();
        this.CloseText = "Close Window";
    }

    /// <summary>
    /// Serialization constructor. It reads back the keys that GetObjectData writes.
    /// </summary>
    public CSimpleBrowser(SerializationInfo info, StreamingContext context)
    {
        this.Body = (CFormattedText)info.GetValue("Body", typeof(CFormattedText));
        this.CloseText = info.GetString("CloseText");
        this.Footer = (CFormattedText)info.GetValue("Footer", typeof(CFormattedText));
        this.Header1 = (CFormattedText)info.GetValue("Header1", typeof(CFormattedText));
        this.Header2 = (CFormattedText)info.GetValue("Header2", typeof(CFormattedText));
        this.ScreenHeight = info.GetInt32("ScreenHeight");
        this.ScreenWidth = info.GetInt32("ScreenWidth");
        this.UseFullScreen = info.GetBoolean("UseFullScreen");
        this.UseSimpleBrowser = info.GetBoolean("UseSimpleBrowser");

    }

}

/// <summary>
/// A skip rule on a question. Pre-skip or post-skip is set by SkipType, and the target is set by
/// SkipToType: a named question or a relative target such as the next question, the end of a block
/// or a loop. The skip runs always or only when Logic is true.
/// </summary>
[Serializable()]
public class CSkip : DataClipboardModel<CSkip>
{

    public bool AlwaysSkip { get; set; }
    public ESkipToType.Enum SkipToType { get; set; }
    public ESkipType.Enum SkipType { get; set; }
    public string Comment { get; set; }
    public string Logic { get; set; }
    /// <summary>
    /// Keeps the name of a Skip To question after that question is deleted, so that StudyVerify can
    /// say which question was once used.
    /// </summary>
    public string PreviousSkipTo { get; set; }
    public string SkipFrom { get; set; }
    public string SkipTo { get; set; }

    /// <summary>
    /// Study-file layout version. Version 1 stored a "next question" boolean where version 2 stores
    /// the SkipToType integer.
    /// </summary>
    private const int CurrentVersion = 2;

    /// <summary>
    /// Version of the clipboard XML format. SetElement ignores elements that carry any other value.
    /// </summary>
    private const string ClipboardXmlCurrentVersion = "1";
    public const string ClipboardXmlElementName = "skip";
    public override string ElementName => ClipboardXmlElementName;

    /// <summary>
    /// Serializes every field as a child element. Enums are written as their names and AlwaysSkip
    /// as "true" or "false", which is the form SetElement parses back.
    /// </summary>
    public override XElement GetElement()
    {
        return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
            new XElement("skipFrom", SkipFrom),
            new XElement("skipTo", SkipTo),
            new XElement("previousSkipTo", PreviousSkipTo),
            new XElement("alwaysSkip", AlwaysSkip),
            new XElement("skipToType", SkipToType),
            new XElement("logic", Logic),
            new XElement("comment", Comment),
            new XElement("skipType", SkipType)
        );
    }

    /// <summary>
    /// Applies the XML only when the element name is "skip" and the version attribute is "1".
    /// Otherwise the object is left unchanged.
    /// </summary>
    public override void SetElement(XElement xml)
    {
        if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
        {
            SkipFrom = xml.Element("skipFrom").Text();
            SkipTo = xml.Element("skipTo").Text();
            PreviousSkipTo = xml.Element("previousSkipTo").Text();
            // The explicit XElement-to-bool conversion parses the text written by GetElement, for
            // example "true".
            AlwaysSkip = (bool)xml.Element("alwaysSkip");

            // skipToType and skipType are optional. When either is absent, the current value (the
            // constructor default) is kept.
            var element = xml.Element("skipToType");
            if (element != null) SkipToType = (ESkipToType.Enum)Enum.Parse(typeof(ESkipToType.Enum), element.Value);

            Logic = xml.Element("logic").Text();
            Comment = xml.Element("comment").Text();

            element = xml.Element("skipType");
            if (element != null) SkipType = (ESkipType.Enum)Enum.Parse(typeof(ESkipType.Enum), element.Value);
        }
    }

    /// <summary>
    /// Builds a "Skip" object with a destination string and a logic expression.
    /// </summary>
    public IQstItem GetQstObject(CSymbolTables oSymbolTables)
    {
        CQstItemFactory oFactory = new CQstItemFactory();
        CQstObject oQstObj = new CQstObject();

        oQstObj.QstType = "Skip";

        string strQstDestination = "";
        // A named target uses the question name itself. The relative targets map to the codes "-1"
        // to "-4". A value not listed here leaves the destination empty.
        switch (this.SkipToType)
        {
            case ESkipToType.Enum.NAMED_QUESTION: { strQstDestination = this.SkipTo; break; }
            case ESkipToType.Enum.NEXT_QUESTION: { strQstDestination = "-1"; break; }
            case ESkipToType.Enum.END_OF_BLOCK: { strQstDestination = "-2"; break; }
            case ESkipToType.Enum.NEXT_LOOP_ITERATION: { strQstDestination = "-3"; break; }
            case ESkipToType.Enum.END_OF_LOOP: { strQstDestination = "-4"; break; }
        }

        oQstObj.AddItem("destination", oFactory.GetNewString(strQstDestination));

        // An unconditional skip is written as the always-true expression "1 == 1", so the output
        // always has a logic item.
        if (this.AlwaysSkip == true)
        {
            oQstObj.AddItem("logic", oFactory.GetNewString("1 == 1"));
        }
        else
        {

            // Otherwise the user's logic is processed by ScriptMethods.STP against the symbol
            // tables.
            string strQstLogic = ScriptMethods.STP(this.Logic, oSymbolTables);
            oQstObj.AddItem("logic", oFactory.GetNewString(strQstLogic));
        }
        return oQstObj;
    }

    /// <summary>
    /// Accepts layout versions 1 and 2; anything else throws with the line number. Unlike the
    /// current layout, version 1 goes through the ShouldConvert prompt first.
    /// </summary>
    public override void Load(CStudyFile oStudyFile)
    {
        int version = oStudyFile.Stream.ReadLineInt32();
        Action<CStudyFile> oAction = null;
        bool bCurrentVersion = true;
        if (version == 1)
        {
            oAction = ReadStudyFileVersion1;
        }
        else if (version == 2)
        {
            oAction = ReadStudyFileCurrentVersion;
            bCurrentVersion = false;
        }
        else
        {
            throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
        }

        if (bCurrentVersion && oStudyFile.ShouldConvert() == false)
        {
            //this operation was cancelled
            throw new StudyConversionCancelException("The study load has been canceled.");
        }

        oAction(oStudyFile);
    }

    /// <summary>
    /// The field order here must match ReadStudyFileCurrentVersion. Logic is written as a text
    /// block because it may span several lines, and both enums are stored as integers.
    /// </summary>
    public override void Save(CStudyFile oStudyFile)
    {
        oStudyFile.Stream.WriteLine(CurrentVersion);
        oStudyFile.Stream.WriteLine(this.AlwaysSkip);
        oStudyFile.Stream.WriteLine((int)this.SkipToType);
        oStudyFile.Stream.WriteLine((int)this.SkipType);
        oStudyFile.Stream.WriteLine(this.Comment);
        oStudyFile.Stream.WriteTextBlock(this.Logic);
        oStudyFile.Stream.WriteLine(this.SkipFrom);
        oStudyFile.Stream.WriteLine(this.SkipTo);
        oStudyFile.Stream.WriteLine(this.PreviousSkipTo);
    }

    /// <summary>
    /// Reads the version-2 layout in the order Save writes it.
    /// </summary>
    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
        this.AlwaysSkip = oStudyFile.Stream.ReadLineBoolean();
        this.SkipToType = (ESkipToType.Enum)oStudyFile.Stream.ReadLineInt32();
        this.SkipType = (ESkipType.Enum)oStudyFile.Stream.ReadLineInt32();
        this.Comment = oStudyFile.Stream.ReadLine();
        this.Logic = oStudyFile.Stream.ReadTextBlock();
        this.SkipFrom = oStudyFile.Stream.ReadLine();
        this.SkipTo = oStudyFile.Stream.ReadLine();
        this.PreviousSkipTo = oStudyFile.Stream.ReadLine();
    }

    /// <summary>
    /// Version 1 differs only in its second line, a boolean. For example, true becomes
    /// NEXT_QUESTION and false becomes NAMED_QUESTION; the rest matches version 2.
    /// </summary>
    private void ReadStudyFileVersion1(CStudyFile oStudyFile)
    {
        this.AlwaysSkip = oStudyFile.Stream.ReadLineBoolean();
        bool isNextQuestion = oStudyFile.Stream.ReadLineBoolean();
        this.SkipToType = isNextQuestion ? ESkipToType.Enum.NEXT_QUESTION : ESkipToType.Enum.NAMED_QUESTION;
        this.SkipType = (ESkipType.Enum)oStudyFile.Stream.ReadLineInt32();
        this.Comment = oStudyFile.Stream.ReadLine();
        this.Logic = oStudyFile.Stream.ReadTextBlock();
        this.SkipFrom = oStudyFile.Stream.ReadLine();
        this.SkipTo = oStudyFile.Stream.ReadLine();
        this.PreviousSkipTo = oStudyFile.Stream.ReadLine();
    }

    /// <summary>
    /// Prints one line such as: Skip from Q1 to Q5 if Q1 == 2 'comment. Empty names or logic are
    /// printed as "Undefined" error text.
    /// </summary>
    public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
    {
        oFile.Label2(ESkipType.EnumToString(this.SkipType));
        oFile.WriteText("Skip from ");
        if (this.SkipFrom != "")
        {
            oFile.WriteText(this.SkipFrom);
        }
        else
        {
            oFile.ErrorText("Undefined");
        }

        oFile.WriteText(" to ");

        // A relative target prints its enum description in upper case. A named target prints the
        // question name.
        if (this.SkipToType != ESkipToType.Enum.NAMED_QUESTION)
        {
            oFile.WriteText(ESkipToType.EnumToString(this.SkipToType).ToUpper());
        }
        else
        {
            if (this.SkipTo != "")
            {
                oFile.WriteText(this.SkipTo);
            }
            else
            {
                oFile.ErrorText("Undefined");
            }
        }

        if (this.AlwaysSkip == true)
        {
            oFile.WriteText(" ALWAYS SKIP");
        }
        else
        {
            oFile.WriteText(" if ");
            if (this.Logic != "")
            {
                // Trailing whitespace, such as the line breaks of a text block, is trimmed before
                // the logic is printed as script.
                oFile.BRASATECScript(this.Logic.TrimEnd());
            }
            else
            {
                oFile.ErrorText("Undefined");
            }
        }

        if (this.Comment != "")
        {
            oFile.WriteText(" '" + this.Comment);
        }

        oFile.WriteLine("");
    }

    /// <summary>
    /// Adds errors and warnings for this skip. The checks follow the target type: page rules, the
    /// target's existence and type, exercises, randomizations and blocks for a named question, and
    /// block or loop membership for relative targets. The condition is checked last unless
    /// AlwaysSkip is set.
    /// </summary>
    public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, int lQuestionIdx, int lPage, CVerifyResultCollection oResults, string strPrefix)
    {
        //To be sure that any pre/post skips are ordered properly, just order the random sequence collection before doing any skip checks
        oStudy.QuestionManager.OrderRandomSequences();

        // These counts are filled in by VerifyBooleanLogic, but nothing reads them after that.
        int alQuestionsUsed = 0;
        int alVariablesUsed = 0;

        //get the prefix
        if (this.Comment != "")
        {
            strPrefix = strPrefix + "Skip Logic with comment \"" + this.Comment + "\" - "; ;
        }
        else
        {
            strPrefix += "Skip Logic - ";
        }

        // A pre-skip on page 1 is an error whatever the target is.
        if (this.SkipType == ESkipType.Enum.PRE_SKIP && lPage == 1)
        {
            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Pre-skips are not allowed on the first page." });
        }

        // Only a post-skip is barred from the Next Question target; a pre-skip to the next
        // question passes this check.
        if (this.SkipType == ESkipType.Enum.POST_SKIP && this.SkipToType == ESkipToType.Enum.NEXT_QUESTION)
        {
            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "A post-skip may not skip to \"Next Question\"" });
        }

        if (this.SkipToType == ESkipToType.Enum.NAMED_QUESTION)
        {
            // A blank target and an unknown name get the same message. When PreviousSkipTo is set,
            // the message adds the name that was once used.
            if (this.SkipTo == "")
            {
                CVerifyResult oResult = new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR };
                string strError = String.Format("The \"{0}\" question is invalid.", "Skip to");
                if (this.PreviousSkipTo != "")
                {
                    strError += "  " + String.Format("At one time a question named '{0}' was being used.", this.PreviousSkipTo);
                }

                oResult.ErrorMessage = strPrefix + strError;
                oResults.Add(oResult);
            }
            else
            {
                int iSkipToIdx = oStudy.QuestionManager.GetQuestionIndex(this.SkipTo);

                if (iSkipToIdx == -1) //the question doesn't exist
                {
                    CVerifyResult oResult = new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR };
                    string strError = String.Format("The \"{0}\" question is invalid.", "Skip to");
                    if (this.PreviousSkipTo != "")
                    {
                        strError += "  " + String.Format("At one time a question named '{0}' was being used.", this.PreviousSkipTo);
                    }

                    oResult.ErrorMessage = strPrefix + strError;
                    oResults.Add(oResult);
                }
                else //the question does exist so verify that it's valid
                {
                    int lSkipToPage = oStudy.QuestionManager.GetPageNum(iSkipToIdx);

                    //disallow skips to the first page
                    if (lSkipToPage == 1)
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question on the first page is not allowed." });
                    }

                    //Pre-skips are not allowed to skip to themselves or to a question above them on the same page.
                    if (this.SkipType == ESkipType.Enum.PRE_SKIP && iSkipToIdx <= lQuestionIdx && lPage == lSkipToPage)
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "A pre-skip is not allowed to skip to itself or a question above it on the same page." });
                    }

                    //Warn when a pre-skip from the middle of a page goes to a different page.
                    if (this.SkipType == ESkipType.Enum.PRE_SKIP && oStudy.QuestionManager.IsFirstQuestionOnPage(lQuestionIdx) == false && lSkipToPage != lPage)
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_WARNING, ErrorMessage = strPrefix + string.Format("This pre-skips to a question on a different page.  The entire page containing question '{0}' will not be shown if this skip is executed.", oStudy.QuestionManager[lQuestionIdx].Name) });
                    }

                    EQuestionType.Enum enumSkipToQuestionType = oStudy.QuestionManager[iSkipToIdx].QuestionType;
                    bool bValidSkipTarget = GlobalMethods.IsValidSkipToQuestionType(enumSkipToQuestionType);
                    if (bValidSkipTarget == false)
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + string.Format("{0} questions may not be skipped to directly.", EQuestionType.EnumToString(enumSkipToQuestionType)) });
                    }

                    //get the exercise prefixes
                    string strPrefix2;
                    //check in the ACAManager
                    for (int i = 0; i < oStudy.ACAManager.Count; i++)
                    {
                        strPrefix2 = oStudy.ACAManager[i].Name + "_";

                        if (SkipsIntoExercise(oStudy, strPrefix2, lQuestionIdx, iSkipToIdx) == true)
                        {
                            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping into an ACA exercise is not allowed.  The ACA exercise may only be skipped out of or skipped as a whole." });
                        }
                    }

                    //check in the ACBCManager
                    for (int i = 0; i < oStudy.AcbcManager.Count; i++)
                    {
                        strPrefix2 = oStudy.AcbcManager.GetExercise(i).Name + "_";

                        if (SkipsIntoExercise(oStudy, strPrefix2, lQuestionIdx, iSkipToIdx) == true)
                        {
                            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping into an ACBC exercise is not allowed.  The ACBC exercise may only be skipped out of or skipped as a whole." });
                        }
                    }

                    //check for question randomization
                    if (oStudy.QuestionManager.IsQuestionInvolvedInQuestionRandomizationExceptFirstByIdx(iSkipToIdx) == true)
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question within a question randomization is not allowed.  Skipping to the first question of a question randomization is allowed, and the first randomized question will be shown." });
                    }

                    //don't allow pre/post-skips within a page randomization
                    if (oStudy.QuestionManager.AreQuestionsInvolvedInSamePageRandomizationByIdx(lQuestionIdx, iSkipToIdx))
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question that is involved in the same page randomization as the question being skipped from is not allowed." });
                    }
                    else if (oStudy.QuestionManager.IsQuestionInvolvedInPageRandomizationExceptFirstByIdx(iSkipToIdx))
                    {
                        oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question within a page randomization is not allowed.  Skipping to the first question on the first page of a page randomization is allowed, and the first randomized page will be shown." });
                    }

                    // Skips from a question within a randomized block set
                    var intCurrentBlockSetIdx = oStudy.QuestionManager.FindBlockSetForQuestionIdx(lQuestionIdx);
                    if (intCurrentBlockSetIdx != -1)
                    {
                        // The block pages are converted to page ranges. The set's range is taken
                        // from the first entry's element 0 and the last entry's element 1. For
                        // example, entries {4,5} and {6,8} give pages 4 to 8, so a skip to page 7
                        // in another block is an error.
                        var skipBlockArrays = oStudy.QuestionManager.RandomSequenceArrayToPageNums(oStudy.QuestionManager.RandomBlocks[intCurrentBlockSetIdx].Blocks, true);
                        int pageRangeStart = skipBlockArrays[0][0];
                        int pageRangeEnd = skipBlockArrays[skipBlockArrays.Count - 1][1];
                        var skipToPageNum = oStudy.QuestionManager.GetPageNum(iSkipToIdx);
                        // The skip-to page must not lie within the block set's page range unless both questions are in the same block
                        if (pageRangeStart <= skipToPageNum && skipToPageNum <= pageRangeEnd && !oStudy.QuestionManager.AreQuestionsInSameRandomBlock(lQuestionIdx, iSkipToIdx))
                        {
                            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question that is not in the same randomized block as the question being skipped from is not allowed. Change the Skip To question to a question contained in the same block or outside the set range." });
                        }
                    }
                    else
                    {
                        // Verify you can only skip to the first question of the first block a randomized block set
                        if (oStudy.QuestionManager.FindBlockSetForQuestionIdx(iSkipToIdx) != -1 && !oStudy.QuestionManager.IsFirstQuestionOfFirstBlockInRandomBlockSet(iSkipToIdx))
                        {
                            oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + "Skipping to a question that is involved in a randomized block requires the \"Skip To\" question be the first question of the first block of the Randomized Block Set." });
                        }

                    }
                }
            }
        }
        else if (this.SkipToType == ESkipToType.Enum.END_OF_BLOCK)
        {
            //If the skip is to the end of a block, make sure that this question is part of a block (otherwise this is an error)
            int lSetIdx = oStudy.QuestionManager.FindBlockSetForQuestionIdx(lQuestionIdx);
            if (lSetIdx == -1)
            {
                oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR, strPrefix + "Skipping to \"End of Block\" requires that the question is part of a randomized block.")); // nonlocalized
            }
        }

        else if (this.SkipToType == ESkipToType.Enum.NEXT_LOOP_ITERATION || this.SkipToType == ESkipToType.Enum.END_OF_LOOP)
        {
            //If the skip is to the end of the loop, or end of loop iteration, make sure that this question is part of a loop (otherwise this is an error)
            if (!oStudy.QuestionManager.IsQuestionInvolvedInLoopByIdx(lQuestionIdx))
            {
                oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR, strPrefix + String.Format("Skipping to \"{0}\" requires that the question is part of a loop.", ESkipToType.EnumToString(this.SkipToType)))); // nonlocalized
            }
        }

        // The condition is checked only when it is used. VerifyBooleanLogic returns an empty error
        // string when the logic is valid.
        if (this.AlwaysSkip == false)
        {
            string strError = "";
            ScriptMethods.VerifyBooleanLogic(this.Logic, oSymbolTables, ref strError, ref alQuestionsUsed, ref alVariablesUsed);
            if (strError != "")
            {
                oResults.Add(new CVerifyResult() { ErrorLevel = CVerifyResult.ERRORLEVEL_ERROR, ErrorMessage = strPrefix + strError });
            }
        }
    }

    /// <summary>
    /// Returns true when the target lies inside an exercise whose questions share the prefix. It
    /// does not count a skip that passes over the whole exercise or leaves it. Neighbouring or
    /// equal indices never count.
    /// </summary>
    private static bool SkipsIntoExercise(CStudy oStudy, string strExercisePrefix, int lSkipFromIdx, int lSkipToIdx)
    {
        bool bError = false;
        // Forward skip. Example: from 3 to 7 with exercise questions 5 to 9. The prefix lies
        // between, and the last index 9 > 7, so it counts. If the exercise ends at 6, the whole
        // exercise is skipped and it does not count.
        if (lSkipFromIdx + 1 < lSkipToIdx)
        {
            if (oStudy.QuestionManager.HasPrefixBetween(strExercisePrefix, lSkipFromIdx, lSkipToIdx) == true)
            {
                if (oStudy.QuestionManager.GetLastIdxOfPrefix(strExercisePrefix) > lSkipToIdx)
                {
                    bError = true;
                }
            }
        }
        else if (lSkipToIdx + 1 < lSkipFromIdx)
        {
            if (oStudy.QuestionManager.HasPrefixBetween(strExercisePrefix, lSkipToIdx, lSkipFromIdx) == true)
            {
                if (oStudy.QuestionManager.GetFirstIdxOfPrefix(strExercisePrefix) < lSkipToIdx)
                {
                    bError = true;
                }
            }
        }
        return bError;
    }



    /// <summary>
    /// All fields are strings or value types, so copying them gives a separate copy.
    /// </summary>
    public override CSkip Clone()
    {
        CSkip clone = new CSkip
        {
            SkipFrom = SkipFrom,
            SkipTo = SkipTo,
            PreviousSkipTo = PreviousSkipTo,
            SkipToType = SkipToType,
            AlwaysSkip = AlwaysSkip,
            Logic = Logic,
            Comment = Comment,
            SkipType = SkipType
        };
        return clone;
    }

    /// <summary>
    /// Handles question-change events. RENAME_QUESTION expects the old and new names in the first
    /// two arguments, and DELETE_QUESTIONS expects an ArrayList. Other messages are ignored.
    /// </summary>
    public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
    {
        switch (enumMsg)
        {
            case EEventMessage.Enum.RENAME_QUESTION: { HandleRenameQuestion(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1])); break; }
            case EEventMessage.Enum.DELETE_QUESTIONS: { HandleDeleteQuestions((System.Collections.ArrayList)varArgs[0]); break; }
        }
    }


    /// <summary>
    /// Strings start empty rather than null, because PrintToFile and StudyVerify compare them with
    /// "". The default is a conditional post-skip to a named question.
    /// </summary>
    public CSkip()
    {
        this.SkipFrom = "";
        this.SkipTo = "";
        this.PreviousSkipTo = "";
        this.AlwaysSkip = false;
        this.SkipToType = ESkipToType.Enum.NAMED_QUESTION;
        this.Logic = "";
        this.Comment = "";
        this.SkipType = ESkipType.Enum.POST_SKIP;
    }

    /// <summary>
    /// Serialization constructor. It reads back the keys that GetObjectData writes, with the enums
    /// read as typed values.
    /// </summary>
    public CSkip(SerializationInfo info, StreamingContext context)
    {
        this.SkipFrom = info.GetString("SkipFrom");
        this.SkipTo = info.GetString("SkipTo");
        this.PreviousSkipTo = info.GetString("PreviousSkipTo");
        this.AlwaysSkip = info.GetBoolean("AlwaysSkip");
        this.SkipToType = (ESkipToType.Enum)info.GetValue("SkipToType", typeof(ESkipToType.Enum));
        this.Logic = info.GetString("Logic");
        this.Comment = info.GetString("Comment");
        this.SkipType = (ESkipType.Enum)info.GetValue("SkipType", typeof(ESkipType.Enum));
    }


    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("SkipFrom", this.SkipFrom);
        info.AddValue("SkipTo", this.SkipTo);
        info.AddValue("PreviousSkipTo", this.PreviousSkipTo);
        info.AddValue("AlwaysSkip", this.AlwaysSkip);
        info.AddValue("SkipToType", this.SkipToType);
        info.AddValue("Logic", this.Logic);
        info.AddValue("Comment", this.Comment);
        info.AddValue("SkipType", this.SkipType);
    }

    /// <summary>
    /// The list holds pairs, and only the second item of each pair (a name) is read. A matching
    /// SkipFrom is cleared. A matching SkipTo is kept in PreviousSkipTo before it is cleared, so
    /// verification can name it later. Names are compared exactly, including case.
    /// </summary>
    private void HandleDeleteQuestions(System.Collections.ArrayList colQuestTypeName)
    {
        for (int i = 0; i < colQuestTypeName.Count; i += 2)
        {
            string strName = Convert.ToString(colQuestTypeName[i + 1]);
            if (strName == this.SkipFrom)
            {
                this.SkipFrom = "";
            }

            if (strName == this.SkipTo)
            {
                this.PreviousSkipTo = this.SkipTo;
                this.SkipTo = "";
            }
        }
    }

    /// <summary>
    /// Matches names ignoring case, so a rename from "q1" also updates a SkipTo of "Q1".
    /// PreviousSkipTo is not changed.
    /// </summary>
    private void HandleRenameQuestion(string strOldQuestionName, string strNewQuestionName)
    {
        if (String.Compare(strOldQuestionName, this.SkipFrom, System.StringComparison.OrdinalIgnoreCase) == 0)
        {
            this.SkipFrom = strNewQuestionName;
        }
        if (String.Compare(strOldQuestionName, this.SkipTo, System.StringComparison.OrdinalIgnoreCase) == 0)
        {
            this.SkipTo = strNewQuestionName;
        }
    }

}
