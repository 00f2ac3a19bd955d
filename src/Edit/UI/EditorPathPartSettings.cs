/*
 * Builds an editor panel that edits a path part's angle offset and reverse flag. The two public
 * bindables are its only state. The slider and checkbox are bound to them, so outside code bound
 * to AngleOffset or Reverse sees edits from the controls and can push values into them. The panel
 * is a rounded, bordered, half-transparent black box with a title above the two controls. It
 * handles hover itself.
 */
using osu.Framework.Bindables;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Screens.Play.PlayerSettings;
using osuTK;
using osuTK.Graphics;
using osu.Framework.Input.Events;
using osu.Game.Rulesets.Yoso.Edit.Blueprints;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class EditorPathPartSettings : CompositeDrawable
    {
        /// <summary>
        /// Limited to 0 to 360 degrees, the same range the placement blueprint produces, so the
        /// slider cannot go past these bounds.
        /// </summary>
        public readonly Bindable<float> AngleOffset = new BindableFloat(0)
        {
            MinValue = 0,
            MaxValue = 360,
        };

        public readonly BindableBool Reverse = new BindableBool(false);
        public EditorPathPartSettings()
        {
            // Height follows the content while width fills the parent, so the panel stretches to
            // the width of whatever holds it.
            AutoSizeAxes = Axes.Y;
            RelativeSizeAxes = Axes.X;

            InternalChild = new Container
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Masking = true,
                CornerRadius = 5,
                BorderColour = Color4.Black,
                BorderThickness = 2,
                Children = new Drawable[]
                {
                    new Box
                    {
                        // Fills the masked container behind the controls, so the corner radius and
                        // border clip it.
                        RelativeSizeAxes = Axes.Both,
                        Colour = Color4.Black.Opacity(0.5f),
                    },
                    new FillFlowContainer
                    {
                        RelativeSizeAxes = Axes.X,
                        AutoSizeAxes = Axes.Y,
                        Direction = FillDirection.Vertical,
                        Spacing = new Vector2(0, 5),
                        Children = new Drawable[]
                        {
                            new OsuSpriteText
                            {
                                Text = "Object Settings".ToUpper(),
                                Font = OsuFont.GetFont(size: 16, weight: FontWeight.Bold),
                                Margin = new MarginPadding { Horizontal = 7f, Vertical = 5 },
                            },
                            new Container
                            {
                                RelativeSizeAxes = Axes.X,
                                AutoSizeAxes = Axes.Y,
                                Padding = new MarginPadding{ Bottom = 7 },
                                Child = new FillFlowContainer
                                {
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Direction = FillDirection.Vertical,
                    Spacing = new Vector2(0, 3),
                    Children = new Drawable[]
                    {
                        new Container
                        {
                            // Only the checkbox row is padded; the slider bar spans the full
                            // width.
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding { Left = 15f, Right = 10f },
                            Child = new PlayerCheckbox
                            {
                                RelativeSizeAxes = Axes.X,
                                Current = Reverse,
                                LabelText = "Reverse",
                            },
                        },
                        new PlayerSliderBar<float>
                        {
                            RelativeSizeAxes = Axes.X,
                            Bindable = AngleOffset,
                            KeyboardStep = 1f,
                            LabelText = "Angle offset",
                        },
                    },
                                }
                            },
                        }
                    },
                },
            };
        }
        /// <summary>
        /// Returning true marks hover as handled, so it does not pass to drawables behind the
        /// panel.
        /// </summary>
        protected override bool OnHover(HoverEvent e) => true;
    }
}
