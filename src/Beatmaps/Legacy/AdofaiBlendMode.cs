/*
 * Lists the blend modes a decoration can be drawn with.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum AdofaiBlendMode
    {
        None,
        Screen,
        LinearDodge,
        Overlay,
        SoftLight,
        Difference,
    }
}
