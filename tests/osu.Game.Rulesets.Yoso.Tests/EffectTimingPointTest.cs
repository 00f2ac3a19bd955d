/*
 * Checks a TimingPoint's text as an osu! timing line and which BloomTimingPoint fields
 * Interpolation blends.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using Xunit;

namespace osu.Game.Rulesets.Yoso.Tests
{
    public class EffectTimingPointTest
    {
        [Fact]
        public void TimingPointWritesAnOsuTimingLine()
        {
            // 120 BPM gives a beat length of 60000 / 120 = 500.0, written after the start time
            // 1500.
            Assert.Equal("1500,500.0,4,1,0,80,1,0", new TimingPoint { StartTime = 1500, BPM = 120 }.ToString());
        }

        [Fact]
        public void BloomInterpolatesItsColourThresholdAndIntensityOnly()
        {
            var start = new BloomTimingPoint { R = 0, G = 1, B = 0, Threshold = 10, Intensity = 0, StartTime = 100, Enabled = true };
            var end = new BloomTimingPoint { R = 1, G = 0, B = 1, Threshold = 30, Intensity = 100 };

            var half = Interpolation.ValueAt(150, start, end, 100, 200, new DefaultEasingFunction(Easing.None));

            Assert.Equal(0.5f, half.R);
            Assert.Equal(0.5f, half.G);
            Assert.Equal(20, half.Threshold);
            Assert.Equal(50, half.Intensity);
            // At 150, halfway from 100 to 200, StartTime and Enabled come out as defaults instead
            // of start's 100 and true.
            Assert.Equal(0, half.StartTime);
            Assert.False(half.Enabled);
        }
    }
}
