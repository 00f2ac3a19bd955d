/*
 * Draws a midspin tile, using a DrawableMidspinTilePart as its body. Only the first of the hit
 * object's two angles reaches that body, as AngleIn.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables;

using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osuTK;

public partial class DrawableMidspinTile : DrawableTile<MidspinTile>
{
    public DrawableMidspinTile()
        : this(null)
    {
    }

    public DrawableMidspinTile(MidspinTile? h = null)
        : base(h)
    {
    }

    protected override DrawableTilePart CreateTileBody()
    {
        return new DrawableMidspinTilePart();
    }

    protected override void OnAnglesChanged((float, float) newAngles)
    {
        ((DrawableMidspinTilePart)Body).AngleIn = newAngles.Item1;
    }
}
