/*
 * Shows the latent class estimation and report settings as fields of a settings page and writes
 * them back only on Save. Every field reads and writes through lambdas that look up m_oSettings at
 * call time. That lets the constructor register the fields before any settings exist and lets
 * Verify aim them at a copy. Initialize must run before values are loaded or saved, and a flag
 * makes loading take each setting's Default instead of its Value.
 */
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The settings page of MaxDiff latent class. Initialize shows the CLClassSettings it is
    /// given; nothing is written until Save, which writes the fields back into that same object.
    /// RestoreDefaults shows the default values (the manager resets the stored settings itself).
    /// </summary>
    public class MaxDiffLatentClassSettings : SettingsPageView
    {
        private CLClassSettings m_oSettings;
        private bool m_bShowDefaults;

        public MaxDiffLatentClassSettings()
        {
            WriteThrough = false;

            AddCaption("Estimation settings");
            AddSetting("&Minimum number of groups:", () => m_oSettings.MinGroups);
            AddSetting("Ma&ximum number of groups:", () => m_oSettings.MaxGroups);
            AddSetting("Number of &replications for each group:", () => m_oSettings.NumReplications);
            AddSetting("Maximum number of &iterations:", () => m_oSettings.MaxIterations);
            // The bounds come from m_oDefaults because m_oSettings is still null here; m_oDefaults
            // has a field initializer, so it is already built when this constructor body runs.
            AddDoubleField("&Convergence limit (log-likelihood):", () => Shown(m_oSettings.ConvergenceLimit), d => m_oSettings.ConvergenceLimit.Value = d,
                           m_oDefaults.ConvergenceLimit.Min, m_oDefaults.ConvergenceLimit.Max);

            AddCaption("Report");
            AddFlag("Report &standard errors", () => m_oSettings.ReportStandardErrors);
            AddFlag("&Tabulate all pairs of solutions", () => m_oSettings.TabulateSolutions);
            AddFlag("Display &rescaled scores", () => m_oSettings.DisplayRescaledUtils);
            AddSetting("Random &seed (0 = from the clock):", () => m_oSettings.RandomSeed);
        }

        private readonly CLClassSettings m_oDefaults = new CLClassSettings();

        private T Shown<T>(Setting<T> oSetting)
        {
            return m_bShowDefaults ? oSetting.Default : oSetting.Value;
        }

        private void AddSetting(string strLabel, System.Func<IntegerSetting> fnSetting)
        {
            // The field accepts any number from 0 up; the setting's own Min and Max are checked
            // later in Verify through IsValid.
            AddIntegerField(strLabel, () => Shown(fnSetting()), l => fnSetting().Value = l, 0, int.MaxValue);
        }

        private void AddFlag(string strText, System.Func<BooleanSetting> fnSetting)
        {
            AddCheckField(strText, () => Shown(fnSetting()), b => fnSetting().Value = b);
        }

        public void Initialize(CLClassSettings oSettings, CMaxDiffExercise oExercise)
        {
            m_oSettings = oSettings;
            m_bShowDefaults = false;
            LoadValues();
        }

        public void Save()
        {
            SaveValues();
        }

        /// <summary>
        /// Checks the numbers against the ranges of the settings, and that the minimum number of
        /// groups is not above the maximum.
        /// </summary>
        public bool Verify(ref string strMsg)
        {
            if (!VerifyValues(ref strMsg))
                return false;
            // The fields are saved into a clone, so a failed check leaves the shown settings
            // untouched; m_oSettings is put back straight after, so Save still writes to the
            // object given to Initialize.
            CLClassSettings oChecked = m_oSettings.Clone();
            CLClassSettings oShown = m_oSettings;
            m_oSettings = oChecked;
            SaveValues();
            m_oSettings = oShown;
            foreach (IntegerSetting oSetting in new[] { oChecked.MinGroups, oChecked.MaxGroups, oChecked.NumReplications, oChecked.MaxIterations, oChecked.RandomSeed })
            {
                if (!oSetting.IsValid)
                {
                    strMsg = string.Format("Please enter a whole number from {0} to {1}.", oSetting.Min, oSetting.Max);
                    return false;
                }
            }
            // For example, a minimum of 5 groups with a maximum of 3 is refused, even though both
            // passed the range check.
            if (oChecked.MinGroups.Value > oChecked.MaxGroups.Value)
            {
                strMsg = "The minimum number of groups cannot be greater than the maximum number of groups.";
                return false;
            }
            return true;
        }

        public void RestoreDefaults()
        {
            // The flag is cleared right after loading, so a later Save or Verify writes the
            // defaults now in the fields as ordinary values.
            m_bShowDefaults = true;
            LoadValues();
            m_bShowDefaults = false;
        }
    }
}
