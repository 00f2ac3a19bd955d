// Stand-in for the osu! framework: screens, the stack that holds them, and their transition events.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Framework.Screens
{
    public interface IScreen
    {
        void OnEntering(ScreenTransitionEvent e);

        /// <summary>Returning true blocks the exit: the screen stays current.</summary>
        bool OnExiting(ScreenExitEvent e);

        void OnResuming(ScreenTransitionEvent e);
        void OnSuspending(ScreenTransitionEvent e);
    }

    public class ScreenTransitionEvent
    {
        /// <summary>The screen that was current before the transition.</summary>
        public IScreen Last { get; }

        /// <summary>The screen that is current after it.</summary>
        public IScreen Next { get; }

        public ScreenTransitionEvent(IScreen last, IScreen next)
        {
            Last = last;
            Next = next;
        }
    }

    public class ScreenExitEvent : ScreenTransitionEvent
    {
        /// <summary>The screen the whole exit leads to (below every screen being exited).</summary>
        public IScreen Destination { get; }

        public ScreenExitEvent(IScreen last, IScreen next, IScreen destination)
            : base(last, next)
        {
            Destination = destination;
        }
    }

    public partial class Screen : CompositeDrawable, IScreen
    {
        /// <summary>The stack this screen was pushed onto.</summary>
        public ScreenStack Stack { get; internal set; }

        internal bool HasExited;

        public Screen()
        {
            RelativeSizeAxes = Axes.Both;
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
        }

        public virtual void OnEntering(ScreenTransitionEvent e)
        {
        }

        public virtual bool OnExiting(ScreenExitEvent e) => false;

        public virtual void OnResuming(ScreenTransitionEvent e)
        {
        }

        public virtual void OnSuspending(ScreenTransitionEvent e)
        {
        }
    }

    public delegate void ScreenChangedDelegate(IScreen lastScreen, IScreen newScreen);

    /// <summary>
    /// Screens are children of the stack, loaded synchronously when pushed (or when the stack loads); only the current
    /// screen is updated. An exited screen is removed and disposed on the stack's next update.
    /// </summary>
    public partial class ScreenStack : CompositeDrawable
    {
        private readonly List<Screen> stack = new List<Screen>();
        private readonly List<(Screen last, Screen screen)> pendingEnter = new List<(Screen, Screen)>();

        public IScreen CurrentScreen => stack.Count > 0 ? stack[^1] : null;

        public IReadOnlyList<IScreen> Screens => stack.ToArray();

        public event ScreenChangedDelegate ScreenPushed;
        public event ScreenChangedDelegate ScreenExited;

        public ScreenStack(IScreen baseScreen = null)
        {
            RelativeSizeAxes = Axes.Both;
            if (baseScreen != null) Push(baseScreen);
        }

        /// <summary>Pushes <paramref name="screen"/> on top of the current screen, which is suspended.</summary>
        public void Push(IScreen screen)
        {
            var s = asScreen(screen);
            if (s.Stack != null || s.HasExited) throw new InvalidOperationException($"{s} was pushed before; a screen can only be pushed once.");

            var last = (Screen)CurrentScreen;
            s.Stack = this;
            stack.Add(s);

            last?.OnSuspending(new ScreenTransitionEvent(last, s));

            AddInternal(s);

            if (LoadState >= LoadState.Ready) enter(last, s);
            else pendingEnter.Add((last, s));
        }

        private void enter(Screen last, Screen screen)
        {
            screen.OnEntering(new ScreenTransitionEvent(last, screen));
            ScreenPushed?.Invoke(last, screen);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            foreach (var (last, screen) in pendingEnter.ToArray()) enter(last, screen);
            pendingEnter.Clear();
        }

        /// <summary>
        /// Exits <paramref name="screen"/> and every screen above it, top first. Each is asked through
        /// <see cref="IScreen.OnExiting"/>; one that returns true stays and becomes (or stays) current.
        /// Returns whether <paramref name="screen"/> was exited.
        /// </summary>
        public bool Exit(IScreen screen)
        {
            var target = asScreen(screen);
            int index = stack.IndexOf(target);
            if (index < 0) throw new InvalidOperationException($"{target} is not in this screen stack.");

            var destination = index > 0 ? stack[index - 1] : null;
            Screen lastExited = null;

            while (stack.Count > index)
            {
                var top = stack[^1];
                var next = stack.Count > 1 ? stack[^2] : null;

                if (top.OnExiting(new ScreenExitEvent(top, next, destination)))
                {
                    if (lastExited != null) top.OnResuming(new ScreenTransitionEvent(lastExited, top));
                    return false;
                }

                stack.RemoveAt(stack.Count - 1);
                top.HasExited = true;
                lastExited = top;
                ScreenExited?.Invoke(top, next);

                Schedule(() =>
                {
                    RemoveInternal(top);
                    top.Dispose();
                });
            }

            destination?.OnResuming(new ScreenTransitionEvent(lastExited, destination));
            return true;
        }

        internal override void UpdateChildren()
        {
            foreach (var child in InternalChildren.ToArray())
            {
                if (child is Screen s && s != CurrentScreen) continue;
                if (child.IsAlive && child.Parent == this) child.UpdateSubTree();
            }
        }

        private static Screen asScreen(IScreen screen)
            => screen as Screen ?? throw new ArgumentException($"Only a {nameof(Screen)} can be on a screen stack, not {screen?.GetType().Name ?? "null"}.");
    }

    public static class ScreenExtensions
    {
        /// <summary>Pushes <paramref name="newScreen"/> on the stack of <paramref name="screen"/>, which must be current.</summary>
        public static void Push(this IScreen screen, IScreen newScreen)
        {
            var stack = stackOf(screen);
            if (stack.CurrentScreen != screen) throw new InvalidOperationException($"{screen} is not the current screen, so it cannot push another.");

            stack.Push(newScreen);
        }

        /// <summary>Exits the screen (and any above it) unless one of them blocks.</summary>
        public static void Exit(this IScreen screen) => stackOf(screen).Exit(screen);

        private static ScreenStack stackOf(IScreen screen)
            => (screen as Screen)?.Stack ?? throw new InvalidOperationException($"{screen} is not on a screen stack.");
    }
}
