/*
 * Shows a centred label above a colour picker that fills the available width, and keeps a
 * hex-string setting in step with the picker. The owner assigns Current before load. At
 * LoadComplete the picker is seeded from that hex value, and from then on each colour the user
 * picks is written back to Current as hex.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Graphics.UserInterfaceV2;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI.Settings
{
    public partial class PlanetColorSelector : CompositeDrawable
    {
        /// <summary>
        /// Forwards straight to the label sprite, so it can be set in an object initializer before
        /// the drawable loads.
        /// </summary>
        public LocalisableString LabelText
        {
            get => text.Text;
            set => text.Text = value;
        }

        /// <summary>
        /// Must be assigned before LoadComplete, which reads its value and writes every later
        /// picker change into it.
        /// </summary>
        public Bindable<string> Current;

        private readonly OsuSpriteText text;
        private readonly OsuColourPicker picker;

        public PlanetColorSelector()
        {
            RelativeSizeAxes = Axes.X;

            AutoSizeAxes = Axes.Y;

            InternalChild = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Spacing = new Vector2(5),
                Children = new Drawable[]
                {
                    text = new OsuSpriteText
                    {
                        Anchor = Anchor.TopCentre,
                        Origin = Anchor.TopCentre,
                        Font = OsuFont.GetFont(size: 15, weight: FontWeight.Medium)
                    },
                    picker = new OsuColourPicker
                    {
                        Anchor = Anchor.TopCentre,
                        Origin = Anchor.TopCentre,
                        Width = 0,
                        RelativeSizeAxes = Axes.X
                    }
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            // Seeding before subscribing keeps this first assignment from firing the handler and
            // writing the same colour straight back.
            picker.Current.Value = Colour4.FromHex(Current.Value);
            picker.Current.BindValueChanged(c =>
            {
                Current.Value = c.NewValue.ToHex();
            });
        }
    }
}
