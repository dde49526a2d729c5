using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The estimation page of CBC latent class: the range of group counts, replications,
    /// iterations and the convergence limit. Edits go straight into the CLClassSettings given to
    /// Initialize; the page's Verify runs the settings' own error queries.
    /// </summary>
    public class LatentClassSettings : SettingsPageView
    {
        private CLClassSettings m_oSettings;

        public LatentClassSettings()
        {
            AddCaption("Estimation settings");
            AddSetting("&Minimum number of groups:", () => m_oSettings.MinGroups);
            AddSetting("Ma&ximum number of groups:", () => m_oSettings.MaxGroups);
            AddSetting("Number of &replications for each group:", () => m_oSettings.NumReplications);
            AddSetting("Maximum number of &iterations:", () => m_oSettings.MaxIterations);
            AddDoubleField("&Convergence limit (log-likelihood):", () => m_oSettings.ConvergenceLimit.Value, d => m_oSettings.ConvergenceLimit.Value = d,
                           0, double.MaxValue);
        }

        private void AddSetting(string strLabel, System.Func<IntegerSetting> fnSetting)
        {
            AddIntegerField(strLabel, () => fnSetting().Value, l => fnSetting().Value = l, int.MinValue, int.MaxValue);
        }

        public void Initialize(CLClassSettings oSettings)
        {
            m_oSettings = oSettings;
            LoadValues();
        }
    }
}
