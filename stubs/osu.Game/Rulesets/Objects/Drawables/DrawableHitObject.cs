// Stand-in for the osu! game: the drawable of a hit object: apply and free for pooling, judgement, and state transforms.
using System;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Scoring;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Objects.Drawables
{
    public enum ArmedState
    {
        Idle,
        Hit,
        Miss,
    }

    /// <summary>
    /// Shows one hit object at a time: <see cref="Apply(HitObjectLifetimeEntry)"/> takes it, <see cref="Free"/>
    /// lets it go so the drawable can be pooled. Its lifetime is the entry's: it starts
    /// <see cref="InitialLifetimeOffset"/> before the object and ends when the drawable expires (by default
    /// once its hit-state transforms end after the judgement).
    /// Each state change clears the transforms and builds them again: <see cref="UpdateInitialTransforms"/>
    /// from the lifetime start, <see cref="UpdateStartTimeStateTransforms"/> from the object's time and
    /// <see cref="UpdateHitStateTransforms"/> from the judgement's time.
    /// Each frame while unjudged, <see cref="CheckForResult"/> is asked with userTriggered false.
    /// </summary>
    public abstract partial class DrawableHitObject : CompositeDrawable
    {
        public HitObject HitObject { get; private set; }

        public HitObjectLifetimeEntry Entry { get; private set; }

        public JudgementResult Result => Entry?.Result;

        public readonly Bindable<Color4> AccentColour = new Bindable<Color4>(Color4.Gray);

        public readonly Bindable<ArmedState> State = new Bindable<ArmedState>();

        /// <summary>Raised when the object is judged.</summary>
        public event Action<DrawableHitObject, JudgementResult> OnNewResult;

        /// <summary>True without a hit object, so an empty drawable never waits for judgement.</summary>
        public bool Judged => Result?.HasResult ?? true;

        public bool AllJudged => Judged;

        public bool IsHit => Result?.IsHit ?? false;

        /// <summary>Set by the pool that made this drawable; gives it back.</summary>
        internal Action ReturnToPool;

        /// <summary>How long before its time the object is shown.</summary>
        protected virtual double InitialLifetimeOffset => 10000;

        private readonly HitObject initialHitObject;
        private bool statePending;

        /// <summary>The object given to the constructor, applied when the drawable loads.</summary>
        internal HitObject InitialHitObject => initialHitObject;

        protected DrawableHitObject(HitObject initialHitObject = null)
        {
            this.initialHitObject = initialHitObject;
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            if (initialHitObject != null && HitObject == null) Apply(initialHitObject);
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            if (statePending) updateState(State.Value, true);
        }

        /// <summary>An unjudged object keeps updating while invisible, so it is still judged.</summary>
        public override bool IsPresent => base.IsPresent || (HitObject != null && !Judged);

        /// <summary>Pooled drawables are taken away by their container, which can bring them back for a rewind.</summary>
        public override bool RemoveWhenNotAlive => false;

        public override double LifetimeStart
        {
            get => Entry?.LifetimeStart ?? base.LifetimeStart;
            set
            {
                if (Entry != null) Entry.LifetimeStart = value;
                else base.LifetimeStart = value;
            }
        }

        public override double LifetimeEnd
        {
            get => Entry?.LifetimeEnd ?? base.LifetimeEnd;
            set
            {
                if (Entry != null) Entry.LifetimeEnd = value;
                else base.LifetimeEnd = value;
            }
        }

        public void Apply(HitObject hitObject) => Apply(new HitObjectLifetimeEntry(hitObject));

        /// <summary>Shows the entry's object (freeing the current one first).</summary>
        public void Apply(HitObjectLifetimeEntry entry)
        {
            if (Entry != null) Free();

            Entry = entry;
            HitObject = entry.HitObject;
            entry.Result ??= CreateResult(HitObject.Judgement);

            LifetimeStart = HitObject.StartTime - InitialLifetimeOffset;

            OnApply();

            var state = !Judged ? ArmedState.Idle : Result.IsHit ? ArmedState.Hit : ArmedState.Miss;

            if (LoadState >= LoadState.Ready) updateState(state, true);
            else
            {
                State.Value = state;
                statePending = true;
            }
        }

        /// <summary>Lets the object go; the drawable can then show another.</summary>
        public void Free()
        {
            if (Entry == null) return;

            OnFree();
            ClearTransforms(true);

            Entry = null;
            HitObject = null;
            statePending = false;
            State.Value = ArmedState.Idle;
        }

        protected virtual void OnApply()
        {
        }

        protected virtual void OnFree()
        {
        }

        protected virtual JudgementResult CreateResult(Judgement judgement) => new JudgementResult(HitObject, judgement);

        protected override void Update()
        {
            base.Update();

            if (HitObject != null && !Judged) UpdateResult(false);
        }

        /// <summary>Asks <see cref="CheckForResult"/> unless already judged; returns whether the object is judged now.</summary>
        protected bool UpdateResult(bool userTriggered)
        {
            if (Judged) return false;

            CheckForResult(userTriggered, Time.Current - HitObject.StartTime);
            return Judged;
        }

        /// <param name="timeOffset">The time past the object's (negative: before it).</param>
        protected virtual void CheckForResult(bool userTriggered, double timeOffset)
        {
        }

        /// <summary>Sets the result through <paramref name="application"/> (which must give it a type) at the current time.</summary>
        protected void ApplyResult(Action<JudgementResult> application)
        {
            if (Result == null) throw new InvalidOperationException($"{GetType().Name} has no hit object to judge.");
            if (Judged) throw new InvalidOperationException($"{GetType().Name} was already judged ({Result.Type}).");

            application(Result);

            if (!Result.HasResult)
                throw new InvalidOperationException($"{GetType().Name} applied a result without a type.");

            if (Result.Type > Result.Judgement.MaxResult)
                throw new InvalidOperationException($"{GetType().Name} applied {Result.Type}, better than its judgement's best ({Result.Judgement.MaxResult}).");

            Result.TimeOffset = Time.Current - HitObject.StartTime;

            updateState(Result.IsHit ? ArmedState.Hit : ArmedState.Miss, true);
            OnNewResult?.Invoke(this, Result);
        }

        private void updateState(ArmedState newState, bool force = false)
        {
            if (HitObject == null || (State.Value == newState && !force)) return;

            statePending = false;
            ClearTransforms(true);
            LifetimeEnd = double.MaxValue;

            double initialStart = HitObject.StartTime - InitialLifetimeOffset;
            LifetimeStart = initialStart;

            using (BeginAbsoluteSequence(initialStart))
                UpdateInitialTransforms();

            using (BeginAbsoluteSequence(HitObject.StartTime))
                UpdateStartTimeStateTransforms();

            if (newState != ArmedState.Idle)
            {
                using (BeginAbsoluteSequence(Result.TimeAbsolute))
                    UpdateHitStateTransforms(newState);

                // Judged and not expired by the transforms: gone once they end.
                if (LifetimeEnd == double.MaxValue) Expire();
            }

            State.Value = newState;
        }

        protected virtual void UpdateInitialTransforms()
        {
        }

        protected virtual void UpdateStartTimeStateTransforms()
        {
        }

        protected virtual void UpdateHitStateTransforms(ArmedState state)
        {
        }

        public override string ToString() => $"{GetType().Name} ({HitObject?.StartTime.ToString() ?? "empty"})";
    }

    public abstract partial class DrawableHitObject<TObject> : DrawableHitObject
        where TObject : HitObject
    {
        public new TObject HitObject => (TObject)base.HitObject;

        protected DrawableHitObject(TObject initialHitObject = null)
            : base(initialHitObject)
        {
        }
    }
}
