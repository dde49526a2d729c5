/*
 * Holds an attribute's missing-level text, level list name, type and a map from integer keys to
 * sorted sets of integers, and persists it in two ways. Save and Load use a versioned, line-based
 * study file stream. GetObjectData and the serialization constructor use .NET serialization and
 * carry only AltSpecDesigns and MissingLevelText. Load picks a reader from the version number that
 * Save writes first, so both methods must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CBaseAttribute : StorableModel<CBaseAttribute>, IAttribute
    {
        /// <summary>
        /// Save writes this first, and Load reads it back to choose a reader; any number other than
        /// 1 or this value is rejected.
        /// </summary>
        private const int CurrentVersion = 2;

        EAttributeType.Enum IAttribute.AttributeType
        {
            get
            {
                return this.AttributeType;
            }
        }

        public string LevelListName { get; set; }
        public SortedDictionary<int, SortedSet<int>> AltSpecDesigns { get; set; }
        public string MissingLevelText { get; set; }
        public virtual EAttributeType.Enum AttributeType { get; set; }

        /// <summary>
        /// Only these two values are stored; the serialization constructor reads the same names
        /// back and sets LevelListName to an empty string.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AltSpecDesigns", this.AltSpecDesigns);
            info.AddValue("MissingLevelText", this.MissingLevelText);
        }

        IAttribute IAttribute.Clone()
        {
            return this.Clone();
        }

        public override void Load(CStudyFile oStudyFile)
        {
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> load;
            // Only older versions need conversion; the current version is read directly without
            // asking.
            bool shouldConvert = true;
            switch (version)
            {
                case 1:
                    load = ReadStudyFileVersion1;
                    break;
                case CurrentVersion:
                    load = this.ReadStudyFileCurrentVersion;
                    shouldConvert = false;
                    break;
                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // For a version-1 file, the study file's ShouldConvert is consulted; if it returns
            // false, the load stops with a cancel exception before any field is read.
            if (shouldConvert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            else
            {
                load(oStudyFile);
            }
        }
        
        /// <summary>
        /// Layout: version, missing-level text block, number of keys, then for each key its value,
        /// its set size and the set's integers on one line, in ascending key order because the
        /// dictionary is sorted.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteTextBlock(this.MissingLevelText);
            oStudyFile.Stream.WriteLine(this.AltSpecDesigns.Count);
            foreach (KeyValuePair<int, SortedSet<int>> kvp in this.AltSpecDesigns)
            {
                oStudyFile.Stream.WriteLine(kvp.Key);
                oStudyFile.Stream.WriteLine(kvp.Value.Count);
                oStudyFile.Stream.WriteLineInt32Array(kvp.Value.ToArray(), kvp.Value.Count);
            }
        }
        
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.MissingLevelText = oStudyFile.Stream.ReadTextBlock();
            // Cleared first so entries from an earlier load do not mix with the file's entries.
            this.AltSpecDesigns.Clear();
            int altCount = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < altCount; i++)
            {
                int key = oStudyFile.Stream.ReadLineInt32();
                // This count line is consumed to stay in step with Save; the array read then
                // supplies its own count.
                int count = oStudyFile.Stream.ReadLineInt32();
                int[] values;
                oStudyFile.Stream.ReadLineInt32Array(out values, out count);
                SortedSet<int> set = new SortedSet<int>();
                foreach (int value in values)
                {
                    set.Add(value);
                }
                this.AltSpecDesigns.Add(key, set);
            }
        }

        private static void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
        }

        public override CBaseAttribute Clone()
        {
            // Each set is copied, so changing the clone's sets leaves this instance's sets
            // unchanged.
            CBaseAttribute attribute = new CBaseAttribute
            {
                AttributeType = this.AttributeType,
                LevelListName = this.LevelListName,
                MissingLevelText = this.MissingLevelText,
                AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(this.AltSpecDesigns.ToDictionary(kvp => kvp.Key, kvp => new SortedSet<int>(kvp.Value)))
            };
            return attribute;
        }

        public CBaseAttribute()
        {
            this.MissingLevelText = "";
            this.LevelListName = "";
            this.AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>();
        }

        public CBaseAttribute(SerializationInfo info, StreamingContext context)
        {
            this.LevelListName = "";
            this.AltSpecDesigns = (SortedDictionary<int, SortedSet<int>>)info.GetValue("AltSpecDesigns", typeof(SortedDictionary<int, SortedSet<int>>));
            this.MissingLevelText = (string)info.GetString("MissingLevelText");
        }
    }
}
