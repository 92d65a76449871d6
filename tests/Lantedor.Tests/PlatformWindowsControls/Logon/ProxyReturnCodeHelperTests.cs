/*
 * Checks how ProxyReturnCodeHelper.GetStatus sorts a reply text into a status, taking the expected
 * texts from TLanguage so the tests follow whatever language the string table holds.
 */
using Lantedor.Platform.Windows.Controls.Logon;
using Lantedor.Sentinel.Resources;
using Xunit;

namespace Lantedor.Tests.PlatformWindowsControls.Logon
{
    public class ProxyReturnCodeHelperTests
    {
        [Fact]
        public void AReplyText_IsSortedByTheFirstGroupWhoseTextItMatches()
        {
            // Each call passes one string-table entry unchanged and expects the status group that
            // entry belongs to.
            Assert.Equal(ProxyReturnCodeStatus.Success, ProxyReturnCodeHelper.GetStatus(TLanguage.GetString(8536)));
            Assert.Equal(ProxyReturnCodeStatus.Normal, ProxyReturnCodeHelper.GetStatus(TLanguage.GetString(11090)));
            Assert.Equal(ProxyReturnCodeStatus.Error, ProxyReturnCodeHelper.GetStatus(TLanguage.GetString(12097)));
        }

        [Fact]
        public void OnlyTheNormalEntry680_MatchesAsAPartOfTheText()
        {
            // Embedding entries in other text tests partial matching: entry 680 is still found,
            // entry 671 is not, and an empty reply gets no status.
            Assert.Equal(ProxyReturnCodeStatus.Normal, ProxyReturnCodeHelper.GetStatus("Reply: " + TLanguage.GetString(680) + "."));
            Assert.Equal(ProxyReturnCodeStatus.None, ProxyReturnCodeHelper.GetStatus("Reply: " + TLanguage.GetString(671) + "."));
            Assert.Equal(ProxyReturnCodeStatus.None, ProxyReturnCodeHelper.GetStatus(string.Empty));
        }
    }
}
