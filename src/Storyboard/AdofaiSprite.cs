/*
 * A storyboard image decoration whose texture and legacy depth are looked up from timed transform
 * lists at the current clock. LoadComplete seeds both values and binds change callbacks, and
 * Update re-reads them every frame. Because the bindables ignore unchanged values, the texture is
 * swapped and DepthChanged fires only when the looked-up index or depth actually changes. The
 * remaining transform lists are read by the storyboard handler, which also sets position, scale,
 * rotation and colour. A dedicated draw node exposes the current legacy depth as the masking depth
 * that the stencil pass compares against mask ranges.
 */
using System;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Textures;
using osu.Framework.Graphics.Transforms;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public class AdofaiSprite : TiledSprite, IAdofaiEntity
    {
        /// <summary>
        /// Stays a child outside its lifetime window, so the lifetime container can revive it when
        /// the clock moves back into range.
        /// </summary>
        public override bool RemoveWhenNotAlive => false;

        /// <summary>
        /// Decorations take no input, so no input is passed down to this drawable.
        /// </summary>
        public override bool PropagateNonPositionalInputSubTree => false;

        public override bool PropagatePositionalInputSubTree => false;

        public AdofaiTransformList<AdofaiSpriteTexture> Textures { get; private set; }

        public EntityDescriptor EntityDescriptor { get; set; }

        public AdofaiTransformList<float> XPivotOffsets { get; set; }
        public AdofaiTransformList<float> YPivotOffsets { get; set; }
        /// <summary>
        /// Only the offset lists get a default single zero value; LegacyDepths and the handler-read
        /// lists must be assigned before load, or the first ValueAt call fails.
        /// </summary>
        public AdofaiTransformList<float> XOffsets { get; set; } = new(0);
        public AdofaiTransformList<float> YOffsets { get; set; } = new(0);
        public AdofaiTransformList<Vector2> Scales { get; set; }
        public AdofaiTransformList<float> Rotations { get; set; }
        public AdofaiTransformList<Vector2> Parallaxes { get; set; }
        public AdofaiTransformList<float> XParallaxOffsets { get; set; }
        public AdofaiTransformList<float> YParallaxOffsets { get; set; }
        public AdofaiTransformList<float> Alphas { get; set; }
        public AdofaiTransformList<Color4> Colours { get; set; }
        public AdofaiTransformList<int> LegacyDepths { get; set; }

        public int CurrentLegacyDepth
        {
            get => legacyDepthBindable.Value;
            set => legacyDepthBindable.Value = value;
        }

        private readonly BindableInt currentTextureIndex = new(0);
        private readonly Bindable<int> legacyDepthBindable = new Bindable<int>(0);

        /// <summary>
        /// Used only as a tiny per-decoration depth tie-breaker.
        /// </summary>
        private readonly int decorationIndex;

        public AdofaiSprite(
            double startTime, double endTime, EntityDescriptor entityDescriptor, int decorationIndex,
            AdofaiMaskingType maskingType, bool useMaskingDepth, int frontDepth, int backDepth,
            Texture texture, Vector2 imageSize)
            : base(maskingType, useMaskingDepth, frontDepth, backDepth)
        {
            this.decorationIndex = decorationIndex;

            // The list starts with a single entry holding the constructor texture;
            // TransformIndexAt picks which entry is current.
            Textures = new AdofaiTransformList<AdofaiSpriteTexture>(new AdofaiSpriteTexture
            {
                Texture = texture,
                ImageSize = imageSize
            });

            EntityDescriptor = entityDescriptor;

            LifetimeStart = startTime;
            LifetimeEnd = endTime;

            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            double time = Time.Current;

            // Seeded before binding, so the immediate callback below reports the depth for the
            // current time rather than the default zero.
            CurrentLegacyDepth = LegacyDepths.ValueAt(time);
            // Runs immediately once, so the handler reorders this child on load; for example,
            // depth 3 with decorationIndex 2 gives 3.00002.
            legacyDepthBindable.BindValueChanged(d =>
            {
                // add a bit for every decoration to prevent depth conflicts
                DepthChanged?.Invoke(d.NewValue + decorationIndex * 0.00001f);
            }, true);

            currentTextureIndex.Value = Textures.TransformIndexAt(time);
            currentTextureIndex.BindValueChanged(i =>
            {
                // The index points into Values, and each entry's Value holds both the texture and
                // its image size.
                var newTexture = Textures.Values[i.NewValue].Value;

                Texture = newTexture.Texture;
                // The displayed size is 0.4 of the image size; for example, a 100x50 image is
                // drawn as 40x20 before the handler's scale.
                Size = newTexture.ImageSize * 0.4f;
            }, true);
        }

        protected override void Update()
        {
            base.Update();

            double time = Time.Current;

            // Assigning an unchanged value does not fire the callbacks, so per-frame work happens
            // only when depth or texture index changes.
            CurrentLegacyDepth = LegacyDepths.ValueAt(time);
            currentTextureIndex.Value = Textures.TransformIndexAt(time);
        }

        /// <summary>
        /// Subscribed by the storyboard handler in Add to move this child within its parent's depth
        /// order.
        /// </summary>
        public Action<float> DepthChanged;

        protected override ShaderDrawNode CreateShaderDrawNode() => new AdofaiSpriteDrawNode(this);
    }

    public class AdofaiSpriteDrawNode : TiledSpriteDrawNode
    {
        private readonly AdofaiSprite source;

        public AdofaiSpriteDrawNode(AdofaiSprite sprite)
            : base(sprite)
        {
            source = sprite;
        }

        /// <summary>
        /// Compared against each mask's MinMaskingDepth and MaxMaskingDepth when deciding which
        /// masks clip this sprite.
        /// </summary>
        public override int MaskingDepth => source.CurrentLegacyDepth;
    }

    public struct AdofaiSpriteTexture
    {
        public Texture Texture { get; set; }
        public Vector2 ImageSize { get; set; }
    }
}
