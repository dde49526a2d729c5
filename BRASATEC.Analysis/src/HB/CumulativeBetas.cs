/*
 * Accumulates per respondent a draw count, a summed fit, summed betas and summed squared betas,
 * and returns their averages. Create estimates the total storage and picks a memory-mapped store
 * above 32 MB, otherwise plain arrays; both share the ICumulativeBetas Add/GetAverage contract.
 * GetAverage divides every sum by the draw count, so the mean of squares and the mean of betas can
 * be combined into a per-beta variance. In the memory-mapped store an initializing Add overwrites
 * the record, while the array store always adds onto sums that start at zero.
 */
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace BRASATEC.Analysis.HB
{
    public class CumulativeBetas
    {
        private const long Threshold = 1024L * 1024L * 32L; // switch after 32MB

        public static ICumulativeBetas Create(
            int iNumResps,
            int iNumBetas)
        {
            // Per respondent: 4-byte count, 8-byte fit, and two arrays of 8-byte doubles; 1000
            // respondents with 20 betas give 332,000 bytes, so MemList is used.
            long lSize = iNumResps * (4 + iNumBetas * 2 * 8 + 1 * 8);
            if (lSize > Threshold)
                return new MMFList(iNumResps, iNumBetas);
            return new MemList(iNumResps, iNumBetas);
        }

        class MMFList
            : ICumulativeBetas
        {
            /// <summary>
            /// Record layout: count at byte 0, fit at byte 4, betas from byte 12, squared betas
            /// right after the betas.
            /// </summary>
            private const int iCountIdx = 0;
            private const int iFitIdx = iCountIdx + 4;
            private const int iBetaArrayIdx = iFitIdx + 8;

            private int iNumRespondents;
            private int iNumBetas;
            private int iRecordLength;

            private MemoryMappedFile mmf;

            private int iBetaSquaredArrayIdx;

            private double[] adTemp;

            public MMFList(int iNumResps, int iNumBetas)
            {
                this.iNumRespondents = iNumResps;
                this.iNumBetas = iNumBetas;
                this.iRecordLength = 4 + iNumBetas * 2 * 8 + 1 * 8;
                // With 20 betas, squared betas start at byte 172 and a record spans 332 bytes.
                this.iBetaSquaredArrayIdx = iBetaArrayIdx + this.iNumBetas * 8;

                // Scratch buffer reused for every read and write of a beta array.
                this.adTemp = new double[this.iNumBetas];

                this.mmf = MemoryMappedFile.CreateNew(
                    UniqueIdentifier.Generate(),
                    this.iNumRespondents * this.iRecordLength,
                    MemoryMappedFileAccess.ReadWrite);
            }

            public void GetAverage(int idx, ref double dFit, ref double[] adBeta, ref double[] adBetaSquared)
            {
                // Each call opens a view over only this respondent's record and disposes it on
                // exit.
                using (var view = mmf.CreateViewAccessor(idx * this.iRecordLength, this.iRecordLength))
                {
                    int iDrawCount = view.ReadInt32(iCountIdx);
                    // A record never added to has count 0; the divisions are floating-point, so
                    // they give NaN or infinity instead of throwing.
                    dFit = view.ReadDouble(iFitIdx) / iDrawCount;

                    view.ReadArray(iBetaArrayIdx, this.adTemp, 0, this.iNumBetas);
                    // ToArray builds new arrays, so the results don't alias adTemp, which is
                    // overwritten by the squared-beta read next.
                    adBeta = this.adTemp.Select(b => b / iDrawCount).ToArray();

                    view.ReadArray(this.iBetaSquaredArrayIdx, this.adTemp, 0, this.iNumBetas);
                    adBetaSquared = this.adTemp.Select(b => b / iDrawCount).ToArray();
                }
            }

            public void Add(int idx, double dFit, double[] adBeta, bool bInitialize = false)
            {
                using (var view = mmf.CreateViewAccessor(idx * this.iRecordLength, this.iRecordLength))
                {
                    // Initializing writes count 1 and the raw values, replacing whatever the
                    // record held.
                    if(bInitialize)
                    {
                        view.Write(iCountIdx, 1);
                        view.Write(iFitIdx, dFit);

                        view.WriteArray(iBetaArrayIdx, adBeta, 0, this.iNumBetas);
                        view.WriteArray(this.iBetaSquaredArrayIdx, adBeta.Select(b => b * b).ToArray(), 0, this.iNumBetas);
                    }
                    else
                    {
                        // Each field is read, updated and written back through the same view.
                        int iDrawCount = view.ReadInt32(iCountIdx);
                        view.Write(iCountIdx, iDrawCount + 1);

                        double d = view.ReadDouble(iFitIdx);
                        view.Write(iFitIdx, d + dFit);

                        view.ReadArray(iBetaArrayIdx, this.adTemp, 0, this.iNumBetas);
                        for (int k = 0; k < this.iNumBetas; ++k)
                            this.adTemp[k] += adBeta[k];
                        view.WriteArray(iBetaArrayIdx, this.adTemp, 0, this.iNumBetas);

                        // adTemp is reused here, so the beta sums must be written before this
                        // read.
                        view.ReadArray(this.iBetaSquaredArrayIdx, this.adTemp, 0, this.iNumBetas);
                        for (int k = 0; k < this.iNumBetas; ++k)
                            this.adTemp[k] += adBeta[k] * adBeta[k];
                        view.WriteArray(this.iBetaSquaredArrayIdx, this.adTemp, 0, this.iNumBetas);
                    }
                }
            }

            public void Dispose()
            {
                // Guarded so Dispose is harmless if construction failed before the map was
                // created.
                if (this.mmf != null)
                    this.mmf.Dispose();
            }
        }

        class MemList
            : ICumulativeBetas
        {
            private int iNumBetas;

            /// <summary>
            /// Parallel arrays indexed by respondent; all sums start at zero from allocation.
            /// </summary>
            private int[] aiDrawCount;
            private double[] adFit;
            private double[][] aadBeta;
            private double[][] aadBetaSquared;

            public MemList(
                int iNumResps,
                int iNumBetas)
            {
                this.iNumBetas = iNumBetas;

                this.aiDrawCount = new int[iNumResps];
                this.adFit = new double[iNumResps];
                this.aadBeta = new double[iNumResps][];
                this.aadBetaSquared = new double[iNumResps][];
                for (int i = 0; i < iNumResps; ++i)
                {
                    this.aadBeta[i] = new double[iNumBetas];
                    this.aadBetaSquared[i] = new double[iNumBetas];
                }
            }

            public void GetAverage(int idx, ref double dFit, ref double[] adBeta, ref double[] adBetaSquared)
            {
                // Zero draws give NaN or infinity here as well, since the divisions are
                // floating-point.
                dFit = this.adFit[idx] / this.aiDrawCount[idx];
                adBeta = this.aadBeta[idx].Select(b => b / this.aiDrawCount[idx]).ToArray();
                adBetaSquared = this.aadBetaSquared[idx].Select(b => b / this.aiDrawCount[idx]).ToArray();
            }

            /// <summary>
            /// bInitialize is ignored: values always add to the sums, so calling it on a record
            /// that already has data keeps the old totals.
            /// </summary>
            public void Add(int idx, double dFit, double[] adBeta, bool bInitialize = false)
            {
                this.aiDrawCount[idx]++;
                this.adFit[idx] += dFit;

                for (int i = 0; i < this.iNumBetas; ++i)
                {
                    this.aadBeta[idx][i] += adBeta[i];
                    this.aadBetaSquared[idx][i] += adBeta[i] * adBeta[i];
                }
            }

            /// <summary>
            /// Only managed arrays are held, so there is nothing to release.
            /// </summary>
            public void Dispose()
            {
            }
        }
    }
}
