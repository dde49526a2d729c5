/*
 * Supplies the uniform and normal random numbers that the HB and latent class estimators draw.
 * Seed fills a 624-word state table, which is regenerated in one pass every 624 outputs. Each
 * output word is tempered into a 32-bit number, and NextDouble scales it to [0,1). Pairs of those
 * feed the polar method in NextNormal, which keeps its second normal for the next call.
 */
using System;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Mersenne Twister (MT19937) uniform generator; normals by the polar Box-Muller method. The
    /// same seed gives the same sequence.
    /// </summary>
    public class MTRandomGenerator : IRandomNumberGenerator
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0df;
        private const uint UpperMask = 0x80000000;
        private const uint LowerMask = 0x7fffffff;

        private readonly uint[] mt = new uint[N];
        /// <summary>
        /// Index of the next unused state word; reaching N forces a regeneration.
        /// </summary>
        private int mti;
        private bool bHaveSpare;
        private double dSpare;

        /// <summary>
        /// Seeds from the tick count, so runs repeat only when a seed is passed.
        /// </summary>
        public MTRandomGenerator()
            : this(Environment.TickCount)
        {
        }

        public MTRandomGenerator(int iSeed)
        {
            Seed(iSeed);
        }

        public void Seed(int iSeed)
        {
            mt[0] = (uint)iSeed;
            // The loop leaves mti at N, so the first NextUInt after seeding regenerates the whole
            // table. Dropping the spare normal makes a reseed restart the normal sequence too.
            for (mti = 1; mti < N; mti++)
                mt[mti] = 1812433253u * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            bHaveSpare = false;
        }

        private uint NextUInt()
        {
            uint y;
            if (mti >= N)
            {
                int kk;
                // The twist runs in three parts because index kk + M wraps past the end of the
                // table; the last word pairs with word 0.
                for (kk = 0; kk < N - M; kk++)
                {
                    y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                    mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }
                for (; kk < N - 1; kk++)
                {
                    y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                    mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                }
                y = (mt[N - 1] & UpperMask) | (mt[0] & LowerMask);
                mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1) * MatrixA);
                mti = 0;
            }

            // Tempering of the chosen state word, as MT19937 defines it.
            y = mt[mti++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return y;
        }

        public double NextDouble()
        {
            // Dividing by 2^32 keeps results in [0, 1); the largest word gives just under 1.
            return NextUInt() * (1.0 / 4294967296.0);
        }

        public double NextDouble(double dRange)
        {
            return NextDouble() * dRange;
        }

        public double NextNormal()
        {
            if (bHaveSpare)
            {
                bHaveSpare = false;
                return dSpare;
            }

            double u, v, s;
            // Points are drawn in the square until one lands strictly inside the unit circle. An s
            // of zero is also rejected, since log(0) would follow.
            do
            {
                u = 2.0 * NextDouble() - 1.0;
                v = 2.0 * NextDouble() - 1.0;
                s = u * u + v * v;
            } while (s >= 1.0 || s == 0.0);

            // u*f and v*f are independent standard normals; the second is cached and returned by
            // the next call.
            double f = Math.Sqrt(-2.0 * Math.Log(s) / s);
            dSpare = v * f;
            bHaveSpare = true;
            return u * f;
        }
    }
}
