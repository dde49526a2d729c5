using System;
using System.Collections.Generic;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// One conditional price of an ACBC exercise's summed pricing: the amount (a number or a script) added to
    /// a concept's summed price when the concept shows all the given levels, each an (attribute, level) pair
    /// of zero-based indexes.
    /// </summary>
    [Serializable]
    public class CPriceAdjustment
    {
        public List<KeyValuePair<int, int>> AttLevs { get; set; }

        public string Price { get; set; }

        public CPriceAdjustment()
        {
            AttLevs = new List<KeyValuePair<int, int>>();
            Price = "";
        }

        public bool UsesAtt(int lAtt)
        {
            return AttLevs.Any(p => p.Key == lAtt);
        }

        public CPriceAdjustment Clone()
        {
            return new CPriceAdjustment { AttLevs = new List<KeyValuePair<int, int>>(AttLevs), Price = Price };
        }
    }
}
