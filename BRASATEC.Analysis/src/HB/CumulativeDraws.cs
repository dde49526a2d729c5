/*
 * Keeps a fit value and a vector of utilities for every respondent and saved draw, addressed by
 * (respondent, draw). Create sizes the store as records of one fit double plus one double per
 * utility. It returns in-memory arrays, or a memory-mapped file when the total passes 32MB. Both
 * share the Set/Get/Dispose contract, so callers never see which one they got. Get copies into an
 * array the caller supplies rather than handing out the stored one.
 */
using System;
using System.IO.MemoryMappedFiles;

namespace BRASATEC.Analysis.HB
{
    /// <summary>
    /// Creates the draw store: managed arrays for small studies, a memory-mapped file above
    /// 32MB, like CumulativeBetas.
    /// </summary>
    public static class CumulativeDraws
    {
        /// <summary>
        /// 32MB in bytes, 33,554,432.
        /// </summary>
        private const long Threshold = 1024L * 1024L * 32L;

        public static ICumulativeDraws Create(int iNumResps, int iNumDraws, int iNumUtilities)
        {
            // Example: 500 respondents, 1000 draws and 20 utilities give 168-byte records and
            // 84,000,000 bytes in all, above the threshold, so the file-backed store is chosen.
            long lRecordLength = 8L + 8L * iNumUtilities;
            if ((long)iNumResps * iNumDraws * lRecordLength > Threshold)
                return new MMFDraws(iNumResps, iNumDraws, iNumUtilities);
            return new MemDraws(iNumResps, iNumDraws, iNumUtilities);
        }

        private class MemDraws : ICumulativeDraws
        {
            private readonly int iNumDraws;
            private readonly double[] adFit;
            private readonly double[][] aadUtilities;

            public MemDraws(int iNumResps, int iNumDraws, int iNumUtilities)
            {
                this.iNumDraws = iNumDraws;
                // Slots are respondent-major: slot respondent * iNumDraws + draw, so respondent 2,
                // draw 3 with 10 draws is slot 23.
                adFit = new double[iNumResps * iNumDraws];
                aadUtilities = CollectionExtensions.AllocateMatrix<double>(iNumResps * iNumDraws, iNumUtilities);
            }

            public void Set(int iRespondent, int iDraw, double dFit, double[] adUtilities)
            {
                int idx = iRespondent * iNumDraws + iDraw;
                adFit[idx] = dFit;
                // The values are copied rather than the array kept, so the caller may reuse its
                // buffer for the next draw.
                Array.Copy(adUtilities, aadUtilities[idx], aadUtilities[idx].Length);
            }

            public void Get(int iRespondent, int iDraw, ref double dFit, ref double[] adUtilities)
            {
                int idx = iRespondent * iNumDraws + iDraw;
                dFit = adFit[idx];
                // The caller's array must hold at least iNumUtilities entries; it is filled in
                // place, not replaced.
                Array.Copy(aadUtilities[idx], adUtilities, aadUtilities[idx].Length);
            }

            /// <summary>
            /// Nothing to release; the arrays are ordinary managed memory.
            /// </summary>
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// Record layout: the fit (double) followed by the utilities (doubles).
        /// </summary>
        private class MMFDraws : ICumulativeDraws
        {
            private readonly int iNumDraws;
            private readonly int iNumUtilities;
            private readonly long lRecordLength;
            private MemoryMappedFile mmf;

            public MMFDraws(int iNumResps, int iNumDraws, int iNumUtilities)
            {
                this.iNumDraws = iNumDraws;
                this.iNumUtilities = iNumUtilities;
                // Same record size as in Create; each record's offset is its slot index times this
                // length.
                this.lRecordLength = 8L + 8L * iNumUtilities;
                // A freshly generated name gives each store its own mapping, so two stores alive
                // at once do not share memory.
                mmf = MemoryMappedFile.CreateNew(UniqueIdentifier.Generate(),
                    iNumResps * iNumDraws * lRecordLength, MemoryMappedFileAccess.ReadWrite);
            }

            public void Set(int iRespondent, int iDraw, double dFit, double[] adUtilities)
            {
                // The offset is computed as a long, and only this one record is mapped; the view
                // is released on leaving the block.
                using (var view = mmf.CreateViewAccessor((iRespondent * (long)iNumDraws + iDraw) * lRecordLength, lRecordLength))
                {
                    view.Write(0, dFit);
                    // Utilities start right after the 8-byte fit.
                    view.WriteArray(8, adUtilities, 0, iNumUtilities);
                }
            }

            public void Get(int iRespondent, int iDraw, ref double dFit, ref double[] adUtilities)
            {
                using (var view = mmf.CreateViewAccessor((iRespondent * (long)iNumDraws + iDraw) * lRecordLength, lRecordLength))
                {
                    dFit = view.ReadDouble(0);
                    view.ReadArray(8, adUtilities, 0, iNumUtilities);
                }
            }

            public void Dispose()
            {
                // A second Dispose finds mmf null and does nothing.
                if (mmf != null)
                {
                    mmf.Dispose();
                    mmf = null;
                }
            }
        }
    }
}
