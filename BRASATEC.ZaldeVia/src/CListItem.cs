/*
 * Models one item of a list: its text, an optional label, an exclusive flag, and settings for a
 * free-text respondent-specify field (length limits, size, error text). Property setters set
 * IsModified only when a value really changes, and Load, Save and Clone clear it. The same fields
 * move through three formats: clipboard XML keyed by element name, a study file with one field per
 * line after a leading version number, and binary serialization keyed by field name. GetQstObject
 * turns the fields into a CQstObject, passing text and error text through script substitution, and
 * StudyVerify checks the scripts in those two strings.
 */
using System;
using System.Text;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Item within a list
	/// </summary>
	[Serializable]
	public class CListItem : DataClipboardModel<CListItem>, IExtenderItem
	{
		// When we added the label and enumerated the xml file we
		// knew that we needed to convert the old study
		// file to the current version so leave currentversion as 3
		private const int CurrentVersion = 3;

		#region Public Properties
		private bool m_bExclusive; // the item to be exclusive (not comptible with others)
		private bool m_bRespondentSpecify;
		private bool m_bRespondentSpecifyMultiLine;
		private bool m_bRespondentSpecifyRequired;
		/// <summary>
		/// Character limits for the specify text. The constructor starts them at max 100 and min 1,
		/// and GetQstObject sends the stored min only when RespondentSpecifyRequired is true,
		/// otherwise 0.
		/// </summary>
		private int m_lRespondentSpecifyMaxChars;
		private int m_lRespondentSpecifyMinChars;
		/// <summary>
		/// Height and width are kept as free text, not numbers. An empty string means GetQstObject
		/// leaves the matching entry out.
		/// </summary>
		private string m_strRespondentSpecifyHeight = "";
		private string m_strRespondentSpecifyWidth = "";
		private string m_strErrorString = "";
		private string m_strText = "";
		/// <summary>
		/// An empty label makes the Label property fall back to a label derived from the text.
		/// </summary>
		private string m_strLabel = "";
        #endregion Public Properties

        /// <summary>
        /// Version of the clipboard XML layout, separate from CurrentVersion of the study file;
        /// SetElement accepts only elements carrying exactly this value.
        /// </summary>
        const string ClipboardXmlCurrentVersion = "1";
        
        public const string ClipboardXmlElementName = "listItem";
        public override string ElementName { get { return ClipboardXmlElementName; } }
        

        public override XElement GetElement()
        {
            // Each field becomes a child element named after it, with booleans and ints written as
            // their XML text, so SetElement can find them by name regardless of order.
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("text", m_strText),
                new XElement("label", m_strLabel),
                new XElement("respondentSpecify", m_bRespondentSpecify),
                new XElement("respondentSpecifyRequired", m_bRespondentSpecifyRequired),
                new XElement("respondentSpecifyMinChars", m_lRespondentSpecifyMinChars),
                new XElement("respondentSpecifyMaxChars", m_lRespondentSpecifyMaxChars),
                new XElement("respondentSpecifyMultiLine", m_bRespondentSpecifyMultiLine),
                new XElement("respondentSpecifyWidth", m_strRespondentSpecifyWidth),
                new XElement("respondentSpecifyHeight", m_strRespondentSpecifyHeight),
                new XElement("exclusive", m_bExclusive),
                new XElement("errorString", m_strErrorString)
                );
        }
        public override void SetElement(XElement xml)
        {
            // When the element name or version differs, the item is left untouched and nothing
            // reports it. A missing version attribute makes the Value access throw.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                m_strText = XElementHelper.Text(xml.Element("text"));
                m_strLabel = XElementHelper.Text(xml.Element("label"));
                // The explicit XElement casts throw when the element is absent or its text does
                // not parse. Fields assigned before that point keep their new values. SetElement
                // does not change IsModified.
                m_bRespondentSpecify = (bool)xml.Element("respondentSpecify");
                m_bRespondentSpecifyRequired = (bool)xml.Element("respondentSpecifyRequired");
                m_lRespondentSpecifyMinChars = (int)xml.Element("respondentSpecifyMinChars");
                m_lRespondentSpecifyMaxChars = (int)xml.Element("respondentSpecifyMaxChars");
                m_bRespondentSpecifyMultiLine = (bool)xml.Element("respondentSpecifyMultiLine");
                m_strRespondentSpecifyWidth = XElementHelper.Text(xml.Element("respondentSpecifyWidth"));
                m_strRespondentSpecifyHeight = XElementHelper.Text(xml.Element("respondentSpecifyHeight"));
                m_bExclusive = (bool)xml.Element("exclusive");
                m_strErrorString = XElementHelper.Text(xml.Element("errorString"));
            }
        }
        #region Properties
        public string ErrorString
        {
            get { return m_strErrorString; }
            set
            {
                // Every setter below follows this pattern: the field is written and IsModified
                // raised only when the new value differs. Assigning the same value again,
                // including an equal string, leaves the flag as it was.
                if (value != m_strErrorString)
                {
                    IsModified = true;
                    m_strErrorString = value;
                }
            }
        }
        public bool Exclusive
        {
            get { return m_bExclusive; }
            set
            {
                if (value != m_bExclusive)
                {
                    IsModified = true;
                    m_bExclusive = value;
                }
            }
        }

        /// <summary>
        /// This should be true when there are changes on this item that have not been
        /// saved to the database.
        /// </summary>
        public bool IsModified { get; private set; }

        public bool RespondentSpecify
        {
            get { return m_bRespondentSpecify; }
            set
            {
                if (value != m_bRespondentSpecify)
                {
                    IsModified = true;
                    m_bRespondentSpecify = value;
                }
            }
        }
        public string RespondentSpecifyHeight
        {
            get { return m_strRespondentSpecifyHeight; }
            set
            {
                if (value != m_strRespondentSpecifyHeight)
                {
                    IsModified = true;
                    m_strRespondentSpecifyHeight = value;
                }
            }
        }
        public int RespondentSpecifyMaxChars
        {
            get { return m_lRespondentSpecifyMaxChars; }
            set
            {
                if (value != m_lRespondentSpecifyMaxChars)
                {
                    IsModified = true;
                    m_lRespondentSpecifyMaxChars = value;
                }
            }
        }
        public int RespondentSpecifyMinChars
        {
            get { return m_lRespondentSpecifyMinChars; }
            set
            {
                if (value != m_lRespondentSpecifyMinChars)
                {
                    IsModified = true;
                    m_lRespondentSpecifyMinChars = value;
                }
            }
        }
        public bool RespondentSpecifyMultiLine
        {
            get { return m_bRespondentSpecifyMultiLine; }
            set
            {
                if (value != m_bRespondentSpecifyMultiLine)
                {
                    IsModified = true;
                    m_bRespondentSpecifyMultiLine = value;
                }
            }
        }
        public bool RespondentSpecifyRequired
        {
            get { return m_bRespondentSpecifyRequired; }
            set
            {
                if (value != m_bRespondentSpecifyRequired)
                {
                    IsModified = true;
                    m_bRespondentSpecifyRequired = value;
                }
            }
        }
        public string RespondentSpecifyWidth
        {
            get { return m_strRespondentSpecifyWidth; }
            set
            {
                if (value != m_strRespondentSpecifyWidth)
                {
                    IsModified = true;
                    m_strRespondentSpecifyWidth = value;
                }
            }
        }
        public string Text
        {
            get { return m_strText; }
            set
            {
                if (value != m_strText)
                {
                    IsModified = true;
                    m_strText = value;
                }
            }
        }

        public string Label
        {
            // Returns the stored label, or one computed from the text when the stored label is
            // empty. For example, with LiteralLabel "" the result comes from
            // GetLabelFromText(Text), so it follows later text edits.
            get { return m_strLabel == "" ? GlobalMethods.GetLabelFromText(m_strText) : m_strLabel; }
        }

        /// <summary>
        /// The raw stored label, possibly empty. Save, the clipboard XML, Clone and the admin_label
        /// entry use this value rather than the derived Label.
        /// </summary>
        public string LiteralLabel
        {
            get { return m_strLabel;  }
            set 
            { 
                if (value != m_strLabel) 
                {
                    IsModified = true;
                    m_strLabel = value; 
                }
            }
        }

        #endregion
        #region Methods

        /// <summary>
        /// Creates a qstitem object from the list item data.
        /// </summary>
        /// <param name="oSymbolTables">for substitution</param>
        /// <returns>qstitem object</returns>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            // Builds the item as a CQstObject. For example, RespondentSpecify true, Required
            // false, MaxChars 100, MultiLine false and an empty width give an "other" entry
            // holding only min 0 and max 100.
            CQstItemFactory oFactory = new CQstItemFactory();
            CQstObject oList = new CQstObject();
            // Only the text is passed through ESTEP with the symbol tables; the admin label below
            // is sent as stored.
            oList.AddItem("text", oFactory.GetNewString(ScriptMethods.ESTEP(this.Text, oSymbolTables)));
            if (this.LiteralLabel != "")
            {
                oList.AddItem("admin_label", oFactory.GetNewString(this.LiteralLabel));
            }
            // Handle other field
            if (this.RespondentSpecify)
            {
                CQstObject oOther = new CQstObject();
                // Handle Text field requirement
                if (this.RespondentSpecifyRequired)
                {
                    // A required specify field takes its minimum from RespondentSpecifyMinChars, 1
                    // by default.
                    oOther.AddItem("min", oFactory.GetNewLong(this.RespondentSpecifyMinChars));
                }
                else
                {
                    // An optional specify field always sends min 0, whatever MinChars holds.
                    oOther.AddItem("min", oFactory.GetNewLong(0));
                }
                oOther.AddItem("max", oFactory.GetNewLong(this.RespondentSpecifyMaxChars));
                // Handle Width
                if (this.RespondentSpecifyWidth != "")
                {
                    oOther.AddItem("width", oFactory.GetNewString(this.RespondentSpecifyWidth));
                }
                // Handle MultiLine
                if (this.RespondentSpecifyMultiLine)
                {
                    oOther.AddItem("multiline", oFactory.GetNewLong(1));
                    // Handle Height
                    if (this.RespondentSpecifyHeight != "")
                    {
                        oOther.AddItem("height", oFactory.GetNewString(this.RespondentSpecifyHeight));
                    }
                }

                // Handle Error Text
                if (this.ErrorString.Trim() != "")
                {
                    oOther.AddItem("errtxt", oFactory.GetNewString(ScriptMethods.ESTEP(this.ErrorString, oSymbolTables)));
                }
                oList.AddItem("other", oOther);
            }

            // handle exclusive attribute
            if (this.Exclusive)
            {
                oList.AddItem("none_above", oFactory.GetNewLong(1));
            }
            return oList;

        }


        /// <summary>
        /// Load the list item from the study file.
        /// </summary>
        /// <param name="oStudyFile">study file</param>
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the item's block is its version number, and it selects which
            // reader parses the lines that follow.
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readDelegate;
            bool possibleForConversion = true;

            switch (version)
            {
                case CurrentVersion:
                    readDelegate = ReadStudyFileCurrentVersion;
                    possibleForConversion = false;
                    break;
                case 2:
                    readDelegate = ReadStudyFileVersion2;
                    break;
                case 1:
                    readDelegate = ReadStudyFileVersion1;
                    break;
                default:
                    // An unknown version stops loading with the stream's current line number in
                    // the message.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions need the user's consent. Declining throws before any field is read,
            // so the item keeps its previous values.
            if (possibleForConversion)
            {
                // let the user decide
                if (false == oStudyFile.ShouldConvert())
                {
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }

            // IsModified is cleared even after a conversion, so converted data is not flagged as
            // changed. The next Save writes it in the current layout.
            readDelegate(oStudyFile);
            IsModified = false;
        }

        /// <summary>
        /// Save the list item to the study file.
        /// </summary>
        /// <param name="oStudyFile">study file</param>
        public override void Save(CStudyFile oStudyFile)
        {
            // The order here must match ReadStudyFileCurrentVersion field for field. Text goes out
            // as a text block, so it may span lines, and each other field takes one line.
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteTextBlock(m_strText);
            oStudyFile.Stream.WriteLine(m_strLabel);
            oStudyFile.Stream.WriteLine(m_bRespondentSpecify);
            oStudyFile.Stream.WriteLine(m_bRespondentSpecifyRequired);
            oStudyFile.Stream.WriteLine(m_lRespondentSpecifyMinChars);
            oStudyFile.Stream.WriteLine(m_lRespondentSpecifyMaxChars);
            oStudyFile.Stream.WriteLine(m_bRespondentSpecifyMultiLine);
            oStudyFile.Stream.WriteLine(m_strRespondentSpecifyWidth);
            oStudyFile.Stream.WriteLine(m_strRespondentSpecifyHeight);
            oStudyFile.Stream.WriteLine(m_bExclusive);
            oStudyFile.Stream.WriteLine(m_strErrorString);
            IsModified = false;
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            m_strText = oStudyFile.Stream.ReadTextBlock();
            m_strLabel = oStudyFile.Stream.ReadLine();
            m_bRespondentSpecify = oStudyFile.Stream.ReadLineBoolean();
            m_bRespondentSpecifyRequired = oStudyFile.Stream.ReadLineBoolean();
            m_lRespondentSpecifyMinChars = oStudyFile.Stream.ReadLineInt32();
            m_lRespondentSpecifyMaxChars = oStudyFile.Stream.ReadLineInt32();
            m_bRespondentSpecifyMultiLine = oStudyFile.Stream.ReadLineBoolean();
            m_strRespondentSpecifyWidth = oStudyFile.Stream.ReadLine();
            m_strRespondentSpecifyHeight = oStudyFile.Stream.ReadLine();
            m_bExclusive = oStudyFile.Stream.ReadLineBoolean();
            m_strErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// The version 2 layout has no label line, so m_strLabel is not assigned here. On a fresh
        /// item it stays "", and Label falls back to the derived one.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            m_strText = oStudyFile.Stream.ReadTextBlock();
            m_bRespondentSpecify = oStudyFile.Stream.ReadLineBoolean();
            m_bRespondentSpecifyRequired = oStudyFile.Stream.ReadLineBoolean();
            m_lRespondentSpecifyMinChars = oStudyFile.Stream.ReadLineInt32();
            m_lRespondentSpecifyMaxChars = oStudyFile.Stream.ReadLineInt32();
            m_bRespondentSpecifyMultiLine = oStudyFile.Stream.ReadLineBoolean();
            m_strRespondentSpecifyWidth = oStudyFile.Stream.ReadLine();
            m_strRespondentSpecifyHeight = oStudyFile.Stream.ReadLine();
            m_bExclusive = oStudyFile.Stream.ReadLineBoolean();
            m_strErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// Version 1 also lacks the multiline, width and height lines. Those fields keep their
        /// prior values, which are false and "" on a fresh item.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            m_strText = oStudyFile.Stream.ReadTextBlock();
            m_bRespondentSpecify = oStudyFile.Stream.ReadLineBoolean();
            m_bRespondentSpecifyRequired = oStudyFile.Stream.ReadLineBoolean();
            m_lRespondentSpecifyMinChars = oStudyFile.Stream.ReadLineInt32();
            m_lRespondentSpecifyMaxChars = oStudyFile.Stream.ReadLineInt32();
            m_bExclusive = oStudyFile.Stream.ReadLineBoolean();
            m_strErrorString = oStudyFile.Stream.ReadLine();
        }

        /// <summary>
        /// When the specify field is on, the error text is cleared by writing the field directly,
        /// so IsModified is not raised.
        /// </summary>
        public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
        {
            if (m_bRespondentSpecify)
            {
                m_strErrorString = "";
            }
        }

        /// <summary>
        /// The item text is always checked. The error text is checked only when the specify field
        /// is on, and its results get the extra "Error Text - " prefix so they can be told apart.
        /// </summary>
        public void StudyVerify(
            CStudy oStudy,
            CSymbolTables oSymbolTables,
            CVerifyResultCollection oResults,
            string strPrefix)
        {
            ScriptMethods.VerifyScriptInText(this.m_strText, oSymbolTables, oResults, strPrefix);
            if (m_bRespondentSpecify)
            {
                ScriptMethods.VerifyScriptInText(m_strErrorString, oSymbolTables, oResults, strPrefix + "Error Text - ");
            }
        }

        /// <summary>
        /// Copies go through the public setters onto a fresh item. Any value that differs from a
        /// constructor default raises IsModified, so the flag is cleared at the end.
        /// </summary>
        public override CListItem Clone()
        {
            CListItem oNewItem = new CListItem();
            oNewItem.ErrorString = this.m_strErrorString;
            oNewItem.Exclusive = this.m_bExclusive;
            oNewItem.RespondentSpecify = this.m_bRespondentSpecify;
            oNewItem.RespondentSpecifyMaxChars = this.m_lRespondentSpecifyMaxChars;
            oNewItem.RespondentSpecifyMinChars = this.m_lRespondentSpecifyMinChars;
            oNewItem.RespondentSpecifyRequired = this.m_bRespondentSpecifyRequired;
            oNewItem.RespondentSpecifyMultiLine = this.m_bRespondentSpecifyMultiLine;
            oNewItem.RespondentSpecifyWidth = this.m_strRespondentSpecifyWidth;
            oNewItem.RespondentSpecifyHeight = this.m_strRespondentSpecifyHeight;
            oNewItem.Text = this.m_strText;
            // The raw label is copied, not Label, so a derived label is not frozen into the clone.
            oNewItem.LiteralLabel = this.m_strLabel;
            oNewItem.ResetIsModified();
            return oNewItem;
        }

        public void ResetIsModified()
        {
            IsModified = false;
        }

        /// <summary>
        /// Creates a new, empty list item.
        /// </summary>
        public CListItem()
        {
            // Defaults for a new item: not exclusive, specify field off but required when turned
            // on, 1 to 100 characters, and all strings empty rather than null.
            m_bExclusive = false;
            IsModified = false;
            m_bRespondentSpecify = false;
            m_bRespondentSpecifyMultiLine = false;
            m_bRespondentSpecifyRequired = true;
            m_lRespondentSpecifyMaxChars = 100;
            m_lRespondentSpecifyMinChars = 1;
            m_strErrorString = "";
            m_strRespondentSpecifyHeight = "";
            m_strRespondentSpecifyWidth = "";
            m_strText = "";
            m_strLabel = "";
        }

        /// <summary>
        /// Constructor used by the serializer to read a saved item.
        /// </summary>
        public CListItem(SerializationInfo info, StreamingContext context)
        {
            // Reads exactly the keys GetObjectData writes, including IsModified, so a binary round
            // trip keeps the modified state. A missing key makes the SerializationInfo getter
            // throw.
            m_bExclusive = info.GetBoolean("m_bExclusive");
            IsModified = info.GetBoolean("IsModified");
            m_bRespondentSpecify = info.GetBoolean("m_bRespondentSpecify");
            m_bRespondentSpecifyMultiLine = info.GetBoolean("m_bRespondentSpecifyMultiLine");
            m_bRespondentSpecifyRequired = info.GetBoolean("m_bRespondentSpecifyRequired");
            m_lRespondentSpecifyMaxChars = info.GetInt32("m_lRespondentSpecifyMaxChars");
            m_lRespondentSpecifyMinChars = info.GetInt32("m_lRespondentSpecifyMinChars");
            m_strErrorString = info.GetString("m_strErrorString");
            m_strRespondentSpecifyHeight = info.GetString("m_strRespondentSpecifyHeight");
            m_strRespondentSpecifyWidth = info.GetString("m_strRespondentSpecifyWidth");
            m_strText = info.GetString("m_strText");
            m_strLabel = info.GetString("m_strLabel");
        }

        /// <summary>
        /// Called when saved using the binary formatter.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key strings must stay identical to those read by the serialization constructor,
            // or saved items can no longer be restored.
            info.AddValue("m_bExclusive", m_bExclusive);
            info.AddValue("IsModified", IsModified);
            info.AddValue("m_bRespondentSpecify", m_bRespondentSpecify);
            info.AddValue("m_bRespondentSpecifyMultiLine", m_bRespondentSpecifyMultiLine);
            info.AddValue("m_bRespondentSpecifyRequired", m_bRespondentSpecifyRequired);
            info.AddValue("m_lRespondentSpecifyMaxChars", m_lRespondentSpecifyMaxChars);
            info.AddValue("m_lRespondentSpecifyMinChars", m_lRespondentSpecifyMinChars);
            info.AddValue("m_strErrorString", m_strErrorString);
            info.AddValue("m_strRespondentSpecifyHeight", m_strRespondentSpecifyHeight);
            info.AddValue("m_strRespondentSpecifyWidth", m_strRespondentSpecifyWidth);
            info.AddValue("m_strText", m_strText);
            info.AddValue("m_strLabel", m_strLabel);
        }
        #endregion Methods
    }
}
