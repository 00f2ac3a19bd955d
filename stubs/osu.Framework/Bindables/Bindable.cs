// Stand-in for the osu! framework: bindable values that notify on change and can be bound to each other.
using System;
using System.Collections.Generic;
using System.Numerics;

namespace osu.Framework.Bindables
{
    /// <summary>
    /// Bindable values that notify listeners on change and stay in step with bound copies held by
    /// weak reference. In this stub only Value and Disabled are kept in step: Default, and for
    /// numbers MinValue, MaxValue and Precision, are copied once when binding, and changing them
    /// later does not reach bound copies, unlike the framework, which passes those changes on too.
    /// </summary>
    public class ValueChangedEvent<T>
    {
        public readonly T OldValue;
        public readonly T NewValue;

        public ValueChangedEvent(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    public interface IBindable<T>
    {
        T Value { get; }
        T Default { get; }
        bool Disabled { get; }
        event Action<ValueChangedEvent<T>> ValueChanged;
        void BindValueChanged(Action<ValueChangedEvent<T>> onChange, bool runOnceImmediately = false);
        void BindTo(IBindable<T> them);
        IBindable<T> GetBoundCopy();
    }

    public class Bindable<T> : IBindable<T>
    {
        public event Action<ValueChangedEvent<T>> ValueChanged;
        public event Action<bool> DisabledChanged;

        private readonly List<WeakReference<Bindable<T>>> bindings = new List<WeakReference<Bindable<T>>>();
        private T value;
        private bool disabled;

        public Bindable(T defaultValue = default)
        {
            value = Default = defaultValue;
        }

        public virtual T Default { get; set; }

        public virtual T Value
        {
            get => value;
            set
            {
                if (disabled)
                    throw new InvalidOperationException($"Can not set value to \"{value}\" as bindable is disabled.");
                if (EqualityComparer<T>.Default.Equals(this.value, value)) return;

                SetValue(this.value, value);
            }
        }

        public bool Disabled
        {
            get => disabled;
            set
            {
                if (disabled == value) return;

                disabled = value;
                foreach (var b in boundCopies()) b.Disabled = value;
                DisabledChanged?.Invoke(value);
            }
        }

        public void SetDefault() => Value = Default;

        protected void SetValue(T previousValue, T newValue, Bindable<T> source = null)
        {
            value = newValue;
            foreach (var b in boundCopies())
            {
                if (b != source && !EqualityComparer<T>.Default.Equals(b.value, newValue))
                    b.SetValue(b.value, newValue, this);
            }

            ValueChanged?.Invoke(new ValueChangedEvent<T>(previousValue, newValue));
        }

        /// <summary>Copies the other's value, then keeps both in step from now on.</summary>
        public virtual void BindTo(IBindable<T> them)
        {
            var other = (Bindable<T>)them;
            Value = other.Value;
            Default = other.Default;
            Disabled = other.Disabled;
            // Nothing here stops the same pair from being bound twice, which leaves two references
            // each way; the framework throws when a bindable that is already bound is bound again.
            bindings.Add(new WeakReference<Bindable<T>>(other));
            other.bindings.Add(new WeakReference<Bindable<T>>(this));
        }

        public void UnbindFrom(IBindable<T> them)
        {
            var other = (Bindable<T>)them;
            bindings.RemoveAll(r => !r.TryGetTarget(out var t) || t == other);
            other.bindings.RemoveAll(r => !r.TryGetTarget(out var t) || t == this);
        }

        public void BindValueChanged(Action<ValueChangedEvent<T>> onChange, bool runOnceImmediately = false)
        {
            ValueChanged += onChange;
            if (runOnceImmediately)
                onChange(new ValueChangedEvent<T>(value, value));
        }

        protected virtual Bindable<T> CreateInstance() => new Bindable<T>();

        IBindable<T> IBindable<T>.GetBoundCopy() => GetBoundCopy();

        public Bindable<T> GetBoundCopy()
        {
            var copy = CreateInstance();
            copy.BindTo(this);
            return copy;
        }

        private IEnumerable<Bindable<T>> boundCopies()
        {
            foreach (var r in bindings.ToArray())
                if (r.TryGetTarget(out var b)) yield return b;
        }

        public static implicit operator T(Bindable<T> bindable) => bindable.Value;

        public override string ToString() => value?.ToString() ?? string.Empty;
    }

    public class BindableBool : Bindable<bool>
    {
        public BindableBool(bool value = false) : base(value) { }

        protected override Bindable<bool> CreateInstance() => new BindableBool();
    }

    /// <summary>A number that keeps within <see cref="MinValue"/> and <see cref="MaxValue"/>, rounded to <see cref="Precision"/>.</summary>
    public class BindableNumber<T> : Bindable<T> where T : struct, INumber<T>, IMinMaxValue<T>
    {
        public BindableNumber(T value = default) : base(value) { }

        public T MinValue { get; set; } = T.MinValue;
        public T MaxValue { get; set; } = T.MaxValue;
        public T Precision { get; set; } = typeof(T) == typeof(int) || typeof(T) == typeof(long) ? T.One : T.Zero;

        public override T Value
        {
            get => base.Value;
            set
            {
                var v = T.Clamp(value, MinValue, MaxValue);
                if (Precision > T.Zero)
                {
                    double steps = Math.Round(double.CreateChecked(v) / double.CreateChecked(Precision));
                    v = T.Clamp(T.CreateChecked(steps * double.CreateChecked(Precision)), MinValue, MaxValue);
                }

                base.Value = v;
            }
        }

        public override void BindTo(IBindable<T> them)
        {
            if (them is BindableNumber<T> other)
            {
                MinValue = other.MinValue;
                MaxValue = other.MaxValue;
                Precision = other.Precision;
            }

            base.BindTo(them);
        }

        protected override Bindable<T> CreateInstance() => new BindableNumber<T>();
    }

    public class BindableInt : BindableNumber<int>
    {
        public BindableInt(int value = 0) : base(value) { }

        protected override Bindable<int> CreateInstance() => new BindableInt();
    }

    public class BindableFloat : BindableNumber<float>
    {
        public BindableFloat(float value = 0) : base(value) { }

        protected override Bindable<float> CreateInstance() => new BindableFloat();
    }

    public class BindableDouble : BindableNumber<double>
    {
        public BindableDouble(double value = 0) : base(value) { }

        protected override Bindable<double> CreateInstance() => new BindableDouble();
    }
}
