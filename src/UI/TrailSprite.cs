/*
 * Draws a fading trail of small textured squares along a path given point by point. AddParts cuts
 * each movement into parts about three units apart and stamps them with the current time. Update
 * marks parts whose lifetime has passed, so the next AddParts can overwrite them instead of
 * growing the list. The draw node takes the part list and the time of the last Update, then
 * shrinks and fades each live part by how far it is through its life. The colour comes from a hex
 * string bound to a ruleset setting.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Configuration;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Configuration;
using osuTK;
using System;
using System.Collections.Generic;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class TrailSprite : Sprite
    {
        private const float part_lifetime = 250;
        private const float max_alpha = 0.6f;
        private const float min_scale = 0.3f;

        /// <summary>
        /// Spacing between parts along the path. A move shorter than this adds no part and leaves
        /// lastPosition unchanged, so short moves add up until together they cross it.
        /// </summary>
        private const float interval = 3f;

        private readonly YosoRulesetSetting setting;
        private readonly Bindable<string?> hexColour = new();

        /// <summary>
        /// Time of the last Update. AddParts compares against it to spot time going backwards, and
        /// the draw node animates with it.
        /// </summary>
        private double lastTime = 0;
        private Vector2? lastPosition = null;

        /// <summary>
        /// Parts are never removed, only overwritten in place, so this list only grows.
        /// </summary>
        private readonly List<TrailPart> parts = new List<TrailPart>();
        /// <summary>
        /// Indexes into parts whose lifetime has ended. The list is rebuilt each Update and used up
        /// from the front by AddParts.
        /// </summary>
        private readonly List<int> invalidParts = new List<int>();

        public TrailSprite(YosoRulesetSetting setting)
        {
            this.setting = setting;
        }

        [BackgroundDependencyLoader]
        private void load(YosoRulesetConfigManager rulesetConfig)
        {
            RelativeSizeAxes = Axes.Both;
            // Binds hexColour to the config value for this instance's setting, so a change in
            // config reaches the trail.
            rulesetConfig.BindWith(setting, hexColour);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // The true argument runs the handler at once, so the initial colour is set before the
            // first draw.
            hexColour.BindValueChanged(c =>
            {
                Colour = Colour4.FromHex(c.NewValue);
                Invalidate(Invalidation.DrawNode);
            }, true);
        }

        protected override void Update()
        {
            base.Update();

            double time = Time.Current;

            invalidParts.Clear();

            for (int i = 0; i < parts.Count; i++)
            {
                TrailPart part = parts[i];
                // A part counts as expired when the time lies outside its open interval. This also
                // catches parts that start after the current time once time has been moved
                // backwards.
                if (!(time > part.StartTime && time < part.EndTime))
                    invalidParts.Add(i);
            }

            lastTime = time;
            Invalidate(Invalidation.DrawNode);
        }

        public void AddParts(Vector2 pos)
        {
            double time = Time.Current;
            // disable trail when skipping.
            if (time < lastTime)
                return;

            if (lastPosition == null)
            {
                lastPosition = pos;
                return;
            }

            float distance = Vector2.Distance(pos, lastPosition!.Value);

            // disable trail when teleporting.
            if (distance > 22)
            {
                lastPosition = pos;
                return;
            }

            // This is a float count of gaps, and the loop runs to its floor. For a move of 10
            // units, pCount is about 3.33, so parts go at 0.3, 0.6 and 0.9 of the way.
            // lastPosition then stops about one unit short of pos, and that remainder carries into
            // the next call.
            float pCount = distance / interval;
            Vector2 start = lastPosition.Value;

            for (int i = 1; i <= pCount; i++)
            {
                lastPosition = Vector2.Lerp(start, pos, i / pCount);
                // The i-th new part takes the i-th free slot, and parts are appended once the free
                // slots run out.
                if (i - 1 < invalidParts.Count)
                    parts[invalidParts[i - 1]].Reuse(lastPosition.Value, time);
                else
                    parts.Add(new TrailPart(lastPosition.Value, time));
            }

            // The reused slots are taken, so a later call before the next Update doesn't reuse them.
            invalidParts.RemoveRange(0, Math.Min((int)pCount, invalidParts.Count));
        }

        protected override DrawNode CreateDrawNode() => new TrailDrawNode(this);

        private class TrailDrawNode : SpriteDrawNode
        {
            public new TrailSprite Source => (TrailSprite)base.Source;

            private Vector2 drawSize;

            private readonly List<TrailPart> parts = new List<TrailPart>();

            private double currentTime;

            public TrailDrawNode(TrailSprite source)
                : base(source)
            {
            }

            public override void ApplyState()
            {
                base.ApplyState();
                drawSize = Source.DrawSize;
                // The animation uses the time of the last Update rather than a clock of its own.
                currentTime = Source.lastTime;
                parts.Clear();

                parts.AddRange(Source.parts);
            }

            protected override void Blit(IRenderer renderer)
            {
                foreach (TrailPart part in parts)
                {
                    if (!(part.StartTime <= currentTime && part.EndTime >= currentTime))
                        continue;

                    // Over its lifetime a part shrinks from 33.5 units to 33.5 × min_scale, and
                    // its alpha falls from max_alpha to zero, both easing out.
                    float size = 33.5f * Interpolation.ValueAt(currentTime, 1f, min_scale, part.StartTime, part.EndTime, Easing.Out);
                    var rect = getPartRectangle(part.Position, size);
                    float alpha = Interpolation.ValueAt(currentTime, max_alpha, 0f, part.StartTime, part.EndTime, Easing.Out);
                    renderer.DrawQuad(Texture, getQuad(rect), DrawColourInfo.Colour.MultiplyAlpha(alpha), textureCoords: TextureCoords);
                }
            }

            private Quad getQuad(RectangleF rect) => new Quad(
                Vector2Extensions.Transform(rect.TopLeft, DrawInfo.Matrix),
                Vector2Extensions.Transform(rect.TopRight, DrawInfo.Matrix),
                Vector2Extensions.Transform(rect.BottomLeft, DrawInfo.Matrix),
                Vector2Extensions.Transform(rect.BottomRight, DrawInfo.Matrix)
            );

            /// <summary>
            /// Part positions are relative to the sprite's centre, so half the draw size is added
            /// to move them into draw space.
            /// </summary>
            private RectangleF getPartRectangle(Vector2 pos, float size) => new RectangleF(
                pos.X - size / 2 + drawSize.X / 2,
                pos.Y - size / 2 + drawSize.Y / 2,
                size,
                size
            );
        }

        private class TrailPart
        {
            public Vector2 Position;
            public double StartTime;
            public double EndTime;

            public TrailPart(Vector2 position, double startTime)
            {
                Reuse(position, startTime);
            }

            public void Reuse(Vector2 position, double startTime)
            {
                Position = position;
                StartTime = startTime;
                EndTime = startTime + part_lifetime;
            }
        }
    }
}
