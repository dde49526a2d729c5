/*
 * Holds the analysis settings of one attribute-list member: an attribute-list index, a coding
 * method, missing-level handling, a price constraint, a CDoubleArray of values and a list of
 * level-constraint string lists. Load reads a version line and dispatches to the reader for
 * version 3, 2 or 1, asking ShouldConvert before using an older reader. Save always writes the
 * version 3 layout. CAttListMemberAnaArray builds each member with the default constructor and
 * then calls Load, so the constructor's values fill in whatever an older version does not store.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace BRASATEC.ZaldeVia
{
    //===============================Utility Analysis TAB3==========================//

    //=========================Class CAttListMemberAna==============================//
    //
    [Serializable]
    public class CAttListMemberAna : StorableModel<CAttListMemberAna>
    {
        /// <summary>
        /// Version 3 stores LevelConstraints as several lists; version 2 stored one list of lines;
        /// version 1 stored no price or level constraints.
        /// </summary>
        const int CurrentVersion = 3;

        /// <summary>
        /// Starts at -1. CAttListMemberAnaArray finds and removes members by comparing this value.
        /// </summary>
        public Int32 AttributeListIndex { get; set; }
        public EUtilityCodingMethod.Enum Coding { get; set; }
        /// <summary>
        /// Each inner list is one constraint. Version 3 saves and restores them one list per
        /// WriteLineList and ReadLineList pair.
        /// </summary>
        public List<List<string>> LevelConstraints { get; set; }
        public EMissingLevels.Enum MissingLevels { get; set; }
        public EPriceConstraint.Enum PriceConstraint { get; set; }
        public CDoubleArray Values { get; set; }

        //---------------------- Constructors ---------------------------------------//
        public CAttListMemberAna()
        {
            AttributeListIndex = -1;
            Coding = EUtilityCodingMethod.Enum.UNDEFINED;
            MissingLevels = EMissingLevels.Enum.UNDEFINED;
            PriceConstraint = EPriceConstraint.Enum.NONE;
            LevelConstraints = new List<List<string>>();
            // Starts with one empty constraint list, so LevelConstraints[0] exists before any
            // load.
            LevelConstraints.Add(new List<string>());
            Values = new CDoubleArray();
        }
        //---------------------------------------------------------------------//
        public override void Load(CStudyFile oStudyFile)
        {
            // Same dispatch pattern as the manager. An unknown version throws, and a declined
            // conversion throws StudyConversionCancelException before any field changes.
            Int32 lFileVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oMethod;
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
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bIsConversion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            oMethod(oStudyFile);
        }
        //---------------------------------------------------------------------//
        public override void Save(CStudyFile oStudyFile)
        {
            // Order: version, index, coding, missing levels, values, price constraint, then the
            // constraint count and one list per constraint. The readers depend on this order.
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(AttributeListIndex);

            // Enums are stored as their Int32 values and cast back on read. Changing the numeric
            // value of an enum member would change how existing study files load.
            oStudyFile.Stream.WriteLine((Int32)Coding);

            oStudyFile.Stream.WriteLine((Int32)MissingLevels);

            // Values writes its own block here. Every reader calls Values.Load at this same point.
            Values.Save(oStudyFile);

            oStudyFile.Stream.WriteLine((Int32)PriceConstraint);

            oStudyFile.Stream.WriteLine(LevelConstraints.Count);

            for (Int32 i = 0; i < LevelConstraints.Count; i++)
            {
                List<string> zList = LevelConstraints[i];
                oStudyFile.Stream.WriteLineList(zList);
            }
        }
        //---------------------------------------------------------------------//
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys must match the ones read in the serialization constructor. Enums and the
            // nested list are stored as objects.
            info.AddValue("AttributeListIndex", AttributeListIndex);
            info.AddValue("Coding", this.Coding);
            info.AddValue("MissingLevels", this.MissingLevels);
            info.AddValue("PriceConstraint", this.PriceConstraint);
            info.AddValue("LevelConstraints", this.LevelConstraints);
            info.AddValue("Values", Values);
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Reads fields in exactly the order Save writes them.
            AttributeListIndex = oStudyFile.Stream.ReadLineInt32();

            Coding = (EUtilityCodingMethod.Enum)oStudyFile.Stream.ReadLineInt32();

            MissingLevels = (EMissingLevels.Enum)oStudyFile.Stream.ReadLineInt32();

            Values.Load(oStudyFile);

            PriceConstraint = (EPriceConstraint.Enum)oStudyFile.Stream.ReadLineInt32();

            // The count decides how many ReadLineList calls follow. A wrong count would shift
            // every later read in the enclosing study file.
            Int32 lOfConstraints = oStudyFile.Stream.ReadLineInt32();
            // Version 3 rebuilds the constraint lists exactly, so a count of 0 leaves no lists at
            // all.
            LevelConstraints.Clear();
            for (Int32 i = 0; i < lOfConstraints; i++)
            {
                LevelConstraints.Add(oStudyFile.Stream.ReadLineList());
            }
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            AttributeListIndex = oStudyFile.Stream.ReadLineInt32();

            Coding = (EUtilityCodingMethod.Enum)oStudyFile.Stream.ReadLineInt32();

            MissingLevels = (EMissingLevels.Enum)oStudyFile.Stream.ReadLineInt32();

            Values.Load(oStudyFile);

            PriceConstraint = (EPriceConstraint.Enum)oStudyFile.Stream.ReadLineInt32();

            // In version 2 this counts plain lines, not lists.
            Int32 lOfConstraints = oStudyFile.Stream.ReadLineInt32();
            LevelConstraints.Clear();
            // In version 2 the count is a number of lines, and they all go into a single list.
            // With a count of 0 the list is left empty, not holding one empty list.
            if (lOfConstraints > 0)
            {
                // Replaces the property with a new list object instead of reusing the cleared one,
                // then adds the single inner list that collects the lines.
                LevelConstraints = new List<List<string>>();
                LevelConstraints.Add(new List<string>());
            }
            for (Int32 i = 0; i < lOfConstraints; i++)
            {
                // Example: a count of 3 reads three lines and yields one constraint list holding
                // those three strings.
                LevelConstraints[0].Add(oStudyFile.Stream.ReadLine());
            }
        }
        //---------------------------------------------------------------------//
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            // Version 1 stops after Values; PriceConstraint and LevelConstraints are not read
            // here, so they keep their existing values.
            AttributeListIndex = oStudyFile.Stream.ReadLineInt32();

            Coding = (EUtilityCodingMethod.Enum)oStudyFile.Stream.ReadLineInt32();

            MissingLevels = (EMissingLevels.Enum)oStudyFile.Stream.ReadLineInt32();

            // The stream for version 1 ends here, so the next read belongs to whatever follows
            // this member.
            Values.Load(oStudyFile);
        }
        //---------------------------------------------------------------------//
        public override CAttListMemberAna Clone()
        {
            // Values gets its own clone and the outer LevelConstraints list is new. The inner
            // string lists are the same objects as in this instance, so editing one inner list
            // affects both copies.
            CAttListMemberAna oCopy = new CAttListMemberAna
            {
                AttributeListIndex = this.AttributeListIndex,
                Coding = this.Coding,
                LevelConstraints = new List<List<string>>(this.LevelConstraints),
                MissingLevels = this.MissingLevels,
                PriceConstraint = this.PriceConstraint,
                Values = this.Values.Clone()
            };
            return oCopy;
        }
        //--------------------- Constructors ----------------------------------------//
        public CAttListMemberAna(SerializationInfo info, StreamingContext context)
        {
            // Reads the keys written by GetObjectData. Enums and the nested list are read with
            // GetValue and cast.
            AttributeListIndex = info.GetInt32("AttributeListIndex");
            Coding = (EUtilityCodingMethod.Enum)info.GetValue("Coding", typeof(EUtilityCodingMethod.Enum));
            MissingLevels = (EMissingLevels.Enum)info.GetValue("MissingLevels", typeof(EMissingLevels.Enum));
            PriceConstraint = (EPriceConstraint.Enum)info.GetValue("PriceConstraint", typeof(EPriceConstraint.Enum));
            LevelConstraints = (List<List<string>>)info.GetValue("LevelConstraints", typeof(List<List<string>>));
            Values = (CDoubleArray)info.GetValue("Values", typeof(CDoubleArray));
        }
    }//===========================End of Class CAttribListMemberAna======================//
}
