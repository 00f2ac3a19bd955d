/*
 * Builds an editor panel for a camera scale change: an enable checkbox, an easing dropdown, a
 * scale slider and a beat-count duration slider, each bound directly to a public bindable that
 * outside code shares. The checkbox fades the easing, scale and duration controls in or out. Any
 * change to the four bindables shows a red unsaved-changes line. The save button hides that line
 * and then raises OnSave, so subscribers do the storing.
 */
using System;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Graphics.UserInterface;
using osu.Game.Overlays.Settings;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class CameraScaleSection : CameraSettingsSection
    {
        /// <summary>
        /// Carries no data; handlers read the public bindables for the values to store.
        /// </summary>
        public event Action OnSave;
        
        /// <summary>
        /// Also controls the fade of the settings container, and toggling it marks the section as
        /// unsaved.
        /// </summary>
        public readonly BindableBool Enabled = new BindableBool();
        public readonly Bindable<Easing> ScaleEasing = new Bindable<Easing> { Value = Easing.None };
        /// <summary>
        /// Clamped to 0..5 and snapped to tenths, so 2.34 becomes 2.3 and 7 becomes 5; Value is set
        /// to 1 alongside Default so the slider starts at 1.
        /// </summary>
        public readonly BindableNumber<float> ScaleValue = new BindableNumber<float>
        {
            MinValue = 0f,
            MaxValue = 5f,
            Precision = 0.1f,
            Default = 1,
            Value = 1,
        };
        
        /// <summary>
        /// Whole beats from 0 to 10, as the slider label states.
        /// </summary>
        public readonly BindableNumber<int> Duration = new BindableNumber<int>
        {
            MinValue = 0,
            MaxValue = 10,
            Default = 1,
        };
        
        /// <summary>
        /// Stored so SetSaveTextVisibility can toggle it later.
        /// </summary>
        private readonly OsuSpriteText unsavedText;

        public CameraScaleSection()
            : base("Scale")
        {
            // Index 1 of this array is read below as the fading settings container, so the child
            // order must stay as it is.
            Children = new Drawable[]
            {
                new SettingsCheckbox
                {
                    Current = Enabled,
                    LabelText = "Enabled",
                },
                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Alpha = 0,
                    Depth = float.MinValue,
                    Child = new FillFlowContainer
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Spacing = new Vector2(0, 5),
                        Direction = FillDirection.Vertical,
                        Children = new Drawable[]
                        {
                            new OsuSpriteText
                            {
                                // The dropdown's wrapper below uses the lowest depth so its open
                                // menu covers the sliders beneath it.
                                Text = "Easing",
                                Font = OsuFont.GetFont(size: 16, weight: FontWeight.SemiBold),
                            },
                            new Container
                            {
                                RelativeSizeAxes = Axes.X,
                                Height = 40,
                                Depth = float.MinValue,
                                Child = new EasingDropdown
                                {
                                    Current =
                                    {
                                        BindTarget = ScaleEasing,
                                    },
                                },
                            },
                            new OsuSpriteText
                            {
                                Text = "Scale",
                                Font = OsuFont.GetFont(size: 16, weight: FontWeight.SemiBold),
                            },
                            new OsuSliderBar<float>
                            {
                                RelativeSizeAxes = Axes.X,
                                Current = ScaleValue,
                            },
                            new OsuSpriteText
                            {
                                Text = "Duration (beats)",
                                Font = OsuFont.GetFont(size: 16, weight: FontWeight.SemiBold),
                            },
                            new OsuSliderBar<int>
                            {
                                RelativeSizeAxes = Axes.X,
                                Current = Duration,
                            },
                        },
                    },
                },
                new FillFlowContainer
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Spacing = new Vector2(0, 5),
                    Children = new Drawable[]
                    {
                        unsavedText = new OsuSpriteText
                        {
                            Colour = Colour4.Red,
                            Text = "You have unsaved changes",
                            Font = OsuFont.GetFont(size: 12, weight: FontWeight.Medium),
                            Alpha = 0,
                            AlwaysPresent = true,
                        },
                        new OsuButton
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Save changes",
                            Action = () =>
                            {
                                // Cleared before raising OnSave, so a handler that changes a bound
                                // value brings the warning back.
                                SetSaveTextVisibility(false);
                                OnSave?.Invoke();
                            },
                        },
                    },
                }
            };
            
            // Refers to the initially transparent container with the easing, scale and duration
            // controls.
            var settings = Children[1];
            // Not run on registration, so construction shows no warning. Later assignments from
            // code, such as loading stored values, do show it, and callers can clear it with
            // SetSaveTextVisibility(false).
            Enabled.BindValueChanged(enabled =>
            {
                // Fades to fully visible or fully transparent over 200 ms; the controls keep their
                // values while hidden.
                settings.FadeTo(enabled.NewValue ? 1 : 0, 200, Easing.Out);
                SetSaveTextVisibility(true);
            });
            // Any change marks the section unsaved, even one that returns to the last saved value.
            Duration.BindValueChanged(_ => SetSaveTextVisibility(true));
            ScaleValue.BindValueChanged(_ => SetSaveTextVisibility(true));
            ScaleEasing.BindValueChanged(_ => SetSaveTextVisibility(true));
        }

        /// <summary>
        /// Because the text is AlwaysPresent, hiding it through alpha keeps its space in the
        /// layout, so the button below does not move.
        /// </summary>
        public void SetSaveTextVisibility(bool visible)
        {
            unsavedText.Alpha = visible ? 1 : 0;
        }
    }
}
