// Stand-in for the osu! framework: a drawable with internal children (loading, lifetimes, auto-size, dependencies).
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Colour;
using osuTK;
using osuTK.Graphics;

namespace osu.Framework.Graphics.Containers
{
    public partial class CompositeDrawable : Drawable
    {
        // Kept sorted: highest depth first, equal depths in the order they were added.
        private readonly List<Drawable> internalChildren = new List<Drawable>();
        /// <summary>
        /// Keeps children ordered by depth, loads them with this drawable's child dependencies once
        /// it is loaded, and each frame checks their lifetimes before updating the alive ones.
        /// Masking, corner radius and borders are only stored here.
        /// </summary>
        private ulong lastChildId;
        private bool loadingChildren;

        protected internal IReadOnlyList<Drawable> InternalChildren
        {
            get => internalChildren;
            set
            {
                ClearInternal();
                AddRangeInternal(value);
            }
        }

        protected internal Drawable InternalChild
        {
            get => internalChildren.Count == 1 ? internalChildren[0] : throw new InvalidOperationException($"{this} has {internalChildren.Count} children, not one.");
            set
            {
                ClearInternal();
                AddInternal(value);
            }
        }

        protected internal IEnumerable<Drawable> AliveInternalChildren => internalChildren.Where(c => c.IsAlive);

        /// <summary>Adds a child; it is loaded at once if this drawable is already loaded.</summary>
        protected internal virtual void AddInternal(Drawable drawable)
        {
            ArgumentNullException.ThrowIfNull(drawable);
            if (drawable == this) throw new InvalidOperationException("A drawable cannot be its own child.");
            if (drawable.Parent != null) throw new InvalidOperationException($"{drawable} already has a parent ({drawable.Parent}).");

            drawable.Parent = this;
            drawable.ChildID = ++lastChildId;
            insertSorted(drawable);

            if (Clock != null) drawable.IsAlive = ShouldBeAlive(drawable, Time.Current);

            if (LoadState >= LoadState.Ready || loadingChildren)
                drawable.Load(ChildDependencies);
        }

        protected internal void AddRangeInternal(IEnumerable<Drawable> range)
        {
            foreach (var d in range) AddInternal(d);
        }

        protected internal virtual bool RemoveInternal(Drawable drawable, bool disposeImmediately = false)
        {
            if (drawable == null || drawable.Parent != this || !internalChildren.Remove(drawable)) return false;

            drawable.Parent = null;
            drawable.IsAlive = false;
            if (disposeImmediately) drawable.Dispose();
            return true;
        }

        protected internal virtual void ClearInternal(bool disposeChildren = true)
        {
            foreach (var child in internalChildren.ToArray()) RemoveInternal(child, disposeChildren);
        }

        protected internal void ChangeInternalChildDepth(Drawable child, float newDepth)
        {
            if (child.Parent != this) throw new InvalidOperationException($"{child} is not a child of {this}.");

            internalChildren.Remove(child);
            child.SetDepthInternal(newDepth);
            insertSorted(child);
        }

        private void insertSorted(Drawable drawable)
        {
            int index = internalChildren.Count;
            while (index > 0 && internalChildren[index - 1].Depth < drawable.Depth) index--;
            internalChildren.Insert(index, drawable);
        }

        #region Dependencies and loading

        /// <summary>Default: the parent's dependencies plus what this class caches with [Cached].</summary>
        protected virtual IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
            => DependencyActivator.CreateChildDependencies(this, parent);

        internal override IReadOnlyDependencyContainer CreateChildDependenciesInternal(IReadOnlyDependencyContainer parent) => CreateChildDependencies(parent);

        internal override void LoadChildren()
        {
            loadingChildren = true;

            foreach (var child in internalChildren.ToArray())
                if (child.Parent == this) child.Load(ChildDependencies);
        }

        #endregion

        #region Update

        /// <summary>Headless nothing is masked away, so children are updated unless this says otherwise.</summary>
        protected virtual bool RequiresChildrenUpdate => true;

        internal virtual bool ShouldBeAlive(Drawable child, double time) => child.IsAliveAt(time);

        internal override void UpdateChildrenLife()
        {
            double time = Time.Current;

            foreach (var child in internalChildren.ToArray())
            {
                bool alive = ShouldBeAlive(child, time);

                if (!alive && time >= child.LifetimeEnd && child.RemoveWhenNotAlive)
                {
                    RemoveInternal(child);
                    continue;
                }

                child.IsAlive = alive;
            }

            UpdateAfterChildrenLife();
        }

        /// <summary>Runs each frame after children's lifetimes were checked, before <see cref="Drawable.Update"/>.</summary>
        protected virtual void UpdateAfterChildrenLife()
        {
        }

        internal override void UpdateChildren()
        {
            if (!RequiresChildrenUpdate) return;

            foreach (var child in internalChildren.ToArray())
                if (child.IsAlive && child.Parent == this) child.UpdateSubTree();
        }

        #endregion

        #region Layout

        public Axes AutoSizeAxes
        {
            get => AutoSizeAxesInternal;
            set => AutoSizeAxesInternal = value;
        }

        public MarginPadding Padding { get; set; }

        public Vector2 ChildSize => new Vector2(ChildSizeAxis(0), ChildSizeAxis(1));

        internal float ChildSizeAxis(int axis) => Math.Max(0, DrawSizeAxis(axis) - Component(Padding.Total, axis));

        /// <summary>The extent of the present children on one axis, plus padding. Children relatively sized on that axis are left out.</summary>
        internal override float ComputeAutoSize(int axis)
        {
            // Starting min at 0 lets a child at a negative position widen the result: a child
            // starting at -10 with size 30 gives 40 here (min -10, max 20). The framework sizes to
            // the furthest child edge only, which gives 20.
            float min = 0, max = 0;

            foreach (var child in internalChildren)
            {
                var flag = AxisFlag(axis);
                if (!child.IsPresent || ((child.RelativeSizeAxes | child.BypassAutoSizeAxes) & flag) != 0)
                    continue;

                float start = child.LayoutStart(axis);
                min = Math.Min(min, start);
                max = Math.Max(max, start + child.LayoutSize(axis));
            }

            return max - min + Component(Padding.Total, axis);
        }

        /// <summary>
        /// These are only stored in this stub; in the framework, masking also clips this drawable's
        /// children when drawing and when taking input.
        /// </summary>
        public bool Masking { get; set; }
        public float CornerRadius { get; set; }
        public float BorderThickness { get; set; }
        public ColourInfo BorderColour { get; set; } = Color4.Black;

        #endregion

        protected override void Dispose(bool isDisposing)
        {
            foreach (var child in internalChildren.ToArray()) child.Dispose();
            base.Dispose(isDisposing);
        }
    }
}
