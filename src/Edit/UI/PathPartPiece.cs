/*
 * Draws the 100 by 20 capsule used to preview and highlight path parts, with a yellow border over
 * a 70 percent opaque dark yellow fill.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Effects;
using osu.Framework.Graphics.Shapes;
using osu.Game.Graphics;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Edit.UI
{
    public class PathPartPiece : CompositeDrawable
    {
        private readonly CircularContainer content;
        private readonly Box background;
        /// <summary>
        /// Forwards to the inner shape rather than this auto-sized wrapper, so a rotation turns the
        /// capsule about its centre inside the wrapper.
        /// </summary>
        public float Rotation
        {
            get => content.Rotation;
            set => content.Rotation = value;
        }
        public PathPartPiece()
        {
            AutoSizeAxes = Axes.Both;
            Origin = Anchor.Centre;
            Anchor = Anchor.Centre;
            InternalChild = content = new CircularContainer
            {
                Size = new Vector2(100, 20),
                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,
                Masking = true,
                BorderThickness = 3,
                Child = background = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                    Alpha = .7f,
                }
            };
        }
        /// <summary>
        /// The colours come from the injected OsuColour, so they can only be set once dependencies
        /// load, not in the constructor.
        /// </summary>
        [BackgroundDependencyLoader]
        private void load(OsuColour colours)
        {
            content.BorderColour = colours.Yellow;
            background.Colour = colours.YellowDark;
        }
    }
}
