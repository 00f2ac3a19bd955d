/*
 * Direction of a track colour pulse, or none.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum ColorPulseType
    {
        None,
        Forward,
        Backward
    }
}
