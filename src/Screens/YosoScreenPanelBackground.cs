/*
 * Draws a rounded, bordered, half-transparent black backdrop that fills its parent.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Game.Overlays;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Screens
{
    public partial class YosoScreenPanelBackground : CompositeDrawable
    {
        [Resolved(canBeNull: true)]
        private OverlayColourProvider? colourProvider { get; set; }

        [BackgroundDependencyLoader]
        private void load()
        {
            RelativeSizeAxes = Axes.Both;
            // Excluded from the parent's auto-sizing, so it stretches to whatever size the other
            // children give the parent.
            BypassAutoSizeAxes = Axes.Both;
            Masking = true;
            CornerRadius = 10;

            BorderThickness = 3;
            // Uses the cached provider's Colour1 when one exists, and cyan otherwise.
            BorderColour = colourProvider?.Colour1 ?? Color4.Cyan;

            InternalChild = new Box
            {
                RelativeSizeAxes = Axes.Both,
                Colour = Color4.Black,
                Alpha = 0.5f,
            };
        }
    }
}
