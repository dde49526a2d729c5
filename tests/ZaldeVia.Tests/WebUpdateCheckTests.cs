/*
 * Checks that WebUpdateCheck.CompareVersions returns a positive, negative or zero result as the
 * first version is newer than, older than or equal to the second, for dotted releases and tagged
 * pre-releases.
 */
using BRASATEC.Application;
using Xunit;

namespace ZaldeVia.Tests
{
    public class WebUpdateCheckTests
    {
        [Fact]
        public void CompareVersionsOrdersReleasesAndPreReleaseTags()
        {
            // as Program.CheckForUpdates passes them: the service's version first, the installed one second
            Assert.True(WebUpdateCheck.CompareVersions("8.4.9", "8.4.8") > 0);
            Assert.True(WebUpdateCheck.CompareVersions("8.4.7", "8.4.8") < 0);
            // Parts compare as numbers, so 10 is greater than 4.
            Assert.True(WebUpdateCheck.CompareVersions("8.10.0", "8.4.8") > 0);
            Assert.Equal(0, WebUpdateCheck.CompareVersions("8.4.8", "8.4.8"));
            // A missing trailing part equals 0.
            Assert.Equal(0, WebUpdateCheck.CompareVersions("8.4", "8.4.0"));
            // A tagged pre-release ranks below the same plain release.
            Assert.True(WebUpdateCheck.CompareVersions("8.2.2-Alpha1", "8.2.2") < 0);
            Assert.True(WebUpdateCheck.CompareVersions("8.2.2", "8.2.2-Alpha1") > 0);
            // Tag numbers also compare numerically: Alpha10 is greater than Alpha2.
            Assert.True(WebUpdateCheck.CompareVersions("8.2.2-Alpha10", "8.2.2-Alpha2") > 0);
            Assert.True(WebUpdateCheck.CompareVersions("8.2.2-Beta1", "8.2.2-alpha3") > 0);
            // Tag case is ignored.
            Assert.Equal(0, WebUpdateCheck.CompareVersions("8.2.2-Alpha1", "8.2.2-alpha1"));
            Assert.True(WebUpdateCheck.CompareVersions("8.2.3-Alpha1", "8.2.2") > 0);
        }
    }
}
