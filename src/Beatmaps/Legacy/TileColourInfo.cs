/*
 * Holds one colour setup for track tiles: colour type, primary and secondary colours, animation
 * interval, pulse type and length, track style, optional glow and offset from the start. Equality
 * is value-based across every field.
 */
using System;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics.Colour;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public struct TileColourInfo : IEquatable<TileColourInfo>
    {
        public int StartTime { get; set; }

        public TrackColorType ColorType { get; set; }

        public Color4 Color { get; set; }

        public Color4 SecondaryColor { get; set; }

        public double AnimationInterval { get; set; }

        public ColorPulseType PulseType { get; set; }

        public int PulseLength { get; set; }

        public LegacyTrackStyle TrackStyle { get; set; }

        public float? GlowIntensity { get; set; }

        public int OffsetFromStart { get; set; }

        /// <summary>
        /// Compares all ten properties. Two unset GlowIntensity values count as equal, while a set
        /// value and an unset one do not.
        /// </summary>
        public readonly bool Equals(TileColourInfo other)
            => StartTime == other.StartTime && ColorType == other.ColorType && Color == other.Color &&
               SecondaryColor == other.SecondaryColor && AnimationInterval == other.AnimationInterval &&
               PulseType == other.PulseType && PulseLength == other.PulseLength &&
               TrackStyle == other.TrackStyle && GlowIntensity == other.GlowIntensity &&
               OffsetFromStart == other.OffsetFromStart;

        /// <summary>
        /// A boxed value matches only when the other object is also a TileColourInfo with equal
        /// fields.
        /// </summary>
        public override readonly bool Equals(object obj) => obj is TileColourInfo other && Equals(other);

        public static bool operator ==(TileColourInfo left, TileColourInfo right) => left.Equals(right);

        public static bool operator !=(TileColourInfo left, TileColourInfo right) => !(left == right);

        public override readonly int GetHashCode() => base.GetHashCode();
    }
}
