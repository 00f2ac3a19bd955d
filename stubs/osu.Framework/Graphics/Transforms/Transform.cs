// Stand-in for the osu! framework: a timed change of one member of a drawable, and chains of them.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics.Colour;
using osu.Framework.Utils;
using osuTK.Graphics;

namespace osu.Framework.Graphics.Transforms
{
    public abstract class Transform
    {
        public string TargetMember { get; internal set; }
        public double StartTime { get; internal set; }
        public double EndTime { get; internal set; }
        public Easing Easing { get; internal set; }

        /// <summary>0: plays once; -1: repeats forever; n: plays n times, every <see cref="LoopPeriod"/>.</summary>
        public int LoopCount { get; internal set; }

        public double LoopPeriod { get; internal set; }

        public bool IsLooping => LoopCount != 0 && LoopPeriod > 0;

        public double Duration => EndTime - StartTime;

        public double FinalEndTime => !IsLooping ? EndTime : LoopCount < 0 ? double.PositiveInfinity : EndTime + (LoopCount - 1) * LoopPeriod;

        public bool HasStartValue { get; protected set; }

        /// <summary>Made while the drawable had no clock: the times are offsets from its first frame.</summary>
        internal bool PendingRelative;

        /// <summary>The start of the loop iteration that is current at <paramref name="time"/>.</summary>
        public double EffectiveStartTime(double time)
        {
            if (!IsLooping || time < StartTime) return StartTime;

            double k = Math.Floor((time - StartTime) / LoopPeriod);
            if (LoopCount > 0) k = Math.Min(k, LoopCount - 1);

            return StartTime + k * LoopPeriod;
        }

        internal abstract void ReadStartValue();
        internal abstract void Apply(double time);
        internal abstract void ApplyStartValue();
        internal abstract void ApplyEndValue();

        public override string ToString() => $"{TargetMember} {StartTime:N0}-{EndTime:N0} {Easing}{(IsLooping ? $" loop {LoopPeriod:N0}" : "")}";
    }

    public class Transform<TValue> : Transform
    {
        private readonly Func<TValue> getter;
        private readonly Action<TValue> setter;
        private readonly Func<TValue, TValue> endFromStart;

        public TValue StartValue { get; private set; }
        public TValue EndValue { get; private set; }

        /// <param name="endFromStart">When given, the end value is computed from the start value once it is known (offset moves).</param>
        public Transform(string targetMember, Func<TValue> getter, Action<TValue> setter, TValue endValue, Func<TValue, TValue> endFromStart = null)
        {
            TargetMember = targetMember;
            this.getter = getter;
            this.setter = setter;
            this.endFromStart = endFromStart;
            EndValue = endValue;
        }

        internal override void ReadStartValue()
        {
            StartValue = getter();
            if (endFromStart != null) EndValue = endFromStart(StartValue);
            HasStartValue = true;
        }

        internal override void Apply(double time)
        {
            double start = EffectiveStartTime(time);
            setter(ValueAt(time, StartValue, EndValue, start, start + Duration, Easing));
        }

        internal override void ApplyStartValue() => setter(StartValue);

        internal override void ApplyEndValue()
        {
            if (!HasStartValue) ReadStartValue();
            setter(EndValue);
        }

        public static TValue ValueAt(double time, TValue startValue, TValue endValue, double startTime, double endTime, Easing easing)
        {
            if (startValue is ColourInfo from && endValue is ColourInfo to)
            {
                SRGBColour corner(SRGBColour a, SRGBColour b) => Interpolation.ValueAt(time, (Color4)a, (Color4)b, startTime, endTime, easing);

                return (TValue)(object)new ColourInfo
                {
                    TopLeft = corner(from.TopLeft, to.TopLeft),
                    TopRight = corner(from.TopRight, to.TopRight),
                    BottomLeft = corner(from.BottomLeft, to.BottomLeft),
                    BottomRight = corner(from.BottomRight, to.BottomRight),
                };
            }

            // A missing start value (null) can still be interpolated by the end value.
            if (startValue == null && endValue is IInterpolable<TValue> interpolable)
                return interpolable.ValueAt(time, startValue, endValue, startTime, endTime, new DefaultEasingFunction(easing));

            return Interpolation.ValueAt(time, startValue, endValue, startTime, endTime, new DefaultEasingFunction(easing));
        }
    }

    /// <summary>
    /// Transforms made through one chain. New transforms start at the chain's cursor: <see cref="Delay"/>
    /// moves the cursor forward, <see cref="Then"/> moves it to the end of everything so far.
    /// </summary>
    public class TransformSequence<T>
        where T : Drawable
    {
        public delegate TransformSequence<T> Generator(T origin);

        private readonly T origin;
        private readonly List<Transform> transforms = new List<Transform>();
        private readonly double startTime;
        private double currentTime;
        private double endTime;

        public TransformSequence(T origin)
        {
            this.origin = origin;
            startTime = currentTime = endTime = origin.TransformStartTime;
        }

        public T Origin => origin;
        public IReadOnlyList<Transform> Transforms => transforms;
        public double StartTime => startTime;
        public double EndTime => endTime;

        internal void Add(Transform transform)
        {
            transforms.Add(transform);
            endTime = Math.Max(endTime, transform.FinalEndTime);
        }

        /// <summary>Adds the transforms made by <paramref name="childGenerator"/>, starting at this chain's cursor.</summary>
        public TransformSequence<T> Append(Generator childGenerator)
        {
            TransformSequence<T> child;

            using (origin.BeginDelayedSequence(currentTime - origin.TransformStartTime, false))
                child = childGenerator(origin);

            if (child != null && child != this)
                foreach (var t in child.transforms) Add(t);

            return this;
        }

        public TransformSequence<T> Delay(double delay)
        {
            currentTime += delay;
            return this;
        }

        public TransformSequence<T> Then(double delay = 0)
        {
            currentTime = Math.Max(currentTime, endTime) + delay;
            return this;
        }

        /// <summary>Repeats the chain so far: one iteration lasts from its start to its cursor or last end, plus <paramref name="pause"/>.</summary>
        public TransformSequence<T> Loop(double pause = 0, int numIters = -1)
        {
            double period = Math.Max(currentTime, transforms.Count == 0 ? startTime : transforms.Max(t => t.EndTime)) - startTime + pause;

            foreach (var t in transforms)
            {
                t.LoopPeriod = period;
                t.LoopCount = numIters;
            }

            endTime = numIters < 0 ? double.PositiveInfinity : startTime + period * numIters;
            currentTime = endTime;
            return this;
        }

        /// <summary>Ends the drawable's lifetime when this chain ends (and, if asked, starts it at its first transform).</summary>
        public TransformSequence<T> Expire(bool calculateLifetimeStart = false)
        {
            origin.LifetimeEnd = endTime;

            if (calculateLifetimeStart)
                origin.LifetimeStart = origin.Transforms.Select(t => t.StartTime).DefaultIfEmpty(startTime).Min();

            return this;
        }
    }
}
