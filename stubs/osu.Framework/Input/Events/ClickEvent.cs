// Stand-in for the osu! framework: the click event handed to Drawable.OnClick.
using osu.Framework.Graphics;

namespace osu.Framework.Input.Events
{
    public class UIEvent
    {
        /// <summary>The drawable the event is delivered to.</summary>
        public Drawable Target { get; }

        public UIEvent(Drawable target)
        {
            Target = target;
        }
    }

    public class ClickEvent : UIEvent
    {
        public ClickEvent(Drawable target)
            : base(target)
        {
        }
    }
}
