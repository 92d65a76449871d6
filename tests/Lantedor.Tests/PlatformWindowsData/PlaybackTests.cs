/*
 * Checks PlaybackHelper's mapping between numeric playback rates and ePlaybackSpeed steps. The
 * next-speed lookups move one step along the table in the requested direction and stay put at the
 * fastest step. Rate-to-step conversions round-trip, and rates outside the table count as
 * unsupported.
 */
using Lantedor.Synergis.Windows.Data;
using Xunit;
using Speed = Lantedor.Synergis.Windows.Data.PlaybackHelper.ePlaybackSpeed;

namespace Lantedor.Tests.PlatformWindowsData
{
    public class PlaybackTests
    {
        [Fact]
        public void SpeedsStepThroughTheTableAndStopAtTheFastest()
        {
            // From a reverse rate of -4, the next forward speed starts over at 1x.
            Assert.Equal(Speed.Forward1x, PlaybackHelper.GetNextForwardSpeed(-4));
            Assert.Equal(Speed.Forward2x, PlaybackHelper.GetNextForwardSpeed(1));
            // From 8 the next forward step is 10x.
            Assert.Equal(Speed.Forward10x, PlaybackHelper.GetNextForwardSpeed(8));
            // At 100x, the fastest, the next speed stays 100x.
            Assert.Equal(Speed.Forward100x, PlaybackHelper.GetNextForwardSpeed(100));
            // From a forward rate, the next reverse speed starts at Reverse1x; from -1 it moves up
            // to Reverse2x.
            Assert.Equal(Speed.Reverse1x, PlaybackHelper.GetNextReverseSpeed(0.5));
            Assert.Equal(Speed.Reverse2x, PlaybackHelper.GetNextReverseSpeed(-1));
            Assert.Equal(Speed.Reverse100x, PlaybackHelper.GetNextReverseSpeed(-100));
        }

        [Fact]
        public void RatesAreReadBackAsStepsAndSorted()
        {
            // Converting a step to its rate and back returns the same step.
            Assert.Equal(Speed.SlowReverse1by3x, PlaybackHelper.ConvertSpeedToEnumValue(PlaybackHelper.ConvertEnumValueToSpeed(Speed.SlowReverse1by3x)));
            Assert.Equal(Speed.SlowForward1by8x, PlaybackHelper.ConvertSpeedToEnumValue(0.125));
            // Rates such as 3 and 1.5 are not in the table, while -0.5 is.
            Assert.False(PlaybackHelper.IsSupportedSpeed(3));
            Assert.False(PlaybackHelper.IsSupportedSpeed(1.5));
            Assert.True(PlaybackHelper.IsSupportedSpeed(-0.5));
            // -0.25 counts as reverse slow motion, while -1 is normal speed and not slow motion.
            Assert.True(PlaybackHelper.IsReverseSlowMotion(-0.25));
            Assert.False(PlaybackHelper.IsSlowMotion(-1));
            Assert.True(PlaybackHelper.IsKeyFrameOnly(6));
            Assert.False(PlaybackHelper.IsKeyFrameOnly(-4));
        }
    }
}
