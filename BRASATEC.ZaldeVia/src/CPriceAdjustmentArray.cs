/*
 * Holds price adjustments, each a price text plus a list of (attribute, level) pairs numbered from
 * 0. The Handle methods keep those pairs in step with edits to the exercise's attributes and
 * levels: each edit is a mapping applied to every pair by Renumber, and a removal first drops the
 * adjustments that referred to what was removed. The same list is written to the questionnaire
 * object and the printout with numbers from 1, checked by StudyVerify, deep-copied by Clone, and
 * stored by Save and read back by Load in a fixed line order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The conditional prices (price adjustments) of an ACBC exercise's summed pricing. Attribute and level
    /// changes of the exercise renumber the adjustments' levels; removing an attribute or level drops the
    /// adjustments that use it. In the study file it is a version line, a count line, and for each adjustment
    /// its price (a text block) and its levels ("attribute,level,attribute,level..." on one line).
    /// </summary>
    [Serializable]
    public class CPriceAdjustmentArray : IEnumerable<CPriceAdjustment>, IPersistant
    {
        /// <summary>
        /// Load rejects any version line other than this one.
        /// </summary>
        private const int CurrentVersion = 1;

        private List<CPriceAdjustment> m_aoAdjustments = new List<CPriceAdjustment>();

        public int Count
        {
            get { return m_aoAdjustments.Count; }
        }

        public CPriceAdjustment this[int lIndex]
        {
            get { return m_aoAdjustments[lIndex]; }
            set { m_aoAdjustments[lIndex] = value; }
        }

        public void Add(CPriceAdjustment oAdjustment)
        {
            m_aoAdjustments.Add(oAdjustment);
        }

        public void Remove(int lIndex)
        {
            m_aoAdjustments.RemoveAt(lIndex);
        }

        public void RemoveAll()
        {
            m_aoAdjustments.Clear();
        }

        /// <summary>
        /// True when at least one adjustment reports using the attribute.
        /// </summary>
        public bool UsesAtt(int lAtt)
        {
            return m_aoAdjustments.Any(a => a.UsesAtt(lAtt));
        }

        /// <summary>
        /// Drops the adjustments that use the attribute; the attribute numbers stay (the attribute became a
        /// placeholder).
        /// </summary>
        public void RemoveAdjustmentsInvolvingAtt(int lAtt)
        {
            m_aoAdjustments.RemoveAll(a => a.UsesAtt(lAtt));
        }

        /// <summary>
        /// Replaces each adjustment's pair list with a new list holding every pair passed through
        /// oMap; keys are attribute numbers and values are level numbers.
        /// </summary>
        private void Renumber(Func<KeyValuePair<int, int>, KeyValuePair<int, int>> oMap)
        {
            foreach (CPriceAdjustment oAdjustment in m_aoAdjustments)
            {
                oAdjustment.AttLevs = oAdjustment.AttLevs.Select(oMap).ToList();
            }
        }

        public void HandleInsertAtt(int lAtt)
        {
            // Attributes at or after the inserted position move up by one: inserting at 2 turns
            // (2,0) into (3,0) and leaves (1,4) alone.
            Renumber(p => new KeyValuePair<int, int>(p.Key >= lAtt ? p.Key + 1 : p.Key, p.Value));
        }

        public void HandleRemoveAtt(int lAtt)
        {
            // The removal has to come first: the renumbering below leaves pairs of lAtt unchanged,
            // so they would otherwise share a number with the former lAtt + 1. After it, removing
            // 2 turns (3,1) into (2,1).
            RemoveAdjustmentsInvolvingAtt(lAtt);
            Renumber(p => new KeyValuePair<int, int>(p.Key > lAtt ? p.Key - 1 : p.Key, p.Value));
        }

        public void HandleMoveAttDown(int lAtt)
        {
            // Swaps lAtt and lAtt + 1: with lAtt = 1, (1,x) becomes (2,x) and (2,y) becomes (1,y).
            Renumber(p => new KeyValuePair<int, int>(p.Key == lAtt ? lAtt + 1 : (p.Key == lAtt + 1 ? lAtt : p.Key), p.Value));
        }

        public void HandleMoveAttUp(int lAtt)
        {
            // Swaps lAtt and lAtt - 1; pairs of other attributes keep their numbers.
            Renumber(p => new KeyValuePair<int, int>(p.Key == lAtt ? lAtt - 1 : (p.Key == lAtt - 1 ? lAtt : p.Key), p.Value));
        }

        public void HandleInsertLev(int lAtt, int lLev)
        {
            // Only levels of attribute lAtt at or after lLev move up: inserting level 1 in
            // attribute 0 turns (0,1) into (0,2) and leaves (0,0) and (1,1) alone.
            Renumber(p => new KeyValuePair<int, int>(p.Key, p.Key == lAtt && p.Value >= lLev ? p.Value + 1 : p.Value));
        }

        /// <summary>
        /// The level was removed: the adjustments that use it go, the later levels of the attribute move down.
        /// </summary>
        public void HandleRemoveLev(int lAtt, int lLev)
        {
            // Removing these pairs first matters because the renumbering below only moves levels
            // above lLev, so pairs on lLev would otherwise share a number with the former lLev +
            // 1.
            m_aoAdjustments.RemoveAll(a => a.AttLevs.Any(p => p.Key == lAtt && p.Value == lLev));
            Renumber(p => new KeyValuePair<int, int>(p.Key, p.Key == lAtt && p.Value > lLev ? p.Value - 1 : p.Value));
        }

        public void HandleMoveLevDown(int lAtt, int lLev)
        {
            // Swaps levels lLev and lLev + 1 of attribute lAtt only.
            Renumber(p => new KeyValuePair<int, int>(p.Key, p.Key != lAtt ? p.Value : (p.Value == lLev ? lLev + 1 : (p.Value == lLev + 1 ? lLev : p.Value))));
        }

        public void HandleMoveLevUp(int lAtt, int lLev)
        {
            // Swaps levels lLev and lLev - 1 of attribute lAtt only.
            Renumber(p => new KeyValuePair<int, int>(p.Key, p.Key != lAtt ? p.Value : (p.Value == lLev ? lLev - 1 : (p.Value == lLev - 1 ? lLev : p.Value))));
        }

        /// <summary>
        /// The adjustments for the questionnaire file: each its price and its (attribute, level) pairs,
        /// numbered from 1.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            var oFactory = new CQstItemFactory();
            var oList = new CQstItemList();
            foreach (CPriceAdjustment oAdjustment in m_aoAdjustments)
            {
                var oLevels = new CQstItemList();
                foreach (KeyValuePair<int, int> oPair in oAdjustment.AttLevs)
                {
                    var oAttLev = new CQstItemList();
                    // Stored numbers start at 0, and the questionnaire gets them from 1: pair
                    // (0,2) is written as 1, 3.
                    oAttLev.AddItem(oFactory.GetNewLong(oPair.Key + 1));
                    oAttLev.AddItem(oFactory.GetNewLong(oPair.Value + 1));
                    oLevels.AddItem(oAttLev);
                }

                var oObject = new CQstObject { QstType = "PriceAdjustment" };
                oObject.AddItem("levels", oLevels);
                // The price text goes through ScriptMethods.ESTEP with the symbol tables before it
                // is stored as a string.
                oObject.AddItem("price", oFactory.GetNewString(ScriptMethods.ESTEP(oAdjustment.Price, oSymbolTables)));
                oList.AddItem(oObject);
            }
            return oList;
        }

        public void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce)
        {
            // With no adjustments nothing is printed, not even the section label.
            if (m_aoAdjustments.Count == 0)
            {
                return;
            }

            oFile.Label2("Price Adjustments");
            for (int i = 0; i < m_aoAdjustments.Count; i++)
            {
                CPriceAdjustment oAdjustment = m_aoAdjustments[i];
                // Pairs (1,2) and (3,0) with price 10 print as "1: Attribute 2 Level 3, Attribute
                // 4 Level 1 = 10".
                oFile.WriteLine((i + 1) + ": " + String.Join(", ", oAdjustment.AttLevs.Select(p => "Attribute " + (p.Key + 1) + " Level " + (p.Value + 1)))
                    + " = " + oAdjustment.Price);
            }
        }

        /// <summary>
        /// Each adjustment needs levels and a price: a number, or a script that verifies.
        /// </summary>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            for (int i = 0; i < m_aoAdjustments.Count; i++)
            {
                CPriceAdjustment oAdjustment = m_aoAdjustments[i];
                string strItemPrefix = strPrefix + "Price Adjustment " + (i + 1) + " - ";
                if (oAdjustment.AttLevs.Count == 0)
                {
                    oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR, strItemPrefix + "No attribute levels are specified."));
                }

                // A tagged script is checked as script; any other price must read as a number. An
                // adjustment can collect both the no-levels error and a price error.
                if (ScriptMethods.IsTaggedScript(oAdjustment.Price))
                {
                    ScriptMethods.VerifyScriptInText(oAdjustment.Price, oSymbolTables, oResults, strItemPrefix);
                }
                else if (!GlobalMethods.IsDouble(oAdjustment.Price, true))
                {
                    oResults.Add(new CVerifyResult(CVerifyResult.ERRORLEVEL_ERROR, strItemPrefix + "The price must be a number."));
                }
            }
        }

        public CPriceAdjustmentArray Clone()
        {
            // Each adjustment is cloned, so edits to the copy do not reach this list.
            return new CPriceAdjustmentArray { m_aoAdjustments = m_aoAdjustments.Select(a => a.Clone()).ToList() };
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // The list is cleared only after the version check, so a bad file throws and leaves
            // the current adjustments intact.
            m_aoAdjustments.Clear();
            int lCount = oStudyFile.Stream.ReadLineInt32();
            for (int i = 0; i < lCount; i++)
            {
                var oAdjustment = new CPriceAdjustment { Price = oStudyFile.Stream.ReadTextBlock() };
                int[] alValues;
                int lNumValues;
                oStudyFile.Stream.ReadLineInt32Array(out alValues, out lNumValues);
                // Values are read two at a time as attribute, level: [0,2,1,0] gives (0,2) and
                // (1,0). An odd last value is ignored, and an empty line gives no pairs.
                for (int j = 0; j + 1 < lNumValues; j += 2)
                {
                    oAdjustment.AttLevs.Add(new KeyValuePair<int, int>(alValues[j], alValues[j + 1]));
                }
                m_aoAdjustments.Add(oAdjustment);
            }
        }

        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(m_aoAdjustments.Count);
            foreach (CPriceAdjustment oAdjustment in m_aoAdjustments)
            {
                oStudyFile.Stream.WriteTextBlock(oAdjustment.Price);
                // Flattens the pairs into the same attribute, level order that Load reads; the
                // numbers stay 0-based here, unlike the printout.
                int[] alValues = oAdjustment.AttLevs.SelectMany(p => new[] { p.Key, p.Value }).ToArray();
                oStudyFile.Stream.WriteLineInt32Array(alValues, alValues.Length);
            }
        }

        public IEnumerator<CPriceAdjustment> GetEnumerator()
        {
            return m_aoAdjustments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
