// Stand-in for the osu! framework: popovers, the container that shows one at a time, and the drawables that offer one.
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Localisation;

namespace osu.Framework.Graphics.UserInterface
{
    /// <summary>Content shown over the rest by the nearest <see cref="Cursor.PopoverContainer"/>; children are added to the popover itself.</summary>
    public abstract partial class Popover : FocusedOverlayContainer
    {
        /// <summary>The drawable the popover was opened for.</summary>
        public Drawable Target { get; internal set; }

        protected Popover()
        {
            AutoSizeAxes = Axes.Both;
        }
    }
}

namespace osu.Framework.Graphics.Cursor
{
    public interface IHasPopover
    {
        /// <summary>A new popover each time it is asked for, or null for none.</summary>
        Popover GetPopover();
    }

    public interface IHasTooltip
    {
        LocalisableString TooltipText { get; }
    }

    /// <summary>
    /// Shows at most one popover, in a layer above its content. A popover that gets hidden (by
    /// <see cref="SetTarget"/> or by itself) is removed and disposed on the container's next update.
    /// </summary>
    public partial class PopoverContainer : Container
    {
        private readonly Container content;
        private readonly Container popoverLayer;

        private IHasPopover currentTarget;

        /// <summary>The popover shown now, or null.</summary>
        public Popover CurrentPopover { get; private set; }

        protected override Container<Drawable> Content => content;

        public PopoverContainer()
        {
            AddInternal(content = new Container { RelativeSizeAxes = Axes.Both });
            AddInternal(popoverLayer = new Container { RelativeSizeAxes = Axes.Both, Depth = float.MinValue });
        }

        /// <summary>Hides the current popover, then shows a new one from <paramref name="target"/> (none when null).</summary>
        public void SetTarget(IHasPopover target)
        {
            if (target != null && target == currentTarget && CurrentPopover?.State.Value == Visibility.Visible) return;

            if (CurrentPopover != null)
            {
                var old = CurrentPopover;
                CurrentPopover = null;
                old.Hide();
            }

            currentTarget = null;

            var popover = target?.GetPopover();
            if (popover == null) return;

            currentTarget = target;
            CurrentPopover = popover;
            popover.Target = target as Drawable;
            popover.State.ValueChanged += e =>
            {
                if (e.NewValue == Visibility.Hidden) Schedule(() => remove(popover));
            };

            popoverLayer.Add(popover);
            popover.Show();
        }

        private void remove(Popover popover)
        {
            if (popover.State.Value != Visibility.Hidden || popover.Parent != popoverLayer) return;

            if (CurrentPopover == popover)
            {
                CurrentPopover = null;
                currentTarget = null;
            }

            popoverLayer.Remove(popover, true);
        }
    }
}

namespace osu.Framework.Extensions
{
    public static class PopoverExtensions
    {
        /// <summary>Opens the drawable's popover in the nearest <see cref="PopoverContainer"/> above it.</summary>
        public static void ShowPopover(this IHasPopover hasPopover) => nearest((Drawable)hasPopover).SetTarget(hasPopover);

        /// <summary>Hides whatever popover the nearest <see cref="PopoverContainer"/> above (or at) the drawable shows.</summary>
        public static void HidePopover(this Drawable drawable) => nearest(drawable).SetTarget(null);

        private static PopoverContainer nearest(Drawable origin)
        {
            for (Drawable d = origin; d != null; d = d.Parent)
                if (d is PopoverContainer container) return container;

            throw new System.InvalidOperationException($"{origin} is not inside a {nameof(PopoverContainer)}.");
        }
    }
}
