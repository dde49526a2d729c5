/*
 * Builds the CBC latent class advanced page on SettingsPageView with getter and setter lambdas
 * over m_oSettings. The lambdas read m_oSettings only when LoadValues or an edit runs them.
 * Initialize must supply the settings before LoadValues fills the fields. The task weight box and
 * the best/worst combo are exposed so the owner can disable them when the exercise has no
 * constant-sum or best/worst answers.
 */
using System.Windows.Forms;

using BRASATEC.Analysis.CBC;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The advanced page of CBC latent class: task weight (constant-sum exercises), the none
    /// parameter, best/worst answers used (best/worst exercises), the report options and the
    /// random seed. Edits go straight into the CLClassSettings given to Initialize.
    /// </summary>
    public class LatentClassAdvancedSettings : SettingsPageView
    {
        /// <summary>
        /// Unlike the HB page, this list adds a scale-anchored option first. Its order matches the
        /// four labels passed to AddChoiceField.
        /// </summary>
        private static readonly BestWorstBuildOptions[] s_aeBestWorst = { BestWorstBuildOptions.removeScaleAnchoredBinaries, BestWorstBuildOptions.Both, BestWorstBuildOptions.BestOnly, BestWorstBuildOptions.WorstOnly };

        private readonly TextBox txtTaskWeight;
        private readonly ComboBox cboBestWorst;
        private CLClassSettings m_oSettings;

        public LatentClassAdvancedSettings()
        {
            AddCaption("Advanced settings");
            // The page applies no range of its own; the bounds cover every double.
            txtTaskWeight = AddDoubleField("&Total task weight (constant sum):", () => m_oSettings.TaskWeight.Value, d => m_oSettings.TaskWeight.Value = d,
                                           double.MinValue, double.MaxValue);
            AddCheckField("Estimate the &none parameter if present", () => m_oSettings.EstimateNone.Value, b => m_oSettings.EstimateNone.Value = b);
            cboBestWorst = AddChoiceField("&Best/worst answers used:", s_aeBestWorst,
                                          new[] { "Best and worst (scale anchored)", "Best and worst", "Best only", "Worst only" },
                                          () => m_oSettings.BestWorstTaskType, e => m_oSettings.BestWorstTaskType = e);
            AddCheckField("Report &standard errors", () => m_oSettings.ReportStandardErrors.Value, b => m_oSettings.ReportStandardErrors.Value = b);
            AddCheckField("&Tabulate all pairs of solutions", () => m_oSettings.TabulateSolutions.Value, b => m_oSettings.TabulateSolutions.Value = b);
            AddCheckField("Display &rescaled utilities", () => m_oSettings.DisplayRescaledUtils.Value, b => m_oSettings.DisplayRescaledUtils.Value = b);
            // The seed field accepts any int; per its label, 0 means a clock-based seed.
            AddIntegerField("Random &seed (0 = from the clock):", () => m_oSettings.RandomSeed.Value, l => m_oSettings.RandomSeed.Value = l,
                            int.MinValue, int.MaxValue);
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
        /// Assign the settings before LoadValues, because every field lambda dereferences
        /// m_oSettings.
        /// </summary>
        public void Initialize(CLClassSettings oSettings)
        {
            m_oSettings = oSettings;
            LoadValues();
        }
    }
}
