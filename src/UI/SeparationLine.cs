using osu.Framework.Graphics;
using osu.Framework.Graphics.Shapes;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI
{
    /// <summary>
    /// A thin line across the bottom of its parent, under a header.
    /// </summary>
    public partial class SeparationLine : Box
    {
        public SeparationLine()
        {
            Anchor = Origin = Anchor.BottomLeft;
            RelativeSizeAxes = Axes.X;
            Height = 2;
            Colour = Color4.White;
            Alpha = 0.5f;
        }
    }
}
