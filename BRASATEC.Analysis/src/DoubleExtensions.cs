namespace BRASATEC.Analysis
{
    public static class DoubleExtensions
    {
        /// <summary>
        /// True for a finite number; NaN and both infinities are not valid.
        /// </summary>
        public static bool IsValid(this double d)
        {
            return !double.IsNaN(d) && !double.IsInfinity(d);
        }
    }
}
