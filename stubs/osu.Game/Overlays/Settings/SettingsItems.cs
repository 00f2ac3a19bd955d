// Stand-in for the osu! game: labelled settings controls (checkbox, slider) whose Current is the control's.
using System.Numerics;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;
using osu.Game.Graphics.Sprites;

namespace osu.Game.Overlays.Settings
{
    /// <summary>A label above the control made by <see cref="CreateControl"/> (called in the constructor).</summary>
    public abstract partial class SettingsItem<T> : Container, IHasCurrentValue<T>, IHasTooltip
    {
        protected readonly Drawable Control;

        private readonly OsuSpriteText label;

        public LocalisableString LabelText
        {
            get => label.Text;
            set => label.Text = value;
        }

        public LocalisableString TooltipText { get; set; }

        /// <summary>The control's; setting it binds the control to the given bindable.</summary>
        public Bindable<T> Current
        {
            get => ((IHasCurrentValue<T>)Control).Current;
            set => ((IHasCurrentValue<T>)Control).Current = value;
        }

        protected SettingsItem()
        {
            RelativeSizeAxes = Axes.X;
            AutoSizeAxes = Axes.Y;
            Padding = new MarginPadding { Horizontal = SettingsButton.HORIZONTAL_PADDING };

            Child = new FillFlowContainer
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Direction = FillDirection.Vertical,
                Children = new[]
                {
                    label = new OsuSpriteText(),
                    Control = CreateControl(),
                },
            };
        }

        protected abstract Drawable CreateControl();

        public override string ToString() => $"{GetType().Name}: {LabelText} = {Current.Value}";
    }

    /// <summary>Clicking the checkbox (or this item) toggles <see cref="SettingsItem{T}.Current"/>.</summary>
    public partial class SettingsCheckbox : SettingsItem<bool>
    {
        protected override Drawable CreateControl() => new Checkbox { RelativeSizeAxes = Axes.X, Height = 20 };

        public override bool TriggerClick() => Control.TriggerClick();
    }

    /// <summary>Headless: the value is set through <see cref="SettingsItem{T}.Current"/>, which keeps the range and precision of what it is bound to.</summary>
    public partial class SettingsSlider<T> : SettingsItem<T>
        where T : struct, INumber<T>, IMinMaxValue<T>
    {
        protected override Drawable CreateControl() => new Slider { RelativeSizeAxes = Axes.X, Height = 20 };

        private partial class Slider : SliderBar<T>
        {
        }
    }
}
