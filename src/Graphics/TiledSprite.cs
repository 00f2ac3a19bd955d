/*
 * Draws a texture, optionally repeated across a tiling grid, and can act as a mask whose settings
 * follow the clock. Each update reads the masking type, depth usage and front and back depths from
 * time-keyed lists into bindables. A change to any of those values or to the tiling invalidates
 * the draw node. A change of masking type or tiling also picks one of four loaded shaders. The
 * draw node copies this state in ApplyState and sorts the two depths into a range. For tiled
 * sprites, it uploads the tile counts in a uniform block before drawing.
 */
using System;
using System.Runtime.InteropServices;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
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

namespace osu.Game.Rulesets.Yoso.Graphics
{
    public class TiledSprite : DrawableShader
    {
        /// <summary>
        /// The default of one tile per axis counts as untiled.
        /// </summary>
        private readonly Bindable<Vector2Int> tiling = new Bindable<Vector2Int>(Vector2Int.One);
        private Texture texture;
        private IShader tiledMaskedShader;
        private IShader tiledShader;
        private IShader maskedShader;
        private IShader shader;

        public TiledSprite(
            AdofaiMaskingType maskingType = AdofaiMaskingType.None,
            bool useMaskingDepth = false,
            int frontDepth = -1,
            int backDepth = -1)
            : base("fastTexture")
        {
            // Each list starts from the constructor value, and updateMasking reads the lists
            // through ValueAt at the current time every frame.
            MaskingTypes = new AdofaiTransformList<AdofaiMaskingType>(maskingType);
            MaskingDepthUsages = new AdofaiTransformList<bool>(useMaskingDepth);
            MaskingFrontDepths = new AdofaiTransformList<int>(frontDepth);
            MaskingBackDepths = new AdofaiTransformList<int>(backDepth);
        }

        public Texture Texture
        {
            get => texture;
            set
            {
                // Setting the same texture again does not invalidate the draw node.
                if (texture == value)
                    return;

                texture = value;
                Invalidate(Invalidation.DrawNode);
            }
        }

        public Vector2Int Tiling
        {
            get => tiling.Value;
            set => tiling.Value = value;
        }

        public AdofaiTransformList<AdofaiMaskingType> MaskingTypes { get; set; }
        public AdofaiTransformList<bool> MaskingDepthUsages { get; set; }
        public AdofaiTransformList<int> MaskingFrontDepths { get; set; }
        public AdofaiTransformList<int> MaskingBackDepths { get; set; }

        /// <summary>
        /// These current-value properties have private setters, so outside code changes masking
        /// through the transform lists.
        /// </summary>
        public AdofaiMaskingType MaskingType
        {
            get => currentMaskingType.Value;
            private set => currentMaskingType.Value = value;
        }
        public bool UseMaskingDepth
        {
            get => currentMaskingDepthUsage.Value;
            private set => currentMaskingDepthUsage.Value = value;
        }
        public int MaskingFrontDepth
        {
            get => currentMaskingFrontDepth.Value;
            private set => currentMaskingFrontDepth.Value = value;
        }
        public int MaskingBackDepth
        {
            get => currentMaskingBackDepth.Value;
            private set => currentMaskingBackDepth.Value = value;
        }

        /// <summary>
        /// This blending is applied only when the masking type changes to something other than
        /// Mask. Assigning it later has no effect until the next type change.
        /// </summary>
        public BlendingParameters NonMaskedBlending { get; set; }

        private readonly Bindable<AdofaiMaskingType> currentMaskingType = new(AdofaiMaskingType.None);
        private readonly Bindable<bool> currentMaskingDepthUsage = new(false);
        private readonly Bindable<int> currentMaskingFrontDepth = new(0);
        private readonly Bindable<int> currentMaskingBackDepth = new(0);

        [BackgroundDependencyLoader]
        private void load(ShaderManager shaders)
        {
            tiledMaskedShader = shaders.Load("Texture2D", "tiledTextureMask");
            tiledShader = shaders.Load("Texture2D", "tiledTexture");
            maskedShader = shaders.Load("Texture2D", "fastTextureMask");
            shader = shaders.Load("Texture2D", "fastTexture");
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // A change of tiling switches between the tiled and plain shader variants.
            tiling.BindValueChanged(_ =>
            {
                updateShader();
                Invalidate(Invalidation.DrawNode);
            });

            // Masking values are read before binding, so the type callback below runs immediately
            // with the values for the current time. Without this, it would run with the bindable
            // defaults.
            updateMasking();
            currentMaskingDepthUsage.BindValueChanged(_ => Invalidate(Invalidation.DrawNode));
            currentMaskingFrontDepth.BindValueChanged(_ => Invalidate(Invalidation.DrawNode));
            currentMaskingBackDepth.BindValueChanged(_ => Invalidate(Invalidation.DrawNode));

            // The second argument runs the callback at once, so Blending and Shader are set on
            // load and not only on later changes.
            currentMaskingType.BindValueChanged(m =>
            {
                Blending = m.NewValue == AdofaiMaskingType.Mask ? masking_blend : NonMaskedBlending;
                updateShader();
                Invalidate(Invalidation.DrawNode);
            }, true);
        }

