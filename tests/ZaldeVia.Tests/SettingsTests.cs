/*
 * Tests for the analysis settings classes. One test sets out-of-range values on a CBC_HB settings
 * object and on its covariates settings. It then checks that each object's QueryErrors reports
 * exactly one Error whose text names the setting and the value. The other tests check that
 * settings survive a GetElement round trip, read back either through CHbSettings.FromXml or
 * through SetElement on a new object. ChangedHbSettings and AssertSameSettings serve the
 * CHbSettings round trip.
 */
using BRASATEC.Application;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Sets an integer, a double, a bool and two nested covariates values, so a round trip that
        /// drops any one kind would fail.
        /// </summary>
        private static CHbSettings ChangedHbSettings()
        {
            var settings = new CHbSettings(EAnalysisSettings.Enum.MAXDIFF_HB);
            settings.NumBurnInIterations.Value = 1234;
            settings.TaskWeight.Value = 2.5;
            settings.SaveDraws.Value = true;
            settings.CovariatesSettings.PriorDegreesOfFreedom.Value = 7;
            settings.CovariatesSettings.PriorVariance.Value = 0.5;
            return settings;
        }

        private static void AssertSameSettings(CHbSettings expected, CHbSettings actual)
        {
            Assert.Equal(expected, actual);
            // The covariates values are asserted on their own after the whole-object Equal, so
            // they are checked even if the outer equality leaves them out.
            Assert.Equal(expected.CovariatesSettings.PriorDegreesOfFreedom.Value, actual.CovariatesSettings.PriorDegreesOfFreedom.Value);
            Assert.Equal(expected.CovariatesSettings.PriorVariance.Value, actual.CovariatesSettings.PriorVariance.Value);
        }

        [Fact]
        public void ValueOutOfRangeIsReportedAsError()
        {
            var settings = new CHbSettings(EAnalysisSettings.Enum.CBC_HB);
            // A new object starts with no errors, so each error found later comes from one of the
            // two values set below.
            Assert.Empty(settings.QueryErrors());
            Assert.Empty(settings.CovariatesSettings.QueryErrors());

            settings.RandomSeed.Value = 20000;
            settings.CovariatesSettings.PriorVariance.Value = 500;

            // Assert.Single means the prior variance error is not repeated here; it shows only in
            // CovariatesSettings.QueryErrors.
            var error = Assert.Single(settings.QueryErrors());
            Assert.Equal(ErrorQueryType.Error, error.Type);
            // The expected text gives the setting's display name in quotes and the bad value in
            // parentheses.
            Assert.Contains("'Random seed' (20000)", error.Text);
            Assert.Contains("'Prior variance' (500)", Assert.Single(settings.CovariatesSettings.QueryErrors()).Text);
        }

        [Fact]
        public void SettingsComeBackFromClipboardXml()
        {
            var settings = ChangedHbSettings();
            AssertSameSettings(settings, CHbSettings.FromXml(settings.GetElement()));
        }

        [Fact]
        public void AcbcSettingsComeBackFromClipboardXml()
        {
            // Each ACBC settings type gets one enum property set, is copied through GetElement
            // into SetElement on a new default object, and that property is read back.
            var hb = new CAcbcHbSettings { GraphOption = EHbGraphOption.Enum.POP_AVG };
            var hbPasted = new CAcbcHbSettings();
            hbPasted.SetElement(hb.GetElement());
            Assert.Equal(EHbGraphOption.Enum.POP_AVG, hbPasted.GraphOption);

            var monoReg = new CAcbcMonoRegSettings { MissingLevels = EMissingLevels.Enum.INFERIOR };
            var monoRegPasted = new CAcbcMonoRegSettings();
            monoRegPasted.SetElement(monoReg.GetElement());
            Assert.Equal(EMissingLevels.Enum.INFERIOR, monoRegPasted.MissingLevels);

            var none = new CAcbcNoneThresholdSettings { UtilityType = EAnalysisSettings.Enum.ACBC_MONOREG };
            var nonePasted = new CAcbcNoneThresholdSettings();
            nonePasted.SetElement(none.GetElement());
            Assert.Equal(EAnalysisSettings.Enum.ACBC_MONOREG, nonePasted.UtilityType);

            var counts = new CAcbcCountsReportSettings { ByoPartiallyMissingLevs = EAcbcReportMissingCode.Enum.MISSING };
            var countsPasted = new CAcbcCountsReportSettings();
            countsPasted.SetElement(counts.GetElement());
            Assert.Equal(EAcbcReportMissingCode.Enum.MISSING, countsPasted.ByoPartiallyMissingLevs);
        }
    }
}
