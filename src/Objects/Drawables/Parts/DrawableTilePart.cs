/*
 * Draws one tile part with a shader whose colour, scale and texture follow a TileColourInfo.
 * Setting TileColourInfo works out the animation interval, a pulse phase offset and any fixed
 * colour, then invalidates the draw node. Update then recolours the animated colour types every
 * frame, using the clock time measured from StartTime. The nested draw node copies the texture,
 * shader, angles, anti-alias width and style from the part in ApplyState. It then either draws the
 * gem texture with a plain texture shader or fills a uniform block for the tile shader; styles
 * ordered after Gems draw nothing. Subclasses supply the concrete draw node and its angles.
 */
using System;
using System.Runtime.InteropServices;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Shaders;
using osu.Framework.Graphics.Shaders.Types;
using osu.Framework.Graphics.Textures;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

public abstract partial class DrawableTilePart : DrawableShader
{
    /// <summary>
    /// Starting value. The setter returns early when the new value equals the current one, so
    /// assigning an equal info does not recompute the fields below.
    /// </summary>
    private TileColourInfo tileColorInfo = new TileColourInfo { Color = Color4.White, TrackStyle = LegacyTrackStyle.Basic };
    private TrackColorType type;
    private Vector3 hsv;
    private double interval;
    private double pulseOffset;

    private Texture gemTexture = null!;
    private IShader textureShader = null!;
    private Texture cracksTexture = null!;
    private Vector2 cracksTextureOffset;

    public TileColourInfo TileColourInfo
    {
        get => tileColorInfo;
        set
        {
            if (tileColorInfo == value) return;
            tileColorInfo = value;
            type = value.ColorType;

            // The interval is in milliseconds, with the seconds value floored at 0.1, so it is at
            // least 100 ms. For example, an AnimationInterval of 2 gives 2000.
            interval = Math.Max(value.AnimationInterval, 0.1) * 1000;

            if (value.PulseType != ColorPulseType.None)
            {
                // The pulse length is floored at 2, and the offset places this tile within one
                // pulse cycle. For example, with interval 2000, PulseLength 4 and OffsetFromStart
                // 5, the result is 2000 / 4 * (5 % 4) = 500 ms. Forward negates it, so the phase
                // runs the other way along the track.
                int pulseLength = Math.Max(tileColorInfo.PulseLength, 2);
                pulseOffset = interval / pulseLength * (value.OffsetFromStart % pulseLength);
                if (value.PulseType == ColorPulseType.Forward) pulseOffset *= -1;
            }
            else pulseOffset = 0;

            // Only Single, Volume and Stripes get a fixed colour here. Rainbow stores its base HSV
            // for Update, and Glow, Blink and Switch are coloured per frame in Update.
            switch (type)
            {
                case TrackColorType.Single:
                case TrackColorType.Volume:
                    Colour = value.Color;
                    break;
                case TrackColorType.Stripes:
                    // Stripes alternate on the parity of the tile offset. An odd negative offset
                    // gives a remainder of -1, which also selects the secondary colour.
                    Colour = value.OffsetFromStart % 2 == 0 ? value.Color : value.SecondaryColor;
                    break;
                case TrackColorType.Rainbow:
                    hsv = value.Color.ToHsv().Xyz;
                    break;
                default:
                    break;
            }

            // Gem tiles are drawn at 0.39 scale, and every other style at full size.
            if (value.TrackStyle == LegacyTrackStyle.Gems)
                Scale = new Vector2(.39f);
            else
                Scale = Vector2.One;

            // The draw node reads the style in ApplyState, so a style change only reaches it
            // through this invalidation.
            Invalidate(Invalidation.DrawNode);
        }
    }

    public DrawableTilePart(string shaderName)
        : base(shaderName)
    {
        Size = new Vector2(100);
        Anchor = Origin = Anchor.Centre;
    }

    [BackgroundDependencyLoader]
    private void load(TextureStore textures, ShaderManager shaders)
    {
        gemTexture = textures.Get("gem");
        cracksTexture = textures.Get("cracks");
        // A random offset on each axis makes each part sample the cracks texture at a different
        // position.
        cracksTextureOffset = new Vector2(RNG.NextSingle(), RNG.NextSingle());
        textureShader = shaders.Load("Texture2D", "fastTexture");
    }

    protected abstract TileShaderDrawNode CreateTileShaderDrawNode();

    protected override ShaderDrawNode CreateShaderDrawNode() => CreateTileShaderDrawNode();

