/*
 * Builds the editor panel for one camera movement: a type dropdown and, shown only when the type
 * is Custom, an easing dropdown, X and Y offset sliders and a beat-duration slider. Each control
 * is bound two-way to a public bindable, so other code reads and writes the values through those
 * bindables rather than through the controls. A change to any of the five bindables shows a red
 * unsaved warning. The save button hides the warning and then raises OnSave, leaving the actual
 * storing to subscribers.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Graphics.UserInterface;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class CameraMovementSection : CameraSettingsSection
    {
        /// <summary>
        /// Starts at None, which matches the offset block's initial zero alpha, because the State
        /// change handler below is not run when it is bound.
        /// </summary>
        public readonly Bindable<CameraState> State = new Bindable<CameraState>(CameraState.None);
        public readonly Bindable<int> XOffset = new Bindable<int>(0);
        public readonly Bindable<int> YOffset = new Bindable<int>(0);
        /// <summary>
        /// The slider keeps this within 0 to 10 beats; the initial value is 0 while Default is 1,
        /// so resetting to default gives 1 rather than the starting value.
        /// </summary>
        public readonly BindableNumber<int> Duration = new BindableNumber<int>(0)
        {
            MinValue = 0,
            MaxValue = 10,
            Default = 1,
        };
        public readonly Bindable<Easing> MovementEasing = new Bindable<Easing>(Easing.None);

        private readonly OsuSpriteText unsavedText;

        /// <summary>
        /// Raised after the warning is hidden; the section stores nothing itself, so subscribers
        /// read the bindables above to keep the movement.
        /// </summary>
        public event Action OnSave;

        public CameraMovementSection()
            : base("Movement")
        {
            // These locals capture controls created inside the initializer so they can be bound
            // and wired once Children is set.
            OsuEnumDropdown<CameraState> stateDropdown;
            EasingDropdown easingDropdown;
            OffsetSlider xOffsetSlider, yOffsetSlider;
            OsuButton saveButton;
            Container offsetSettings;
            OsuSpriteText xOffsetText, yOffsetText;

            // The dropdown containers get the lowest depth so an opened menu draws over the
            // controls after them; the offset block starts at alpha 0 and only fades in for
            // Custom.
            Children = new Drawable[]
            {
                new OsuSpriteText
                {
                    Text = "Type",
                    Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 16)
                },
                new Container
                {
                    RelativeSizeAxes = Axes.X,
                    Height = 40,
                    Depth = float.MinValue,
                    Child = stateDropdown = new OsuEnumDropdown<CameraState>
                    {
                        RelativeSizeAxes = Axes.X,
                    }
                },
                offsetSettings = new Container
                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Alpha = 0,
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
                                // Easing, offsets and duration share one container so a single
                                // fade shows or hides them together.
                                Text = "Easing",
                                Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 16),
                            },
                            new Container
                            {
                                RelativeSizeAxes = Axes.X,
                                Height = 40,
                                Depth = float.MinValue,
                                Child = easingDropdown = new EasingDropdown { }
                            },
                            new OsuSpriteText
                            {
                                Text = "Offset",
                                Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 16),
                            },
                            xOffsetText = new OsuSpriteText
                            {
                                Text = "X (0)",
                                Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 14),
                            },
                            xOffsetSlider = new OffsetSlider(),
                            yOffsetText = new OsuSpriteText
                            {
                                Text = "Y (0)",
                                Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 14),
                            },
                            yOffsetSlider = new OffsetSlider(),
                            new OsuSpriteText
                            {
                                Text = "Duration (beats)",
                                Font = OsuFont.GetFont(weight: FontWeight.SemiBold, size: 16),
                            },
                            new OsuSliderBar<int>
                            {
                                RelativeSizeAxes = Axes.X,
                                Current = Duration
                            }
                        }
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
                            Colour = Color4.Red,
                            Text = "You have unsaved changes",
                            Font = OsuFont.GetFont(weight: FontWeight.Medium, size: 12),
                            Alpha = 0,
                            AlwaysPresent = true,
                        },
                        saveButton = new OsuButton(HoverSampleSet.Default)
                        {
                            RelativeSizeAxes = Axes.X,
                            Height = 40,
                            Text = "Save changes",
                        }
                    }
                }
            };

            // Binding copies State's value into the dropdown and then keeps both in sync in both
            // directions.
            stateDropdown.Current.BindTo(State);
            easingDropdown.Current.BindTo(MovementEasing);

            // Here the direction is reversed: XOffset takes the slider's current value, so the
            // sliders decide the starting offsets.
            XOffset.BindTo(xOffsetSlider.Current);
            YOffset.BindTo(yOffsetSlider.Current);

            // Fades the extra settings in over 200 ms only for Custom; any other type hides them,
            // but their values stay as they were.
            State.BindValueChanged(state =>
            {
                offsetSettings.FadeTo(state.NewValue == CameraState.Custom ? 1 : 0, 200, Easing.Out);
                SetSaveTextVisibility(true);
            });

            // Example: dragging the X slider to 12 sets XOffset to 12 through the binding, changes
            // the label to "X (12)" and shows the warning.
            XOffset.BindValueChanged(offset =>
            {
                xOffsetText.Text = $"X ({offset.NewValue})";
                SetSaveTextVisibility(true);
            });

            YOffset.BindValueChanged(offset =>
            {
                yOffsetText.Text = $"Y ({offset.NewValue})";
                SetSaveTextVisibility(true);
            });

            // Values set from outside, such as loading a saved movement, also run these handlers,
            // so a loader can call SetSaveTextVisibility(false) afterwards to clear the warning.
            Duration.BindValueChanged(_ => SetSaveTextVisibility(true));
            MovementEasing.BindValueChanged(_ => SetSaveTextVisibility(true));

            // The warning is hidden before OnSave runs, so a subscriber can show it again; the
            // null check covers the case with no subscribers.
            saveButton.Action += () =>
            {
                SetSaveTextVisibility(false);
                OnSave?.Invoke();
            };
        }

        /// <summary>
        /// Only alpha changes; AlwaysPresent on the text keeps its layout space, so the save button
        /// does not shift when the warning appears.
        /// </summary>
        public void SetSaveTextVisibility(bool visible) => unsavedText.Alpha = visible ? 1 : 0;
    }
}
