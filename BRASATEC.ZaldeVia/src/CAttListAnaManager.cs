/*
 * Groups one CAttListMemberAnaArray, one CEffects object, a part-worth double and two flags, and
 * moves them through a line-based study-file stream or through SerializationInfo. Load reads a
 * version number and dispatches to the reader for version 3, 2 or 1. Older versions continue only
 * if the study file agrees to convert. Save always writes the version 3 layout, so a converted
 * study is written back in the current layout on its next save. Nested objects write and read
 * their own version lines at their place in the stream, so the whole manager forms one ordered
 * block.
 */
using System;
using System.Runtime.Serialization;

using BRASATEC.Analysis;

namespace BRASATEC.ZaldeVia
{
    //=========================Class CAttListAnaManager=============================//
    //
    [Serializable]
    public class CAttListAnaManager : StorableModel<CAttListAnaManager>
    {
        /// <summary>
        /// Written first by Save; Load accepts this version or versions 1 and 2.
        /// </summary>
        const int CurrentVersion = 3;
        //---------------------------------------------------------------------//
        public CAttListMemberAnaArray AttListMemberAna { get; set; }
        /// <summary>
        /// Saved last and loaded last. Only a version 2 or version 3 stream contains it.
        /// </summary>
        public CEffects Interactions { get; set; }
        /// <summary>
        /// Default -10.0 is set in the constructor.
        /// </summary>
        public Double UnavailPartWorthValue { get; set; }
        public Boolean UseConstraints { get; set; }
        public Boolean UseInteractions { get; set; }
        //---------------------------------------------------------------------//
        public override void Load(CStudyFile oStudyFile)
        {
            // The first line of the manager's block is its version. The nested array's own version
            // line comes later, inside AttListMemberAna.Load.
            Int32 lFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oMethod;
            // Starts true so that every accepted version other than CurrentVersion counts as a
            // conversion. Only the current-version case clears it.
            Boolean bIsConversion = true;

            switch (lFileVersion)
            {
                case CurrentVersion:
                    oMethod = ReadStudyFileCurrentVersion;
                    bIsConversion = false;
                    break;
                case 2:
                    oMethod = ReadStudyFileVersion2;
                    break;
                case 1:
                    oMethod = ReadStudyFileVersion1;
                    break;
                default:
                    // Unknown versions stop the load and report the current line of the stream.
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Older versions load only if the study file agrees to be converted; otherwise the
            // load is cancelled with StudyConversionCancelException.
            if (bIsConversion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Runs only after the version and the conversion check have passed, so a cancelled or
            // unknown version leaves every property as it was.
            oMethod(oStudyFile);
        }
        //---------------------------------------------------------------------//
        public override void Save(CStudyFile oStudyFile)
        {
            // The field order must match ReadStudyFileCurrentVersion exactly, since the stream is
            // read by position.
            oStudyFile.Stream.WriteLine(CurrentVersion.ToString());

            // Writes its own version, its member count and every member block before the manager's
            // next line.
            AttListMemberAna.Save(oStudyFile);

            // Write UnavailPartWorthValue
            oStudyFile.Stream.WriteLine(UnavailPartWorthValue);

            // A Boolean, read back with ReadLineBoolean at the same position.
            oStudyFile.Stream.WriteLine(UseConstraints);

            oStudyFile.Stream.WriteLine(UseInteractions);
            // Interactions writes its own block after the flags. ReadStudyFileCurrentVersion loads
            // it last as well.
            Interactions.Save(oStudyFile);
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Layout: array block, part-worth double, UseConstraints, UseInteractions,
            // Interactions block. It mirrors Save line for line.
            AttListMemberAna.Load(oStudyFile);
            UnavailPartWorthValue = oStudyFile.Stream.ReadLineDouble();

            UseConstraints = oStudyFile.Stream.ReadLineBoolean();

            UseInteractions = oStudyFile.Stream.ReadLineBoolean();
            Interactions.Load(oStudyFile);
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // A version 1 stream has no UseConstraints, UseInteractions or Interactions block.
            // Those properties keep whatever values they held before Load, which are the
            // constructor's false, false and empty CEffects on a new object.
            AttListMemberAna.Load(oStudyFile);
            UnavailPartWorthValue = oStudyFile.Stream.ReadLineDouble();

            // Read in m_bUsePriceConstraints and m_bAllMissingsHaveZeroUtil
            oStudyFile.Stream.ReadLineInt32();
            // These two values are read only to move the stream past them and are then discarded.
            oStudyFile.Stream.ReadLineInt32();
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            // Version 2 differs from version 3 only by the two discarded Int32 lines between
            // UseConstraints and UseInteractions.
            AttListMemberAna.Load(oStudyFile);
            UnavailPartWorthValue = oStudyFile.Stream.ReadLineDouble();

            UseConstraints = oStudyFile.Stream.ReadLineBoolean();

            // Read in m_bUsePriceConstraints and m_bAllMissingsHaveZeroUtil
            oStudyFile.Stream.ReadLineInt32();
            // Discarded like the matching lines in ReadStudyFileVersion1, so the next line read is
            // UseInteractions.
            oStudyFile.Stream.ReadLineInt32();

            UseInteractions = oStudyFile.Stream.ReadLineBoolean();
            Interactions.Load(oStudyFile);
        }
        //---------------------------------------------------------------------//
        public override CAttListAnaManager Clone()
        {
            // The member array and Interactions are cloned; the value fields are copied.
            CAttListAnaManager oCopy = new CAttListAnaManager
            {
                AttListMemberAna = this.AttListMemberAna.Clone(),
                UseConstraints = (Boolean)this.UseConstraints,
                UnavailPartWorthValue = (Double)this.UnavailPartWorthValue,
                UseInteractions = (Boolean)this.UseInteractions,
                Interactions = this.Interactions.Clone(),
            };

            return oCopy;
        }
        //---------------------- Constructors ---------------------------------------//
        public CAttListAnaManager()
            : base()
        {
            // These defaults stay in place for anything a version 1 load does not read.
            UnavailPartWorthValue = -10.0;
            AttListMemberAna = new CAttListMemberAnaArray();
            UseConstraints = false;
            UseInteractions = false;
            Interactions = new CEffects();
        }
        //---------------------------------------------------------------------//
        public CAttListAnaManager(SerializationInfo info, StreamingContext context)
        {
            // Each key must match the name used in GetObjectData, or deserialization fails to find
            // the value.
            UnavailPartWorthValue = info.GetDouble("UnavailPartWorthValue");
            AttListMemberAna = (CAttListMemberAnaArray)info.GetValue("AttListMemberAna", typeof(CAttListMemberAnaArray));
            UseConstraints = info.GetBoolean("UseConstraints");
            UseInteractions = info.GetBoolean("UseInteractions");
            Interactions = (CEffects)info.GetValue("Interactions", typeof(CEffects));
        }
        //---------------------------------------------------------------------//
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Five values are stored under their property names. The serialization constructor
            // reads the same five keys back.
            info.AddValue("UnavailPartWorthValue", UnavailPartWorthValue);
            info.AddValue("AttListMemberAna", AttListMemberAna);
            info.AddValue("UseConstraints", UseConstraints);
            info.AddValue("UseInteractions", UseInteractions);
            info.AddValue("Interactions", Interactions);
        }
        //---------------------------------------------------------------------//
    }//===========================End of Class CAttListAnaManager========================//
}
