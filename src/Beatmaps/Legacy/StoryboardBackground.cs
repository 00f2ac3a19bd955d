/*
 * Describes a background change at a start time: image name, colours, parallax, display mode and
 * size flags.
 */
using osu.Framework.Graphics;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class StoryboardBackground
    {
        public string Name { get; set; }

        public int StartTime { get; set; }

        public Color4 Color { get; set; }

        /// <summary>
        /// Keeps the colour's RGB but forces alpha to 1.
        /// </summary>
        public Color4 GetColourWithNoAlpha() => new(Color.R, Color.G, Color.B, 1);

        public Color4 ImageColor { get; set; }

        public float[] Parallax { get; set; }

        /// <summary>
        /// Reads the first two entries, and returns null when no parallax array is set.
        /// </summary>
        public Vector2? GetParallaxVector() => Parallax is null ? null : new Vector2(Parallax[0], Parallax[1]);

        public float UnscaledSize { get; set; }

        public DisplayMode Mode { get; set; }

        public bool LockRotation { get; set; }

        public bool LoopBG { get; set; }

        public int[] OriginalSize { get; set; }
    }
}
