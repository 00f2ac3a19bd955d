/*
 * A post-processing timing point that adds a bloom threshold and an RGB tint, and can be
 * interpolated between two points for transforms.
 */
using osu.Framework.Graphics.Transforms;
using osu.Framework.Utils;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class BloomTimingPoint : PostProcessingTimingPoint, IInterpolable<BloomTimingPoint>
{
    public float Threshold { get; set; }
    public float R { get; set; }
    public float G { get; set; }
    public float B { get; set; }

    /// <summary>
    /// Interpolates R, G, B, Threshold and Intensity independently between the two points with the
    /// given easing. For example, with linear easing halfway through, a threshold of 0.2 to 0.6
    /// gives 0.4. StartTime, Enabled, Duration and Easing are left at their defaults in the result.
    /// </summary>
    public BloomTimingPoint ValueAt<TEasing>(double time, BloomTimingPoint startValue, BloomTimingPoint endValue,
        double startTime,
        double endTime, in TEasing easing) where TEasing : IEasingFunction
    {
        return new BloomTimingPoint
        {
            R = Interpolation.ValueAt(time, startValue.R, endValue.R, startTime, endTime, easing),
            G = Interpolation.ValueAt(time, startValue.G, endValue.G, startTime, endTime, easing),
            B = Interpolation.ValueAt(time, startValue.B, endValue.B, startTime, endTime, easing),
            Threshold = Interpolation.ValueAt(time, startValue.Threshold, endValue.Threshold, startTime, endTime,
                easing),
            Intensity = Interpolation.ValueAt(time, startValue.Intensity, endValue.Intensity, startTime, endTime, easing)
        };
    }
}
