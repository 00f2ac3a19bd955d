/*
 * Base for effect timing points: one integer start time.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public abstract class EffectTimingPoint
{
    public int StartTime { get; set; }
}
