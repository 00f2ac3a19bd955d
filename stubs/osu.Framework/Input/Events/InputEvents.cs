// Stand-in for the osu! framework: hover and key binding events handed to drawables.
using osu.Framework.Graphics;

namespace osu.Framework.Input.Events
{
    public class HoverEvent : UIEvent
    {
        public HoverEvent(Drawable target)
            : base(target)
        {
        }
    }

    public class HoverLostEvent : UIEvent
    {
        public HoverLostEvent(Drawable target)
            : base(target)
        {
        }
    }

    public abstract class KeyBindingEvent<T> : UIEvent
        where T : struct
    {
        public readonly T Action;

        /// <summary>
        /// Built from the target drawable here, whereas the osu! framework builds these events from
        /// an input state.
        /// </summary>
        protected KeyBindingEvent(Drawable target, T action)
            : base(target)
        {
            Action = action;
        }

        public override string ToString() => $"{GetType().Name}({Action})";
    }

    public class KeyBindingPressEvent<T> : KeyBindingEvent<T>
        where T : struct
    {
        public readonly bool Repeat;

        public KeyBindingPressEvent(Drawable target, T action, bool repeat = false)
            : base(target, action)
        {
            Repeat = repeat;
        }
    }

    public class KeyBindingReleaseEvent<T> : KeyBindingEvent<T>
        where T : struct
    {
        public KeyBindingReleaseEvent(Drawable target, T action)
            : base(target, action)
        {
        }
    }
}
