using Lantedor.StreamManagement.Playback.Data;
using Xunit;

namespace Lantedor.Tests.StreamManagement
{
    public class SearchComparisonTests
    {
        [Fact]
        public void ToOperatorString_GreaterAndLessAreStrict()
        {
            Assert.Equal("=", SearchComparison.Equal.ToOperatorString());
            Assert.Equal(">", SearchComparison.Greater.ToOperatorString());
            Assert.Equal("<", SearchComparison.Less.ToOperatorString());
        }
    }
}
