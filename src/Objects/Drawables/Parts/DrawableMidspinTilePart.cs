/*
 * Draws a midspin tile body that depends on a single angle, AngleIn. Each change to it invalidates
 * the draw node, so the shader draw node picks up the new angle on its next update.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osuTK;

public partial class DrawableMidspinTilePart : DrawableTilePart
{
    public float AngleIn
    {
        get => angleIn.Value;
        set => angleIn.Value = value;
    }

    private readonly Bindable<float> angleIn = new(0);

    public DrawableMidspinTilePart()
        : base("tileMidspin")
    {
    }

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Passing true runs the handler immediately, so the first draw reflects the current
        // AngleIn.
        angleIn.BindValueChanged(_ => Invalidate(Invalidation.DrawNode), true);
    }

    protected override TileShaderDrawNode CreateTileShaderDrawNode()
    {
        return new TileDrawNode(this);
    }

    private class TileDrawNode : TileShaderDrawNode
    {
        /// <summary>
        /// Exposes the source already cast to this part type, so GetAngles can read AngleIn
        /// directly.
        /// </summary>
        public new DrawableMidspinTilePart Source => (DrawableMidspinTilePart)base.Source;

        public TileDrawNode(DrawableMidspinTilePart source)
            : base(source)
        {
        }

        /// <summary>
        /// Both vector components receive AngleIn - 90. For example, AngleIn 180 gives (90, 90).
        /// </summary>
        protected override Vector2 GetAngles() => new(Source.AngleIn - 90);
    }
}
