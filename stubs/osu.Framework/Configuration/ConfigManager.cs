// Stand-in for the osu! framework: settings kept as bindables by lookup key, loaded and saved by a subclass.
using System;
using System.Collections.Generic;
using System.Numerics;
using osu.Framework.Bindables;

namespace osu.Framework.Configuration
{
    /// <summary>
    /// Settings kept as one bindable per lookup key, created by the first SetDefault for that key
    /// and reused after that. In this stub each value change calls Save at once, whereas the
    /// framework queues a background save.
    /// </summary>
    public abstract class ConfigManager<TLookup> where TLookup : struct, Enum
    {
        protected readonly Dictionary<TLookup, object> ConfigStore = new Dictionary<TLookup, object>();

        protected virtual void InitialiseDefaults()
        {
        }

        /// <summary>Reads stored values into the bindables; called once the defaults are set.</summary>
        protected abstract void PerformLoad();

        protected abstract bool PerformSave();

        public bool Save() => PerformSave();

        protected void Load()
        {
            InitialiseDefaults();
            PerformLoad();
        }

        public Bindable<TValue> SetDefault<TValue>(TLookup lookup, TValue value)
        {
            var bindable = getOrAdd(lookup, () => new Bindable<TValue>(value));
            bindable.Default = value;
            bindable.Value = value;
            return bindable;
        }

        public BindableNumber<TValue> SetDefault<TValue>(TLookup lookup, TValue value, TValue? min = null, TValue? max = null, TValue? precision = null)
            where TValue : struct, INumber<TValue>, IMinMaxValue<TValue>
        {
            var bindable = (BindableNumber<TValue>)getOrAdd<TValue>(lookup, () => new BindableNumber<TValue>(value));
            if (min.HasValue) bindable.MinValue = min.Value;
            if (max.HasValue) bindable.MaxValue = max.Value;
            if (precision.HasValue) bindable.Precision = precision.Value;
            bindable.Default = value;
            bindable.Value = value;
            return bindable;
        }

        private Bindable<TValue> getOrAdd<TValue>(TLookup lookup, Func<Bindable<TValue>> create)
        {
            if (ConfigStore.TryGetValue(lookup, out var existing))
                return (Bindable<TValue>)existing;

            var bindable = create();
            bindable.ValueChanged += _ => Save();
            ConfigStore[lookup] = bindable;
            return bindable;
        }

        /// <summary>A copy bound to the stored setting.</summary>
        public Bindable<TValue> GetBindable<TValue>(TLookup lookup) => ((Bindable<TValue>)ConfigStore[lookup]).GetBoundCopy();

        public void BindWith<TValue>(TLookup lookup, Bindable<TValue> bindable) => bindable.BindTo((Bindable<TValue>)ConfigStore[lookup]);

        public TValue Get<TValue>(TLookup lookup) => ((Bindable<TValue>)ConfigStore[lookup]).Value;
    }
}
