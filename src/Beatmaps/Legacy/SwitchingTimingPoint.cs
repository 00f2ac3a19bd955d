/*
 * Effect timing point that also carries an on/off flag.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class SwitchingTimingPoint : EffectTimingPoint
{
    public bool Enabled { get; set; }
}
