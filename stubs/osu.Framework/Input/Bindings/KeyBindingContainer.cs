// Stand-in for the osu! framework: a container that hands action presses to the handlers inside it.
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;

namespace osu.Framework.Input.Bindings
{
    public interface IKeyBindingHandler<T>
        where T : struct
    {
        /// <summary>Returns true to stop the press from reaching the handlers after this one.</summary>
        bool OnPressed(KeyBindingPressEvent<T> e);

        void OnReleased(KeyBindingReleaseEvent<T> e)
        {
        }
    }

    public abstract partial class KeyBindingContainer : Container
    {
        protected readonly SimultaneousBindingMode SimultaneousMode;
        protected readonly KeyCombinationMatchingMode MatchingMode;

        protected KeyBindingContainer(SimultaneousBindingMode simultaneousMode = SimultaneousBindingMode.None, KeyCombinationMatchingMode matchingMode = KeyCombinationMatchingMode.Any)
        {
            SimultaneousMode = simultaneousMode;
            MatchingMode = matchingMode;
        }
    }

    /// <summary>
    /// Headless: actions come from <see cref="TriggerPressed"/> / <see cref="TriggerReleased"/>. A press goes to the loaded, alive and present
    /// <see cref="IKeyBindingHandler{T}"/> drawables of this subtree, front-most and deepest first, until one returns true;
    /// its release goes to the same drawables.
    /// </summary>
    public abstract partial class KeyBindingContainer<T> : KeyBindingContainer
        where T : struct
    {
        private readonly List<T> pressedActions = new List<T>();
        private readonly List<(T action, List<Drawable> receivers)> pressReceivers = new List<(T, List<Drawable>)>();

        protected KeyBindingContainer(SimultaneousBindingMode simultaneousMode = SimultaneousBindingMode.None, KeyCombinationMatchingMode matchingMode = KeyCombinationMatchingMode.Any)
            : base(simultaneousMode, matchingMode)
        {
        }

        public IEnumerable<T> PressedActions => pressedActions.ToArray();

        /// <summary>Presses <paramref name="action"/>; returns whether a handler took it.</summary>
        public bool TriggerPressed(T action)
        {
            if (SimultaneousMode != SimultaneousBindingMode.All && pressedActions.Contains(action)) return false;

            if (SimultaneousMode == SimultaneousBindingMode.None)
                foreach (var held in pressedActions.ToArray()) TriggerReleased(held);

            pressedActions.Add(action);

            var receivers = new List<Drawable>();
            bool handled = false;

            foreach (var drawable in BuildInputQueue())
            {
                receivers.Add(drawable);

                if (((IKeyBindingHandler<T>)drawable).OnPressed(new KeyBindingPressEvent<T>(drawable, action)))
                {
                    handled = true;
                    break;
                }
            }

            pressReceivers.Add((action, receivers));
            return handled;
        }

        /// <summary>Releases <paramref name="action"/> if it is held (once, for <see cref="SimultaneousBindingMode.All"/>).</summary>
        public void TriggerReleased(T action)
        {
            if (!pressedActions.Remove(action)) return;

            int index = pressReceivers.FindIndex(p => EqualityComparer<T>.Default.Equals(p.action, action));
            if (index < 0) return;

            var receivers = pressReceivers[index].receivers;
            pressReceivers.RemoveAt(index);

            foreach (var drawable in receivers.Where(d => !d.IsDisposed))
                ((IKeyBindingHandler<T>)drawable).OnReleased(new KeyBindingReleaseEvent<T>(drawable, action));
        }

        /// <summary>The handlers a press is offered to, in order.</summary>
        protected List<Drawable> BuildInputQueue()
        {
            var all = new List<Drawable>();
            collect(this, all);
            all.Reverse();
            return all.Where(d => d is IKeyBindingHandler<T>).ToList();
        }

        private static void collect(Drawable drawable, List<Drawable> queue)
        {
            if (drawable.IsDisposed || !drawable.IsLoaded || !drawable.IsPresent || !drawable.PropagateNonPositionalInputSubTree) return;

            queue.Add(drawable);

            if (drawable is CompositeDrawable composite)
                foreach (var child in composite.InternalChildren.ToArray())
                    if (child.IsAlive) collect(child, queue);
        }

        protected override void Dispose(bool isDisposing)
        {
            pressReceivers.Clear();
            pressedActions.Clear();
            base.Dispose(isDisposing);
        }
    }
}
