/*
 * Holds one anchor label, its text and alignment, with study-file persistence, cloning and .NET
 * binary serialization. Save writes the version 2 layout: a version line, the alignment as an
 * integer, then the text block. Load accepts version 1 or 2 and asks the user before converting
 * version 1 data.
 */
using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    //*************************************************************************
    /// <summary>
    /// Class containing anchor data.  This class is used by the ACBC and CBC
    /// fixed number of levels/number random attribute editors to set the
    /// anchoring scale and type.
    /// </summary>
    //*************************************************************************
    [Serializable]
    public class CAnchor : IPersistant, ICloneable<CAnchor>, ISerializable
    {
        /// <summary>
        /// Version written by Save; Load reads this version without asking the user.
        /// </summary>
        private const Int32 CurrentVersion = 2;

        #region Persistance Methods
        //*********************************************************************
        /// <summary>
        /// Loads from studyfile.
        /// </summary>
        /// <param name="oStudyFile"></param>
        //*********************************************************************
        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oAction = null;
            bool bAskUser = true;

            switch (lVersion)
            {
                case 1:
                    oAction = ReadStudyFileVersion1;
                    break;

                case 2:
                    oAction = ReadStudyFileCurrentVersion;
                    bAskUser = false;
                    break;

                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions load only if the user agrees to convert; otherwise the whole study
            // load is cancelled by exception.
            if (bAskUser && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oAction(oStudyFile);
        }

        //*********************************************************************
        /// <summary>
        /// Writes to studyfile.
        /// </summary>
        /// <param name="oStudyFile"></param>
        //*********************************************************************
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine((int)Align);
            oStudyFile.Stream.WriteTextBlock(Text);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            Align = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
            Text = oStudyFile.Stream.ReadTextBlock();
        }

        /// <summary>
        /// Version 1 stores no alignment, so Align keeps the DEFAULT value set by the constructor.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Unused Enabled parameter.
            oStudyFile.Stream.ReadLineInt32();

            Text = oStudyFile.Stream.ReadTextBlock();
        }
        #endregion

        #region Public Properties
        public EAlign.Enum Align { get; set; }

        public string Text { get; set; }
        #endregion

        public CAnchor Clone()
        {
            // Copies both properties; strings are immutable, so the copy and the original can be
            // edited independently.
            return new CAnchor { Align = Align, Text = Text };
        }

        #region System.ICloneable Members

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Constructors
        public CAnchor()
        {
            // A new anchor is an empty label with default alignment.
            Text = "";
            Align = EAlign.Enum.DEFAULT;
        }
        #endregion

        #region Serialization
        /// <summary>
        /// The Align and Text keys must match those written by GetObjectData.
        /// </summary>
        public CAnchor(SerializationInfo info, StreamingContext context)
        {
            Align = (EAlign.Enum)info.GetValue("Align", typeof(EAlign.Enum));
            Text = info.GetString("Text");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Align", Align);
            info.AddValue("Text", Text);
        }
        #endregion
    }
}
