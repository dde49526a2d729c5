using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.Data.CBC;
using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Per-segment best/worst count tables for one column of the counts report; the numeric lists
    /// hold one entry per category of segVar.
    /// </summary>
    public class CCBCCountsColumnData
    {
        //number of tasks where alternative appeared
        // where = means number of tasks where a level appeared where an attribute has levels and 
        //        number of tasks where the alternatives appeared where an attribute has alternatives
        //number of tasks where alternative was selected as best
        // where = means number of tasks where a alternative was chosen as being best
        // where = means number of tasks where a level was chosen as being best
        //               where an attribute has levels and sum over all levels at that attribute
        //number of tasks where alternative was selected as worst
        // where = means number of tasks where a alternative was chosen as being worst
        // where = means number of tasks where a level was chosen as being worst
        //               where an attribute has levels and sum over all levels at that attribute

        public List<CCBCCountsMathTable> oBest
        { get; set; }

        public List<CCBCCountsMathTable> oWorst
        { get; set; }

        private CSegmentVariable m_oSegVar;

        /// <summary>
        /// Setting this grows every counter list by one zeroed entry per category, so category i
        /// maps to index i in each list.
        /// </summary>
        public CSegmentVariable segVar
        {
            get { return m_oSegVar; }
            set
            {
                // The lists are appended to, not reset, so assigning a segment variable more than
                // once leaves earlier entries in place.
                for (int i = 0; i < value.Categories.Count; ++i)
                {
                    numWeightedRespondents.Add(0);
                    numWeightedTotalChoiceTasks.Add(0);
                    numWeightedNones.Add(0);
                    numRespondents.Add(0);
                    numNones.Add(0);
                    numTotalChoiceTasks.Add(0);
                }
                // The counters are sized before the field is stored, so a null value throws before
                // the field changes.
                m_oSegVar = value;
            }
        }

        public List<double> numWeightedRespondents
        { get; set; }

        public List<int> numRespondents
        { get; set; }

        public List<int> numNones
        { get; set; }

        public List<double> numWeightedNones
        { get; set; }

        public List<int> numTotalChoiceTasks
        { get; set; }

        public List<double> numWeightedTotalChoiceTasks
        { get; set; }

        public CCBCCountsMathTable oBestNoneTable
        { get; set; }

        public CCBCCountsMathTable oWorstNoneTable
        { get; set; }

        public bool bMutuallyExclusive
        { get; set; }

        /// <summary>
        /// Best and worst each get their own copies of the given tables, so counting into one never
        /// changes the other or the caller's tables.
        /// </summary>
        public void AddRange(List<CCBCCountsMathTable> oToAdd)
        {
            List<CCBCCountsMathTable> oBest2 = oToAdd.Select(oTable => new CCBCCountsMathTable(oTable)).ToList();
            oBest.AddRange(oBest2);

            List<CCBCCountsMathTable> oWorst2 = oToAdd.Select(oTable => new CCBCCountsMathTable(oTable)).ToList();
            oWorst.AddRange(oWorst2);
            oWorst2.AddRange(oToAdd.Select(oTable => new CCBCCountsMathTable(oTable)));
        }

        /// <summary>
        /// Every list starts empty and is only sized once segVar is assigned; bMutuallyExclusive
        /// defaults to true.
        /// </summary>
        public CCBCCountsColumnData()
        {
            oBest = new List<CCBCCountsMathTable>();
            oWorst = new List<CCBCCountsMathTable>();
            oBestNoneTable = new CCBCCountsMathTable();
            oWorstNoneTable = new CCBCCountsMathTable();
            numWeightedRespondents = new List<double>();
            numWeightedTotalChoiceTasks = new List<double>();
            numWeightedNones = new List<double>();
            numRespondents = new List<int>();
            numNones = new List<int>();
            numTotalChoiceTasks = new List<int>();
            bMutuallyExclusive = true;
        }
    }
}
