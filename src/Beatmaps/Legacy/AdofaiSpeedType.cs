/*
 * Picks whether a speed change gives a BPM or a multiplier.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum AdofaiSpeedType
    {
        Bpm,
        Multiplier
    }
}
