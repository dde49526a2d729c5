/*
 * Holds one weighted observation, a value and its weight, and gives their product as the weighted
 * value; a point can start at zero, be built from a value and weight, or be copied from another
 * point.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC.Analysis.CBC;

    public class CCBCCountsDataPoint
    {
        public double Value { get; set; }

        public double Weight { get; set; }

        /// <summary>
        /// Value scaled by its weight. Example: value 1, weight 2.5 gives 2.5.
        /// </summary>
        public double WeightedValue
        {
            get
            {
                return this.Value * this.Weight;
            }
        }

        public CCBCCountsDataPoint()
        {
            this.Value = 0;
            this.Weight = 0;
        }

        public CCBCCountsDataPoint(double dValue, double dWeight)
        {
            this.Value = dValue;
            this.Weight = dWeight;
        }

        /// <summary>
        /// Both fields are doubles copied by value, so later edits to either point leave the other
        /// unchanged.
        /// </summary>
        public CCBCCountsDataPoint(CCBCCountsDataPoint oPoint)
        {
            this.Value = oPoint.Value;
            this.Weight = oPoint.Weight;
        }
    }
}
