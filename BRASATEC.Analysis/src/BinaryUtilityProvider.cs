/*
 * Writes and reads a binary file of per-respondent utilities: a header of two int32 counts, then
 * fixed-length float records (fit followed by utilities), then length-prefixed UTF-8 ids. Create
 * serializes an IIndividualUtilities source in that order. Open reads the header and ids with a
 * BinaryReader, seeking past the records, then maps the file into memory so GetRespondent can read
 * a single record by offset. An id's position in the list is its record index, so ids and records
 * must be in the same order. Dispose releases the mapping, and the finalizer calls it as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.MemoryMappedFiles;

using BRASATEC.Application;

namespace BRASATEC.Analysis
{
    /// <summary>
    /// File format
    /// 1) RespondentCount (int32)
    /// 2) UtilityCount    (int32)
    /// 3) For each respondent
    ///      Fit                    (float)
    ///      An array of utilities  (float[])
    /// 4) A list of ids.  Each id is a string prefixed by its length (4 byte int32)
    /// </summary>
    public class BinaryUtilityProvider : IUtilityFileDataProvider, IDisposable
    {
        /// <summary>
        /// An id's index in this list is the index of its record in the data block. RespondentCount
        /// is taken from this list, not from the header.
        /// </summary>
        private List<string> lstRespIDs = new List<string>();
        private MemoryMappedFile mmf;

        /// <summary>
        /// The header is two int32 counts, so the first record starts at byte 8.
        /// </summary>
        private readonly int iDataOffset = sizeof(int) * 2;
        /// <summary>
        /// Bytes per record: 4 for the fit plus 4 per utility. Open sets this value.
        /// </summary>
        private int iRecordLength;

        // Static

        public static void Create(string strFile, IIndividualUtilities utilities)
        {
            try
            {
                TraceTimer t = new TraceTimer(String.Format("Create {0}", strFile));

                // USE MODE BINARY TO FORCE WRITING OF FLOATs AND INTs
                using (BinaryWriter bw = new BinaryWriter(File.Create(strFile)))
                {
                    // The header order must match the order in which Open reads it back.
                    bw.Write(utilities.RespondentCount);
                    bw.Write(utilities.UtilityCount);

                    int i, j;
                    for (i = 0; i < utilities.RespondentCount; i++)
                    {
                        UtilityRecord u = utilities.GetRespondent(i);
                        // Values are narrowed to float so that each record is exactly 4 *
                        // (UtilityCount + 1) bytes; with 10 utilities, that is 44 bytes.
                        bw.Write(Convert.ToSingle(u.UtilityFit));
                        for (j = 0; j < utilities.UtilityCount; j++)
                        {
                            bw.Write(Convert.ToSingle(u.Utilities[j]));
                        }
                    }

                    List<string> lstIDs = utilities.RespondentIDs.ToList();
                    foreach (string strID in lstIDs)
                    {
                        // The length prefix counts UTF-8 bytes, not characters, so ids with
                        // multi-byte characters read back intact.
                        byte[] vec = Encoding.UTF8.GetBytes(strID);
                        bw.Write(vec.Length);
                        bw.Write(vec);
                    }
                }

                t.Finish(false);
            }
            catch (Exception exc)
            {
                // Any failure is rethrown with only its message; the inner exception is not kept.
                throw new Exception(String.Format("An error occurred writing the utility file.\n\nMore information: {0}", exc.Message));
            }
        }

        public static BinaryUtilityProvider Open(string strFile)
        {
            try
            {
                TraceTimer t = new TraceTimer(String.Format("Open {0}", strFile));

                int iRespondentCount = 0, iUtilityPerResp = 0;
                int iRecordLength = 0;
                List<string> id = new List<string>();

                // This reader is disposed before the file is memory-mapped below, so its open
                // stream does not conflict with the mapping.
                using (BinaryReader br = new BinaryReader(File.Open(strFile, FileMode.Open)))
                {
                    // respondent count (# of respondents)
                    iRespondentCount = br.ReadInt32();

                    // utility count (# of utilities per respondent)
                    iUtilityPerResp = br.ReadInt32();

                    // Note: fit is counted here as well
                    iRecordLength = (iUtilityPerResp + 1) * sizeof(float);

                    // skip
                    br.BaseStream.Seek(iRecordLength * iRespondentCount, SeekOrigin.Current);

                    // read ids
                    for (int i = 0; i < iRespondentCount; i++)
                    {
                        // The id block starts right after the records; with 44-byte records and 3
                        // respondents, that is 8 + 3 * 44 = 140 bytes into the file.
                        int length = br.ReadInt32();
                        byte[] lst = br.ReadBytes(length);
                        // Ids are read in file order, so the i-th id belongs to the i-th record.
                        id.Add(Encoding.UTF8.GetString(lst));
                    }
                }

                BinaryUtilityProvider p = new BinaryUtilityProvider();

                p.DataFile = strFile;
                // The whole file is mapped once, and each GetRespondent call reads through a
                // short-lived view of this mapping.
                p.mmf = MemoryMappedFile.CreateFromFile(p.DataFile, FileMode.Open);    
                p.UtilityCount = iUtilityPerResp;
                p.iRecordLength = iRecordLength;
                p.lstRespIDs = id;

                t.Finish(false);
                return p;

            }
            catch (IOException exc)
            {
                // The original IOException is kept as the inner exception.
                throw new IOException(String.Format("The file '{0}' could not be opened.  It may be open in another application.", strFile), exc);
            }
            catch (Exception exc)
            {
                throw new Exception(String.Format("An error occurred reading the utility file.  The file may be corrupted.\n\nMore information: {0}", exc.Message));
            }
        }

        #region IUtilityProvider Members

        public string Name
        {
            get { return "Binary Individual Utilities"; }
        }

        public UtilityProviderType ProviderType
        {
            get { return UtilityProviderType.File; }
        }

        public UtilityType UtilityType
        {
            get { return Analysis.UtilityType.Individual; }
        }

        public bool SupportsFitStatistic
        {
            get { return true; }
        }

        public int UtilityCount
        {
            get;
            private set;
        }

        #endregion

        #region IUtilityFileProvider Members

        public string FileFilter
        {
            get { return "Binary utility files (*.*)|*.*"; }
        }

        public string DataFile
        {
            get;
            private set;
        }

        public int RespondentCount
        {
            get { return lstRespIDs.Count; }
        }

        public IEnumerable<string> RespondentIDs
        {
            get { return lstRespIDs; }
        }

        #endregion

        public bool IsRespondentAvailable(string strID)
        {
            // This is a linear search over all ids.
            return lstRespIDs.Contains(strID);
        }

        public UtilityRecord GetRespondent(string strID)
        {
            // An unknown id gives -1, and the list indexer in GetRespondent(int) then throws.
            int idx = lstRespIDs.IndexOf(strID);
            return GetRespondent(idx);
        }

        public UtilityRecord GetRespondent(int idx)
        {
            // idx must lie between 0 and RespondentCount - 1.
            string strID = lstRespIDs[idx];

            UtilityRecord ret = new UtilityRecord() { ID = strID, Weight = 1.0};

            // stash preliminaries
            ret.Utilities = new double[UtilityCount];

            // BEGIN READ
            long jmp = iDataOffset + (idx * iRecordLength);
            // The view covers exactly one record. For example, with 44-byte records, idx 2 starts
            // at 8 + 2 * 44 = 96.
            using (MemoryMappedViewAccessor accessor = mmf.CreateViewAccessor(jmp, iRecordLength))
            {
                float fFit = accessor.ReadSingle(0);
                float[] f = new float[UtilityCount];
                // The utilities begin at byte 4 of the view, after the fit float.
                accessor.ReadArray<float>(4, f, 0, UtilityCount);             

                ret.UtilityFit = fFit;
                // The floats are widened to double, which is the type that UtilityRecord.Utilities
                // uses.
                ret.Utilities = f.Select(new Func<float, double>((float i) => { return i; })).ToArray();
            }
            // END READ

            return ret;
        }

        public void Dispose()
        {
            // Only Open assigns mmf, so a provider not built through Open has no mapping to
            // release.
            if (mmf != null)
            {
                mmf.Dispose();
            }

        }

        ~BinaryUtilityProvider()
        {
            this.Dispose();
        }
    }
}
