// Stand-in for the osu! game: the playfield, its hit object container with pooled drawables, and the container that fits it to the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Objects.Drawables;

namespace osu.Game.Rulesets.UI
{
    /// <summary>
    /// Holds the <see cref="HitObjectContainer"/>; a derived playfield may put it anywhere in its own tree
    /// (before it loads completely), otherwise the playfield holds it directly.
    /// Hit objects added with <see cref="Add(HitObject)"/> are shown by drawables from the pool registered
    /// for their type (<see cref="RegisterPool{TObject,TDrawable}"/>).
    /// </summary>
    public abstract partial class Playfield : CompositeDrawable
    {
        public HitObjectContainer HitObjectContainer { get; }

        public IEnumerable<DrawableHitObject> AllHitObjects => HitObjectContainer.Objects;

        public event Action<DrawableHitObject, JudgementResult> NewResult;

        private readonly Dictionary<Type, HitObjectPool> pools = new Dictionary<Type, HitObjectPool>();

        protected Playfield()
        {
            RelativeSizeAxes = Axes.Both;

            HitObjectContainer = CreateHitObjectContainer();
            HitObjectContainer.GetPooledDrawable = getPooled;
            HitObjectContainer.NewDrawable = d =>
            {
                d.OnNewResult += (drawable, result) => NewResult?.Invoke(drawable, result);
                OnNewDrawableHitObject(d);
            };
        }

        protected virtual HitObjectContainer CreateHitObjectContainer() => new HitObjectContainer();

        protected override void LoadComplete()
        {
            if (HitObjectContainer.Parent == null) AddInternal(HitObjectContainer);
            base.LoadComplete();
        }

        /// <summary>Adds a hit object; a drawable from its type's pool shows it during its lifetime.</summary>
        public virtual void Add(HitObject hitObject) => HitObjectContainer.Add(CreateLifetimeEntry(hitObject));

        /// <summary>Adds a drawable that is not pooled; it stays in the container.</summary>
        public virtual void Add(DrawableHitObject drawable) => HitObjectContainer.Add(drawable);

        protected virtual HitObjectLifetimeEntry CreateLifetimeEntry(HitObject hitObject) => new HitObjectLifetimeEntry(hitObject);

        /// <summary>Called once for each drawable the playfield makes or is given, before it shows anything.</summary>
        protected virtual void OnNewDrawableHitObject(DrawableHitObject drawable)
        {
        }

        /// <summary>Hit objects of type <typeparamref name="TObject"/> (and types derived from it with no pool of their own) are shown by <typeparamref name="TDrawable"/>s.</summary>
        public void RegisterPool<TObject, TDrawable>(int initialSize, int? maximumSize = null)
            where TObject : HitObject
            where TDrawable : DrawableHitObject, new()
            => pools[typeof(TObject)] = new HitObjectPool(() => new TDrawable(), initialSize);

        private HitObjectPool poolFor(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
                if (pools.TryGetValue(t, out var pool)) return pool;

            return null;
        }

        private DrawableHitObject getPooled(HitObject hitObject)
            => poolFor(hitObject.GetType())?.Get()
               ?? throw new InvalidOperationException($"No pool is registered for {hitObject.GetType().Name} (RegisterPool), and no drawable was made for it.");

        private class HitObjectPool
        {
            private readonly Func<DrawableHitObject> create;
            private readonly Stack<DrawableHitObject> available = new Stack<DrawableHitObject>();

            public HitObjectPool(Func<DrawableHitObject> create, int initialSize)
            {
                this.create = create;
                for (int i = 0; i < initialSize; i++) available.Push(create());
            }

            public DrawableHitObject Get()
            {
                var drawable = available.Count > 0 ? available.Pop() : create();
                drawable.ReturnToPool = () => available.Push(drawable);
                return drawable;
            }
        }
    }

    /// <summary>
    /// Each frame it gives a drawable to every entry whose lifetime holds the time and takes it back from
    /// those whose lifetime doesn't. Drawables are in front the earlier their object is, so presses reach
    /// the earliest object first.
    /// </summary>
    public partial class HitObjectContainer : CompositeDrawable
    {
        private readonly List<HitObjectLifetimeEntry> entries = new List<HitObjectLifetimeEntry>();
        private readonly Dictionary<HitObjectLifetimeEntry, DrawableHitObject> inUse = new Dictionary<HitObjectLifetimeEntry, DrawableHitObject>();
        private readonly HashSet<DrawableHitObject> known = new HashSet<DrawableHitObject>();

        internal Func<HitObject, DrawableHitObject> GetPooledDrawable;
        internal Action<DrawableHitObject> NewDrawable;

        public HitObjectContainer()
        {
            RelativeSizeAxes = Axes.Both;
        }

        public IEnumerable<HitObjectLifetimeEntry> Entries => entries;

        /// <summary>The drawables in the container, by their objects' time.</summary>
        public IEnumerable<DrawableHitObject> Objects => InternalChildren.OfType<DrawableHitObject>().Where(d => d.HitObject != null).OrderBy(d => d.HitObject.StartTime);

        public IEnumerable<DrawableHitObject> AliveObjects => Objects.Where(d => d.IsAlive);

        public void Add(HitObjectLifetimeEntry entry) => entries.Add(entry);

        public void Add(DrawableHitObject drawable)
        {
            var hitObject = drawable.HitObject ?? drawable.InitialHitObject;

            hook(drawable);
            if (hitObject != null) drawable.Depth = (float)hitObject.StartTime;
            AddInternal(drawable);
        }

        protected override void Update()
        {
            base.Update();

            double time = Time.Current;

            foreach (var entry in inUse.Keys.ToArray())
                if (!entry.IsAliveAt(time)) free(entry);

            foreach (var entry in entries)
            {
                if (inUse.ContainsKey(entry) || !entry.IsAliveAt(time)) continue;

                use(entry);

                // The drawable may put the lifetime later than the default.
                if (!entry.IsAliveAt(time)) free(entry);
            }
        }

        private void use(HitObjectLifetimeEntry entry)
        {
            var drawable = GetPooledDrawable(entry.HitObject);
            hook(drawable);

            drawable.Depth = (float)entry.HitObject.StartTime;
            AddInternal(drawable);
            drawable.Apply(entry);

            inUse[entry] = drawable;
        }

        private void free(HitObjectLifetimeEntry entry)
        {
            var drawable = inUse[entry];
            inUse.Remove(entry);

            drawable.Free();
            RemoveInternal(drawable);
            drawable.ReturnToPool?.Invoke();
        }

        private void hook(DrawableHitObject drawable)
        {
            if (known.Add(drawable)) NewDrawable?.Invoke(drawable);
        }
    }

    /// <summary>Fills its parent; rulesets derive from it to fit their playfield to the screen.</summary>
    public partial class PlayfieldAdjustmentContainer : Container
    {
        public PlayfieldAdjustmentContainer()
        {
            RelativeSizeAxes = Axes.Both;
        }
    }
}
