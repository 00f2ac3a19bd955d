/*
 * Which layer a flash covers, behind or in front.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public enum FlashPlane
    {
        Background,
        Foreground
    }
}
