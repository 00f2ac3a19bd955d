/*
 * Draws a centred circle with a black border around a solid fill, sized at SIZE units on both
 * axes. Colour and BorderColour pass straight through to the inner box and container.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Utils;
using osu.Game.Skinning;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI
{
    public class FinishDrawable : CompositeDrawable
    {
        public const float SIZE = 22.5f;

        private readonly CircularContainer content; //Circular container
        private readonly Box background;            //Background

        /// <summary>
        /// Hides the base Drawable colour, so setting it through this type tints only the fill and
        /// leaves the border alone.
        /// </summary>
        public Color4 Colour
        {
            get { return (Color4)background.Colour; }
            set { background.Colour = value; }
        }

        public Color4 BorderColour
        {
            get { return (Color4)content.BorderColour; }
            set { content.BorderColour = value; }
        }
        
        public FinishDrawable()
        {
            Size = new Vector2(SIZE);
            // Centred origin makes Position mark the circle's centre.
            Origin = Anchor.Centre;
            
            // Masking clips the square box to a circle and is needed for the border to be drawn.
            InternalChild = content = new CircularContainer
            {
                RelativeSizeAxes = Axes.Both,
                Masking = true,
                BorderColour = Color4.Black,
                BorderThickness = 2.5f,
                Child = background = new Box
                {
                    RelativeSizeAxes = Axes.Both,
                },
            };
        }
    }
}
