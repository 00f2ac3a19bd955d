// Stand-in for the osu! framework: how a drawable keeps and applies its transforms each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Transforms;

namespace osu.Framework.Graphics
{
    public abstract partial class Drawable
    {
        // Per target member, sorted by start time. The value at time t comes from the transform with the
        // latest (loop-iteration) start at or before t; each transform's start value is what the previous
        // one gives at its start time.
        private Dictionary<string, List<Transform>> transformsByMember;
        private bool hasPendingTransforms;

        private double? absoluteTransformTime;
        private double transformDelay;

        /// <summary>When keeping them, seeking back replays transforms that already finished.</summary>
        public virtual bool RemoveCompletedTransforms => true;

        /// <summary>The time new transforms start at: the clock's time (or the absolute sequence's) plus any delay.</summary>
        public double TransformStartTime => (absoluteTransformTime ?? Clock?.CurrentTime ?? 0) + transformDelay;

        public IEnumerable<Transform> Transforms => transformsByMember?.Values.SelectMany(l => l).OrderBy(t => t.StartTime).ToArray() ?? Enumerable.Empty<Transform>();

        public double LatestTransformEndTime => Transforms.Select(t => t.FinalEndTime).Append(TransformStartTime).Max();

        internal void AddTransform(Transform transform)
        {
            transform.PendingRelative = absoluteTransformTime == null && Clock == null;

            transformsByMember ??= new Dictionary<string, List<Transform>>();
            if (!transformsByMember.TryGetValue(transform.TargetMember, out var list))
                transformsByMember[transform.TargetMember] = list = new List<Transform>();

            int index = list.Count;
            while (index > 0 && list[index - 1].StartTime > transform.StartTime) index--;
            list.Insert(index, transform);

            if (transform.PendingRelative)
            {
                hasPendingTransforms = true;

                // Without a clock, instant changes are shown at once (they are applied again on the first frame).
                if (transform.StartTime <= 0 && transform.Duration <= 0) transform.ApplyEndValue();
            }
            else if (Clock != null && transform.StartTime <= Time.Current)
                updateMember(list, Time.Current, false);
        }

        internal void UpdateTransforms()
        {
            if (transformsByMember == null || transformsByMember.Count == 0) return;

            double time = Time.Current;

            if (hasPendingTransforms && Clock != null)
            {
                foreach (var key in transformsByMember.Keys.ToArray())
                {
                    foreach (var t in transformsByMember[key].Where(t => t.PendingRelative))
                    {
                        t.StartTime += time;
                        t.EndTime += time;
                        t.PendingRelative = false;
                    }

                    transformsByMember[key] = transformsByMember[key].OrderBy(t => t.StartTime).ToList();
                }

                hasPendingTransforms = false;
            }

            foreach (var (member, list) in transformsByMember.ToArray())
            {
                updateMember(list, time, RemoveCompletedTransforms);
                if (list.Count == 0) transformsByMember.Remove(member);
            }
        }

        private static void updateMember(List<Transform> list, double time, bool removeCompleted)
        {
            int active = -1;
            double activeStart = double.NegativeInfinity;

            for (int i = 0; i < list.Count && list[i].StartTime <= time; i++)
            {
                var t = list[i];
                if (t.PendingRelative) continue;

                if (!t.HasStartValue)
                {
                    if (i > 0) list[i - 1].Apply(t.StartTime);
                    t.ReadStartValue();
                }

                double start = t.EffectiveStartTime(time);

                if (start >= activeStart)
                {
                    activeStart = start;
                    active = i;
                }
            }

            if (active < 0)
            {
                // Before every transform (the clock went back): show the value from before the first one.
                if (list.Count > 0 && list[0].HasStartValue) list[0].ApplyStartValue();
                return;
            }

            list[active].Apply(time);

            if (!removeCompleted) return;

            for (int i = active; i >= 0; i--)
            {
                var t = list[i];
                if (t.FinalEndTime <= time || (i < active && !t.IsLooping)) list.RemoveAt(i);
            }
        }

        /// <summary>Removes transforms without changing the current values.</summary>
        public virtual void ClearTransforms(bool propagateChildren = false, string targetMember = null)
        {
            if (targetMember == null) transformsByMember?.Clear();
            else transformsByMember?.Remove(targetMember);

            if (propagateChildren && this is CompositeDrawable composite)
                foreach (var child in composite.InternalChildren) child.ClearTransforms(true, targetMember);
        }

        /// <summary>Jumps every transform to its end value, then removes them.</summary>
        public virtual void FinishTransforms(bool propagateChildren = false, string targetMember = null)
        {
            foreach (var (member, list) in transformsByMember?.ToArray() ?? Array.Empty<KeyValuePair<string, List<Transform>>>())
            {
                if (targetMember != null && member != targetMember) continue;

                foreach (var t in list) t.ApplyEndValue();
                transformsByMember.Remove(member);
            }

            if (propagateChildren && this is CompositeDrawable composite)
                foreach (var child in composite.InternalChildren) child.FinishTransforms(true, targetMember);
        }

        /// <summary>Until disposed, new transforms here (and in the subtree when <paramref name="recursive"/>) start at <paramref name="newTransformStartTime"/>.</summary>
        public IDisposable BeginAbsoluteSequence(double newTransformStartTime, bool recursive = true)
        {
            var targets = sequenceTargets(recursive);
            var saved = targets.Select(d => (d.absoluteTransformTime, d.transformDelay)).ToArray();

            foreach (var d in targets)
            {
                d.absoluteTransformTime = newTransformStartTime;
                d.transformDelay = 0;
            }

            return new InvokeOnDisposal(() =>
            {
                for (int i = 0; i < targets.Length; i++)
                    (targets[i].absoluteTransformTime, targets[i].transformDelay) = saved[i];
            });
        }

        /// <summary>Until disposed, new transforms here (and in the subtree when <paramref name="recursive"/>) start <paramref name="delay"/> later.</summary>
        public IDisposable BeginDelayedSequence(double delay, bool recursive = true)
        {
            var targets = sequenceTargets(recursive);
            foreach (var d in targets) d.transformDelay += delay;

            return new InvokeOnDisposal(() =>
            {
                foreach (var d in targets) d.transformDelay -= delay;
            });
        }

        private Drawable[] sequenceTargets(bool recursive)
        {
            if (!recursive || this is not CompositeDrawable) return new[] { this };

            var result = new List<Drawable>();
            var pending = new Stack<Drawable>();
            pending.Push(this);

            while (pending.Count > 0)
            {
                var d = pending.Pop();
                result.Add(d);
                if (d is CompositeDrawable c)
                    foreach (var child in c.InternalChildren) pending.Push(child);
            }

            return result.ToArray();
        }

        /// <summary>Ends the lifetime when the last transform ends (now, if there are none).</summary>
        public virtual void Expire(bool calculateLifetimeStart = false)
        {
            LifetimeEnd = LatestTransformEndTime;

            if (calculateLifetimeStart)
                LifetimeStart = Transforms.Select(t => t.StartTime).DefaultIfEmpty(LifetimeStart).Min();
        }
    }
}
