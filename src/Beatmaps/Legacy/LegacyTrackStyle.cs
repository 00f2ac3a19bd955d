/*
 * Named visual styles for track tiles in legacy levels.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum LegacyTrackStyle
    {
        Standard,
        Neon,
        NeonLight,
        Basic,
        Gems,
        Minimal
    }
}
