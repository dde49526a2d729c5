/*
 * Holds the settings used to generate a CVA design and a DesignId timestamp that identifies the
 * design built from them. Each property setter that receives a different value calls NewDesignID
 * before storing it, so any real change to the settings moves DesignId to the current time. The
 * settings persist in two ways: Save and Load write and read one value per line in a fixed order,
 * headed by a format version; GetObjectData and the serialization constructor use named keys.
 * Clone copies every field, including the DesignId timestamp, while Equals compares only the seven
 * generation settings.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CCVADesignParams : StorableModel<CCVADesignParams>, IEquatable<CCVADesignParams>
    {
        /// <summary>
        /// Save writes this as the first line, and Load rejects any other value, so the line order
        /// below it must change together with this number.
        /// </summary>
        private const int CurrentVersion = 1;

        private bool m_bThrowOutObviousTasks;
        private ECvaWebTaskType.Enum m_enumTaskType;
        private int m_lDesignSeed;
        private int m_lNumTasks;
        private int m_lNumVersions;
        private int m_lTaskPoolMultiplier;
        private int m_lVersionPoolMultiplier;

        /// <summary>
        /// When true, obvious tasks will be thrown out when tasks are generated.
        /// </summary>
        public bool ThrowOutObviousTasks
        {
            get
            {
                return m_bThrowOutObviousTasks;
            }
            set
            {
                // The comparison keeps the current DesignId when a caller assigns the value
                // already stored, so only a real change creates a new ID; the other setters follow
                // the same rule.
                if (m_bThrowOutObviousTasks != value)
                {
                    // Without this call, changed settings would keep the old DesignId, and a
                    // design file made from them would share the ID of the one made from the
                    // previous settings.
                    NewDesignID();
                    m_bThrowOutObviousTasks = value;
                }
            }
        }

        /// <summary>
        /// Single Concept Task or Pairwise Task
        /// </summary>
        public ECvaWebTaskType.Enum TaskType
        {
            get
            {
                return m_enumTaskType;
            }
            set
            {
                if (m_enumTaskType != value)
                {
                    NewDesignID();
                    m_enumTaskType = value;
                }
            }
        }

        /// <summary>
        /// Random Seed used when the design is generated.
        /// </summary>
        public int DesignSeed
        {
            get
            {
                return m_lDesignSeed;
            }
            set
            {
                if (m_lDesignSeed != value)
                {
                    NewDesignID();
                    m_lDesignSeed = value;
                }
            }
        }

        /// <summary>
        /// The length of each version of the interview design. This determines the number of tasks that are generated for each version.
        /// </summary>
        public int NumTasks
        {
            get
            {
                return m_lNumTasks;
            }
            set
            {
                if (m_lNumTasks != value)
                {
                    NewDesignID();
                    m_lNumTasks = value;
                }
            }
        }

        /// <summary>
        /// How many versions of the interview will be generated.
        /// </summary>
        public int NumVersions
        {
            get
            {
                return m_lNumVersions;
            }
            set
            {
                if (m_lNumVersions != value)
                {
                    NewDesignID();
                    m_lNumVersions = value;
                }
            }
        }

        /// <summary>
        /// Multiplier on the number of tasks in a version, used to set the size of the pool of potential tasks to draw from.
        /// </summary>
        public int TaskPoolMultiplier
        {
            get
            {
                return m_lTaskPoolMultiplier;
            }
            set
            {
                if (m_lTaskPoolMultiplier != value)
                {
                    NewDesignID();
                    m_lTaskPoolMultiplier = value;
                }
            }
        }

        /// <summary>
        /// Multiplier on the number of versions, used to set the size of the pool of potential designs to draw from.
        /// </summary>
        public int VersionPoolMultiplier
        {
            get
            {
                return m_lVersionPoolMultiplier;
            }
            set
            {
                if (m_lVersionPoolMultiplier != value)
                {
                    NewDesignID();
                    m_lVersionPoolMultiplier = value;
                }
            }
        }

        /// <summary>
        /// Indicates whether advanced settings are to be shown in the UI (they are hidden by default).
        /// </summary>
        public bool ShowAdvanced { get; set; }
        #region IO

        public override void Load(CStudyFile oStudyFile)
        {
            // This line must be read before any field, because its value picks the reader used for
            // the rest of the block.
            int lFileVersion = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> fnLoad;
            bool bCloning = true;

            // Only the current version has a reader; any other value throws and reports the stream
            // line that held the version number.
            if (lFileVersion == CurrentVersion)
            {
                fnLoad = ReadStudyFileCurrentVersion;
                bCloning = false;
            }
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            if (bCloning && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Fields are read in exactly the order Save writes them; reordering either side shifts
            // every later value onto the wrong field.
            fnLoad(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            // The layout is the version, then seven design settings, then ShowAdvanced, then
            // DesignId as whole seconds, one per line.
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(ThrowOutObviousTasks);
            oStudyFile.Stream.WriteLine((int)TaskType);
            oStudyFile.Stream.WriteLine(DesignSeed);
            oStudyFile.Stream.WriteLine(NumTasks);
            oStudyFile.Stream.WriteLine(NumVersions);
            oStudyFile.Stream.WriteLine(TaskPoolMultiplier);
            oStudyFile.Stream.WriteLine(VersionPoolMultiplier);
            oStudyFile.Stream.WriteLine(ShowAdvanced);
            // DesignId is stored as seconds, so any fraction of a second in the timestamp is lost
            // on the round trip through the study file.
            oStudyFile.Stream.WriteLine(DesignId.ToString());
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // Fields are assigned directly rather than through the setters, so loading does not
            // call NewDesignID, and the stored ID survives.
            m_bThrowOutObviousTasks = oStudyFile.Stream.ReadLineBoolean();
            m_enumTaskType = (ECvaWebTaskType.Enum)oStudyFile.Stream.ReadLineInt32();
            m_lDesignSeed = oStudyFile.Stream.ReadLineInt32();
            m_lNumTasks = oStudyFile.Stream.ReadLineInt32();
            m_lNumVersions = oStudyFile.Stream.ReadLineInt32();
            m_lTaskPoolMultiplier = oStudyFile.Stream.ReadLineInt32();
            m_lVersionPoolMultiplier = oStudyFile.Stream.ReadLineInt32();
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            // The DesignId setter rebuilds the timestamp as Epoch plus these whole seconds.
            DesignId = long.Parse(oStudyFile.Stream.ReadLine());
        }
        #endregion

        #region Serializable

        /// <summary>
        /// These key names must match the ones read by the serialization constructor. Unlike Save,
        /// the ID is stored under m_dtmDesignID as the DateTime itself, which keeps sub-second
        /// precision.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_bThrowOutObviousTasks", ThrowOutObviousTasks);
            info.AddValue("m_enumTaskType", TaskType);
            info.AddValue("m_lDesignSeed", DesignSeed);
            info.AddValue("m_lNumTasks", NumTasks);
            info.AddValue("m_lNumVersions", NumVersions);
            info.AddValue("m_lTaskPoolMultiplier", TaskPoolMultiplier);
            info.AddValue("m_lVersionPoolMultiplier", VersionPoolMultiplier);
            info.AddValue("ShowAdvanced", ShowAdvanced);
            info.AddValue("m_dtmDesignID", m_dtmDesignId);
        }

        /// <summary>
        /// These are the defaults for a new study. The DesignId timestamp is not set here; the
        /// field initializer sets it to the current time.
        /// </summary>
        public CCVADesignParams()
        {
            m_bThrowOutObviousTasks = true;
            m_enumTaskType = ECvaWebTaskType.Enum.PAIRWISE;
            m_lDesignSeed = 1;
            m_lNumTasks = -1;
            m_lNumVersions = 10;
            m_lTaskPoolMultiplier = 10;
            m_lVersionPoolMultiplier = 10;
            ShowAdvanced = false;
        }

        /// <summary>
        /// Fields are set directly from the stored keys, bypassing the setters, so deserializing
        /// never replaces the stored DesignId.
        /// </summary>
        public CCVADesignParams(SerializationInfo info, StreamingContext context)
        {
            m_bThrowOutObviousTasks = info.GetBoolean("m_bThrowOutObviousTasks");
            m_enumTaskType = (ECvaWebTaskType.Enum)info.GetValue("m_enumTaskType", typeof(ECvaWebTaskType.Enum));
            m_lDesignSeed = info.GetInt32("m_lDesignSeed");
            m_lNumTasks = info.GetInt32("m_lNumTasks");
            m_lNumVersions = info.GetInt32("m_lNumVersions");
            m_lTaskPoolMultiplier = info.GetInt32("m_lTaskPoolMultiplier");
            m_lVersionPoolMultiplier = info.GetInt32("m_lVersionPoolMultiplier");
            ShowAdvanced = info.GetBoolean("ShowAdvanced");
            m_dtmDesignId = (DateTime)info.GetValue("m_dtmDesignID", typeof(DateTime));
        }


        #endregion
        #region Methods
        /// <summary>
        /// The initializer runs for every constructor. The serialization constructor, Load and
        /// Clone then overwrite it with the stored or copied value.
        /// </summary>
        private DateTime m_dtmDesignId = System.DateTime.Now;
        /// <summary>Gets or sets the ID of this design instance as the number of seconds since the epoch.</summary>
        public long DesignId
        {
            get
            {
                // The cast truncates toward zero, so a timestamp 3600.9 seconds after Epoch gives
                // an ID of 3600.
                return (long)m_dtmDesignId.Subtract(CGlobalVariables.Singleton.Epoch).TotalSeconds;
            }
            set
            {
                // Setting 3600 yields exactly Epoch plus 3600 seconds, which reads back as 3600.
                m_dtmDesignId = CGlobalVariables.Singleton.Epoch.AddSeconds(value);
            }
        }

        public override CCVADesignParams Clone()
        {
            // The default constructor fills in defaults and the current time, and every field is
            // then overwritten. Direct field access skips the setters, so the clone keeps the
            // original DesignId.
            CCVADesignParams oCloned = new CCVADesignParams();
            oCloned.m_lDesignSeed = m_lDesignSeed;
            oCloned.m_lNumTasks = m_lNumTasks;
            oCloned.m_lNumVersions = m_lNumVersions;
            oCloned.m_lTaskPoolMultiplier = m_lTaskPoolMultiplier;
            oCloned.m_enumTaskType = m_enumTaskType;
            oCloned.m_bThrowOutObviousTasks = m_bThrowOutObviousTasks;
            oCloned.m_lVersionPoolMultiplier = m_lVersionPoolMultiplier;
            oCloned.ShowAdvanced = ShowAdvanced;
            oCloned.m_dtmDesignId = m_dtmDesignId;

            return oCloned;
        }

        public bool Equals(CCVADesignParams oParams)
        {
            // ShowAdvanced and DesignId are excluded, so two parameter sets with the same
            // generation settings compare equal even when their IDs differ.
            return oParams != null && oParams.DesignSeed == DesignSeed && oParams.NumTasks == NumTasks && oParams.NumVersions == NumVersions && oParams.TaskPoolMultiplier == TaskPoolMultiplier
                && oParams.TaskType == TaskType && oParams.ThrowOutObviousTasks == ThrowOutObviousTasks && oParams.VersionPoolMultiplier == VersionPoolMultiplier;
        }

        /// <summary>Sets the design ID so that the generated design file will be a new version (it will not overwrite an exist design file).</summary>
        public void NewDesignID()
        {
            // Uses local time. Two changes within the same second produce the same DesignId value,
            // because the getter drops fractions of a second.
            m_dtmDesignId = DateTime.Now;
        }

        #endregion
    }
}
