/*
 * A multi-line variant of the text variable that shares all its values, its question object, its
 * symbol table entries and its upload behaviour. It changes only the default maximum length, the
 * printed type, the category, the variable type and its own copy of the study-file version. Its
 * Load, Save and ReadStudyFileCurrentVersion repeat the base layout line for line, so any change
 * to the file layout must be made in both classes.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BRASATEC.ZaldeVia
{
    [Serializable()]
    public class CFFVarTextArea : CFFVarText
    {
        /// <summary>
        /// Hides the base constant; Save writes this one while Load accepts only 1, so the two must
        /// change together.
        /// </summary>
        protected const int CurrentVersion = 1;
        public const string ClipboardXmlElementName = "ffVarTextArea";

        protected override string QstType => "OpenEndVar";

        /// <summary>
        /// The base constructor runs first and these lines overwrite its values, so the only
        /// difference is the maximum of 3000 characters.
        /// </summary>
        public CFFVarTextArea()
        {
            Required = true;
            MaxChars = "3000";
            MinChars = "1";
            ErrorText = "";
            Name = "";
        }

        // Deserialization constructor.
        public CFFVarTextArea(SerializationInfo info, StreamingContext context)
        {
            // Reads the same keys as the base deserialization constructor; the inherited
            // GetObjectData is what writes them.
            Required = info.GetBoolean("Required");
            MaxChars = info.GetString("MaxChars");
            MinChars = info.GetString("MinChars");
            ErrorText = info.GetString("ErrorText");
            Name = info.GetString("Name");
        }

        private void ObjectInvariantMethod()
        {
        }
        
        /// <summary>
        /// Same rules as the base Load: version 1 is read directly, and any other number throws
        /// with the stream's line number.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int iVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> loadAction;
            bool currentVersion = false;
            switch (iVersion)
            {
                case 1:
                    loadAction = ReadStudyFileCurrentVersion;
                    currentVersion = true;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (currentVersion || oStudyFile.ShouldConvert())
            {
                loadAction(oStudyFile);
            }
            else
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
        }

        /// <summary>
        /// Must keep the exact line order of the base Save, since files of both types are read by
        /// the same layout.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CFFVarTextArea.CurrentVersion);
            oStudyFile.Stream.WriteLine(this.Required);
            oStudyFile.Stream.WriteLine(this.MaxChars);
            oStudyFile.Stream.WriteLine(this.MinChars);
            oStudyFile.Stream.WriteLine(this.ErrorText);
            oStudyFile.Stream.WriteLine(this.Name);
        }

        protected override void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.Required = oStudyFile.Stream.ReadLineBoolean();
            this.MaxChars = oStudyFile.Stream.ReadLine();
            this.MinChars = oStudyFile.Stream.ReadLine();
            this.ErrorText = oStudyFile.Stream.ReadLine();
            this.Name = oStudyFile.Stream.ReadLine();
        }

        public override void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            oFile.Label2("Name");
            oFile.WriteLine(this.Name);
            oFile.Label2("Type");
            // The only printed difference from the base class is this type label.
            oFile.WriteLine("textarea");
            if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_DETAILS))
            {
                oFile.Label2("Required");
                oFile.WriteLine(this.Required ? "YES" : "NO");
                if (dictSettings.Contains(PrintStudyNames.ENUM_PRINT_STUDY_KEYS.PS_QUESTION_SETTINGS_ERROR_TEXT) && this.ErrorText != "")
                {
                    oFile.Label2("Error Text");
                    oFile.WriteLine(this.ErrorText);
                }
                oFile.Label2("Min Length");
                oFile.WriteLine(this.MinChars);
                oFile.Label2("Max Length");
                oFile.WriteLine(this.MaxChars);
            }
        }

        public override CFFVarText Clone()
        {
            // Creating a CFFVarTextArea keeps the subclass type when callers clone through a
            // CFFVarText reference.
            CFFVarTextArea copy = new CFFVarTextArea();
            copy.ErrorText = this.ErrorText;
            copy.MaxChars = this.MaxChars;
            copy.MinChars = this.MinChars;
            copy.Name = this.Name;
            copy.Required = this.Required;
            return copy;
        }

        public override EDataCategory.Enum Category => EDataCategory.Enum.FREE_FORMAT_TEXTAREA;

        public override EFreeFormatVariableType.Enum VariableType => EFreeFormatVariableType.Enum.TEXT_AREA;
    }
}
