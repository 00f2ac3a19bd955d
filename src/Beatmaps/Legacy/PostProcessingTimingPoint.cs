/*
 * Switchable effect point that adds intensity, a transition duration and easing.
 */
using osu.Framework.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class PostProcessingTimingPoint : SwitchingTimingPoint
{
    public int Intensity { get; set; }
    public int Duration { get; set; }
    public Easing Easing { get; set; }
}
