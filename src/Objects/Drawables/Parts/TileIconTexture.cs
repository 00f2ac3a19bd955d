/*
 * Icons a tile can show; Hold and HoldEnd pin their values to 6 and 7.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts
{
    public enum TileIconTexture
    {
        None,
        End,
        BlueSwirl,
        RedSwirl,
        Slow,
        Fast,
        Hold = 6,
        HoldEnd = 7,
    }
}
