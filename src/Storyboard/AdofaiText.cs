/*
 * A storyboard text decoration that works like the sprite decoration: its string and legacy depth
 * are looked up from timed transform lists at the current clock, seeded in LoadComplete and
 * re-read every Update. Bindables make Text change and DepthChanged fire only when the looked-up
 * value differs. The storyboard handler applies its position, scale, rotation and colour lists. It
 * has no custom draw node, so the handler's draw node draws it as a plain, unmasked child.
 */
using System;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Transforms;
using osu.Game.Graphics;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public class AdofaiText : SpriteText, IAdofaiEntity
    {
        /// <summary>
        /// Stays a child outside its lifetime window, so it can be revived when the clock seeks
        /// back.
        /// </summary>
        public override bool RemoveWhenNotAlive => false;

        public override bool PropagateNonPositionalInputSubTree => false;

        public override bool PropagatePositionalInputSubTree => false;

        public AdofaiTransformList<AdofaiString> TextTransforms { get; private set; }

        public EntityDescriptor EntityDescriptor { get; set; }

        public AdofaiTransformList<float> XPivotOffsets { get; set; }
        public AdofaiTransformList<float> YPivotOffsets { get; set; }
        /// <summary>
        /// Only the offset lists get a default zero value; LegacyDepths and the handler-read lists
        /// must be assigned before load.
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

        private readonly BindableInt currentTextIndex = new(0);
        private readonly Bindable<int> legacyDepthBindable = new Bindable<int>(0);

        /// <summary>
        /// Used only to offset depth slightly, so texts sharing a legacy depth get a stable order.
        /// </summary>
        private readonly int decorationIndex;

        public AdofaiText(double startTime, double endTime, EntityDescriptor descriptor, int decorationIndex, string text)
        {
            this.decorationIndex = decorationIndex;

            // Starts with a single entry holding the constructor text; TransformIndexAt selects
            // the current entry.
            TextTransforms = new AdofaiTransformList<AdofaiString>(new AdofaiString { Text = text });

            // Keeps the text present even at zero alpha, so it is not treated as hidden while
            // faded out.
            AlwaysPresent = true;

            EntityDescriptor = descriptor;
            LifetimeStart = startTime;
            LifetimeEnd = endTime;

            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            Font = OsuFont.GetFont(size: 30, weight: FontWeight.Medium);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            double time = Time.Current;
            // Seeded before binding, so the immediate callback reports the depth for the current
            // time.
            CurrentLegacyDepth = LegacyDepths.ValueAt(time);

            // Fires once immediately; for example, depth 3 with decorationIndex 4 gives 3.00004.
            legacyDepthBindable.BindValueChanged(d =>
            {
                // add a bit for every decoration to prevent depth conflicts
                DepthChanged?.Invoke(d.NewValue + decorationIndex * 0.00001f);
            }, true);

            currentTextIndex.Value = TextTransforms.TransformIndexAt(time);
            currentTextIndex.BindValueChanged(i =>
            {
                // Values holds the timed entries, and each entry's Value wraps the string to show.
                var newText = TextTransforms.Values[i.NewValue].Value;

                Text = newText.Text;
            }, true);
        }

        protected override void Update()
        {
            base.Update();

            double time = Time.Current;

            // Unchanged values do not trigger the callbacks, so Text is reassigned only when the
            // entry index changes.
            CurrentLegacyDepth = LegacyDepths.ValueAt(time);
            currentTextIndex.Value = TextTransforms.TransformIndexAt(time);
        }

        /// <summary>
        /// Subscribed by the storyboard handler in Add to reorder this child.
        /// </summary>
        public Action<float> DepthChanged;
    }

    public struct AdofaiString
    {
        public string Text { get; set; }
    }
}
