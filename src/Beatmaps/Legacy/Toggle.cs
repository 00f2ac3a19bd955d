/*
 * A two-state switch, enabled or disabled.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum Toggle
    {
        Enabled,
        Disabled
    }
}
