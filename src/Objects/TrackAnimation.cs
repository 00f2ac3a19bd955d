/*
 * Lists the animations tiles can use to appear and, in a second enum, to disappear.
 */
namespace osu.Game.Rulesets.Yoso.Objects
{
    public enum TrackAppearAnimation
    {
        None,
        Fade,
        Assemble,
        Assemble_Far,
        Extend,
        Grow,
        Grow_Spin,
        Drop,
        Rise
    }

    public enum TrackDisappearAnimation
    {
        None,
        Fade,
        Retract,
        Scatter,
        Scatter_Far,
        Shrink,
        Shrink_Spin
    }
}
