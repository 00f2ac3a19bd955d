/*
 * Draws a basic tile, using a DrawableBasicTilePart as its body. Both hit object angles go into
 * that body as a vector, and the swirl icon's offset and rotation come from the angle offset and
 * the turn direction.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables;

using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osuTK;

public partial class DrawableBasicTile : DrawableTile<BasicTile>
{
    public DrawableBasicTile()
        : this(null)
    {
    }

    public DrawableBasicTile(BasicTile? h = null)
        : base(h)
    {
    }

    protected override DrawableTilePart CreateTileBody()
    {
        return new DrawableBasicTilePart();
    }

    protected override void OnAnglesChanged((float, float) newAngles)
    {
        ((DrawableBasicTilePart)Body).Angles = new Vector2(newAngles.Item1, newAngles.Item2);
    }

    protected override float GetSwirlRotation(BasicTile hitobject)
    {
        // The swirl turns by half the angle offset, signed by direction, minus 90. For example,
        // clockwise with offset 90 gives 45 - 90 = -45, and counter-clockwise gives -135. A null
        // hit object gives 0.
        if (hitobject is not null)
            return ((hitobject?.Clockwise == true ? 1 : -1) * hitobject.AngleOffset) / 2 - 90;
        return 0;
    }

    protected override float GetSwirlOffset(BasicTile hitobject)
    {
        return hitobject?.AngleOffset ?? 0;
    }
}
