/*
 * Effect timing point that carries X and Y tiling factors.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class TilingTimingPoint : EffectTimingPoint
{
    public float X { get; set; }
    public float Y { get; set; }
}
