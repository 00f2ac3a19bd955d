// Stand-in for the osu! framework: vertex types and the attribute that describes their members to a shader.
using System;
using osuTK;
using osuTK.Graphics;
using osuTK.Graphics.ES30;

namespace osu.Framework.Graphics.Rendering.Vertices
{
    /// <summary>Marks a vertex struct; its fields carry <see cref="VertexMemberAttribute"/>.</summary>
    public interface IVertex
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class VertexMemberAttribute : Attribute
    {
        public int Count { get; }
        public VertexAttribPointerType Type { get; }
        public bool Normalized { get; }

        public VertexMemberAttribute(int count, VertexAttribPointerType type, bool normalized = false)
        {
            Count = count;
            Type = type;
            Normalized = normalized;
        }
    }

    public struct TexturedVertex2D : IEquatable<TexturedVertex2D>, IVertex
    {
        [VertexMember(2, VertexAttribPointerType.Float)]
        public Vector2 Position;

        [VertexMember(4, VertexAttribPointerType.Float)]
        public Color4 Colour;

        [VertexMember(2, VertexAttribPointerType.Float)]
        public Vector2 TexturePosition;

        [VertexMember(4, VertexAttribPointerType.Float)]
        public Vector4 TextureRect;

        [VertexMember(2, VertexAttribPointerType.Float)]
        public Vector2 BlendRange;

        public readonly bool Equals(TexturedVertex2D o) => Position.Equals(o.Position) && Colour.Equals(o.Colour) && TexturePosition.Equals(o.TexturePosition)
                                                          && TextureRect.Equals(o.TextureRect) && BlendRange.Equals(o.BlendRange);

        public override readonly bool Equals(object obj) => obj is TexturedVertex2D v && Equals(v);
        public override readonly int GetHashCode() => HashCode.Combine(Position, Colour, TexturePosition, TextureRect, BlendRange);
    }
}
