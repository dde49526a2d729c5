/*
 * Holds the ordered list of attributes for one exercise, mixing ACBC attributes with summed-price
 * and placeholder entries, and handles its persistence and export. Save tags each entry with its
 * type so ReadStudyFileCurrentVersion can rebuild the right class before delegating to that
 * attribute's Load, while a version 1 file is parsed into a conversion cache instead of the list.
 * GetQstObject exports only ACBC attributes, keyed by their 1-based position in the whole list.
 * The Handle methods keep the AltSpecDesigns maps consistent when attributes or levels are
 * inserted, moved or removed: keys are attribute positions, and in the level handlers the set
 * values are treated as level positions of the owning attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAttributeArray : StorableModel<CAttributeArray>, IDisposable, IEnumerable<IAttribute>, IEnumerable
    {
        /// <summary>
        /// Version written by Save; Load reads version 2 directly and routes version 1 through
        /// conversion.
        /// </summary>
        private const int CurrentVersion = 2;
        /// <summary>
        /// Position in this list is the attribute index that AltSpecDesigns keys and exported keys
        /// refer to, so reordering it without the matching Handle method leaves those references
        /// pointing at other attributes.
        /// </summary>
        private List<IAttribute> m_aoAttributes;

        #region Constructors

        public CAttributeArray() : base()
        {
            m_aoAttributes = new List<IAttribute>();
        }

        /// <summary>
        /// The key must match the one written by GetObjectData.
        /// </summary>
        public CAttributeArray(SerializationInfo info, StreamingContext context)
        {
            m_aoAttributes = (List<IAttribute>)info.GetValue("m_aoAttributes", typeof(List<IAttribute>));
        }

        #endregion

        #region IQstObject

        /// <summary>
        /// Non-ACBC entries produce no output but still occupy positions, so keys can skip numbers:
        /// attributes ACBC, PLACEHOLDER, ACBC yield keys "1" and "3".
        /// </summary>
        public IQstItem GetQstObject(CStudy oStudy, bool bIncludePrice, CSymbolTables oSymbolTables, CAcbcExercise oExercise)
        {
            CQstItemFactory oQstItemFactory = new CQstItemFactory();
            CQstObject oAttArray = new CQstObject();
            oAttArray.ObfuscateKeys = false;
            for (int i = 0; i < m_aoAttributes.Count; i++)
            {
                IAttribute oAttribute = m_aoAttributes[i];
                if (oAttribute.AttributeType == EAttributeType.Enum.ACBC)
                {
                    CQstObject oQstAttribute = new CQstObject();
                    oQstAttribute.QstType = "ACBCAtt";

                    CAcbcAttribute oAcbcAttribute = (CAcbcAttribute)oAttribute;

                    oQstAttribute.AddItem("level_list", oQstItemFactory.GetNewString(oAcbcAttribute.LevelListName));
                    oQstAttribute.AddItem("sequential_order", oQstItemFactory.GetNewLong((int)oAcbcAttribute.SequenceOrder));
                    oQstAttribute.AddItem("preference_order", oQstItemFactory.GetNewLong((int)oAcbcAttribute.PreferenceOrder));
                    // "remove_byo" is emitted with value 1 only when the attribute is excluded;
                    // included attributes omit the key entirely.
                    if (!oAcbcAttribute.IncludeInByo)
                        oQstAttribute.AddItem("remove_byo", oQstItemFactory.GetNewLong(1));

                    // Each design key and each index in its set is emitted plus one; a pair with
                    // key 2 and set {0, 3} becomes "3" mapping to an object with keys "1" and "4",
                    // each valued 1.
                    if (oAcbcAttribute.AltSpecDesigns.Count > 0)
                    {
                        CQstObject oAltSpecDesigns = new CQstObject();
                        oAltSpecDesigns.ObfuscateKeys = false;
                        foreach (KeyValuePair<int, SortedSet<int>> pair in oAcbcAttribute.AltSpecDesigns)
                        {
                            CQstObject oAltSpecDesign = new CQstObject();
                            oAltSpecDesign.ObfuscateKeys = false;
                            foreach (int lConditionalAttIdx in pair.Value)
                            {
                                oAltSpecDesign.AddItem((lConditionalAttIdx + 1).ToString(), oQstItemFactory.GetNewLong(1));
                            }
                            oAltSpecDesigns.AddItem((pair.Key + 1).ToString(), oAltSpecDesign);
                        }
                        oQstAttribute.AddItem("conditional_atts", oAltSpecDesigns);
                    }

                    // Collects the 1-based positions of other ACBC or summed-price attributes
                    // whose AltSpecDesigns contain this attribute's index as a key; if attribute 0
                    // has a design keyed 2, then attribute 2 lists 1.
                    CQstItemList oPrimaryAtts = new CQstItemList();
                    for (int j = 0; j < m_aoAttributes.Count; j++)
                    {
                        if (i != j)
                        {
                            EAttributeType.Enum enumType = m_aoAttributes[j].AttributeType;
                            if (enumType == EAttributeType.Enum.ACBC || enumType == EAttributeType.Enum.SUMMED_PRICE)
                            {
                                if (((CBaseAttribute)m_aoAttributes[j]).AltSpecDesigns.ContainsKey(i))
                                    oPrimaryAtts.AddItem(oQstItemFactory.GetNewLong(j + 1));
                            }
                        }
                    }
                    if (oPrimaryAtts.Count > 0)
                    {
                        // Missing-level text is exported only when this attribute is referenced by
                        // another and the text is not blank.
                        if (!string.IsNullOrWhiteSpace(oAcbcAttribute.MissingLevelText))
                            oQstAttribute.AddItem("missing_text", oQstItemFactory.GetNewString(ScriptMethods.ESTEP(oAcbcAttribute.MissingLevelText, oSymbolTables)));
                        oQstAttribute.AddItem("primary_atts", oPrimaryAtts);
                    }


                    #region Must Have
                    // Per-attribute labels and locations are looked up by i, the position in the
                    // whole list including non-ACBC entries, so those arrays must be sized to the
                    // full attribute count. A location of 0 maps to "left"; any other value maps
                    // to "right".
                    if (oExercise.DesignParams.NumMustHaves > 0)
                    {
                        CQstObject oMustHaveObj = new CQstObject();
                        oMustHaveObj.AddItem("at_least_text", oQstItemFactory.GetNewString(
                                ScriptMethods.ESTEP(oExercise.MustHaveTemplate.LeastMostLabelPerAttributeMode ? oExercise.MustHaveTemplate.AtLeastLabels[i] : oExercise.MustHaveTemplate.AtLeastLabelsAllAtts, oSymbolTables))
                            );
                        oMustHaveObj.AddItem("at_most_text", oQstItemFactory.GetNewString(
                                ScriptMethods.ESTEP(oExercise.MustHaveTemplate.LeastMostLabelPerAttributeMode ? oExercise.MustHaveTemplate.AtMostLabels[i] : oExercise.MustHaveTemplate.AtMostLabelsAllAtts, oSymbolTables))
                            );
                        oMustHaveObj.AddItem("position", new CQstString()
                        {
                            Value = ((int)(oExercise.MustHaveTemplate.LeastMostLabelPerAttributeMode ? oExercise.MustHaveTemplate.LeastMostLabelLocations[i] : oExercise.MustHaveTemplate.LeastMostLabelLocationAllAtts) == (int)0 ? "left" : "right")
                        });
                        oQstAttribute.AddItem("must_have", oMustHaveObj);
                    }
                    #endregion

                    #region Level Prices
                    if (bIncludePrice)
                    {
                        CQstItemList oLevelPrices = new CQstItemList();
                        foreach (string strPrice in oAcbcAttribute.LevelPrices)
                        {
                            // Prices pass through ScriptMethods.STEP, whereas other exported texts
                            // in this method use ESTEP.
                            oLevelPrices.AddItem(oQstItemFactory.GetNewString(ScriptMethods.STEP(strPrice, oSymbolTables)));
                        }
                        oQstAttribute.AddItem("prices", oLevelPrices);

                    }
                    #endregion

                    if (!oAcbcAttribute.IncludeInMustHavesUnacceptables)
                    {
                        oQstAttribute.AddItem("remove_rules", oQstItemFactory.GetNewLong(1));
                    }
                    oAttArray.AddItem((i + 1).ToString(), oQstAttribute);
                }
            }
            return oAttArray;
        }

        #endregion

        #region Loading And Saving

        /// <summary>
        /// Version 1 data needs the exercise id because it goes to a per-exercise conversion cache
        /// entry rather than into this array, so the list stays untouched on that path.
        /// </summary>
        public void Load(CStudyFile oStudyFile, int lExerciseId)
        {
            //read in version num
            int lVersion = oStudyFile.Stream.ReadLineInt32();

            //based on version, invoke correct load method
            Action<CStudyFile> LoadMethod = null;
            Action<CStudyFile, int> ConversionLoadMethod = null;
            bool bRequiresConversion = true;
            switch (lVersion)
            {
                case 1:
                    ConversionLoadMethod = ReadStudyFileVersion1;
                    break;
                case 2:
                    LoadMethod = ReadStudyFileCurrentVersion;
                    bRequiresConversion = false;
                    break;

                default:
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));

            }
            if (bRequiresConversion && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            if (bRequiresConversion)
                ConversionLoadMethod(oStudyFile, lExerciseId);
            else
                LoadMethod(oStudyFile);
        }

        /// <summary>
        /// Always throws; callers must use the overload that takes an exercise id.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each attribute is preceded by its integer type so the reader can construct the matching
        /// class before calling that attribute's Load.
        /// </summary>
        public override void Save(CStudyFile oStudyFile)
        {
            // write the version
            oStudyFile.Stream.WriteLine(CurrentVersion);

            oStudyFile.Stream.WriteLine(m_aoAttributes.Count);
            foreach (IAttribute att in m_aoAttributes)
            {
                oStudyFile.Stream.WriteLine((int)att.AttributeType);
                att.Save(oStudyFile);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_aoAttributes", m_aoAttributes);
        }

        #region Read methods

        /// <summary>
        /// Clears the list first, so loading replaces any existing attributes.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            int lAttributeCount = oStudyFile.Stream.ReadLineInt32();
            m_aoAttributes.Clear();
            for (int i = 0; i < lAttributeCount; i++)
            {
                EAttributeType.Enum enumAttType = (EAttributeType.Enum)oStudyFile.Stream.ReadLineInt32();
                switch (enumAttType)
                {
                    case EAttributeType.Enum.ACBC:
                        m_aoAttributes.Add(new CAcbcAttribute());
                        break;

                    // Summed-price and placeholder entries share CBaseAttribute, and their type is
                    // set before Load runs.
                    case EAttributeType.Enum.SUMMED_PRICE:
                    case EAttributeType.Enum.PLACEHOLDER:
                        m_aoAttributes.Add(new CBaseAttribute
                        {
                            AttributeType = enumAttType
                        });
                        break;

                    default:
                        break;
                }
                m_aoAttributes[i].Load(oStudyFile);
            }
        }

        /// <summary>
        /// Each CAcbcAttribute reads itself through ReadStudyFilePriorVersion, which sets lIdx by
        /// reference; the attribute is stored under that index, and Hashtable.Add throws if two
        /// attributes report the same one.
        /// </summary>
        private static void ReadStudyFileVersion1(CStudyFile oStudyFile, int lExerciseId)
        {
            int lIdx = 0;
            int lAttributeCount = oStudyFile.Stream.ReadLineInt32();
            Hashtable dictAcbcAtts = new Hashtable();
            for (int i = 0; i < lAttributeCount; i++)
            {
                CAcbcAttribute oAttribute = new CAcbcAttribute();
                oAttribute.ReadStudyFilePriorVersion(oStudyFile, ref lIdx);
                dictAcbcAtts.Add(lIdx, oAttribute);
            }
            // Ensures a cache entry keyed by the text of 36 exists, adding it with a null value
            // only when absent.
            if (!oStudyFile.GetConversionCacheExists(36.ToString()))
                oStudyFile.AddConversionCacheItem(36.ToString(), null);
            // The cache key is the conversion prefix followed by the exercise id, so exercise 3
            // stores its attributes under the prefix plus "3".
            oStudyFile.AddConversionCacheItem(StudyConversionStrings.STR_CCK_CONVERT_ACBC_ATTRIBUTES + lExerciseId.ToString(), dictAcbcAtts);
        }
        #endregion
        #endregion

        #region Public methods

        public int Count { get { return m_aoAttributes.Count; } }
        public IAttribute this[int lIndex]
        {
            get { return m_aoAttributes[lIndex]; }
            set { m_aoAttributes[lIndex] = value; }
        }

        public void Add(IAttribute oAttribute)
        {
            m_aoAttributes.Add(oAttribute);
        }

        public bool AttributeTypeExists(EAttributeType.Enum enumType)
        {
            return m_aoAttributes.Exists((IAttribute a) => a.AttributeType == enumType);
        }

        /// <summary>
        /// Each attribute is copied by its own Clone, so the new array shares no attribute objects
        /// with this one.
        /// </summary>
        public override CAttributeArray Clone()
        {
            return new CAttributeArray
            {
                m_aoAttributes = m_aoAttributes.Select(a => a.Clone()).ToList()
            };
        }

        /// <summary>
        /// Returns the index of the first attribute of the given type.
        /// </summary>
        /// <param name="enumType">The attribute type to search for</param>
        /// <returns>The index of the first attribute of the given type, or -1 if no attributes of the given type were found</returns>
        public int GetFirstIdxOfType(EAttributeType.Enum enumType)
        {
            return m_aoAttributes.FindIndex(a => a.AttributeType == enumType);
        }

        public int GetNumAttributesOfType(EAttributeType.Enum enumType)
        {
            return m_aoAttributes.Count(a => a.AttributeType == enumType);
        }


        /// <summary>
        /// Inserts a placeholder at lIdx and then shifts every ACBC design key at or above lIdx up
        /// by one. Keys are visited from highest to lowest so moving key k to k+1 never collides
        /// with an existing k+1: keys {1, 2} with an insert at 1 become 3, then 2.
        /// Enumerable.Reverse buffers the entries first, which lets the loop edit the dictionary it
        /// reads from.
        /// </summary>
        public void HandleInsertAtt(int lIdx)
        {
            // Add a Placeholder Attribute.
            CBaseAttribute att = new CBaseAttribute();
            att.AttributeType = EAttributeType.Enum.PLACEHOLDER;
            this.Insert(att, (int)lIdx);

            // Update our ACBC Attribute alt design indeces
            foreach (IAttribute oAtt in m_aoAttributes)
            {
                CAcbcAttribute oAcbcAtt = oAtt as CAcbcAttribute;
                if (oAcbcAtt != null && oAcbcAtt.AltSpecDesigns != null && oAcbcAtt.AltSpecDesigns.Count > 0)
                {
                    foreach (KeyValuePair<int, SortedSet<int>> pair in oAcbcAtt.AltSpecDesigns.Reverse())
                    {
                        if (pair.Key >= lIdx)
                        {
                            oAcbcAtt.AltSpecDesigns.Remove(pair.Key);
                            oAcbcAtt.AltSpecDesigns.Add(pair.Key + 1, pair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only an ACBC attribute is affected: a blank price is inserted at the level position, and
        /// every design level index at or above it rises by one, so a set {1, 3} with an insert at
        /// 2 becomes {1, 4}.
        /// </summary>
        public void HandleInsertLev(int lAttIdx, int lLevIdx)
        {
            IAttribute iAtt = m_aoAttributes[lAttIdx];
            if (iAtt.AttributeType == EAttributeType.Enum.ACBC)
            {
                CAcbcAttribute oAtt = (CAcbcAttribute)iAtt;
                oAtt.LevelPrices.Insert(lLevIdx, "");
                if (oAtt.AltSpecDesigns != null && oAtt.AltSpecDesigns.Count > 0)
                {
                    SortedDictionary<int, SortedSet<int>> dictNewDesigns = new SortedDictionary<int, SortedSet<int>>();
                    foreach (KeyValuePair<int, SortedSet<int>> designEntry in oAtt.AltSpecDesigns)
                    {
                        int[] designArray = designEntry.Value.ToArray();
                        for (int i = designArray.Length - 1; i >= 0; i--)
                        {
                            if (designArray[i] >= lLevIdx)
                                designArray[i] = designArray[i] + 1;
                        }
                        dictNewDesigns.Add(designEntry.Key, new SortedSet<int>(designArray));
                    }
                    oAtt.AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(dictNewDesigns);
                }
            }
        }

        /// <summary>
        /// After the list move, design keys lIdx and lIdx+1 trade places and other keys stay the
        /// same. Building a new dictionary avoids the collision an in-place swap of the two keys
        /// would cause.
        /// </summary>
        public void HandleMoveAttDown(int lIdx)
        {
            m_aoAttributes.MoveDown(lIdx);

            foreach (IAttribute oAtt in m_aoAttributes)
            {
                CAcbcAttribute oAcbcAtt = oAtt as CAcbcAttribute;
                if (oAcbcAtt != null && oAcbcAtt.AltSpecDesigns != null && oAcbcAtt.AltSpecDesigns.Count > 0)
                {
                    SortedDictionary<int, SortedSet<int>> dictNewDesigns = new SortedDictionary<int, SortedSet<int>>();
                    foreach (KeyValuePair<int, SortedSet<int>> designEntry in oAcbcAtt.AltSpecDesigns)
                    {
                        if (designEntry.Key == lIdx)
                        {
                            dictNewDesigns.Add(lIdx + 1, designEntry.Value);
                        }
                        else if (designEntry.Key == lIdx + 1)
                        {
                            dictNewDesigns.Add(lIdx, designEntry.Value);
                        }
                        else
                        {
                            dictNewDesigns.Add(designEntry.Key, designEntry.Value);
                        }
                    }
                    oAcbcAtt.AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(dictNewDesigns);
                }
            }
        }

        /// <summary>
        /// Mirrors HandleMoveAttDown: design keys lIdx and lIdx-1 trade places in a rebuilt
        /// dictionary.
        /// </summary>
        public void HandleMoveAttUp(int lIdx)
        {
            m_aoAttributes.MoveUp(lIdx);

            foreach (IAttribute oAtt in m_aoAttributes)
            {
                CAcbcAttribute oAcbcAtt = oAtt as CAcbcAttribute;
                if (oAcbcAtt != null && oAcbcAtt.AltSpecDesigns != null && oAcbcAtt.AltSpecDesigns.Count > 0)
                {
                    SortedDictionary<int, SortedSet<int>> dictNewDesigns = new SortedDictionary<int, SortedSet<int>>();
                    foreach (KeyValuePair<int, SortedSet<int>> designEntry in oAcbcAtt.AltSpecDesigns)
                    {
                        if (designEntry.Key == lIdx)
                        {
                            dictNewDesigns.Add(lIdx - 1, designEntry.Value);
                        }
                        else if (designEntry.Key == lIdx - 1)
                        {
                            dictNewDesigns.Add(lIdx, designEntry.Value);
                        }
                        else
                        {
                            dictNewDesigns.Add(designEntry.Key, designEntry.Value);
                        }
                    }
                    oAcbcAtt.AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(dictNewDesigns);
                }
            }
        }

        /// <summary>
        /// Swaps level indices lLevIdx and lLevIdx+1 in every design set after moving the price, so
        /// a set {2, 5} becomes {3, 5} when level 2 moves down. Entries are replaced through the
        /// indexer on existing keys, which keeps the count stable while the loop re-snapshots the
        /// entries on each pass.
        /// </summary>
        public void HandleMoveLevDown(int lAttIdx, int lLevIdx)
        {
            IAttribute iAtt = m_aoAttributes[lAttIdx];
            if (iAtt.AttributeType == EAttributeType.Enum.ACBC)
            {
                CAcbcAttribute att = (CAcbcAttribute)iAtt;
                att.LevelPrices.MoveDown(lLevIdx);

                if (att.AltSpecDesigns != null && att.AltSpecDesigns.Count > 0)
                {
                    for (int i = 0; i < att.AltSpecDesigns.Count; i++)
                    {
                        KeyValuePair<int, SortedSet<int>> designEntry = att.AltSpecDesigns.ToList()[i];
                        int[] designArray = designEntry.Value.ToArray();
                        for (int j = designArray.Length - 1; j >= 0; j--)
                        {
                            if (designArray[j] == lLevIdx)
                            {
                                designArray[j] = lLevIdx + 1;
                            }
                            else if (designArray[j] == lLevIdx + 1)
                            {
                                designArray[j] = lLevIdx;
                            }
                        }
                        att.AltSpecDesigns[designEntry.Key] = new SortedSet<int>(designArray);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors HandleMoveLevDown with indices lLevIdx and lLevIdx-1 swapped.
        /// </summary>
        public void HandleMoveLevUp(int lAttIdx, int lLevIdx)
        {
            IAttribute iAtt = m_aoAttributes[lAttIdx];
            if (iAtt.AttributeType == EAttributeType.Enum.ACBC)
            {
                CAcbcAttribute att = (CAcbcAttribute)iAtt;
                att.LevelPrices.MoveUp(lLevIdx);

                if (att.AltSpecDesigns != null && att.AltSpecDesigns.Count > 0)
                {
                    for (int i = 0; i < att.AltSpecDesigns.Count; i++)
                    {
                        KeyValuePair<int, SortedSet<int>> designEntry = att.AltSpecDesigns.ToList()[i];
                        int[] designArray = designEntry.Value.ToArray();
                        for (int j = designArray.Length - 1; j >= 0; j--)
                        {
                            if (designArray[j] == lLevIdx)
                            {
                                designArray[j] = lLevIdx - 1;
                            }
                            else if (designArray[j] == lLevIdx - 1)
                            {
                                designArray[j] = lLevIdx;
                            }
                        }
                        att.AltSpecDesigns[designEntry.Key] = new SortedSet<int>(designArray);
                    }
                }
            }
        }

        /// <summary>
        /// Drops design entries keyed by the removed position and lowers higher keys by one, so
        /// keys {0, 2, 4} become {0, 3} after removing 2.
        /// </summary>
        public void HandleRemoveAtt(int lIdx)
        {
            Remove((int)lIdx);

            // Update our ACBC Attribute alt design indeces
            foreach (IAttribute oAtt in m_aoAttributes)
            {
                CAcbcAttribute oAcbcAtt = oAtt as CAcbcAttribute;
                if (oAcbcAtt != null && oAcbcAtt.AltSpecDesigns != null && oAcbcAtt.AltSpecDesigns.Count > 0)
                {
                    SortedDictionary<int, SortedSet<int>> dictNewDesigns = new SortedDictionary<int, SortedSet<int>>();
                    foreach (KeyValuePair<int, SortedSet<int>> pair in oAcbcAtt.AltSpecDesigns)
                    {
                        if (pair.Key != lIdx)
                        {
                            dictNewDesigns.Add(pair.Key > lIdx ? pair.Key - 1 : pair.Key, pair.Value);
                        }
                    }
                    oAcbcAtt.AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(dictNewDesigns);
                }
            }
        }

        /// <summary>
        /// Removes the level's price and lowers every level index above lLevIdx by one. The
        /// removed index itself is dropped from the design sets.
        /// </summary>
        public void HandleRemoveLev(int lAttIdx, int lLevIdx)
        {
            IAttribute iAtt = m_aoAttributes[lAttIdx];
            if (iAtt.AttributeType == EAttributeType.Enum.ACBC)
            {
                CAcbcAttribute att = (CAcbcAttribute)iAtt;
                att.LevelPrices.RemoveAt(lLevIdx);

                if (att.AltSpecDesigns != null && att.AltSpecDesigns.Count > 0)
                {
                    for (int i = 0; i < att.AltSpecDesigns.Count; i++)
                    {
                        KeyValuePair<int, SortedSet<int>> designEntry = att.AltSpecDesigns.ToList()[i];
                        // Example: removing level 3 from {1, 3, 5} filters to {1, 5} and then
                        // lowers 5, giving {1, 4}.
                        int[] designArray = designEntry.Value.Where(l => l != lLevIdx).ToArray();
                        for (int j = designArray.Length - 1; j >= 0; j--)
                        {
                            if (designArray[j] >= lLevIdx)
                                designArray[j] = designArray[j] - 1;
                        }
                        att.AltSpecDesigns[designEntry.Key] = new SortedSet<int>(designArray);
                    }
                }
            }
        }

        /// <summary>
        /// Names match case-insensitively, and only ACBC attributes are renamed.
        /// </summary>
        public void HandleRenameList(string strOldName, string strNewName)
        {
            foreach (IAttribute oAttribute in m_aoAttributes)
            {
                if (string.Compare(strOldName, oAttribute.LevelListName, StringComparison.OrdinalIgnoreCase) == 0 && oAttribute.AttributeType == EAttributeType.Enum.ACBC)
                {
                    CAcbcAttribute att = (CAcbcAttribute)oAttribute;
                    att.LevelListName = strNewName;
                }
            }
        }

        /// <summary>
        /// Inserts without touching any AltSpecDesigns keys; HandleInsertAtt is the variant that
        /// reindexes them.
        /// </summary>
        public void Insert(IAttribute oAttribute, int lIndex)
        {
            m_aoAttributes.Insert(lIndex, oAttribute);
        }

        /// <summary>
        /// Removes without reindexing designs; HandleRemoveAtt also drops and shifts design keys.
        /// </summary>
        public void Remove(int lIndex)
        {
            m_aoAttributes.RemoveAt(lIndex);
        }

        public void RemoveAll()
        {
            m_aoAttributes.Clear();
        }

        /// <summary>
        /// Replaces the entry in place with a new placeholder, so the count and every other
        /// position stay unchanged and no design keys are shifted.
        /// </summary>
        public void SetPlaceholderAtt(int lIdx)
        {
            CBaseAttribute oAtt = new CBaseAttribute();
            oAtt.AttributeType = EAttributeType.Enum.PLACEHOLDER;
            m_aoAttributes[(int)lIdx] = oAtt;
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// Clears all attributes held by the array.
        /// </summary>
        public void Dispose()
        {
            RemoveAll();
        }
        #endregion



        #region IEnumerable Members

        /// <summary>
        /// Enumerates the backing list directly in position order.
        /// </summary>
        public IEnumerator<IAttribute> GetEnumerator()
        {
            return m_aoAttributes.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
