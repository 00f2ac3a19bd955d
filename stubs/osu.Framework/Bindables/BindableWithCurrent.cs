// Stand-in for the osu! framework: bindables that a control exposes as its Current, re-bound when Current is set.
using System;
using System.Numerics;

namespace osu.Framework.Bindables
{
    public class BindableWithCurrent<T> : Bindable<T>
    {
        private Bindable<T> currentBound;

        public BindableWithCurrent(T defaultValue = default)
            : base(defaultValue)
        {
        }

        /// <summary>This bindable; setting it binds this to the given one instead of the previous one.</summary>
        public Bindable<T> Current
        {
            get => this;
            set
            {
                ArgumentNullException.ThrowIfNull(value);
                if (currentBound != null) UnbindFrom(currentBound);
                BindTo(currentBound = value);
            }
        }

        protected override Bindable<T> CreateInstance() => new BindableWithCurrent<T>();
    }

    public class BindableNumberWithCurrent<T> : BindableNumber<T>
        where T : struct, INumber<T>, IMinMaxValue<T>
    {
        private Bindable<T> currentBound;

        public BindableNumberWithCurrent(T value = default)
            : base(value)
        {
        }

        /// <summary>This bindable; setting it binds this (value and range) to the given one instead of the previous one.</summary>
        public Bindable<T> Current
        {
            get => this;
            set
            {
                ArgumentNullException.ThrowIfNull(value);
                if (currentBound != null) UnbindFrom(currentBound);
                BindTo(currentBound = value);
            }
        }

        protected override Bindable<T> CreateInstance() => new BindableNumberWithCurrent<T>();
    }
}
