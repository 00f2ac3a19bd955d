// Stand-in for the osu! framework: the drawable's hover handling; headless, hover comes from TriggerHover / TriggerHoverLost.
using osu.Framework.Input.Events;

namespace osu.Framework.Graphics
{
    public abstract partial class Drawable
    {
        public bool IsHovered { get; private set; }

        protected virtual bool OnHover(HoverEvent e) => false;

        protected virtual void OnHoverLost(HoverLostEvent e)
        {
        }

        /// <summary>Acts as if the cursor moved onto the drawable; returns whether the hover was handled.</summary>
        public bool TriggerHover()
        {
            if (IsHovered) return false;

            IsHovered = true;
            return OnHover(new HoverEvent(this));
        }

        /// <summary>Acts as if the cursor left the drawable.</summary>
        public void TriggerHoverLost()
        {
            if (!IsHovered) return;

            IsHovered = false;
            OnHoverLost(new HoverLostEvent(this));
        }
    }
}
