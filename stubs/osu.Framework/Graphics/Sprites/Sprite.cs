// Stand-in for the osu! framework: a drawable showing a texture, and its draw node (never run headless).
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Textures;
using osuTK;

namespace osu.Framework.Graphics.Sprites
{
    public partial class Sprite : Drawable
    {
        private Texture texture;

        /// <summary>A sprite with no size of its own (zero, not relatively sized) takes the texture's display size.</summary>
        public virtual Texture Texture
        {
            get => texture;
            set
            {
                if (texture == value) return;

                texture = value;

                if (value != null && Size == Vector2.Zero && RelativeSizeAxes == Axes.None)
                    Size = value.DisplaySize;

                Invalidate(Invalidation.DrawNode);
            }
        }

        /// <summary>The part of the texture shown, as fractions of its size.</summary>
        public RectangleF TextureRectangle { get; set; } = new RectangleF(0, 0, 1, 1);

        public Vector2 EdgeSmoothness { get; set; }

        protected override DrawNode CreateDrawNode() => new SpriteDrawNode(this);
    }

    public class SpriteDrawNode : DrawNode
    {
        protected new Sprite Source => (Sprite)base.Source;

        protected Texture Texture { get; private set; }
        protected Quad ScreenSpaceDrawQuad { get; private set; }
        protected RectangleF DrawRectangle { get; private set; }

        /// <summary>The shown part of the texture, in texture pixels.</summary>
        protected RectangleF TextureCoords { get; private set; }

        public SpriteDrawNode(Sprite source)
            : base(source)
        {
        }

        public override void ApplyState()
        {
            base.ApplyState();

            Texture = Source.Texture;
            ScreenSpaceDrawQuad = Source.ScreenSpaceDrawQuad;
            DrawRectangle = Source.DrawRectangle;

            var r = Source.TextureRectangle;
            var size = Texture?.Size ?? Vector2.One;
            TextureCoords = new RectangleF(r.X * size.X, r.Y * size.Y, r.Width * size.X, r.Height * size.Y);
        }

        public override void Draw(IRenderer renderer)
        {
            base.Draw(renderer);

            if (Texture?.Available == true)
                Blit(renderer);
        }

        protected virtual void Blit(IRenderer renderer)
            => renderer.DrawQuad(Texture, ScreenSpaceDrawQuad, DrawColourInfo.Colour, textureCoords: TextureCoords);
    }
}
