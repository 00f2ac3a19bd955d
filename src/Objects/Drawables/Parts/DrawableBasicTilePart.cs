/*
 * Draws a tile body whose two shader angles come from a bindable vector, defaulting to (0, 180).
 * Setting Angles invalidates the draw node, which makes the shader draw node read the new value on
 * its next update.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osuTK;

public partial class DrawableBasicTilePart : DrawableTilePart
{
    public Vector2 Angles
    {
        get => angles.Value;
        set => angles.Value = value;
    }

    private readonly Bindable<Vector2> angles = new(new Vector2(0, 180));

    public DrawableBasicTilePart()
        : base("tile")
    {
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Passing true runs the handler at once, so the first draw already uses the current
        // angles.
        angles.BindValueChanged(_ => Invalidate(Invalidation.DrawNode), true);
    }

    protected override TileShaderDrawNode CreateTileShaderDrawNode()
    {
        return new TileDrawNode(this);
    }

    private class TileDrawNode : TileShaderDrawNode
    {
        private readonly DrawableBasicTilePart source;

        public TileDrawNode(DrawableBasicTilePart source)
            : base(source)
        {
            this.source = source;
        }

        /// <summary>
        /// Read from the source drawable when the draw node updates, after any invalidation.
        /// </summary>
        protected override Vector2 GetAngles() => source.Angles;
    }
}