        protected override void Update()
        {
            base.Update();
            // Bindables fire no callbacks when a value is unchanged, so the draw node is
            // invalidated only when a value differs.
            updateMasking();
        }

        private void updateMasking()
        {
            double time = Time.Current;

            MaskingType = MaskingTypes.ValueAt(time);
            UseMaskingDepth = MaskingDepthUsages.ValueAt(time);
            MaskingFrontDepth = MaskingFrontDepths.ValueAt(time);
            MaskingBackDepth = MaskingBackDepths.ValueAt(time);
        }

        /// <summary>
        /// A source factor of zero and a destination factor of one leave the target's RGB
        /// untouched. Alpha factors of one add the source alpha to the destination alpha, so a Mask
        /// sprite writes only alpha.
        /// </summary>
        private static readonly BlendingParameters masking_blend = new()
        {
            Source = BlendingType.Zero,
            Destination = BlendingType.One,
            RGBEquation = BlendingEquation.Add,
            SourceAlpha = BlendingType.One,
            DestinationAlpha = BlendingType.One,
            AlphaEquation = BlendingEquation.Add,
        };

        private void updateShader()
        {
            // For example, None with tiling (1,1) gives fastTexture, and Mask with tiling (2,1)
            // gives tiledTextureMask. Any type other than None uses a masked variant.
            Shader = MaskingType == AdofaiMaskingType.None ? (Tiled ? tiledShader : shader) : (Tiled ? tiledMaskedShader : maskedShader);
        }

        /// <summary>
        /// This is true when the tile counts sum past 2. Tiling (1,1) is untiled, while (2,1) or
        /// (1,2) is tiled. Tiling (0,3) sums to 3, so it also counts as tiled.
        /// </summary>
        public bool Tiled => Tiling.X + Tiling.Y > 2;

        protected override ShaderDrawNode CreateShaderDrawNode() => new TiledSpriteDrawNode(this);
    }

    /// <summary>
    /// A mutable pair of integers, used here for tile counts per axis.
    /// </summary>
    public struct Vector2Int
    {
        public int X { get; set; }
        public int Y { get; set; }
        public Vector2Int(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static readonly Vector2Int One = new Vector2Int(1, 1);
    }

    public class TiledSpriteDrawNode : ShaderDrawNode
    {
        private readonly TiledSprite source;
        private Texture texture;
        private Vector2Int tiling;
        private bool tiled;
        private IUniformBuffer<TiledTextureParameters> parametersBuffer;

        public TiledSpriteDrawNode(TiledSprite source)
            : base(source)
        {
            this.source = source;
        }

        public AdofaiMaskingType MaskingType { get; private set; }
        public bool UseMaskingDepth { get; private set; }
        public int MinMaskingDepth { get; private set; }
        public int MaxMaskingDepth { get; private set; }

        public override void ApplyState()
        {
            base.ApplyState();
            texture = source.Texture;
            tiling = source.Tiling;
            tiled = source.Tiled;
            MaskingType = source.MaskingType;
            UseMaskingDepth = source.UseMaskingDepth;
            // Front and back depths may come in either order, so the node stores them as a sorted
            // range.
            MinMaskingDepth = Math.Min(source.MaskingFrontDepth, source.MaskingBackDepth);
            MaxMaskingDepth = Math.Max(source.MaskingFrontDepth, source.MaskingBackDepth);
        }

        /// <summary>
        /// This is fixed at -1 in this class and is virtual so subclasses can override it.
        /// </summary>
        public virtual int MaskingDepth => -1;
        public string Name => source.Name;

        protected override void UpdateUniforms(IShader shader, IRenderer renderer)
        {
            // Untiled sprites bind no uniform block, because they draw with non-tiled shader
            // variants.
            if (!tiled)
                return;

            // The buffer is created on the first tiled draw, reused on later draws, and disposed
            // with the node.
            parametersBuffer ??= renderer.CreateUniformBuffer<TiledTextureParameters>();
            parametersBuffer.Data = new TiledTextureParameters
            {
                TilingX = tiling.X,
                TilingY = tiling.Y,
            };
            shader.BindUniformBlock("m_TiledTextureParameters", parametersBuffer);
        }

        /// <summary>
        /// A null texture makes DrawShader skip drawing, so a TiledSprite with no texture draws
        /// nothing instead of the white pixel.
        /// </summary>
        protected override Texture GetTextureToDraw(IRenderer renderer) => texture;

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);

            parametersBuffer?.Dispose();
        }

        /// <summary>
        /// Two ints plus 8 bytes of padding, packed in sequence, make a 16-byte block, which fits
        /// the 16-byte alignment that uniform blocks use.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private record struct TiledTextureParameters
        {
            public UniformInt TilingX;
            public UniformInt TilingY;
            public UniformPadding8 Padding;
        }
    }
}
