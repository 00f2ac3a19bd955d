// Stand-in for the osu! framework: text that would be localised; headless it is plain text.
using System;

namespace osu.Framework.Localisation
{
    public readonly struct LocalisableString : IEquatable<LocalisableString>
    {
        /// <summary>The text itself (never localised here).</summary>
        public readonly string Data;

        public LocalisableString(string data)
        {
            Data = data;
        }

        public static implicit operator LocalisableString(string text) => new LocalisableString(text);

        public static implicit operator string(LocalisableString text) => text.ToString();

        public static bool IsNullOrEmpty(LocalisableString text) => string.IsNullOrEmpty(text.Data);

        public override string ToString() => Data ?? string.Empty;

        public bool Equals(LocalisableString other) => ToString() == other.ToString();
        public override bool Equals(object obj) => obj is LocalisableString other && Equals(other);
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
