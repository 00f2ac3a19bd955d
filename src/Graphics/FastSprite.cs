/*
 * Draws its texture as a single quad over the drawable's screen-space draw quad, tinted by the
 * draw colour. Setting Texture invalidates the draw node. The node's ApplyState then copies the
 * texture and quad, so Draw on the draw thread works only from that copy.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;

namespace osu.Game.Rulesets.Yoso.Graphics
{
    /// <summary>
    /// Draws its whole texture stretched over its draw quad, without a sprite's fill modes and edge
    /// smoothing. A null texture draws nothing.
    /// </summary>
    public partial class FastSprite : Drawable
    {
        private Texture texture;

        public Texture Texture
        {
            get => texture;
            set
            {
                // Returning early on an unchanged texture avoids an extra draw node refresh.
                if (texture == value) return;

                texture = value;
                Invalidate(Invalidation.DrawNode);
            }
        }

        protected override DrawNode CreateDrawNode() => new FastSpriteDrawNode(this);

        private class FastSpriteDrawNode : DrawNode
        {
            private Texture texture;
            private Quad screenSpaceDrawQuad;

            protected new FastSprite Source => (FastSprite)base.Source;

            public FastSpriteDrawNode(FastSprite source)
                : base(source)
            {
            }

            public override void ApplyState()
            {
                base.ApplyState();

                // Draw uses these copies, because Source may change again before the frame is
                // drawn.
                texture = Source.Texture;
                screenSpaceDrawQuad = Source.ScreenSpaceDrawQuad;
            }

            public override void Draw(IRenderer renderer)
            {
                base.Draw(renderer);

                // A texture that exists but is not yet available is skipped too.
                if (texture?.Available != true)
                    return;

                renderer.DrawQuad(texture, screenSpaceDrawQuad, DrawColourInfo.Colour);
            }
        }
    }
}
