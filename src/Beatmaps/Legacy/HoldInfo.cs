/*
 * Hold-tile data: a hold flag, landing animation, loop count and distance multiplier, which
 * defaults to 100.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class HoldInfo
{
    public bool IsHold { get; set; }
    public bool LandingAnimation { get; set; }
    public int Loops { get; set; }
    public int DistanceMultiplier { get; set; } = 100;
}
