using System;
using System.Linq;
using BRASATEC.ZaldeVia;

namespace BRASATEC.MaxDiffDesign
{
    /// <summary>
    /// Makes a MaxDiff design from the exercise's design settings: for every version, sets of
    /// NumItemsPerSet different items, each set taking the items the version has shown least so far
    /// (ties broken by the seeded random order), so that every item is shown about equally often.
    /// Prohibited pairs never share a set; a set is drawn again in a new order (up to NumIterations
    /// times) while the prohibitions leave it short. The design file is written in the layout
    /// CMaxDiffDesignFile reads.
    /// </summary>
    public class CMaxDiffDesigner
    {
        private const int DesignFileVersion = 1;
        private const int DesignOriginGenerated = 1;
        private const byte DesignerVersion = 1;

        /// <summary>
        /// The design, [version][set, position] of zero-based item indexes.
        /// </summary>
        public int[][,] GenerateDesign(CMaxDiffDesignParams oParams, int lNumSets)
        {
            var oRandom = new Random(oParams.DesignSeed);
            CMaxDiffProhibitions oProhibitions = oParams.ProhibitionsClone;
            var abProhibited = new bool[oParams.NumItems, oParams.NumItems];
            for (int i = 0; i < oProhibitions.Count; i++)
            {
                int lItem1, lItem2;
                oProhibitions.GetProhibition(i, out lItem1, out lItem2);
                abProhibited[lItem1, lItem2] = abProhibited[lItem2, lItem1] = true;
            }

            var aalDesign = new int[oParams.NumVersions][,];
            for (int lVersion = 0; lVersion < oParams.NumVersions; lVersion++)
            {
                aalDesign[lVersion] = new int[lNumSets, oParams.NumItemsPerSet];
                var alShown = new int[oParams.NumItems];
                for (int lSet = 0; lSet < lNumSets; lSet++)
                {
                    int[] alSet = null;
                    for (int lTry = 0; alSet == null; lTry++)
                    {
                        if (lTry > Math.Max(oParams.NumIterations, 1))
                        {
                            throw new Exception("The prohibitions leave too few items to fill a set of " + oParams.NumItemsPerSet + " items.");
                        }
                        alSet = DrawSet(oRandom, alShown, abProhibited, oParams.NumItemsPerSet);
                    }
                    for (int lPosition = 0; lPosition < alSet.Length; lPosition++)
                    {
                        aalDesign[lVersion][lSet, lPosition] = alSet[lPosition];
                        alShown[alSet[lPosition]]++;
                    }
                }
            }
            return aalDesign;
        }

        /// <summary>
        /// The least shown items that go together, in a random order; null when too few do.
        /// </summary>
        private static int[] DrawSet(Random oRandom, int[] alShown, bool[,] abProhibited, int lNumItemsPerSet)
        {
            var alCandidates = Enumerable.Range(0, alShown.Length).Select(i => new { Item = i, Order = oRandom.Next() })
                .OrderBy(o => alShown[o.Item]).ThenBy(o => o.Order).Select(o => o.Item);
            var alSet = new System.Collections.Generic.List<int>();
            foreach (int lItem in alCandidates)
            {
                if (alSet.Count < lNumItemsPerSet && !alSet.Any(i => abProhibited[i, lItem]))
                {
                    alSet.Add(lItem);
                }
            }
            return alSet.Count == lNumItemsPerSet ? alSet.OrderBy(i => oRandom.Next()).ToArray() : null;
        }

        /// <summary>
        /// Generates the exercise's design and writes it to strFile: the header (file version,
        /// exercise id, design id, origin, designer version), the numbers of versions, sets and
        /// items per set, then one item index a position.
        /// </summary>
        public void WriteDesignFile(string strFile, CMaxDiffExercise oExercise, int lNumSets)
        {
            int[][,] aalDesign = GenerateDesign(oExercise.DesignParams, lNumSets);
            var oFile = new UTF8File.CoBinaryFile();
            oFile.Create(strFile);
            try
            {
                oFile.WriteInt(DesignFileVersion);
                oFile.WriteInt(oExercise.ExerciseId);
                oFile.WriteInt((int)oExercise.DesignParams.DesignId);
                oFile.WriteInt(DesignOriginGenerated);
                oFile.WriteByte(DesignerVersion);
                oFile.WriteShort((short)aalDesign.Length);
                oFile.WriteShort((short)lNumSets);
                oFile.WriteShort((short)oExercise.DesignParams.NumItemsPerSet);
                foreach (int[,] alVersion in aalDesign)
                {
                    foreach (int lItem in alVersion)
                    {
                        oFile.WriteShort((short)lItem);
                    }
                }
            }
            finally
            {
                oFile.Close();
            }
        }
    }
}