    protected override void Update()
    {
        base.Update();

        // Types ordered below Glow skip the per-frame work. This depends on the declaration order
        // of TrackColorType.
        if (type < TrackColorType.Glow) return;

        switch (type)
        {
            case TrackColorType.Glow:
                // Sin of phase times pi rises from 0 to 1 and back over one interval. At phase 0.5
                // the colour is fully secondary, and at phases 0 and 1 it is the primary colour.
                Colour = Interpolation.ValueAt((float)Math.Sin(relativeOffset() * Math.PI), tileColorInfo.Color, tileColorInfo.SecondaryColor, 0, 1, Easing.None);
                break;
            case TrackColorType.Blink:
                // Blink ramps linearly from the primary to the secondary colour, then jumps back
                // at the start of the next interval.
                Colour = Interpolation.ValueAt(relativeOffset(), tileColorInfo.Color, tileColorInfo.SecondaryColor, 0, 1, Easing.None);
                break;
            case TrackColorType.Switch:
                // Switch shows the secondary colour for the first half of each interval and the
                // primary colour for the second half.
                Colour = relativeOffset() < .5f ? tileColorInfo.SecondaryColor : tileColorInfo.Color;
                break;
            case TrackColorType.Rainbow:
                // The phase is added to the stored hue and wrapped with Fract. For example, hue
                // 0.8 at phase 0.3 gives 0.1.
                Colour = Color4.FromHsv(new Vector4((hsv.X + relativeOffset()).Fract(), hsv.Y, hsv.Z, 1));
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns the phase in [0, 1) within the current interval. Time before StartTime counts as 0.
    /// Adding one interval keeps the sum positive when pulseOffset is negative, and the loop adds
    /// the pulse offset's size until the time is non-negative. Example: interval 1000, 2300 ms
    /// since start and pulseOffset -250 give 2300 - 250 + 1000 = 3050, and 3050 % 1000 / 1000 =
    /// 0.05.
    /// </summary>
    private float relativeOffset()
    {
        double time = Math.Max(Clock.CurrentTime - tileColorInfo.StartTime, 0) + pulseOffset + interval;
        while (time < 0) time += Math.Abs(pulseOffset);
        return (float)(time % interval / interval);
    }

    protected abstract class TileShaderDrawNode : ShaderDrawNode
    {
        /// <summary>
        /// The layout is sequential and packed so it matches the shader's m_TileParameters block.
        /// The 8 padding bytes round the 24 bytes of fields up to 32.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private record struct TileParameters
        {
            public UniformVector2 Angles;
            public UniformVector2 TextureOffset;
            public UniformFloat AA;
            public UniformInt Style;
            private readonly UniformPadding8 pad;
        }

        private readonly DrawableTilePart source;

        private float aa;
        private LegacyTrackStyle style;

        private Texture gemTexture = null!;
        private IShader? textureShader;
        private Texture cracksTexture = null!;
        private Vector2 textureOffset;

        private Vector2 angles;
        private IUniformBuffer<TileParameters>? parametersBuffer;

        public TileShaderDrawNode(DrawableTilePart source)
            : base(source)
        {
            this.source = source;
        }

        protected abstract Vector2 GetAngles();

        /// <summary>
        /// State is copied from the part here, so drawing works only from these copies.
        /// </summary>
        public override void ApplyState()
        {
            base.ApplyState();
            textureShader = source.textureShader;
            gemTexture = source.gemTexture;
            angles = GetAngles();
            // Anti-alias width as a fraction of the tile: 1.5 pixels over the on-screen width,
            // capped at 0.03. A 100 px wide tile gives 0.015, and a 20 px tile would give 0.075
            // but is capped to 0.03.
            aa = Math.Min(1.5f / source.ScreenSpaceDrawQuad.Size.X, .03f);
            style = source.tileColorInfo.TrackStyle;
            cracksTexture = source.cracksTexture;
            textureOffset = source.cracksTextureOffset;
        }

        protected override void DrawShader(IRenderer renderer)
        {
            // Styles ordered after Gems draw nothing at all.
            if (style > LegacyTrackStyle.Gems) return;
            base.DrawShader(renderer);
        }

        /// <summary>
        /// Standard draws the cracks texture, Gems draws the gem texture, and any other style uses
        /// the base texture.
        /// </summary>
        protected override Texture GetTextureToDraw(IRenderer renderer)
        {
            switch (style)
            {
                case LegacyTrackStyle.Standard:
                    return cracksTexture;
                case LegacyTrackStyle.Gems:
                    return gemTexture;
                default:
                    return base.GetTextureToDraw(renderer);
            }
        }

        /// <summary>
        /// Gems use the plain Texture2D shader loaded in load; every other style keeps the tile
        /// shader.
        /// </summary>
        protected override IShader GetShader()
        {
            if (style == LegacyTrackStyle.Gems)
                return textureShader!;

            return base.GetShader();
        }

        protected override void UpdateUniforms(IShader shader, IRenderer renderer)
        {
            // The gem shader does not use the tile parameter block, so nothing is bound for it.
            if (style == LegacyTrackStyle.Gems) return;

            // The buffer is created on first use, reused on every later draw, and released in
            // Dispose.
            parametersBuffer ??= renderer.CreateUniformBuffer<TileParameters>();

            parametersBuffer.Data = new TileParameters
            {
                AA = aa,
                Style = (int)style,
                Angles = angles,
                TextureOffset = textureOffset,
            };

            shader.BindUniformBlock("m_TileParameters", parametersBuffer);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            parametersBuffer?.Dispose();
        }
    }
}
