namespace BRASATEC.Analysis.HB
{
    public interface IRandomNumberGenerator
    {
        void Seed(int iSeed);

        /// <summary>
        /// Uniform on [0, 1).
        /// </summary>
        double NextDouble();

        /// <summary>
        /// Uniform on [0, dRange).
        /// </summary>
        double NextDouble(double dRange);

        /// <summary>
        /// Standard normal.
        /// </summary>
        double NextNormal();
    }
}
