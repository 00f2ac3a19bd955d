// Stand-in for the osu! framework: what a draw node copies from its drawable (transform, colour) and the drawable interface it reads.
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Primitives;
using osuTK;

namespace osu.Framework.Graphics
{
    /// <summary>The drawable as seen by draw nodes.</summary>
    public interface IDrawable
    {
        string Name { get; }
        DrawInfo DrawInfo { get; }
        DrawColourInfo DrawColourInfo { get; }
        Quad ScreenSpaceDrawQuad { get; }
        RectangleF DrawRectangle { get; }
        Vector2 DrawSize { get; }
    }

    /// <summary>The transform from a drawable's own space to screen space, and back.</summary>
    public readonly struct DrawInfo
    {
        public readonly Matrix3 Matrix;
        public readonly Matrix3 MatrixInverse;

        public DrawInfo(Matrix3? matrix = null, Matrix3? matrixInverse = null)
        {
            Matrix = matrix ?? Matrix3.Identity;
            MatrixInverse = matrixInverse ?? Matrix.AffineInverted();
        }
    }

    /// <summary>The final colour (with alpha of the drawable and its parents) and blending.</summary>
    public struct DrawColourInfo
    {
        public ColourInfo Colour;
        public BlendingParameters Blending;

        public DrawColourInfo(ColourInfo? colour = null, BlendingParameters? blending = null)
        {
            Colour = colour ?? ColourInfo.SingleColour(osuTK.Graphics.Color4.White);
            Blending = blending ?? BlendingParameters.Inherit;
        }
    }

    public static class Vector2Extensions
    {
        public static Vector2 Transform(Vector2 position, Matrix3 matrix) => new Vector2(
            position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M31,
            position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M32);
    }
}
