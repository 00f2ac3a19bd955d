// Stand-in for the osu! framework: the drawable's drawing side (draw nodes, screen-space geometry, blending); headless, nothing is drawn.
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Primitives;
using osuTK;
using osuTK.Graphics;

namespace osu.Framework.Graphics
{
    public abstract partial class Drawable : IDrawable
    {
        /// <summary>Inherited parts come from the parent (ordinary alpha blending at the root).</summary>
        public BlendingParameters Blending { get; set; }

        /// <summary>The draw node that would draw this drawable. Headless, the host never asks for one.</summary>
        protected virtual DrawNode CreateDrawNode() => new DrawNode(this);

        /// <summary>This drawable's own space: from (0, 0) to its <see cref="DrawSize"/>.</summary>
        public RectangleF DrawRectangle => new RectangleF(0, 0, DrawWidth, DrawHeight);

        /// <summary>
        /// From this drawable's space to screen space: around the origin by scale and rotation, then to the
        /// anchor plus position in the parent's child space, then through the parent's padding and transform.
        /// </summary>
        public DrawInfo DrawInfo
        {
            get
            {
                var m = Matrix3.CreateTranslation(-OriginPosition) * Matrix3.CreateScale(Scale)
                        * Matrix3.CreateRotationZ(MathHelper.DegreesToRadians(Rotation))
                        * Matrix3.CreateTranslation(AnchorPosition + DrawPosition);

                if (Parent != null)
                    m = m * Matrix3.CreateTranslation(Parent.Padding.TopLeft) * Parent.DrawInfo.Matrix;

                return new DrawInfo(m);
            }
        }

        public Quad ScreenSpaceDrawQuad => Quad.FromRectangle(DrawRectangle) * DrawInfo.Matrix;

        /// <summary>The colour times the alpha of this drawable and its parents, tinted by the parents' colours.</summary>
        public DrawColourInfo DrawColourInfo
        {
            get
            {
                var own = Colour.MultiplyAlpha(Alpha);

                if (Parent == null)
                    return new DrawColourInfo(own, Blending.CopyFromParent(BlendingParameters.Mixture));

                var parent = Parent.DrawColourInfo;
                Color4 tint = parent.Colour.AverageColour;

                static SRGBColour mul(SRGBColour c, Color4 t) => new Color4(c.SRGB.R * t.R, c.SRGB.G * t.G, c.SRGB.B * t.B, c.SRGB.A * t.A);

                var colour = new ColourInfo
                {
                    TopLeft = mul(own.TopLeft, tint),
                    TopRight = mul(own.TopRight, tint),
                    BottomLeft = mul(own.BottomLeft, tint),
                    BottomRight = mul(own.BottomRight, tint),
                };

                return new DrawColourInfo(colour, Blending.CopyFromParent(parent.Blending));
            }
        }
    }
}
