/*
 * Builds the CBC HB estimation page declaratively on SettingsPageView. Each field is registered
 * with a getter and a setter lambda that read m_oSettings only when called, so the page can be
 * constructed before any settings exist. Initialize stores the settings and then calls LoadValues
 * to fill the fields. The task weight box and the best/worst combo are kept so the owner can
 * enable them only for the matching exercise types.
 */
using System.Windows.Forms;

using BRASATEC.Analysis.CBC;
using BRASATEC.Application;
using BRASATEC.Data.Conjoint;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The estimation page of CBC HB: iterations and draws, what is written to the log and graph,
    /// task weight (constant-sum exercises), the none parameter, best/worst answers used
    /// (best/worst exercises), coding, target acceptance and the random seed. Edits go straight
    /// into the CHbSettings given to Initialize; the page's Verify runs its error queries.
    /// </summary>
    public class HBEstimationSettings : SettingsPageView
    {
        /// <summary>
        /// In the same order as the labels "Best and worst", "Best only", "Worst only" passed
        /// alongside it.
        /// </summary>
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.Both, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly };
        /// <summary>
        /// In the same order as the labels "Effects coding" and "Dummy coding".
        /// </summary>
        private static readonly VariableCodingMethod[] s_aeCoding = { VariableCodingMethod.Effect, VariableCodingMethod.Dummy };

        private readonly TextBox txtTaskWeight;
        private readonly ComboBox cboBestWorst;
        private CHbSettings m_oSettings;

        public HBEstimationSettings()
        {
            AddCaption("Iterations");
            // Each AddSetting getter resolves the IntegerSetting from m_oSettings at call time, so
            // no field touches settings until Initialize has assigned them.
            AddSetting("Number of iterations before using &results:", () => m_oSettings.NumBurnInIterations);
            AddSetting("Number of &draws to be used for each respondent:", () => m_oSettings.NumSavedDraws);
            AddCheckField("&Save random draws", () => m_oSettings.SaveDraws.Value, b => m_oSettings.SaveDraws.Value = b);
            AddSetting("Skip &factor for saving random draws:", () => m_oSettings.SkipDraw);
            AddSetting("Skip factor for displaying in &graph:", () => m_oSettings.SkipGraph);
            AddSetting("Skip factor for printing in &log file:", () => m_oSettings.SkipLog);

            AddCaption("Data coding");
            // Full double range at the page; any narrower limit is left to the setting itself.
            txtTaskWeight = AddDoubleField("Total &task weight (constant sum):", () => m_oSettings.TaskWeight.Value, d => m_oSettings.TaskWeight.Value = d,
                                           double.MinValue, double.MaxValue);
            AddCheckField("Estimate the &none parameter if present", () => m_oSettings.EstimateNoneIfPresent.Value, b => m_oSettings.EstimateNoneIfPresent.Value = b);
            cboBestWorst = AddChoiceField("&Best/worst answers used:", s_aeBestWorst, new[] { "Best and worst", "Best only", "Worst only" },
                                          () => m_oSettings.BestWorstTaskType, e => m_oSettings.BestWorstTaskType = e);
            AddChoiceField("&Coding:", s_aeCoding, new[] { "Effects coding", "Dummy coding" },
                           () => m_oSettings.VariableCoding, e => m_oSettings.VariableCoding = e);

            AddCaption("Respondent draws");
            AddDoubleField("Target &acceptance:", () => m_oSettings.TargetAcceptance.Value, d => m_oSettings.TargetAcceptance.Value = d,
                           double.MinValue, double.MaxValue);
            AddSetting("&Random seed (0 = from the clock):", () => m_oSettings.RandomSeed);
        }

        private void AddSetting(string strLabel, System.Func<IntegerSetting> fnSetting)
        {
            // fnSetting is called again on every read and every write, so the field always targets
            // whatever settings object is current.
            AddIntegerField(strLabel, () => fnSetting().Value, l => fnSetting().Value = l, int.MinValue, int.MaxValue);
        }

        public bool BestWorstEnabled
        {
            get { return cboBestWorst.Enabled; }
            set { cboBestWorst.Enabled = value; }
        }

        public bool TaskWeightEnabled
        {
            get { return txtTaskWeight.Enabled; }
            set { txtTaskWeight.Enabled = value; }
        }

        /// <summary>
        /// The settings must be assigned before LoadValues, because the field lambdas dereference
        /// m_oSettings.
        /// </summary>
        public void Initialize(CHbSettings oSettings)
        {
            m_oSettings = oSettings;
            LoadValues();
        }
    }
}
