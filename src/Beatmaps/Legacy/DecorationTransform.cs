/*
 * Holds one timed change to a decoration: when it starts, how long it runs and with which easing,
 * and the new colour, alpha, depth, offsets, parallax, scale, rotation, image and masking values.
 * Most values are nullable, so a transform can leave any of them unset.
 */
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class DecorationTransform
    {
        public int Duration { get; set; }

        public Color4? Color { get; set; }

        public int StartTime { get; set; }

        public float? Alpha { get; set; }

        public int? Depth { get; set; }

        public float?[] PositionOffset { get; set; }

        public float?[] PivotOffset { get; set; }

        public float?[] ParallaxOffset { get; set; }

        public float[] Parallax { get; set; }

        public float? ScaleX { get; set; }

        public float? ScaleY { get; set; }

        /// <summary>
        /// Scale is stored in percent. Returns null unless both axes are set; for example, 150 and
        /// 50 give (1.5, 0.5).
        /// </summary>
        public Vector2? GetScale()
            => ScaleX is not null && ScaleY is not null ? new Vector2(ScaleX.Value / 100, ScaleY.Value / 100) : null;

        public Easing Easing { get; set; }

        public double? RotationOffset { get; set; }

        public string Image { get; set; }

        public int[] ImageSize { get; set; }

        public AdofaiMaskingType? MaskingType { get; set; }

        public bool? UseMaskingDepth { get; set; }

        public int? MaskingFrontDepth { get; set; }

        public int? MaskingBackDepth { get; set; }
    }
}
