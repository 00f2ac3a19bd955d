// Stand-in for the osu! framework: the drawable's hover handling; headless, there is no cursor, so nothing is hovered.
using osu.Framework.Input.Events;

namespace osu.Framework.Graphics
{
    public abstract partial class Drawable
    {
        protected virtual bool OnHover(HoverEvent e) => false;

        protected virtual void OnHoverLost(HoverLostEvent e)
        {
        }
    }
}
