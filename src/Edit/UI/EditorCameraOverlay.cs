/*
 * Draws a yellow border with a video icon in its top-right corner; SetScale keeps the border and
 * icon at a constant apparent size when the overlay is drawn under a scale of the given value.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class EditorCameraOverlay : CompositeDrawable
    {
        private static readonly Vector2 icon_margin = new Vector2(15, 10);
        private const float icon_size = 15;
        private const float border_thickness = 3;

        private readonly SpriteIcon icon;

        public EditorCameraOverlay()
        {
            Masking = true;
            BorderThickness = border_thickness;
            InternalChildren = new Drawable[]
            {
                new Box
                {
                    // The box is fully transparent but marked always present, so it still counts
                    // as a child filling the whole area.
                    RelativeSizeAxes = Axes.Both,
                    Alpha = 0,
                    AlwaysPresent = true,
                },
                icon = new SpriteIcon
                {
                    Anchor = Anchor.TopRight,
                    Origin = Anchor.TopRight,
                    Margin = new MarginPadding { Horizontal = icon_margin.X, Vertical = icon_margin.Y },
                    Icon = FontAwesome.Solid.Video,
                    Size = new Vector2(icon_size),
                }
            };
        }

        [BackgroundDependencyLoader]
        private void load(OsuColour colours)
        {
            BorderColour = colours.Yellow;
            icon.Colour = colours.Yellow;
        }

        public void SetScale(float scale)
        {
            // Dividing by scale cancels a scale of the same value: at 0.5 the border becomes 6,
            // the icon 30 and the margins 30 and 20, which appear as 3, 15, 15 and 10.
            BorderThickness = border_thickness / scale;
            icon.Size = new Vector2(icon_size / scale);

            // Below 0.1 the icon is centred with no margin instead of tucked in the corner; at
            // 0.05, for example, it is 300 units wide.
            if (scale < 0.1f)
            {
                icon.Anchor = Anchor.Centre;
                icon.Origin = Anchor.Centre;
                icon.Margin = new MarginPadding();
            }
            else
            {
                icon.Anchor = Anchor.TopRight;
                icon.Origin = Anchor.TopRight;
                icon.Margin = new MarginPadding { Horizontal = icon_margin.X / scale, Vertical = icon_margin.Y / scale };
            }
        }
    }
}
