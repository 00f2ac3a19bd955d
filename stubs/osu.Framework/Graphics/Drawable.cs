// Stand-in for the osu! framework: the headless drawable (geometry, load, update, lifetime, scheduling).
using System;
using System.Threading;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Input.Events;
using osu.Framework.Threading;
using osu.Framework.Timing;
using osuTK;
using osuTK.Graphics;

namespace osu.Framework.Graphics
{
    /// <summary>
    /// Nothing is drawn. A drawable loads when it joins a loaded parent (dependencies injected, then
    /// [BackgroundDependencyLoader] methods, then its children), runs <see cref="LoadComplete"/> on its
    /// first frame and then <see cref="Update"/> every frame while alive and present.
    /// </summary>
    public abstract partial class Drawable : IDisposable
    {
        public string Name { get; set; } = string.Empty;

        public CompositeDrawable Parent { get; internal set; }

        internal ulong ChildID;

        public override string ToString() => string.IsNullOrEmpty(Name) ? GetType().Name : $"{Name} ({GetType().Name})";

        #region Geometry

        private Vector2 position;
        private Vector2 size;
        private Axes relativeSizeAxes;
        private Anchor origin = Anchor.TopLeft;
        private Vector2 customOrigin;

        public Vector2 Position
        {
            get => position;
            set => position = value;
        }

        public float X
        {
            get => position.X;
            set => position.X = value;
        }

        public float Y
        {
            get => position.Y;
            set => position.Y = value;
        }

        /// <summary>For axes in <see cref="RelativeSizeAxes"/> this is a fraction of the parent's <see cref="CompositeDrawable.ChildSize"/>.</summary>
        public Vector2 Size
        {
            get => new Vector2(sizeAxis(0), sizeAxis(1));
            set => size = value;
        }

        public float Width
        {
            get => sizeAxis(0);
            set => size.X = value;
        }

        public float Height
        {
            get => sizeAxis(1);
            set => size.Y = value;
        }

        public Axes RelativeSizeAxes
        {
            get => relativeSizeAxes;
            set
            {
                // Switching to relative keeps the drawable filling its parent unless a size is set afterwards.
                if ((value & Axes.X) != 0 && (relativeSizeAxes & Axes.X) == 0 && size.X == 0) size.X = 1;
                if ((value & Axes.Y) != 0 && (relativeSizeAxes & Axes.Y) == 0 && size.Y == 0) size.Y = 1;
                relativeSizeAxes = value;
            }
        }

        public Axes RelativePositionAxes { get; set; }

        /// <summary>Axes on which this drawable is left out of its parent's auto-size.</summary>
        public Axes BypassAutoSizeAxes { get; set; }

        public Anchor Anchor { get; set; } = Anchor.TopLeft;

        public Anchor Origin
        {
            get => origin;
            set => origin = value;
        }

        /// <summary>The origin in this drawable's own space; setting it makes the origin <see cref="Anchor.Custom"/>.</summary>
        public Vector2 OriginPosition
        {
            get => new Vector2(originAxis(0), originAxis(1));
            set
            {
                customOrigin = value;
                origin = Anchor.Custom;
            }
        }

        public Vector2 AnchorPosition => new Vector2(anchorAxis(0), anchorAxis(1));

        public Vector2 Scale { get; set; } = Vector2.One;

        public float Rotation { get; set; }

        public MarginPadding Margin { get; set; }

        public FillMode FillMode { get; set; }

        public float FillAspectRatio { get; set; } = 1;

        /// <summary>The size after relative sizing, auto-sizing and the fill mode.</summary>
        public Vector2 DrawSize => new Vector2(DrawSizeAxis(0), DrawSizeAxis(1));

        public float DrawWidth => DrawSizeAxis(0);
        public float DrawHeight => DrawSizeAxis(1);

        /// <summary><see cref="Position"/> with relative axes scaled by the parent's child size.</summary>
        public Vector2 DrawPosition => new Vector2(drawPositionAxis(0), drawPositionAxis(1));

        /// <summary>Headless: no draw nodes are made, so this only reports whether anything would change.</summary>
        public bool Invalidate(Invalidation invalidation = Invalidation.All) => invalidation != Invalidation.None;

        internal static float Component(Vector2 v, int axis) => axis == 0 ? v.X : v.Y;
        internal static Axes AxisFlag(int axis) => axis == 0 ? Axes.X : Axes.Y;

        internal Axes AutoSizeAxesInternal;

        internal virtual float ComputeAutoSize(int axis) => Component(size, axis);

        private float sizeAxis(int axis) => (AutoSizeAxesInternal & AxisFlag(axis)) != 0 ? ComputeAutoSize(axis) : Component(size, axis);

