/*
 * Ways a track tile's colour can be drawn or animated.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum TrackColorType
    {
        Single,
        Stripes,
        Glow,
        Blink,
        Switch,
        Rainbow,
        Volume
    }
}
