using System.Windows.Forms;

using BRASATEC.Analysis.CBC;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings page of MaxDiff scores (HB): burn-in iterations, draws, the priors, the random
    /// seed and, for best-and-worst exercises, which answers are used. Initialize shows the scores
    /// settings; nothing is written until Save, which writes the scores values into the object it
    /// is given and the best/worst choice into HBSettings (the analysis's HB settings, which the
    /// manager hands over and takes back). Verify checks the values against the HB settings'
    /// ranges.
    /// </summary>
    public class MaxDiffSettings : SettingsPageView
    {
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.Both, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly };

        private readonly ComboBox cboBestWorst;
        private CMaxDiffScoresSettings m_oSettings;

        public MaxDiffSettings()
        {
            WriteThrough = false;

            AddCaption("Iterations");
            AddIntegerField("Number of iterations before using &results:", () => m_oSettings.NumBurnInIters, l => m_oSettings.NumBurnInIters = l,
                            int.MinValue, int.MaxValue);
            AddIntegerField("Number of &draws to be used for each respondent:", () => m_oSettings.NumDraws, l => m_oSettings.NumDraws = l,
                            int.MinValue, int.MaxValue);

            AddCaption("Priors");
            AddIntegerField("Prior &degrees of freedom:", () => m_oSettings.PriorDegreesOfFreedom, l => m_oSettings.PriorDegreesOfFreedom = l,
                            int.MinValue, int.MaxValue);
            AddDoubleField("Prior &variance:", () => m_oSettings.PriorVariance, d => m_oSettings.PriorVariance = d, double.MinValue, double.MaxValue);

            AddCaption("Other");
            AddIntegerField("Random &seed (0 = from the clock):", () => m_oSettings.RandomStartingSeed, l => m_oSettings.RandomStartingSeed = l,
                            int.MinValue, int.MaxValue);
            cboBestWorst = AddChoiceField("&Best/worst answers used:", s_aeBestWorst, new[] { "Best and worst", "Best only", "Worst only" },
                                          () => HBSettings.BestWorstTaskType, e => HBSettings.BestWorstTaskType = e);
        }

        public CHbSettings HBSettings { get; set; }

        public void Initialize(CMaxDiffScoresSettings oSettings, CMaxDiffExercise oExercise)
        {
            m_oSettings = oSettings;
            LoadValues();
            cboBestWorst.Enabled = oExercise.MaxDiffResponseType == EMaxdiffResponses.Enum.BEST_AND_WORST;
        }

        public void Save(CMaxDiffScoresSettings oSettings)
        {
            CMaxDiffScoresSettings oShown = m_oSettings;
            m_oSettings = oSettings;
            SaveValues();
            m_oSettings = oShown;
        }

        public bool Verify(ref string strMsg)
        {
            if (!VerifyValues(ref strMsg))
                return false;

            // The trial save must not change the HB settings' best/worst choice before Save.
            CMaxDiffScoresSettings oChecked = m_oSettings.Clone();
            BestWorstBuildOptions eBestWorst = HBSettings.BestWorstTaskType;
            Save(oChecked);
            HBSettings.BestWorstTaskType = eBestWorst;
            if (!InRange(oChecked.NumBurnInIters, HBSettings.NumBurnInIterations, "The number of iterations before using results", ref strMsg)
                || !InRange(oChecked.NumDraws, HBSettings.NumSavedDraws, "The number of draws", ref strMsg)
                || !InRange(oChecked.PriorDegreesOfFreedom, HBSettings.CovariatesSettings.PriorDegreesOfFreedom, "The prior degrees of freedom", ref strMsg)
                || !InRange(oChecked.RandomStartingSeed, HBSettings.RandomSeed, "The random seed", ref strMsg))
                return false;
            DoubleSetting oVariance = HBSettings.CovariatesSettings.PriorVariance;
            if (oChecked.PriorVariance < oVariance.Min || oChecked.PriorVariance > oVariance.Max)
            {
                strMsg = string.Format("The prior variance must be from {0} to {1}.", oVariance.Min, oVariance.Max);
                return false;
            }
            return true;
        }

        private static bool InRange(int lValue, IntegerSetting oRange, string strName, ref string strMsg)
        {
            if (lValue >= oRange.Min && lValue <= oRange.Max)
                return true;
            strMsg = string.Format("{0} must be from {1} to {2}.", strName, oRange.Min, oRange.Max);
            return false;
        }
    }
}