        private float parentChildSize(int axis) => Parent?.ChildSizeAxis(axis) ?? 1;

        private float relativeSizeAxis(int axis)
        {
            float s = sizeAxis(axis);
            if ((relativeSizeAxes & AxisFlag(axis)) != 0 && (AutoSizeAxesInternal & AxisFlag(axis)) == 0) s *= parentChildSize(axis);
            return s;
        }

        internal float DrawSizeAxis(int axis)
        {
            if (FillMode == FillMode.Stretch || relativeSizeAxes != Axes.Both || FillAspectRatio <= 0)
                return relativeSizeAxis(axis);

            float w = relativeSizeAxis(0), h = relativeSizeAxis(1);
            bool wider = w > h * FillAspectRatio;

            // Fit shrinks the longer side to the aspect ratio, Fill grows the shorter one.
            if (wider == (FillMode == FillMode.Fit)) w = h * FillAspectRatio;
            else h = w / FillAspectRatio;

            return axis == 0 ? w : h;
        }

        private static float anchorFraction(Anchor anchor, int axis)
        {
            if (axis == 0) return (anchor & Anchor.x1) != 0 ? .5f : (anchor & Anchor.x2) != 0 ? 1 : 0;

            return (anchor & Anchor.y1) != 0 ? .5f : (anchor & Anchor.y2) != 0 ? 1 : 0;
        }

        private float originAxis(int axis) => origin == Anchor.Custom ? Component(customOrigin, axis) : anchorFraction(origin, axis) * DrawSizeAxis(axis);

        /// <summary>An axis the parent auto-sizes has no anchor offset (the parent's size would depend on it).</summary>
        private float anchorAxis(int axis)
        {
            if (Parent == null || (Parent.AutoSizeAxesInternal & AxisFlag(axis)) != 0) return 0;

            return anchorFraction(Anchor, axis) * Parent.ChildSizeAxis(axis);
        }

        private float drawPositionAxis(int axis)
        {
            float p = Component(position, axis);
            return (RelativePositionAxes & AxisFlag(axis)) != 0 ? p * parentChildSize(axis) : p;
        }

        private static float near(MarginPadding m, int axis) => axis == 0 ? m.Left : m.Top;

        /// <summary>Where the scaled box (with margin) starts in the parent's child space; rotation is ignored.</summary>
        internal float LayoutStart(int axis) => anchorAxis(axis) + drawPositionAxis(axis) - originAxis(axis) * Component(Scale, axis) - near(Margin, axis);

        internal float LayoutSize(int axis) => DrawSizeAxis(axis) * Math.Abs(Component(Scale, axis)) + Component(Margin.Total, axis);

        #endregion

        #region Appearance

        public float Alpha { get; set; } = 1;

        public ColourInfo Colour { get; set; } = Color4.White;

        public bool AlwaysPresent { get; set; }

        /// <summary>Drawables that are not present keep their transforms running but are not updated.</summary>
        public virtual bool IsPresent => AlwaysPresent || Alpha > 0.0001f;

        private float depth;

        /// <summary>Lower depth is in front; children are kept sorted from the highest depth to the lowest.</summary>
        public float Depth
        {
            get => depth;
            set
            {
                if (Parent != null) Parent.ChangeInternalChildDepth(this, value);
                else depth = value;
            }
        }

        internal void SetDepthInternal(float value) => depth = value;

        public virtual void Show() => this.FadeIn();

        public virtual void Hide() => this.FadeOut();

        public Drawable CreateProxy() => new ProxyDrawable(this);

        #endregion

        #region Input

        public virtual bool PropagatePositionalInputSubTree => true;
        public virtual bool PropagateNonPositionalInputSubTree => true;

        protected virtual bool OnClick(ClickEvent e) => false;

        /// <summary>Acts as if the drawable was clicked; returns whether the click was handled.</summary>
        public virtual bool TriggerClick() => OnClick(new ClickEvent(this));

        #endregion

        #region Clock and scheduling

        private IFrameBasedClock customClock;

        /// <summary>The parent's clock unless one is set here. A set clock is processed by this drawable each frame when <see cref="ProcessCustomClock"/>.</summary>
        public IFrameBasedClock Clock
        {
            get => customClock ?? Parent?.Clock;
            set => customClock = value;
        }

        public bool ProcessCustomClock { get; set; } = true;

        public FrameTimeInfo Time => Clock?.TimeInfo ?? default;

        private Scheduler scheduler;

        protected internal Scheduler Scheduler
        {
            get
            {
                if (scheduler != null) return scheduler;

                lock (this) return scheduler ??= new Scheduler();
            }
        }

