/*
 * Tiling point that also records the scroll's starting X and Y.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class ScrollTimingPoint : TilingTimingPoint
{
    public float StartX { get; set; }
    public float StartY { get; set; }
}
