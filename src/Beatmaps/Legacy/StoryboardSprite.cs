/*
 * Describes one decoration placed on a floor: its image or text, starting position, pivot,
 * parallax, rotation, colour, scale, tiling, blending and masking. It also carries the timed
 * DecorationTransform and ChangeTextTransform lists that change it later. Both lists start empty
 * rather than null.
 */
using System.Collections.Generic;
using osu.Framework.Graphics;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class StoryboardSprite
    {
        public string Name { get; set; }

        public int Depth { get; set; }

        public string Tag { get; set; }

        public float[] Position { get; set; }

        public float[] Parallax { get; set; }

        public float[] PivotOffset { get; set; }

        public float[] ParallaxOffset { get; set; }

        public List<DecorationTransform> Transforms { get; set; } = new();

        public int Floor { get; set; }

        public float Rotation { get; set; }

        public Color4 Color { get; set; }

        public float ScaleX { get; set; }

        public float ScaleY { get; set; }

        /// <summary>
        /// Scale is in percent, so 100 and 50 give (1, 0.5).
        /// </summary>
        public Vector2 GetScale() => new(ScaleX / 100, ScaleY / 100);

        public int TilingX { get; set; }

        public int TilingY { get; set; }

        public AdofaiBlendMode BlendMode { get; set; }

        public AdofaiMaskingType MaskingType { get; set; }

        public bool UseMaskingDepth { get; set; }

        /// <summary>
        /// Both masking depths default to -1 when not assigned.
        /// </summary>
        public int MaskingFrontDepth { get; set; } = -1;

        public int MaskingBackDepth { get; set; } = -1;

        public Relativity RelativeTo { get; set; }

        public List<ChangeTextTransform> TextTransforms { get; set; } = new();

        public float Alpha { get; set; }

        public bool IsText { get; set; }

        /// <summary>
        /// Each IsHiddenAtStart check tests one way the decoration starts invisible: a zero scale
        /// on either axis, an alpha below 0.01, or a colour alpha below 0.01.
        /// </summary>
        public bool IsHiddenAtStartByScale() => ScaleX == 0 || ScaleY == 0;

        public bool IsHiddenAtStartByAlpha() => Alpha < 0.01f;

        public bool IsHiddenAtStartByColour() => Color.A < 0.01f;

        public bool LockPos { get; set; }

        public bool LockRot { get; set; }

        public bool LockScale { get; set; }

        public int[] OriginalSize { get; set; }
    }
}
