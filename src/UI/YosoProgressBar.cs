/*
 * Draws a rounded bar: a grey, half-transparent track with a fill whose relative width follows
 * Progress and whose colour follows State. The setters only store values in bindables. At
 * LoadComplete the handlers are bound with immediate invocation, so values set before load are
 * applied then. Later changes animate over 250 ms with an out-quint ease.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Game.Overlays;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class YosoProgressBar : CompositeDrawable
    {
        private readonly BindableFloat progress;
        private readonly Bindable<ProgressBarState> state;

        private readonly CircularContainer progressBox;
        private readonly Box fill;

        /// <summary>
        /// Optional; without a provider, the None state falls back to cyan.
        /// </summary>
        [Resolved(canBeNull: true)]
        private OverlayColourProvider? colourProvider { get; set; }

        public float Progress
        {
            get => progress.Value;
            // Clamped to 0..1 because it becomes the fill's relative width. For example, 1.4 is
            // stored as 1, which gives a full bar.
            set => progress.Value = Math.Clamp(value, 0f, 1f);
        }

        public ProgressBarState State
        {
            get => state.Value;
            set => state.Value = value;
        }

        public YosoProgressBar()
        {
            progress = new BindableFloat(0f);
            state = new Bindable<ProgressBarState>(ProgressBarState.None);

            Anchor = Anchor.Centre;

            Origin = Anchor.Centre;

            RelativeSizeAxes = Axes.X;

            Height = 10;

            InternalChildren = new Drawable[]
            {
                new CircularContainer
                {
                    RelativeSizeAxes = Axes.Both,

                    Masking = true,

                    Child = new Box
                    {
                        RelativeSizeAxes = Axes.Both,
                        Colour = Color4.Gray,
                        Alpha = 0.5f
                    }
                },
                progressBox = new CircularContainer
                {
                    RelativeSizeAxes = Axes.Both,

                    Masking = true,

                    Width = 0,

                    Child = fill = new Box
                    {
                        RelativeSizeAxes = Axes.Both
                    }
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            progress.BindValueChanged(p =>
            {
                // Width is relative to the bar, so 0.5 fills half the track.
                progressBox.ResizeWidthTo(p.NewValue, 250, Easing.OutQuint);
            }, true);

            state.BindValueChanged(s =>
            {
                fill.FadeColour(getStateColor(s.NewValue), 250, Easing.OutQuint);
            }, true);
        }

        /// <summary>
        /// Maps state to fill colour: None uses the provider's first colour when one is available,
        /// Cancelling gives red, Complete gives lime, and anything else gives cyan.
        /// </summary>
        private Color4 getStateColor(ProgressBarState s)
        {
            return s switch
            {
                ProgressBarState.None => colourProvider?.Colour1 ?? Color4.Cyan,
                ProgressBarState.Cancelling => Color4.Red,
                ProgressBarState.Complete => Color4.Lime,
                _ => Color4.Cyan,
            };
        }
    }
}
