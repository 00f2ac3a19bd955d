/*
 * Builds the editor's camera settings side panel: a 200-wide, full-height box pinned to the top
 * right, holding a title row and a scrolling column of the movement, scale and rotation sections.
 * The sections stay private; the panel re-exposes their bindables and save events and forwards
 * save-text visibility calls, so the editor talks only to this class. VisibilityState drives a 100
 * ms fade of the inner content, and the same value gates input and hover so that a hidden panel
 * does not react to the cursor.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Input.Events;
using osu.Game.Graphics;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class CameraSettingsOverlay : CompositeDrawable
    {
        /// <summary>
        /// Starts as Hidden, and load applies it at once, so the panel begins by fading out until
        /// something sets it to Visible.
        /// </summary>
        public readonly Bindable<Visibility> VisibilityState = new Bindable<Visibility>(Visibility.Hidden);

        /// <summary>
        /// Only this inner container fades; the overlay itself keeps its alpha, which is why input
        /// is gated on VisibilityState rather than on what is drawn.
        /// </summary>
        private readonly Container content;
        private readonly CameraMovementSection movementSection;
        private readonly CameraScaleSection scaleSection;
        private readonly CameraRotationSection rotationSection;

        /// <summary>
        /// Children get positional input only while VisibilityState is Visible, so the sections
        /// stop responding the moment it turns Hidden, even while the 100 ms fade-out is still
        /// drawing them.
        /// </summary>
        public override bool PropagatePositionalInputSubTree => base.PropagatePositionalInputSubTree && VisibilityState.Value == Visibility.Visible;

        /// <summary>
        /// Raised when the matching section raises its own OnSave, through the handlers attached at
        /// the end of the constructor.
        /// </summary>
        public event Action OnMovementSave;
        public event Action OnScaleSave;
        public event Action OnRotationSave;

        /// <summary>
        /// Each getter forwards to the member of the same meaning on one section, so callers bind
        /// to the section's values through the overlay without a reference to the section.
        /// </summary>
        public Bindable<CameraState> CameraState => movementSection.State;
        public Bindable<int> XOffset => movementSection.XOffset;
        public Bindable<int> YOffset => movementSection.YOffset;
        public BindableNumber<int> MovementDuration => movementSection.Duration;
        public Bindable<Easing> MovementEasing => movementSection.MovementEasing;
        public BindableBool MovementSectionExpanded => movementSection.Expanded;

        public BindableBool ScaleEnabled => scaleSection.Enabled;
        public BindableNumber<int> ScaleDuration => scaleSection.Duration;
        public BindableNumber<float> ScaleValue => scaleSection.ScaleValue;
        public Bindable<Easing> ScaleEasing => scaleSection.ScaleEasing;
        public BindableBool ScaleSectionExpanded => scaleSection.Expanded;

        public BindableBool RotationEnabled => rotationSection.Enabled;
        public BindableNumber<int> RotationDuration => rotationSection.Duration;
        public BindableNumber<float> RotationValue => rotationSection.RotationValue;
        public Bindable<Easing> RotationEasing => rotationSection.RotationEasing;
        public BindableBool RotationSectionExpanded => rotationSection.Expanded;

        public CameraSettingsOverlay()
        {
            Anchor = Anchor.TopRight;
            Origin = Anchor.TopRight;
            RelativeSizeAxes = Axes.Y;
            Width = 200;
            Masking = true;
            CornerRadius = 5;
            // A half-transparent black backdrop sits under a 10-unit padded grid whose first row
            // is fixed at 20 units for the title and whose second row takes the remaining height.
            InternalChildren = new Drawable[]
            {
                content = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Children = new Drawable[]
                    {
                        new Box
                        {
                            RelativeSizeAxes = Axes.Both,
                            Colour = Color4.Black.Opacity(0.5f)
                        },
                        new Container
                        {
                            RelativeSizeAxes = Axes.Both,
                            Padding = new MarginPadding(10),
                            Child = new GridContainer
                            {
                                RelativeSizeAxes = Axes.Both,
                                RowDimensions = new[]
                                {
                                    new Dimension(GridSizeMode.Absolute, 20),
                                    new Dimension(),
                                },
                                ColumnDimensions = new[]
                                {
                                    new Dimension(),
                                },
                                Content = new[]
                                {
                                    new Drawable[]
                                    {
                                        new OsuSpriteText
                                        {
                                            Text = "Camera Settings".ToUpper(),
                                            Font = OsuFont.GetFont(size: 16, weight: FontWeight.SemiBold)
                                        },
                                    },
                                    new Drawable[]
                                    {
                                        new OsuScrollContainer
                                        {
                                            // The scroll area fills its grid cell while the flow
                                            // inside auto-sizes vertically, so sections that grow
                                            // past the panel's height can be scrolled to.
                                            RelativeSizeAxes = Axes.Both,
                                            ScrollbarVisible = false,
                                            Child = new FillFlowContainer
                                            {
                                                RelativeSizeAxes = Axes.X,
                                                AutoSizeAxes = Axes.Y,
                                                Direction = FillDirection.Vertical,
                                                Spacing = new Vector2(0, 5),
                                                Children = new Drawable[]
                                                {
                                                    movementSection = new CameraMovementSection(),
                                                    scaleSection = new CameraScaleSection(),
                                                    rotationSection = new CameraRotationSection()
                                                }
                                            }
                                        }
                                    }
                                },
                            }
                        }
                    }
                },
            };

            // Each lambda raises the overlay's event when the section saves; the null-conditional
            // call makes a save with no subscriber do nothing.
            movementSection.OnSave += () => OnMovementSave?.Invoke();
            scaleSection.OnSave += () => OnScaleSave?.Invoke();
            rotationSection.OnSave += () => OnRotationSave?.Invoke();
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            // Passing true runs the handler once with the current value, so the starting Hidden
            // state is applied on load and not only on later changes.
            VisibilityState.BindValueChanged(visible => updateVisibility(visible.NewValue), true);
        }

        /// <summary>
        /// Pass-throughs that let the editor show or hide each section's save text without holding
        /// the section.
        /// </summary>
        public void SetMovementSaveTextVisibility(bool visible) => movementSection.SetSaveTextVisibility(visible);
        public void SetScaleSaveTextVisibility(bool visible) => scaleSection.SetSaveTextVisibility(visible);
        public void SetRotationSaveTextVisibility(bool visible) => rotationSection.SetSaveTextVisibility(visible);

        private void updateVisibility(Visibility visibility)
        {
            // Visibility has only these two values, so each change maps to exactly one 100 ms
            // fade.
            switch (visibility)
            {
                case Visibility.Hidden:
                    content.FadeOut(100);
                    break;

                case Visibility.Visible:
                    content.FadeIn(100);
                    break;
            }
        }

        /// <summary>
        /// Returning true while Visible marks hover as handled, so drawables behind the panel do
        /// not see it; while Hidden, hover falls through to them.
        /// </summary>
        protected override bool OnHover(HoverEvent e) => VisibilityState.Value == Visibility.Visible;
    }
}
