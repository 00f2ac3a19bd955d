// Stand-in for the osu! framework: layout enums and the margin/padding value.
using System;
using osuTK;

namespace osu.Framework.Graphics
{
    [Flags]
    public enum Axes
    {
        None = 0,
        X = 1,
        Y = 2,
        Both = X | Y,
    }

    [Flags]
    public enum Anchor
    {
        y0 = 1,
        y1 = 2,
        y2 = 4,
        x0 = 8,
        x1 = 16,
        x2 = 32,
        Custom = 64,

        TopLeft = y0 | x0,
        TopCentre = y0 | x1,
        TopRight = y0 | x2,
        CentreLeft = y1 | x0,
        Centre = y1 | x1,
        CentreRight = y1 | x2,
        BottomLeft = y2 | x0,
        BottomCentre = y2 | x1,
        BottomRight = y2 | x2,
    }

    public enum FillMode
    {
        Stretch,
        Fill,
        Fit,
    }

    public enum FillDirection
    {
        Full,
        Horizontal,
        Vertical,
    }

    [Flags]
    public enum Invalidation
    {
        None = 0,
        DrawInfo = 1,
        RequiredParentSizeToFit = 1 << 1,
        Colour = 1 << 2,
        DrawNode = 1 << 3,
        Presence = 1 << 4,
        Parent = 1 << 5,
        MiscGeometry = 1 << 6,
        DrawSize = 1 << 7,
        Layout = DrawInfo | RequiredParentSizeToFit | MiscGeometry | DrawSize,
        All = Layout | Colour | DrawNode | Presence,
    }

    public enum LoadState
    {
        NotLoaded,
        Loading,
        Ready,
        Loaded,
    }

    public struct MarginPadding : IEquatable<MarginPadding>
    {
        public float Top;
        public float Left;
        public float Bottom;
        public float Right;

        public MarginPadding(float allSides)
        {
            Top = Left = Bottom = Right = allSides;
        }

        public float Horizontal
        {
            set => Left = Right = value;
        }

        public float Vertical
        {
            set => Top = Bottom = value;
        }

        public float TotalHorizontal => Left + Right;
        public float TotalVertical => Top + Bottom;
        public Vector2 Total => new Vector2(TotalHorizontal, TotalVertical);
        public Vector2 TopLeft => new Vector2(Left, Top);

        public bool Equals(MarginPadding other) => Top == other.Top && Left == other.Left && Bottom == other.Bottom && Right == other.Right;
        public override bool Equals(object obj) => obj is MarginPadding m && Equals(m);
        public override int GetHashCode() => HashCode.Combine(Top, Left, Bottom, Right);
        public override string ToString() => $"(T: {Top}, L: {Left}, B: {Bottom}, R: {Right})";
    }
}
