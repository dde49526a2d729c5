using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The design settings of a MaxDiff exercise: the number of items (-1 while the exercise has no list), items
    /// per set, versions and iterations, the seed, whether individual designs may lack connectivity, and the
    /// prohibited item pairs. Any change that alters the design gives it a new DesignId (seconds since
    /// CGlobalVariables.Epoch, as CCBCDesignParams counts it), so a design file made before no longer matches.
    /// Stored in the study file as a version line followed by the settings.
    /// </summary>
    [Serializable]
    public class CMaxDiffDesignParams : StorableModel<CMaxDiffDesignParams>, IEquatable<CMaxDiffDesignParams>
    {
        private const int CurrentVersion = 1;

        private DateTime m_dtmDesignID = DateTime.Now;
        private CMaxDiffProhibitions m_oProhibitions = new CMaxDiffProhibitions();

        public int NumItems { get; set; }

        public int NumItemsPerSet { get; set; }

        public int NumVersions { get; set; }

        public int NumIterations { get; set; }

        public int DesignSeed { get; set; }

        public bool AllowLackingConnectivity { get; set; }

        public Int64 DesignId
        {
            get { return (Int64)m_dtmDesignID.Subtract(CGlobalVariables.Singleton.Epoch).TotalSeconds; }
            set { m_dtmDesignID = CGlobalVariables.Singleton.Epoch.AddSeconds(value); }
        }

        /// <summary>
        /// Setting the prohibitions stores a copy and gives the design a new id.
        /// </summary>
        public CMaxDiffProhibitions Prohibitions
        {
            set
            {
                m_oProhibitions = value.Clone();
                NewDesignID();
            }
        }

        /// <summary>
        /// A copy of the prohibitions; changing it leaves the design alone until it is set back.
        /// </summary>
        public CMaxDiffProhibitions ProhibitionsClone
        {
            get { return m_oProhibitions.Clone(); }
        }

        public CMaxDiffDesignParams()
        {
            NumItems = -1;
            NumItemsPerSet = 4;
            NumVersions = 300;
            NumIterations = 1000;
            DesignSeed = 1;
            AllowLackingConnectivity = false;
        }

        public CMaxDiffDesignParams(SerializationInfo info, StreamingContext context)
        {
            NumItems = info.GetInt32("NumItems");
            NumItemsPerSet = info.GetInt32("NumItemsPerSet");
            NumVersions = info.GetInt32("NumVersions");
            NumIterations = info.GetInt32("NumIterations");
            DesignSeed = info.GetInt32("DesignSeed");
            AllowLackingConnectivity = info.GetBoolean("AllowLackingConnectivity");
            m_dtmDesignID = info.GetDateTime("DesignID");
            m_oProhibitions = (CMaxDiffProhibitions)info.GetValue("Prohibitions", typeof(CMaxDiffProhibitions));
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("NumItems", NumItems);
            info.AddValue("NumItemsPerSet", NumItemsPerSet);
            info.AddValue("NumVersions", NumVersions);
            info.AddValue("NumIterations", NumIterations);
            info.AddValue("DesignSeed", DesignSeed);
            info.AddValue("AllowLackingConnectivity", AllowLackingConnectivity);
            info.AddValue("DesignID", m_dtmDesignID);
            info.AddValue("Prohibitions", m_oProhibitions);
        }

        /// <summary>
        /// Stamps the design with a new id (one-second resolution).
        /// </summary>
        public void NewDesignID()
        {
            m_dtmDesignID = DateTime.Now;
        }

        /// <summary>
        /// lNumItems items were inserted into the exercise's list at lInsertIdx.
        /// </summary>
        public void HandleAddItems(int lInsertIdx, int lNumItems)
        {
            if (NumItems >= 0)
            {
                NumItems += lNumItems;
            }
            m_oProhibitions.HandleAddItems(lInsertIdx, lNumItems);
            NewDesignID();
        }

        public void HandleDeleteItem(int lItem)
        {
            if (NumItems > 0)
            {
                NumItems--;
            }
            m_oProhibitions.HandleDeleteItem(lItem);
            NewDesignID();
        }

        public void HandleMoveItemDown(int lItem)
        {
            m_oProhibitions.HandleMoveItemDown(lItem);
            NewDesignID();
        }

        public void HandleMoveItemUp(int lItem)
        {
            m_oProhibitions.HandleMoveItemUp(lItem);
            NewDesignID();
        }

        /// <summary>
        /// True when both describe the same design: the same settings and prohibitions (the id is not compared).
        /// </summary>
        public bool Equals(CMaxDiffDesignParams oOther)
        {
            return oOther != null
                && NumItems == oOther.NumItems
                && NumItemsPerSet == oOther.NumItemsPerSet
                && NumVersions == oOther.NumVersions
                && NumIterations == oOther.NumIterations
                && DesignSeed == oOther.DesignSeed
                && AllowLackingConnectivity == oOther.AllowLackingConnectivity
                && m_oProhibitions.SameAs(oOther.m_oProhibitions);
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            NumItems = oStudyFile.Stream.ReadLineInt32();
            NumItemsPerSet = oStudyFile.Stream.ReadLineInt32();
            NumVersions = oStudyFile.Stream.ReadLineInt32();
            NumIterations = oStudyFile.Stream.ReadLineInt32();
            DesignSeed = oStudyFile.Stream.ReadLineInt32();
            AllowLackingConnectivity = oStudyFile.Stream.ReadLineBoolean();
            DesignId = oStudyFile.Stream.ReadLineInt64();
            m_oProhibitions.Load(oStudyFile);
        }

        /// <summary>
        /// Writes the settings in the order Load reads them.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(NumItems);
            oStudyFile.Stream.WriteLine(NumItemsPerSet);
            oStudyFile.Stream.WriteLine(NumVersions);
            oStudyFile.Stream.WriteLine(NumIterations);
            oStudyFile.Stream.WriteLine(DesignSeed);
            oStudyFile.Stream.WriteLine(AllowLackingConnectivity);
            oStudyFile.Stream.WriteLine(DesignId);
            m_oProhibitions.Save(oStudyFile);
        }

        public override CMaxDiffDesignParams Clone()
        {
            return new CMaxDiffDesignParams
            {
                NumItems = NumItems,
                NumItemsPerSet = NumItemsPerSet,
                NumVersions = NumVersions,
                NumIterations = NumIterations,
                DesignSeed = DesignSeed,
                AllowLackingConnectivity = AllowLackingConnectivity,
                m_dtmDesignID = m_dtmDesignID,
                m_oProhibitions = m_oProhibitions.Clone()
            };
        }
    }
}
