/*
 * Holds a piece of text with optional color, size, bold, italic, underline and alignment settings,
 * and moves it between several forms: .NET binary serialization, a versioned clipboard XML
 * element, a line-based study file and Qst objects built for output. Every Qst builder goes
 * through GetQstObjectFormat. That method returns null when IsDefaultFormatting finds all
 * formatting values equal to a newly constructed instance, which lets callers tell plain text from
 * formatted text. Save writes the study version first, and Load uses that number to pick a reader.
 * Version 1 entries keep only their text, and converting them needs the study file's approval.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using BRASATEC.Data.Legacy;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class CFormattedText : IClipboardXml, ISerializable, ICloneable<CFormattedText>, ICloneable, IEquatable<CFormattedText>
    {
        /// <summary>
        /// Study-file format number written first by Save. Load maps this same value (2) to
        /// ReadStudyFileCurrentVersion, so the field layout shared by Save and that reader belongs
        /// to this number.
        /// </summary>
        private const int m_lCurrentVersion = 2;
        /// <summary>
        /// Version attribute for the clipboard XML, kept separate from the study-file version.
        /// SetElement ignores elements that carry any other value.
        /// </summary>
        private const string m_strClipboardXmlCurrentVersion = "1";



        /// <summary>
        /// Element name for serialization.
        /// </summary>
        public const string ClipboardXmlElementName = "formattedText";

        public CFormattedText()
        {
            this.Color = "";
            this.Size = "";
            this.Bold = EYesNo.Enum.UNDEFINED;
            this.Italic = EYesNo.Enum.UNDEFINED;
            this.Underline = EYesNo.Enum.UNDEFINED;
            this.Alignment = EAlign.Enum.UNDEFINED;
            // Overwrites the UNDEFINED values just set with DEFAULT. A new instance therefore ends
            // with empty color and size and DEFAULT flags and alignment, which is the exact state
            // IsDefaultFormatting compares against.
            InitializeFormatting();
            this.Text = "";
        }

        /// <summary>
        /// Deserialization constructor; its key names must match those written by GetObjectData.
        /// </summary>
        public CFormattedText(SerializationInfo info, StreamingContext context)
        {
            this.Color = info.GetString("Color");
            this.Size = info.GetString("Size");
            this.Bold = (EYesNo.Enum)info.GetValue("Bold", typeof(EYesNo.Enum));
            this.Italic = (EYesNo.Enum)info.GetValue("Italic", typeof(EYesNo.Enum));
            this.Underline = (EYesNo.Enum)info.GetValue("Underline", typeof(EYesNo.Enum));
            this.Alignment = (EAlign.Enum)info.GetValue("Alignment", typeof(EAlign.Enum));
            this.Text = info.GetString("Text");
        }

        public string ElementName { get { return ClipboardXmlElementName; } }

        public XElement GetElement()
        {
            // Enum values become element content through their names (for example YES), which
            // SetElement turns back into enums with Enum.Parse.
            return new XElement(ClipboardXmlElementName, new object[] {
                new XAttribute("version", m_strClipboardXmlCurrentVersion),
                new XElement("color", Color),
                new XElement("size", Size),
                new XElement("bold", Bold),
                new XElement("italic", Italic),
                new XElement("underline", Underline),
                new XElement("align", Alignment),
                new XElement("text", Text),
            });
        }

        public void SetElement(XElement xml)
        {
            // Only an element with the expected name and version "1" is read. Anything else leaves
            // the object unchanged and raises no error.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
            {
                Color = xml.Element("color").Text();
                Size = xml.Element("size").Text();
                // Enum.Parse throws if the stored name is not a member of the enum.
                Bold = (EYesNo.Enum)Enum.Parse(typeof(EYesNo.Enum), xml.Element("bold").Value);
                Italic = (EYesNo.Enum)Enum.Parse(typeof(EYesNo.Enum), xml.Element("italic").Value);
                Underline = (EYesNo.Enum)Enum.Parse(typeof(EYesNo.Enum), xml.Element("underline").Value);
                Alignment = (EAlign.Enum)Enum.Parse(typeof(EAlign.Enum), xml.Element("align").Value);
                Text = xml.Element("text").Text();
            }
        }

        public IQstItem GetQstObjectFlagFormat(CSymbolTables oSymbolTables)
        {
            // Always returns a FlagFormat wrapper, even when GetQstObjectFormat yields null for
            // default formatting; that null is passed to AddItem as-is.
            CQstObject oQstFormattedText = new CQstObject();
            oQstFormattedText.QstType = "FlagFormat";
            oQstFormattedText.AddItem("formatting", this.GetQstObjectFormat(oSymbolTables));

            return oQstFormattedText;
        }

        public IQstItem GetQstObjectFormat(CSymbolTables oSymbolTables)
        {
            // Text is not considered here, so plain text with no formatting set produces null
            // rather than an empty Format object.
            if (this.IsDefaultFormatting())
            {
                return null;
            }
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oQstFormatting = new CQstObject();
            oQstFormatting.QstType = "Format";
            // Only values that differ from the defaults are emitted, so the Format object lists
            // just the settings that were chosen.
            if (Color != "")
            {
                oQstFormatting.AddItem("color", oQstItemFactory.GetNewString(Color));
            }
            // Three-state flags map YES to 1 and NO to 0, and any other value adds no key. For
            // example, Bold YES with Italic NO gives bold=1 and italic=0, with no underline entry.
            if (Bold == EYesNo.Enum.YES)
            {
                oQstFormatting.AddItem("bold", oQstItemFactory.GetNewLong(1));
            }
            else if (Bold == EYesNo.Enum.NO)
            {
                oQstFormatting.AddItem("bold", oQstItemFactory.GetNewLong(0));
            }
            if (Underline == EYesNo.Enum.YES)
            {
                oQstFormatting.AddItem("underline", oQstItemFactory.GetNewLong(1));
            }
            else if (Underline == EYesNo.Enum.NO)
            {
                oQstFormatting.AddItem("underline", oQstItemFactory.GetNewLong(0));
            }
            if (Italic == EYesNo.Enum.YES)
            {
                oQstFormatting.AddItem("italic", oQstItemFactory.GetNewLong(1));
            }
            else if (Italic == EYesNo.Enum.NO)
            {
                oQstFormatting.AddItem("italic", oQstItemFactory.GetNewLong(0));
            }
            if (Size != "")
            {
                // Size is kept as a string and parsed only here. int.Parse throws FormatException
                // for non-numeric text such as "12pt" and OverflowException for values outside
                // Int32.
                oQstFormatting.AddItem("size", oQstItemFactory.GetNewLong(int.Parse(Size)));
            }
            if (Alignment != EAlign.Enum.DEFAULT)
            {
                // Alignment goes out as the lower-cased text from EAlign.EnumToString.
                oQstFormatting.AddItem("align", oQstItemFactory.GetNewString(EAlign.EnumToString(Alignment).ToLower()));
            }
            return oQstFormatting;
        }

        public IQstItem GetQstObjectPostFormat(CSymbolTables oSymbolTables)
        {
            // Returns null when formatting is default, so unlike GetQstObjectFlagFormat no wrapper
            // is produced around an empty result.
            IQstItem oFormatting = this.GetQstObjectFormat(oSymbolTables);
            if (oFormatting == null)
            {
                return null;
            }
            else
            {
                CQstObject oQstFormatting = new CQstObject();
                oQstFormatting.QstType = "PostFormat";
                oQstFormatting.AddItem("formatting", oFormatting);
                return oQstFormatting;
            }
        }

        public IQstItem GetQstObjectTextFormat(CSymbolTables oSymbolTables)
        {
            IQstItem oText = null;
            CQstObject oFormattedText = null;
            {
                oText = null;
                // Whitespace-only text counts as absent. Non-blank text is passed through
                // ScriptMethods.ESTEP with the symbol tables before it is stored.
                if (Text.Trim() != "")
                {
                    CQstItemFactory factory = new CQstItemFactory();
                    oText = factory.GetNewString(ScriptMethods.ESTEP(Text, oSymbolTables));
                }
                IQstItem oFormatting = this.GetQstObjectFormat(oSymbolTables);
                // Returns null only when both text and formatting are absent; otherwise the
                // HTMLLine may carry a null for either one.
                if (oText != null || oFormatting != null)
                {
                    oFormattedText = new CQstObject();
                    oFormattedText.QstType = "HTMLLine";
                    oFormattedText.AddItem("text", oText);
                    oFormattedText.AddItem("formatting", oFormatting);
                }
                else
                {
                    oFormattedText = null;
                }
            }
            return oFormattedText;
        }

        public IQstItem GetQstObjectFlagTextFormat(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQstItemFactory = null;
            // Unlike GetQstObjectTextFormat, this always returns an object. The text item is added
            // only when non-blank, and formatting is added even when null.
            CQstObject oFormattedText = new CQstObject();
            oFormattedText.QstType = "FlagHTMLLine";
            if (Text.Trim() != "")
            {
                oQstItemFactory = new CQstItemFactory();
                oFormattedText.AddItem("text", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(Text, oSymbolTables)));
            }
            oFormattedText.AddItem("formatting", this.GetQstObjectFormat(oSymbolTables));
            return oFormattedText;
        }

        public void Load(CStudyFile oStudyFile)
        {
            // The version number is the first line Save writes, and it decides which reader parses
            // the rest.
            int lStudyFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadMethod = null;
            bool flag = true;
            switch (lStudyFileVersion)
            {
                case 1:
                    // Old format: flag stays true, so the ShouldConvert check below must approve
                    // the conversion first.
                    loadMethod = this.ReadStudyFileVersion1;
                    break;

                case 2:
                    loadMethod = this.ReadStudyFileCurrentVersion;
                    flag = false;
                    break;

                default:
                    // Unknown versions abort before any field is read.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (flag)
            {
                if (!oStudyFile.ShouldConvert())
                {
                    // Stops the load before any property of this object has been changed.
                    throw new StudyConversionCancelException("The study load has been canceled.");
                }
            }
            if (loadMethod != null)
            {
                loadMethod(oStudyFile);
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            // The field order here must match ReadStudyFileCurrentVersion line for line. Enums are
            // stored as their integer values and the text as a text block.
            oStudyFile.Stream.WriteLine(m_lCurrentVersion.ToString());
            oStudyFile.Stream.WriteLine(Color);
            oStudyFile.Stream.WriteLine(Size);
            oStudyFile.Stream.WriteLine((int)Bold);
            oStudyFile.Stream.WriteLine((int)Italic);
            oStudyFile.Stream.WriteLine((int)Underline);
            oStudyFile.Stream.WriteLine((int)Alignment);
            oStudyFile.Stream.WriteTextBlock(Text);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Color = oStudyFile.Stream.ReadLine();
            this.Size = oStudyFile.Stream.ReadLine();
            // The integer casts do not check that the stored value is a defined enum member.
            this.Bold = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            this.Italic = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            this.Underline = (EYesNo.Enum)oStudyFile.Stream.ReadLineInt32();
            this.Alignment = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            this.Text = oStudyFile.Stream.ReadTextBlock();
        }

        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // The six values before the text in version 1 are read only to move the stream past
            // them; they are then discarded.
            oStudyFile.Stream.ReadLine();
            oStudyFile.Stream.ReadLineInt32();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineBoolean();
            oStudyFile.Stream.ReadLineInt32();
            // Formatting is reset to the default state, so a converted version 1 entry keeps only
            // its text.
            this.Color = "";
            this.Size = "";
            this.Bold = EYesNo.Enum.DEFAULT;
            this.Italic = EYesNo.Enum.DEFAULT;
            this.Underline = EYesNo.Enum.DEFAULT;
            this.Alignment = EAlign.Enum.DEFAULT;
            this.Text = oStudyFile.Stream.ReadTextBlock();
        }

        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strErrorPrefix)
        {
            // Hands the check of script content in Text to ScriptMethods.VerifyScriptInText,
            // passing through the results collection and error prefix.
            ScriptMethods.VerifyScriptInText(this.Text, oSymbolTables, oResults, strErrorPrefix);
        }

        public string Color { get; set; }

        /// <summary>
        /// Font size kept as text. Empty means unset, and GetQstObjectFormat expects any other
        /// value to parse as an int.
        /// </summary>
        public string Size { get; set; }

        public EYesNo.Enum Bold { get; set; }

        public EYesNo.Enum Italic { get; set; }

        public EYesNo.Enum Underline { get; set; }

        public EAlign.Enum Alignment { get; set; }

        public string Text { get; set; }

        #region ICloneable<CFormattedText> Cloneable implementation
        /// <summary>
        /// Creates a clone of the CFormattedText.
        /// </summary>
        /// <returns>A clone of the CFormattedText.</returns>
        public CFormattedText Clone()
        {
            // All properties are strings or enums, and strings are immutable, so copying the
            // references gives an independent copy.
            return new CFormattedText()
            {
                Color = this.Color,
                Size = this.Size,
                Bold = this.Bold,
                Italic = this.Italic,
                Underline = this.Underline,
                Alignment = this.Alignment,
                Text = this.Text
            };
        }
        object System.ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        public bool Equals(CFormattedText oFormattedText)
        {
            // Compares all seven properties and stops at the first difference. Strings use
            // ordinal, case-sensitive comparison, and the argument must not be null because its
            // members are read directly.
            bool flag = false;
            flag = true;
            if (oFormattedText.Alignment != this.Alignment)
            {
                flag = false;
            }
            else if (oFormattedText.Bold != this.Bold)
            {
                flag = false;
            }
            else if (oFormattedText.Color != this.Color)
            {
                flag = false;
            }
            else if (oFormattedText.Italic != this.Italic)
            {
                flag = false;
            }
            else if (oFormattedText.Size != this.Size)
            {
                flag = false;
            }
            else if (oFormattedText.Text != this.Text)
            {
                flag = false;
            }
            else if (oFormattedText.Underline != this.Underline)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Returns the formatting as a dictionary with the specified options.
        /// </summary>
        /// <param name="bIncludeAlign">Include alignment with the returned dictionary</param>
        public Dictionary<string, string> FormatToDictionary(bool bIncludeAlign)
        {
            // Text is left out and only formatting values are included, with the flags turned to
            // text by EYesNo.EnumToString.
            Dictionary<string, string> htFormatting = new Dictionary<string, string>();
            htFormatting.Add("Size", this.Size);
            htFormatting.Add("Color", this.Color);
            htFormatting.Add("Bold", EYesNo.EnumToString(this.Bold));
            htFormatting.Add("Italic", EYesNo.EnumToString(this.Italic));
            htFormatting.Add("Underline", EYesNo.EnumToString(this.Underline));
            if (bIncludeAlign)
            {
                // Alignment is stored under the key Justify, not Alignment.
                htFormatting.Add("Justify", EAlign.EnumToString(this.Alignment));
            }
            return htFormatting;
        }

        public bool IsDefaultFormatting()
        {
            // The clone's text is blanked so that only formatting is compared. A text "Hello" with
            // every setting at its default still counts as default formatting.
            CFormattedText oClone = Clone();
            CFormattedText oDefaultFormatting = new CFormattedText();
            oClone.Text = oDefaultFormatting.Text;
            return oClone.Equals(oDefaultFormatting);
        }

        private void InitializeFormatting()
        {
            this.Color = "";
            this.Size = "";
            this.Bold = EYesNo.Enum.DEFAULT;
            this.Italic = EYesNo.Enum.DEFAULT;
            this.Underline = EYesNo.Enum.DEFAULT;
            this.Alignment = EAlign.Enum.DEFAULT;
        }

        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the deserialization constructor. The enums are stored as
            // enum values, not integers.
            info.AddValue("Color", Color);
            info.AddValue("Size", Size);
            info.AddValue("Bold", Bold);
            info.AddValue("Italic", Italic);
            info.AddValue("Underline", Underline);
            info.AddValue("Alignment", Alignment);
            info.AddValue("Text", Text);
        }
        #endregion

    }
}