        /// <summary>Runs the action on this drawable's next update (safe to call from any thread).</summary>
        protected internal ScheduledDelegate Schedule(Action action) => Scheduler.Add(action);

        #endregion

        #region Lifetime

        public virtual double LifetimeStart { get; set; } = double.MinValue;
        public virtual double LifetimeEnd { get; set; } = double.MaxValue;

        /// <summary>Set by the parent each frame from the lifetime (a root is always alive).</summary>
        public bool IsAlive { get; internal set; }

        /// <summary>Whether the parent removes this once its <see cref="LifetimeEnd"/> has passed.</summary>
        public virtual bool RemoveWhenNotAlive => true;

        internal bool IsAliveAt(double time) => time >= LifetimeStart && time < LifetimeEnd;

        #endregion

        #region Loading

        public LoadState LoadState { get; private set; }

        /// <summary>True once <see cref="LoadComplete"/> has run.</summary>
        public bool IsLoaded => LoadState == LoadState.Loaded;

        /// <summary>The dependencies this drawable was loaded with.</summary>
        protected IReadOnlyDependencyContainer Dependencies { get; private set; }

        /// <summary>What this drawable's children are loaded with (its own plus what it caches).</summary>
        internal IReadOnlyDependencyContainer ChildDependencies { get; private set; }

        internal virtual IReadOnlyDependencyContainer CreateChildDependenciesInternal(IReadOnlyDependencyContainer parent) => parent;

        internal virtual void LoadChildren()
        {
        }

        /// <summary>Loads this drawable on the calling thread; does nothing if it was loaded before.</summary>
        internal void Load(IReadOnlyDependencyContainer dependencies)
        {
            if (LoadState != LoadState.NotLoaded) return;
            if (IsDisposed) throw new ObjectDisposedException(ToString());

            LoadState = LoadState.Loading;
            Dependencies = dependencies;

            DependencyActivator.InjectResolved(this, dependencies);
            ChildDependencies = CreateChildDependenciesInternal(dependencies);
            DependencyActivator.RunLoaders(this, dependencies);
            LoadChildren();

            LoadState = LoadState.Ready;
        }

        /// <summary>
        /// Headless: loads <paramref name="component"/> at once with this drawable's child dependencies and
        /// runs <paramref name="onLoaded"/> on this drawable's next update, unless cancelled by then.
        /// </summary>
        public System.Threading.Tasks.Task LoadComponentAsync<TLoadable>(TLoadable component, Action<TLoadable> onLoaded = null, CancellationToken cancellation = default)
            where TLoadable : Drawable
        {
            if (ChildDependencies == null)
                throw new InvalidOperationException($"{this} must be loaded before it can load other components.");

            if (!cancellation.IsCancellationRequested)
                component.Load(ChildDependencies);

            Schedule(() =>
            {
                if (!cancellation.IsCancellationRequested && !IsDisposed)
                    onLoaded?.Invoke(component);
            });

            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>Runs once, on the first frame after loading, before the first <see cref="Update"/>.</summary>
        protected virtual void LoadComplete()
        {
        }

        #endregion

        #region Update

        protected virtual void Update()
        {
        }

        protected virtual void UpdateAfterChildren()
        {
        }

        /// <summary>One frame: clock, <see cref="LoadComplete"/> (first time), scheduled work, transforms, then (when present) the update of this subtree.</summary>
        internal void UpdateSubTree()
        {
            if (IsDisposed || LoadState < LoadState.Ready) return;

            if (customClock != null && ProcessCustomClock)
                customClock.ProcessFrame();

            if (LoadState == LoadState.Ready)
            {
                LoadState = LoadState.Loaded;
                LoadComplete();
            }

            scheduler?.Update();
            UpdateTransforms();

            if (!IsPresent) return;

            UpdateChildrenLife();
            Update();
            UpdateChildren();
            UpdateAfterChildren();
        }

        internal virtual void UpdateChildrenLife()
        {
        }

        internal virtual void UpdateChildren()
        {
        }

        #endregion

        #region Disposal

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }

        #endregion
    }

    /// <summary>Stands in for another drawable elsewhere in the tree; headless, it only records which one.</summary>
    public class ProxyDrawable : Drawable
    {
        public readonly Drawable Original;

        public ProxyDrawable(Drawable original)
        {
            Original = original;
        }
    }

    public static class DrawableExtensions
    {
        /// <summary>Applies <paramref name="adjustment"/> and returns the drawable, for use inside initialisers.</summary>
        public static T With<T>(this T drawable, Action<T> adjustment)
            where T : Drawable
        {
            adjustment?.Invoke(drawable);
            return drawable;
        }
    }
}
