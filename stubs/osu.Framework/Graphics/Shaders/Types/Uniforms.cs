// Stand-in for the osu! framework: the field types of uniform block structs, laid out as in GLSL std140.
using System.Runtime.InteropServices;
using osuTK;

namespace osu.Framework.Graphics.Shaders.Types
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformFloat
    {
        public float Value;
        public static implicit operator float(UniformFloat u) => u.Value;
        public static implicit operator UniformFloat(float value) => new UniformFloat { Value = value };
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformInt
    {
        public int Value;
        public static implicit operator int(UniformInt u) => u.Value;
        public static implicit operator UniformInt(int value) => new UniformInt { Value = value };
    }

    /// <summary>Four bytes, as a GLSL bool.</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformBool
    {
        public int Value;
        public static implicit operator bool(UniformBool u) => u.Value != 0;
        public static implicit operator UniformBool(bool value) => new UniformBool { Value = value ? 1 : 0 };
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformVector2
    {
        public float X;
        public float Y;
        public static implicit operator Vector2(UniformVector2 u) => new Vector2(u.X, u.Y);
        public static implicit operator UniformVector2(Vector2 v) => new UniformVector2 { X = v.X, Y = v.Y };
    }

    /// <summary>Three floats and the padding GLSL puts after a vec3 (16 bytes).</summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformVector3
    {
        public float X;
        public float Y;
        public float Z;
        private readonly float padding;
        public static implicit operator Vector3(UniformVector3 u) => new Vector3(u.X, u.Y, u.Z);
        public static implicit operator UniformVector3(Vector3 v) => new UniformVector3 { X = v.X, Y = v.Y, Z = v.Z };
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformVector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;
        public static implicit operator Vector4(UniformVector4 u) => new Vector4(u.X, u.Y, u.Z, u.W);
        public static implicit operator UniformVector4(Vector4 v) => new UniformVector4 { X = v.X, Y = v.Y, Z = v.Z, W = v.W };
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformPadding4 { private readonly int p0; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformPadding8 { private readonly int p0, p1; }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public record struct UniformPadding12 { private readonly int p0, p1, p2; }
}
