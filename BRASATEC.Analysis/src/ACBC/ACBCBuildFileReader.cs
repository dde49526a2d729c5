/*
 * Reads a versioned binary build file through a read-only memory-mapped view and turns its
 * sections into project attributes, engine settings and respondent records. Open maps the file and
 * checks the header, which holds the absolute start of each section. For version 0x00010100 it
 * also loads the table of respondent offsets and the list of IDs up front. For version 0x00010000,
 * respondent positions are found lazily by reading records in order, and ReadProjectData must run
 * first so that iNumIncludedLevels is set. Each section is read through a short-lived view
 * accessor sized to end where the next section in the file begins.
 */
using System;
using System.IO;
using System.Text;
using System.IO.MemoryMappedFiles;
using System.Collections.Generic;
using BRASATEC;
using BRASATEC.Analysis;
using BRASATEC.Analysis.ACBC;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.Analysis.ACBC
{
    public class ACBCBuildFileReader : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Path given to Open; it is stored here, and later reads go through the mapping only.
        /// </summary>
        private string strFile = string.Empty;
        /// <summary>
        /// Total file size in bytes, used as the end of the last section and of the last respondent
        /// record.
        /// </summary>
        private ulong ulFileLength;
        private MemoryMappedFile mmf;

        /// <summary>
        /// Format version from the header; only 0x00010000 and 0x00010100 pass ReadBuildFileHeader,
        /// and later code branches on it.
        /// </summary>
        private uint uiDataFileVersion;

        /// <summary>
        /// Absolute file positions of each section, read from the header; the engine offset is
        /// treated as absent when 0, and the last two are only read for version 0x00010100.
        /// </summary>
        private uint uiProjectDataOffset;
        private uint uiRespondentDataOffset;
        private uint uiEngineDataOffset;
        private uint uiRespOffsetOffset;
        private uint uiRespIDOffset;

        /// <summary>
        /// Respondent index to record position and length; filled all at once for version
        /// 0x00010100, and one entry at a time as respondents are read for version 0x00010000.
        /// </summary>
        private Dictionary<int, RespondentOffsetInfo> dicOffsets = new Dictionary<int, RespondentOffsetInfo>();
        /// <summary>
        /// Respondent IDs in index order, filled only for version 0x00010100; an empty list makes
        /// GetRespondentID read the ID from the record itself.
        /// </summary>
        private List<string> lstIDs = new List<string>();

        /// <summary>
        /// Total count of levels across all attributes, set by ReadProjectData; version 0x00010000
        /// records store one flag per level, so this sizes that array.
        /// </summary>
        private int iNumIncludedLevels;
        #endregion
        #region Public Properties
        /// <summary>
        /// Starts true and is cleared by MapRespondentIDs as soon as one ID does not parse as an
        /// unsigned integer.
        /// </summary>
        public bool NumericRespondentIDs { get; private set; }
        /// <summary>
        /// For version 0x00010100 this is the number of entries in the offset table; older files
        /// store the count in the respondent data header.
        /// </summary>
        public int NumRespondents
        {
            get
            {
                if (uiDataFileVersion >= 0x00010100)
                {
                    return dicOffsets.Count;
                }

                // The header holds an 8-byte ASCII tag; the count is the int32 at byte 12, so
                // bytes 8 to 11 are passed over.
                using (MemoryMappedViewAccessor viewAccessor =
                    mmf.CreateViewAccessor(uiRespondentDataOffset, 32, MemoryMappedFileAccess.Read))
                {
                    byte[] dataBlockType = new byte[8];
                    viewAccessor.ReadArray<byte>(0, dataBlockType, 0, 8);

                    string strDataBlockType = Encoding.ASCII.GetString(dataBlockType);
                    if (string.Compare(strDataBlockType, "RESPDATA") != 0)
                    {
                        throw new Exception("The respondent data header was not found at the proper location.");
                    }

                    int iNumRespondents = viewAccessor.ReadInt32(12);
                    return iNumRespondents;
                }
            }
        }

        /// <summary>
        /// Raw engine settings bytes, or null when the header gives no engine section.
        /// </summary>
        public byte[] EngineSettings
        {
            get
            {
                if (uiEngineDataOffset == 0)
                {
                    return null;
                }

                // The section is taken to end at the respondent data, or earlier at the offset
                // table when that table lies between the two, so the returned bytes contain no
                // other section.
                uint uiNextStartOffset = uiRespondentDataOffset;
                if (uiRespOffsetOffset < uiNextStartOffset && uiRespOffsetOffset > uiEngineDataOffset)
                {
                    uiNextStartOffset = uiRespOffsetOffset;
                }

                uint uiViewSize = uiNextStartOffset - uiEngineDataOffset;
                using(MemoryMappedViewAccessor viewAccessor =
                    mmf.CreateViewAccessor(uiEngineDataOffset, uiViewSize, MemoryMappedFileAccess.Read))
                {
                    byte[] byteEngineSettings = new byte[uiViewSize];
                    viewAccessor.ReadArray<byte>(0, byteEngineSettings, 0, Convert.ToInt32(uiViewSize));

                    return byteEngineSettings;
                }
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Private so that Open is the only way to build an instance, which ensures the file is
        /// mapped and its header read before any other member is used.
        /// </summary>
        private ACBCBuildFileReader()
        {
            NumericRespondentIDs = true;
        }

        /// <summary>
        /// Finalizer releases the mapping if Dispose was never called; Close tolerates being called
        /// twice.
        /// </summary>
        ~ACBCBuildFileReader()
        {
            this.Close();
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Checks the 8-byte ASCII tag, reads the version at byte 8 and then the section offsets at
        /// bytes 12 to 28; any other version throws.
        /// </summary>
        private void ReadBuildFileHeader()
        {
            using (MemoryMappedViewAccessor viewAccessor =
                mmf.CreateViewAccessor(0, 32, MemoryMappedFileAccess.Read))
            {
                byte[] dataBlockType = new byte[8];
                viewAccessor.ReadArray<byte>(0, dataBlockType, 0, 8);
                string strFileType = Encoding.ASCII.GetString(dataBlockType);
                if (string.Compare(strFileType, "ACBCBILD") != 0)
                {
                    throw new Exception("The build file contains an invalid header.");
                }

                uiDataFileVersion = viewAccessor.ReadUInt32(8);
                switch (uiDataFileVersion)
                {
                    case 0x00010000:
                    case 0x00010100:
                        uiProjectDataOffset = viewAccessor.ReadUInt32(12);
                        uiRespondentDataOffset = viewAccessor.ReadUInt32(16);
                        uiEngineDataOffset = viewAccessor.ReadUInt32(20);
                        if (uiDataFileVersion >= 0x00010100)
                        {
                            // The offset table must be mapped before the IDs, because
                            // MapRespondentIDs reads exactly as many IDs as the table has entries.
                            uiRespOffsetOffset = viewAccessor.ReadUInt32(24);
                            uiRespIDOffset = viewAccessor.ReadUInt32(28);

                            MapRespondentOffsets();
                            MapRespondentIDs();
                        }
                        return;
                    default:
                        throw new Exception("The build file is an unsupported version.");
                }
            }
        }

        /// <summary>
        /// Throws unless lngLength bytes fit in the view starting at lngOffset; with a capacity of
        /// 100, offset 90 and length 12, the check sees 12 &gt; 10 and throws. Comparing against
        /// the remaining room, instead of adding offset and length, keeps the test from
        /// overflowing.
        /// </summary>
        private static void CheckLength(MemoryMappedViewAccessor viewAccessor, long lngOffset, long lngLength)
        {
            if (lngOffset < 0 || lngLength < 0 || lngLength > viewAccessor.Capacity - lngOffset)
            {
                throw new Exception("The build file contains a length that extends past the end of its section.");
            }
        }

        /// <summary>
        /// Loads the table of absolute respondent record positions, a "RESPOFST" tag followed by
        /// one uint32 per respondent, and derives each record's length from the gap to the next
        /// position.
        /// </summary>
        private void MapRespondentOffsets()
        {
            if (uiRespOffsetOffset == 0)
            {
                throw new Exception("There is no respondent offset section.");
            }

            // The table ends at the nearest section start that lies after it; the ID section is
            // the first guess, and any engine, respondent or project section that starts between
            // the two moves the end closer.
            uint uiCutoff = uiRespIDOffset;
            if (uiEngineDataOffset > uiRespOffsetOffset && uiEngineDataOffset < uiCutoff)
            {
                uiCutoff = uiEngineDataOffset;
            }
            if (uiRespondentDataOffset > uiRespOffsetOffset && uiRespondentDataOffset < uiCutoff)
            {
                uiCutoff = uiRespondentDataOffset;
            }
            if (uiProjectDataOffset > uiRespOffsetOffset && uiProjectDataOffset < uiCutoff)
            {
                uiCutoff = uiProjectDataOffset;
            }
            uint uiViewLength = uiCutoff - uiRespOffsetOffset;

            using (MemoryMappedViewAccessor viewAccessor =
                mmf.CreateViewAccessor(uiRespOffsetOffset, uiViewLength, MemoryMappedFileAccess.Read))
            {
                byte[] dataBlockType = new byte[8];
                viewAccessor.ReadArray<byte>(0, dataBlockType, 0, 8);
                string strDataBlockType = Encoding.ASCII.GetString(dataBlockType);
                if (string.Compare(strDataBlockType, "RESPOFST") != 0)
                {
                    throw new Exception("The respondent offset header was not found at the proper location.");
                }

                dicOffsets.Clear();

                uint uiCurrentOffset = 8;
                // Every 4 bytes after the 8-byte tag is one entry, so a 48-byte view holds (48 -
                // 8) / 4 = 10 respondents.
                int iLength = Convert.ToInt32(uiViewLength - 8) / 4;
                for (int i = 0; i < iLength; i++)
                {
                    RespondentOffsetInfo offsetInfo = new RespondentOffsetInfo();
                    offsetInfo.Offset = viewAccessor.ReadUInt32(uiCurrentOffset);

                    dicOffsets[i] = offsetInfo;

                    uiCurrentOffset += 4;
                }

                // Each length is the gap to the next record and the last record runs to the end of
                // the file; with offsets 100, 160 and 250 in a 400-byte file, the lengths are 60,
                // 90 and 150.
                for (int i = 0; i < iLength - 1; i++)
                {
                    dicOffsets[i].Length = Convert.ToUInt32(dicOffsets[i + 1].Offset - dicOffsets[i].Offset);
                }
                dicOffsets[iLength - 1].Length = Convert.ToUInt32(ulFileLength - dicOffsets[iLength - 1].Offset);
            }
        }

        /// <summary>
        /// Reads one length-prefixed UTF-8 ID per entry of the offset table, after a "RESPDTID"
        /// tag, and clears NumericRespondentIDs if any ID is not an unsigned integer.
        /// </summary>
        private void MapRespondentIDs()
        {
            if (uiRespIDOffset == 0)
            {
                throw new Exception("There is no respondent id section.");
            }

            // The ID section ends at the file end unless another section starts after it, in which
            // case the nearest such start is used.
            ulong ulCutoff = ulFileLength;
            if (uiEngineDataOffset > uiRespIDOffset && uiEngineDataOffset < ulCutoff)
            {
                ulCutoff = uiEngineDataOffset;
            }
            if (uiRespondentDataOffset > uiRespIDOffset && uiRespondentDataOffset < ulCutoff)
            {
                ulCutoff = uiRespondentDataOffset;
            }
            if (uiProjectDataOffset > uiRespIDOffset && uiProjectDataOffset < ulCutoff)
            {
                ulCutoff = uiProjectDataOffset;
            }
            if (uiRespOffsetOffset > uiRespIDOffset && uiRespOffsetOffset < ulCutoff)
            {
                ulCutoff = uiRespOffsetOffset;
            }
            uint uiViewLength = Convert.ToUInt32(ulCutoff - uiRespIDOffset);

            using (MemoryMappedViewAccessor viewAccessor =
                mmf.CreateViewAccessor(uiRespIDOffset, uiViewLength, MemoryMappedFileAccess.Read))
            {
                byte[] dataBlockType = new byte[8];
                viewAccessor.ReadArray<byte>(0, dataBlockType, 0, 8);
                string strDataBlockType = Encoding.ASCII.GetString(dataBlockType);
                if (string.Compare(strDataBlockType, "RESPDTID") != 0)
                {
                    throw new Exception("The respondent offset header was not found at the proper location.");
                }

                lstIDs.Clear();

                uint uiCurrentOffset = 8;
                // The number of IDs is not stored in this section; it comes from the offset table,
                // so MapRespondentOffsets must already have run.
                int iLength = dicOffsets.Count;
                for (int i = 0; i < iLength; i++)
                {
                    // Each ID is a uint32 byte count followed by that many bytes, and the count is
                    // checked against what is left of the view before the buffer is allocated.
                    uint stringSize = viewAccessor.ReadUInt32(uiCurrentOffset);
                    uiCurrentOffset += 4;
                    CheckLength(viewAccessor, uiCurrentOffset, stringSize);

                    byte[] bytes = new byte[stringSize];
                    viewAccessor.ReadArray<byte>(uiCurrentOffset, bytes, 0, Convert.ToInt32(stringSize));
                    uiCurrentOffset += stringSize;

                    lstIDs.Add(Encoding.UTF8.GetString(bytes));

                    uint uiRespondentID = 0;
                    if (!uint.TryParse(lstIDs[i], out uiRespondentID))
                    {
                        this.NumericRespondentIDs = false;
                    }
                }
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Throws FileNotFoundException for a missing path, then maps the whole file read-only
        /// under a generated map name and validates its header, so a bad file fails here and not on
        /// first use.
        /// </summary>
        public static ACBCBuildFileReader Open(string strFile)
        {
            if (!File.Exists(strFile))
            {
                throw new FileNotFoundException("The following file does not exist: " + strFile);
            }

            FileInfo iBuildFile = new FileInfo(strFile);
            ACBCBuildFileReader bf = new ACBCBuildFileReader();
            bf.strFile = strFile;
            bf.ulFileLength = Convert.ToUInt64(iBuildFile.Length);
            bf.mmf = MemoryMappedFile.CreateFromFile(strFile, FileMode.Open, BRASATEC.UniqueIdentifier.Generate(), iBuildFile.Length, MemoryMappedFileAccess.Read);
            bf.ReadBuildFileHeader();

            return bf;
        }

        /// <summary>
        /// Fills the caller's variables from the "PROJDATA" section: the attributes with their
        /// levels, one omission option per attribute, the interaction pairs, the screener flag and
        /// the summed attribute index. It also sets iNumIncludedLevels, which GetRespondent needs
        /// for version 0x00010000 files.
        /// </summary>
        public void ReadProjectData(
            ref Data.Conjoint.Attribute[] atts,
            ref List<OmittedLevelOption> omissions,
            ref List<int[]> interactions,
            ref bool bScreenerParameter,
            ref int iSummedAttribute)
        {
            // The section end defaults to the engine section; the respondent data is used when
            // there is no engine section or when it lies between the two, and for version
            // 0x00010100 the offset table wins if it comes earlier still.
            uint uiNextOffset = uiEngineDataOffset;
            if (uiEngineDataOffset == 0
                || (uiRespondentDataOffset < uiNextOffset && uiRespondentDataOffset > uiProjectDataOffset))
            {
                uiNextOffset = uiRespondentDataOffset;
            }
            if (uiDataFileVersion >= 0x00010100
                && uiRespOffsetOffset < uiNextOffset && uiRespOffsetOffset > uiProjectDataOffset)
            {
                uiNextOffset = uiRespOffsetOffset;
            }

            uint uiViewSize = uiNextOffset - uiProjectDataOffset;
            using (MemoryMappedViewAccessor viewAccessor =
                mmf.CreateViewAccessor(uiProjectDataOffset, uiViewSize, MemoryMappedFileAccess.Read))
            {
                byte[] dataBlockType = new byte[8];
                viewAccessor.ReadArray<byte>(0, dataBlockType, 0, 8);
                string strDataBlockType = Encoding.ASCII.GetString(dataBlockType);
                if (string.Compare(strDataBlockType, "PROJDATA") != 0)
                {
                    throw new Exception("The project data header was not found at the project data offset.");
                }

                int iOffset = 8;
                // Layout after the tag: a uint32 size, which is read and passed over, then an
                // int16 attribute count.
                uint uiProjectSize = viewAccessor.ReadUInt32(iOffset);
                iOffset += 4;
                Int16 iAtts = viewAccessor.ReadInt16(iOffset);
                iOffset += 2;

                atts = new Data.Conjoint.Attribute[iAtts];
                omissions = new List<OmittedLevelOption>();
                iNumIncludedLevels = 0;
                for (int i = 0; i < iAtts; i++)
                {
                    atts[i] = new Data.Conjoint.Attribute();

                    // Each attribute starts with an int32 byte count and a UTF-8 label, followed
                    // by three uint16 codes: rank order, coding method and omission.
                    int iLength = viewAccessor.ReadInt32(iOffset);
                    iOffset += 4;
                    CheckLength(viewAccessor, iOffset, iLength);
                    byte[] label = new byte[iLength];

                    viewAccessor.ReadArray<byte>(iOffset, label, 0, iLength);
                    iOffset += iLength;

                    atts[i].Label = Encoding.UTF8.GetString(label);

                    UInt16 iOrder = viewAccessor.ReadUInt16(iOffset);
                    iOffset += 2;
                    // Codes 0 to 2 map to Descending, Ascending and None; any other value leaves
                    // RankOrder as the Attribute constructor set it.
                    switch (iOrder)
                    {
                        case 0:
                            atts[i].RankOrder = AttributeRankOrder.Descending;
                            break;
                        case 1:
                            atts[i].RankOrder = AttributeRankOrder.Ascending;
                            break;
                        case 2:
                            atts[i].RankOrder = AttributeRankOrder.None;
                            break;
                    }

                    UInt16 iCodingMethod = viewAccessor.ReadUInt16(iOffset);
                    iOffset += 2;
                    // Codes 0 to 8 select the coding method; any other value leaves the default in
                    // place.
                    switch (iCodingMethod)
                    {
                        case 0:
                            atts[i].CodingMethod = AttributeCodingMethod.Linear;
                            break;
                        case 1:
                            atts[i].CodingMethod = AttributeCodingMethod.Quadratic;
                            break;
                        case 2:
                            atts[i].CodingMethod = AttributeCodingMethod.Cubic;
                            break;
                        case 3:
                            atts[i].CodingMethod = AttributeCodingMethod.Square_Root;
                            break;
                        case 4:
                            atts[i].CodingMethod = AttributeCodingMethod.Piecewise;
                            break;
                        case 5:
                            atts[i].CodingMethod = AttributeCodingMethod.Spline;
                            break;
                        case 6:
                            atts[i].CodingMethod = AttributeCodingMethod.PartWorth;
                            break;
                        case 7:
                            atts[i].CodingMethod = AttributeCodingMethod.LogLinear;
                            break;
                        case 8:
                            atts[i].CodingMethod = AttributeCodingMethod.PriorAndFixed;
                            break;
                    }

                    UInt16 uiOmitted = viewAccessor.ReadUInt16(iOffset);
                    iOffset += 2;
                    // Only codes 0 to 3 add an entry, so the list has one entry per attribute only
                    // when every code is in that range.
                    switch (uiOmitted)
                    {
                        case 0:
                            omissions.Add(OmittedLevelOption.NoLevelsOmitted);
                            break;
                        case 1:
                            omissions.Add(OmittedLevelOption.LevelsOmitted);
                            break;
                        case 2:
                            omissions.Add(OmittedLevelOption.WorstLevelsOmitted);
                            break;
                        case 3:
                            omissions.Add(OmittedLevelOption.NotAvailableOmitted);
                            break;
                    }
                    Int16 iLevels = viewAccessor.ReadInt16(iOffset); //number of levels
                    iOffset += 2;
                    // Each level is a length-prefixed UTF-8 label followed by a double value, 12
                    // bytes plus the label length.
                    for (int j = 0; j < iLevels; j++)
                    {
                        iLength = viewAccessor.ReadInt32(iOffset);
                        iOffset += 4;
                        CheckLength(viewAccessor, iOffset, iLength);
                        label = new byte[iLength];

                        viewAccessor.ReadArray<byte>(iOffset, label, 0, iLength);
                        iOffset += iLength;
                        string strLabel = Encoding.UTF8.GetString(label);
                        double dblValue = viewAccessor.ReadDouble(iOffset);
                        iOffset += 8;

                        atts[i].AddLevel(new AttributeLevel() { Label = strLabel, Value = dblValue });
                    }
                    // Running total across attributes; with attributes of 3, 4 and 2 levels it
                    // ends at 9, the number of per-level flags in each version 0x00010000
                    // respondent record.
                    iNumIncludedLevels += iLevels;
                }

                // Interactions are an int16 count followed by pairs of int16 attribute indices.
                Int16 iNumInteractions = viewAccessor.ReadInt16(iOffset);
                iOffset += 2;
                interactions = new List<int[]>();

                for (int i = 0; i < iNumInteractions; i++)
                {
                    Int16 att1 = viewAccessor.ReadInt16(iOffset);
                    iOffset += 2;
                    Int16 att2 = viewAccessor.ReadInt16(iOffset);
                    iOffset += 2;
                    interactions.Add(new int[] { att1, att2 });
                }

                // Version 0x00010000 has an attribute description block here: an int16 count, 12
                // bytes per entry and 2 trailing bytes, all passed over so that the screener byte
                // is found.
                if (uiDataFileVersion == 0x00010000)
                {
                    Int16 uiNumAttributeDescriptions = viewAccessor.ReadInt16(iOffset);
                    iOffset += 2;
                    for (int i = 0; i < uiNumAttributeDescriptions; i++)
                    {
                        iOffset += 12;
                    }
                    iOffset += 2;
                }

                byte bScreenerParam = viewAccessor.ReadByte(iOffset);
                iOffset += 1;
                // Any nonzero byte turns the screener parameter on.
                bScreenerParameter = bScreenerParam == 0 ? false : true;
                iSummedAttribute = viewAccessor.ReadInt32(iOffset);
                iOffset += 4;
            }
        }

        /// <summary>
        /// Deserializes respondent idx into resp. For version 0x00010100, positions come from the
        /// offset table and IDs from lstIDs. For version 0x00010000, a position is found the first
        /// time it is needed: respondent 0 follows the 16-byte respondent header, and each later
        /// one follows the previous record. The record before idx must therefore already be in
        /// dicOffsets, so indexes have to be visited in ascending order starting from 0.
        /// </summary>
        public void GetRespondent(int idx, ref BuildRespondent resp)
        {
            if (!dicOffsets.ContainsKey(idx))
            {
                RespondentOffsetInfo offsetInfo = new RespondentOffsetInfo();
                if (idx == 0)
                {
                    offsetInfo.Offset = uiRespondentDataOffset + 8 + 4 + 4;
                }
                else
                {
                    // A length still 0 (only the ID was read) is learned by reading the record.
                    if (dicOffsets[idx - 1].Length == 0)
                    {
                        BuildRespondent prev = null;
                        GetRespondent(idx - 1, ref prev);
                    }
                    offsetInfo.Offset = dicOffsets[idx - 1].Offset + dicOffsets[idx - 1].Length;
                }
                // Length 0 marks the record's size as unknown; the view below is then made with
                // size 0, which CreateViewAccessor maps from the offset to the end of the file,
                // and the real size is stored once the record has been read.
                offsetInfo.Length = 0;
                dicOffsets[idx] = offsetInfo;
            }

            if (uiDataFileVersion >= 0x00010100)
            {
                using (MemoryMappedViewAccessor viewAccessor =
                    mmf.CreateViewAccessor(Convert.ToInt64(dicOffsets[idx].Offset), Convert.ToInt64(dicOffsets[idx].Length), MemoryMappedFileAccess.Read))
                {
                    long lngOffset = 0;
                    // A record starts with a 4-byte length, which is passed over; Deserialize
                    // returns the number of bytes it consumed, so lngOffset ends at the size of
                    // the record.
                    int iRecordLength = viewAccessor.ReadInt32(lngOffset);
                    lngOffset += 4;
                    resp = new BuildRespondent();
                    resp.ID = this.lstIDs[idx];
                    lngOffset += resp.Deserialize(viewAccessor, lngOffset);

                    if (dicOffsets[idx].Length == 0)
                    {
                        dicOffsets[idx].Length = Convert.ToUInt32(lngOffset);
                    }
                }
            }
            else
            {
                using (MemoryMappedViewAccessor viewAccessor =
                    mmf.CreateViewAccessor(Convert.ToInt64(dicOffsets[idx].Offset), Convert.ToInt64(dicOffsets[idx].Length), MemoryMappedFileAccess.Read))
                {
                    long lngOffset = 0;
                    resp = new BuildRespondent();
                    // In version 0x00010000 the ID is an int32 stored in the record, followed by a
                    // double weight; these files carry no demographics.
                    resp.ID = viewAccessor.ReadInt32(lngOffset).ToString();
                    lngOffset += 4;
                    resp.Weight = viewAccessor.ReadDouble(lngOffset);
                    lngOffset += 8;
                    resp.Demographics = null;

                    // One byte-sized flag per included level, so ReadProjectData must have set
                    // iNumIncludedLevels beforehand.
                    CheckLength(viewAccessor, lngOffset, iNumIncludedLevels);
                    resp.IncludedLevels = new bool[iNumIncludedLevels];
                    viewAccessor.ReadArray<bool>(lngOffset, resp.IncludedLevels, 0, iNumIncludedLevels);
                    lngOffset += resp.IncludedLevels.Length;

                    // Each constraint starts with an int16 type and an int16 attribute number;
                    // type 0 is a level pair with two more int16 values and a GreaterThan
                    // comparator, and any other type is a linear-zero constraint with an int16
                    // flag where 0 means LessThan and anything else means GreaterThan.
                    Int16 iNumConstraints = viewAccessor.ReadInt16(lngOffset);
                    lngOffset += 2;

                    if (iNumConstraints > 0)
                    {
                        resp.Constraints = new Constraint[iNumConstraints];

                        for (int i = 0; i < iNumConstraints; i++)
                        {
                            Int16 iConstraintType = viewAccessor.ReadInt16(lngOffset);
                            lngOffset += 2;
                            Int16 iAttrNumber = viewAccessor.ReadInt16(lngOffset);
                            lngOffset += 2;

                            if (iConstraintType == 0)
                            {
                                resp.Constraints[i] = new Constraint()
                                {
                                    Type = ConstraintType.Level,
                                    Comparator = ConstraintComparator.GreaterThan,
                                    Attribute = iAttrNumber
                                };

                                resp.Constraints[i].Level1 = viewAccessor.ReadInt16(lngOffset);
                                lngOffset += 2;
                                resp.Constraints[i].Level2 = viewAccessor.ReadInt16(lngOffset);
                                lngOffset += 2;
                            }
                            else
                            {
                                resp.Constraints[i] = new Constraint()
                                {
                                    Type = ConstraintType.LinearZero,
                                    Attribute = iAttrNumber
                                };

                                Int16 iEquality = viewAccessor.ReadInt16(lngOffset);
                                lngOffset += 2;
                                resp.Constraints[i].Comparator = iEquality == 0 ? ConstraintComparator.LessThan : ConstraintComparator.GreaterThan;
                            }
                        }
                    }
                    else
                    {
                        resp.Constraints = null;
                    }

                    int iNumTasks = viewAccessor.ReadInt32(lngOffset);
                    lngOffset += 4;
                    if (iNumTasks > 0)
                    {
                        // A quick bound check: each task needs at least 18 bytes (type, two counts
                        // and 8 trailing bytes), so 5 tasks need 90 bytes before any task is
                        // parsed.
                        CheckLength(viewAccessor, lngOffset, (long)iNumTasks * (2 + 4 + 4 + 4 + 4));
                        resp.Tasks = new BuildRespondent.Task[iNumTasks];
                        for (int i = 0; i < iNumTasks; i++)
                        {
                            resp.Tasks[i] = new BuildRespondent.Task();

                            Int16 iTaskType = viewAccessor.ReadInt16(lngOffset);
                            lngOffset += 2;
                            // Codes 0 to 2 map to BYO, Screener and Standard; other codes leave
                            // the Task default.
                            switch (iTaskType)
                            {
                                case 0:
                                    resp.Tasks[i].Type = TaskType.BYO;
                                    break;
                                case 1:
                                    resp.Tasks[i].Type = TaskType.Screener;
                                    break;
                                case 2:
                                    resp.Tasks[i].Type = TaskType.Standard;
                                    break;
                            }

                            int iNumAlternatives = viewAccessor.ReadInt32(lngOffset);
                            lngOffset += 4;
                            int iNumAttributes = viewAccessor.ReadInt32(lngOffset);
                            lngOffset += 4;
                            if (iNumAlternatives < 0 || iNumAttributes < 0)
                            {
                                throw new Exception("The build file contains an invalid task size.");
                            }
                            // Each alternative is one double per attribute followed by an int32
                            // choice value; 3 alternatives with 4 attributes take 3 * (4 * 8 + 4)
                            // = 108 bytes.
                            CheckLength(viewAccessor, lngOffset, (long)iNumAlternatives * ((long)iNumAttributes * 8 + 4));

                            resp.Tasks[i].X = CollectionExtensions.AllocateMatrix<double>(iNumAlternatives, iNumAttributes);
                            resp.Tasks[i].Y = new double[iNumAlternatives];

                            for (int j = 0; j < iNumAlternatives; j++)
                            {
                                for (int k = 0; k < iNumAttributes; k++)
                                {
                                    resp.Tasks[i].X[j][k] = viewAccessor.ReadDouble(lngOffset);
                                    lngOffset += 8;
                                }
                                resp.Tasks[i].Y[j] = viewAccessor.ReadInt32(lngOffset);
                                lngOffset += 4;
                            }

                            // Each task ends with two 4-byte fields that are passed over.
                            lngOffset += 4 + 4;
                        }
                    }
                    else
                    {
                        resp.Tasks = null;
                    }

                    // Stores the number of bytes consumed, so the next respondent's position is
                    // this record's position plus this length.
                    if (dicOffsets[idx].Length == 0)
                    {
                        dicOffsets[idx].Length = Convert.ToUInt32(lngOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored ID when lstIDs covers idx (version 0x00010100). Otherwise it finds
        /// the record position the same way GetRespondent does and reads the int32 ID at the start
        /// of the record.
        /// </summary>
        public string GetRespondentID(int idx)
        {
            if (lstIDs.Count > 0 && idx < lstIDs.Count)
            {
                return lstIDs[idx];
            }

            // The same in-order offset discovery as GetRespondent. The length stays 0 here; the
            // next respondent's offset reads this record first to learn it.
            if (!dicOffsets.ContainsKey(idx))
            {
                RespondentOffsetInfo offsetInfo = new RespondentOffsetInfo();
                if (idx == 0)
                {
                    offsetInfo.Offset = uiRespondentDataOffset + 8 + 4 + 4;
                }
                else
                {
                    // A length still 0 (only the ID was read) is learned by reading the record.
                    if (dicOffsets[idx - 1].Length == 0)
                    {
                        BuildRespondent prev = null;
                        GetRespondent(idx - 1, ref prev);
                    }
                    offsetInfo.Offset = dicOffsets[idx - 1].Offset + dicOffsets[idx - 1].Length;
                }
                offsetInfo.Length = 0;
                dicOffsets[idx] = offsetInfo;
            }

            using (MemoryMappedViewAccessor viewAccessor =
                    mmf.CreateViewAccessor(Convert.ToInt64(dicOffsets[idx].Offset), Convert.ToInt64(dicOffsets[idx].Length), MemoryMappedFileAccess.Read))
            {
                string strID = viewAccessor.ReadInt32(0).ToString();

                return strID;
            }
        }

        /// <summary>
        /// Releases the mapping and clears the field, so a second call does nothing; any later read
        /// then fails because no mapping is left.
        /// </summary>
        public void Close()
        {
            if (mmf != null)
            {
                mmf.Dispose();
                mmf = null;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Same effect as Close; the finalizer also calls Close, so a reader that was never
        /// disposed still releases its mapping.
        /// </summary>
        public void Dispose()
        {
            this.Close();
        }

        #endregion

        #region Private Classes

        /// <summary>
        /// Location of one respondent record: Offset is an absolute file position and Length its
        /// byte size, where 0 means not yet known for version 0x00010000 files.
        /// </summary>
        private class RespondentOffsetInfo
        {
            #region Properties

            public ulong Offset { get; set; }
            public uint Length { get; set; }

            #endregion
            #region Constructors

            public RespondentOffsetInfo()
            {
            }

            #endregion
        }
        #endregion
    }
}
