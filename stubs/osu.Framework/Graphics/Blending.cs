// Stand-in for the osu! framework: how a drawable's colour is blended with what is behind it (recorded, never applied).
using System;

namespace osu.Framework.Graphics
{
    /// <summary>
    /// Blend factors and equations for colour and alpha; any part left as Inherit takes the
    /// parent's value through CopyFromParent, and equality compares all six parts.
    /// </summary>
    public enum BlendingType
    {
        Inherit = 0,
        One,
        Zero,
        SrcAlpha,
        OneMinusSrcAlpha,
        DstAlpha,
        OneMinusDstAlpha,
    }

    public enum BlendingEquation
    {
        Inherit = 0,
        Add,
        Min,
        Max,
        Subtract,
        ReverseSubtract,
    }

    public struct BlendingParameters : IEquatable<BlendingParameters>
    {
        public BlendingType Source;
        public BlendingType Destination;
        public BlendingType SourceAlpha;
        public BlendingType DestinationAlpha;
        public BlendingEquation RGBEquation;
        public BlendingEquation AlphaEquation;

        /// <summary>Every part taken from the parent.</summary>
        public static BlendingParameters Inherit => default;

        /// <summary>Blending off: the source replaces what is behind it.</summary>
        public static BlendingParameters None => new BlendingParameters
        {
            Source = BlendingType.One, Destination = BlendingType.Zero, SourceAlpha = BlendingType.One, DestinationAlpha = BlendingType.Zero,
            RGBEquation = BlendingEquation.Add, AlphaEquation = BlendingEquation.Add,
        };

        /// <summary>Ordinary alpha blending.</summary>
        public static BlendingParameters Mixture => new BlendingParameters
        {
            Source = BlendingType.SrcAlpha, Destination = BlendingType.OneMinusSrcAlpha, SourceAlpha = BlendingType.One, DestinationAlpha = BlendingType.One,
            RGBEquation = BlendingEquation.Add, AlphaEquation = BlendingEquation.Add,
        };

        /// <summary>Fills every inherited part from <paramref name="parent"/>.</summary>
        public BlendingParameters CopyFromParent(BlendingParameters parent)
        {
            var b = this;
            if (b.Source == BlendingType.Inherit) b.Source = parent.Source;
            if (b.Destination == BlendingType.Inherit) b.Destination = parent.Destination;
            if (b.SourceAlpha == BlendingType.Inherit) b.SourceAlpha = parent.SourceAlpha;
            if (b.DestinationAlpha == BlendingType.Inherit) b.DestinationAlpha = parent.DestinationAlpha;
            if (b.RGBEquation == BlendingEquation.Inherit) b.RGBEquation = parent.RGBEquation;
            if (b.AlphaEquation == BlendingEquation.Inherit) b.AlphaEquation = parent.AlphaEquation;
            return b;
        }

        public static bool operator ==(BlendingParameters a, BlendingParameters b) => a.Equals(b);
        public static bool operator !=(BlendingParameters a, BlendingParameters b) => !a.Equals(b);

        public bool Equals(BlendingParameters o) => Source == o.Source && Destination == o.Destination && SourceAlpha == o.SourceAlpha
                                                    && DestinationAlpha == o.DestinationAlpha && RGBEquation == o.RGBEquation && AlphaEquation == o.AlphaEquation;

        public override bool Equals(object obj) => obj is BlendingParameters b && Equals(b);
        public override int GetHashCode() => HashCode.Combine(Source, Destination, SourceAlpha, DestinationAlpha, RGBEquation, AlphaEquation);
        public override string ToString() => $"{Source}/{Destination} {RGBEquation}, alpha {SourceAlpha}/{DestinationAlpha} {AlphaEquation}";
    }
}
