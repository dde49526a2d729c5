namespace BRASATEC.ZaldeVia
{
    #region Namespace Includes

    using System;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Xml.Linq;
    #endregion

    /// <summary>
    /// Summary description for CQuotaCell.
    /// </summary>
    [Serializable]
    public class CQuotaCell : DataClipboardModel<CQuotaCell>
    {
        #region Constants 

        #region Study File Version Constants

        /// <summary>
        /// Current study file version.
        /// </summary>
        private const int CurrentVersion = 1;

        #endregion

        #region Clipboard XML Constants

        /// <summary>
        /// Current version of this class to use when persisting as XML data.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Name to used for the element when this class is persisted as XML data.
        /// </summary>
        public const string ClipboardXmlElementName = "quotaCell";

        #endregion

        #endregion

        #region Public Interface

        #region Constructors

        /// <summary>
        /// Constructor for CQuotaCell.
        /// </summary>
        public CQuotaCell()
        {
            AlwaysQualify = false;
            Limit = -1;
            Value = -1;
            Comment = "";
            Logic = "";
            // Limit and Value start at -1 as the "not specified" marker; PrintToFile shows -1 as
            // "Undefined" and StudyVerify reports a negative limit as an error.
            Name = "";
        }

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public CQuotaCell(SerializationInfo info, StreamingContext context)
        {
            // Keys must match the names written in GetObjectData; a missing key makes the
            // SerializationInfo getter throw instead of falling back to the defaults.
            AlwaysQualify = info.GetBoolean("AlwaysQualify");
            Limit = info.GetInt32("Limit");
            Comment = info.GetString("Comment");
            Logic = info.GetString("Logic");
            Name = info.GetString("Name");
            Value = info.GetInt32("Value");
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the cell is a 'fall out' quota.
        /// </summary>
        public bool AlwaysQualify
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the cell comment.
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets cell logic.
        /// </summary>
        public string Logic
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the name of the cell.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the limit of the cell; this is how many completes are allowed in
        /// this individual pocket.
        /// </summary>
        public int Limit
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the value of the cell; this is the total number of completes that
        /// can be gotten in this individual pocket.
        /// </summary>
        public int Value
        {
            get;
            set;
        }

        #endregion

        #region Persistence & Cloning

        #region As XML (Clipboard)

        /// <summary>
        /// Gets the XML element name for the DataClipboardModel instance.
        /// </summary>
        /// <remarks>Base class will always return <see cref="String.Empty"/> so that it
        /// searches on the type name by default.</remarks>        
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Returns an XML element with the contents of the cell. 
        /// </summary>
        /// <returns>An <see cref="XElement"/> that can be saved as an XML Document.</returns>
        public override XElement GetElement()
        {
            // Child element names and the version attribute must stay in step with SetElement,
            // which reads them back by these exact names.
            return new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion),
                new XElement("name", Name),
                new XElement("limit", Limit),
                new XElement("value", Value),
                new XElement("alwaysQualify", AlwaysQualify),
                new XElement("logic", Logic),
                new XElement("comment", Comment));
        }

        /// <summary>
        /// Sets the contents of the cell using the specified XML element.
        /// </summary>
        /// <param name="xml">The XML element to use when setting up the contents of the cell.</param>
        /// <returns>No return value.</returns>
        public override void SetElement(XElement xml)
        {
            // An element with another name or version is ignored silently and the cell keeps its
            // previous contents; a missing version attribute throws a null reference here.
            if(xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                Name = xml.Element("name").Text();
                // The explicit XElement casts throw if the element is missing or its text is not a
                // valid int or bool, so a partly written cell can be left with some fields already
                // set.
                Limit = (int)xml.Element("limit");
                Value = (int)xml.Element("value");
                AlwaysQualify = (bool)xml.Element("alwaysQualify");
                Logic = xml.Element("logic").Text();
                Comment = xml.Element("comment").Text();                                
            }
        }

        #endregion

        #region As Quotient SQX Object

        /// <summary>
        /// Returns a Quotient object containing the contents of the cell.
        /// </summary>
        /// <param name="oSymbolTables"></param>
        /// <returns></returns>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {            
            CQstItemFactory qstFactory = new CQstItemFactory();
            CQstObject qstObj = new CQstObject();
            qstObj.QstType = "Cell";
            qstObj.AddItem("name", qstFactory.GetNewString(Name));
            qstObj.AddItem("limit", qstFactory.GetNewLong(Limit));
            if(AlwaysQualify)
            {
                // An always-qualify cell sends a logic expression that is always true, so any
                // stored Logic text is ignored for it.
                qstObj.AddItem("logic", qstFactory.GetNewString("1 == 1"));
            }
            else
            {
                // Logic is passed through ScriptMethods.STP with the symbol tables before it is
                // sent to the engine, rather than as the raw stored text.
                string strLogic = ScriptMethods.STP(Logic, oSymbolTables);                
                qstObj.AddItem("logic", qstFactory.GetNewString(strLogic));
            }
            qstObj.AddItem("value", qstFactory.GetNewLong(Value));

            return qstObj;
        }

        #endregion

        #region As Study File

        /// <summary>
        /// Load the contents of the cell from an BRASATEC Web study file.
        /// </summary>
        /// <param name="oStudyFile"></param>        
        /// <returns></returns>
        public override void Load(CStudyFile oStudyFile)
        {
            // Get the current version from the study file.
            int lVersion = oStudyFile.Stream.ReadLineInt32();

            // Delegate for loading the study file based upon version.
            Action<CStudyFile> fnLoadFunc;

            // Set our delegatee's based upon what version we received.
            bool boRequireConversion = true;
            // Only version 1 is accepted; any other number throws before the conversion prompt, so
            // the conversion branch below never runs at present.
            if (lVersion == CurrentVersion)
            {
                fnLoadFunc = ReadStudyFileCurrentVersion;                
                boRequireConversion = false;
            }            
            else
            {
                // The line number in the message comes from the stream after the version line has
                // been read.
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Ask to convert if we need to.
            if(boRequireConversion && !oStudyFile.ShouldConvert())
            {
                // Reached only when a conversion is needed and the user declines it.
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Load in the file.
            fnLoadFunc(oStudyFile);
        }

        /// <summary>
        /// Save out the contents of the cell to an BRASATEC Web study file.
        /// </summary>
        /// <param name="oStudyFile">Study file to save to.</param>
        /// <returns></returns>
        public override void Save(CStudyFile oStudyFile)
        {
            // Cell studyFileVersion.
            oStudyFile.Stream.WriteLine(CurrentVersion);

            // Cell "Always Qualify" flag.
            oStudyFile.Stream.WriteLine(AlwaysQualify);

            // Cell limit.
            oStudyFile.Stream.WriteLine(Limit);

            // Cell value.
            oStudyFile.Stream.WriteLine(Value);

            // Cell comment.
            oStudyFile.Stream.WriteLine(Comment);

            // Cell logic.
            oStudyFile.Stream.WriteTextBlock(Logic);

            // Cell name.
            oStudyFile.Stream.WriteLine(Name);
        }

        /// <summary>
        /// Fields must be read in exactly the order Save writes them: flag, limit, value, comment,
        /// logic block, name. Comment and Name are single lines, so a line break in either would
        /// shift every later read; Logic uses a text block so it may span lines.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {            
            // Cell "Always Qualify" flag.
            AlwaysQualify = oStudyFile.Stream.ReadLineBoolean();

            // Cell limit.
            Limit = oStudyFile.Stream.ReadLineInt32();

            // Cell value.
            Value = oStudyFile.Stream.ReadLineInt32();
            
            // Cell comment
            Comment = oStudyFile.Stream.ReadLine();

            // Cell logic
            Logic = oStudyFile.Stream.ReadTextBlock();

            // Cell name
            Name = oStudyFile.Stream.ReadLine();
            
        }

        #endregion

        #region As Text (For Printing Out)

        /// <summary>
        /// Print out a summary of the cell contents using the specified IPrintToFile object.
        /// </summary>
        /// <param name="oFile">The IPrintToFile object to use in printing.</param>
        /// <param name="dictSettings"></param>
        /// <param name="bForce"></param>
        /// <returns></returns>
        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // Quota Name
            oFile.Label1("Quota " + Name);
            
            // Value
            oFile.Label2("Value");
            // -1 is the unset marker from the default constructor; other negative values are
            // printed as numbers.
            if (Value != -1)
            {
              oFile.WriteLine(Value.ToString());
            }
            else
            {
              oFile.ErrorText("Undefined");
              // ErrorText does not end the line, so the line break is written separately here.
              oFile.NewLine();
            }

            // Limit
            oFile.Label2("Limit");
            if (Limit != -1)
            {
              oFile.WriteLine(Limit.ToString());
            }
            else
            {
              oFile.ErrorText("Undefined");
              oFile.NewLine();
            }
            
            // Logic
            oFile.Label2("Logic");
            if (AlwaysQualify)
            {
              oFile.WriteLine("ALWAYS QUALIFY");
            }
            else
            {
              // Trailing whitespace is trimmed so the printed script does not end in blank lines.
              oFile.BRASATECScript(Logic.TrimEnd());
              oFile.WriteLine("");
            }

            // Comment (Optional)
            if (Comment != "")
            {
              oFile.Label2("Comment");
              oFile.WriteLine(Comment);
            }
        }

        #endregion

        #region Validation Methods

        /// <summary>
        /// Validate the contents of the cell; return any errors in an output list.
        /// </summary>
        /// <param name="oStudy"></param>
        /// <param name="oSymbolTables"></param>
        /// <param name="oResults"></param>
        /// <param name="strPrefix"></param>
        /// <returns></returns>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            int lNbrErrors = 0;
            int lNbrWarnings = 0;
            
            // Create a string to use as a prefix for any errors that we find.
            strPrefix = strPrefix + "Quota cell '" + Name + "' - ";     
       
            // Cell quota should be defined in the cell.
            if (Limit < 0)
            {
                // Error level 2 marks an error and level 1 a warning, as the zero-limit check
                // below shows. Value is not checked at all.
                oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix + "The quota cell limit has not been specified." });
            }

            // Warn user about 0 quotas.
            if (Limit == 0)
            {
                // A zero limit is allowed but reported as a warning.
                oResults.Add(new CVerifyResult() { ErrorLevel = 1, ErrorMessage = strPrefix + "The quota cell limit is zero." });
            }
                                      
            // If cell is not an always qualify cell, we need to verify its logic.
            if (!AlwaysQualify)
            {
                string strErrorMsg = "";
                
                // Validate quota cell logic...
                ScriptMethods.VerifyBooleanLogic(Logic, oSymbolTables, ref strErrorMsg, ref lNbrErrors, ref lNbrWarnings);
                // Only the message text is used to decide whether there was a problem; the error
                // and warning counts set by the call are not reported.
                if (strErrorMsg != "")
                {
                    oResults.Add(new CVerifyResult() { ErrorLevel = 2, ErrorMessage = strPrefix + strErrorMsg });
                }
            }
        }

        #endregion

        #region Cloning

        public override CQuotaCell Clone()
        {
            CQuotaCell newObj = new CQuotaCell();

            newObj.AlwaysQualify = AlwaysQualify;
            newObj.Limit = Limit;
            newObj.Comment = Comment;
            newObj.Logic = Logic;
            newObj.Name = Name;
            // Every field is a string, int or bool, so copying them field by field gives a clone
            // that shares no changeable state with this cell.
            newObj.Value = Value;                       

            return newObj;
        }

        #endregion

        #region Serialization

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names must match those read by the deserialization constructor.
            info.AddValue("AlwaysQualify", AlwaysQualify);
            info.AddValue("Limit", Limit);
            info.AddValue("Comment", Comment);
            info.AddValue("Logic", Logic);
            info.AddValue("Name", Name);
            info.AddValue("Value", Value);
        }

        #endregion

        #endregion

        #endregion
        
    }
}
