/*
 * How a background image is sized: fitted to the screen, unscaled, or tiled.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum DisplayMode
    {
        FitToScreen,
        Unscaled,
        Tiled,
    }
}
