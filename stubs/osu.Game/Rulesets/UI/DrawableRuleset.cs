// Stand-in for the osu! game: the drawable side of a ruleset for one beatmap: playfield, input, replays and a frame-stable gameplay clock.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Timing;
using osu.Game.Beatmaps;
using osu.Game.Input.Handlers;
using osu.Game.Replays;
using osu.Game.Rulesets.Configuration;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Objects.Drawables;
using osu.Game.Scoring;

namespace osu.Game.Rulesets.UI
{
    /// <summary>
    /// Its children run on <see cref="FrameStableClock"/>, which follows the parent's clock but stops at each
    /// time where replayed or scheduled input happens, so input is handled at its exact time.
    /// Tree: <see cref="KeyBindingInputManager"/> › playfield adjustment container › <see cref="Playfield"/>; then <see cref="Overlays"/>.
    /// </summary>
    public abstract partial class DrawableRuleset : CompositeDrawable
    {
        public Ruleset Ruleset { get; }

        public IReadOnlyList<Mod> Mods { get; }

        /// <summary>The ruleset's config, available from this drawable's load on.</summary>
        public IRulesetConfigManager Config { get; protected set; }

        public abstract Playfield Playfield { get; }

        public abstract IEnumerable<HitObject> Objects { get; }

        public FrameStableClock FrameStableClock { get; }

        /// <summary>Above the playfield, outside the input manager.</summary>
        public Container Overlays { get; } = new Container { RelativeSizeAxes = Axes.Both };

        public event Action<JudgementResult> NewResult;

        public Score ReplayScore { get; private set; }

        public readonly BindableBool HasReplayLoaded = new BindableBool();

        private RulesetInputManager inputManager;

        public RulesetInputManager KeyBindingInputManager => inputManager ??= CreateInputManager();

        private Score recordTarget;

        protected DrawableRuleset(Ruleset ruleset, IReadOnlyList<Mod> mods)
        {
            Ruleset = ruleset;
            Mods = mods ?? Array.Empty<Mod>();
            RelativeSizeAxes = Axes.Both;
            Clock = FrameStableClock = new FrameStableClock(() => Parent?.Clock, stabilise);
        }

        protected abstract RulesetInputManager CreateInputManager();

        protected virtual PlayfieldAdjustmentContainer CreatePlayfieldAdjustmentContainer() => new PlayfieldAdjustmentContainer();

        protected virtual ReplayInputHandler CreateReplayInputHandler(Replay replay) => null;

        protected virtual ReplayRecorder CreateReplayRecorder(Score score) => null;

        protected void RaiseNewResult(JudgementResult result) => NewResult?.Invoke(result);

        /// <summary>Plays the score's replay (null: back to live input).</summary>
        public void SetReplayScore(Score score)
        {
            ReplayScore = score;
            HasReplayLoaded.Value = score != null;
            KeyBindingInputManager.ReplayInputHandler = score != null ? CreateReplayInputHandler(score.Replay) : null;
        }

        /// <summary>Records the actions pressed from now on into the score's replay.</summary>
        public void SetRecordTarget(Score score)
        {
            if (recordTarget != null) throw new InvalidOperationException("A record target is already set.");

            recordTarget = score;
            var recorder = CreateReplayRecorder(score);
            if (recorder != null) KeyBindingInputManager.Recorder = recorder;
        }

        private double stabilise(double? from, double to)
        {
            if (from is double previous && to > previous && KeyBindingInputManager.NextScheduledInputTime(previous, to) is double scheduled)
                to = scheduled;

            return KeyBindingInputManager.ReplayInputHandler?.SetFrameFromTime(to) ?? to;
        }
    }

    public abstract partial class DrawableRuleset<TObject> : DrawableRuleset
        where TObject : HitObject
    {
        public readonly Beatmap<TObject> Beatmap;

        public override IEnumerable<HitObject> Objects => Beatmap.HitObjects;

        private Playfield playfield;
        private DrawableRulesetDependencies dependencies;

        public override Playfield Playfield => playfield ??= CreatePlayfield();

        /// <param name="beatmap">A converted beatmap of this ruleset's objects.</param>
        protected DrawableRuleset(Ruleset ruleset, IBeatmap beatmap, IReadOnlyList<Mod> mods = null)
            : base(ruleset, mods)
        {
            Beatmap = beatmap as Beatmap<TObject>
                      ?? throw new ArgumentException($"{nameof(DrawableRuleset<TObject>)} needs a beatmap of {typeof(TObject).Name}s, not a {beatmap?.GetType().Name ?? "null"}.", nameof(beatmap));
        }

        protected abstract Playfield CreatePlayfield();

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            dependencies = new DrawableRulesetDependencies(Ruleset, base.CreateChildDependencies(parent));
            Config = dependencies.RulesetConfigManager;
            dependencies.CacheAs(typeof(DrawableRuleset), this);
            return dependencies;
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            dependencies?.Dispose();
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            var adjustment = CreatePlayfieldAdjustmentContainer();
            adjustment.Add(Playfield);

            KeyBindingInputManager.RelativeSizeAxes = Axes.Both;
            KeyBindingInputManager.Add(adjustment);

            AddInternal(KeyBindingInputManager);
            AddInternal(Overlays);

            Playfield.NewResult += (_, result) => RaiseNewResult(result);

            foreach (var h in Beatmap.HitObjects)
                AddHitObject(h);

            foreach (var mod in Mods.OfType<IApplicableToDrawableRuleset<TObject>>())
                mod.ApplyToDrawableRuleset(this);
        }

        /// <summary>Adds the drawable from <see cref="CreateDrawableRepresentation"/> if there is one, else the object for a pooled drawable.</summary>
        public void AddHitObject(TObject hitObject)
        {
            var drawable = CreateDrawableRepresentation(hitObject);

            if (drawable != null) Playfield.Add(drawable);
            else Playfield.Add(hitObject);
        }

        /// <summary>Null (the default): the object is shown by a pooled drawable.</summary>
        public virtual DrawableHitObject<TObject> CreateDrawableRepresentation(TObject h) => null;

        public void RegisterPool<THitObject, TDrawable>(int initialSize, int? maximumSize = null)
            where THitObject : HitObject
            where TDrawable : DrawableHitObject, new()
            => Playfield.RegisterPool<THitObject, TDrawable>(initialSize, maximumSize);
    }

    /// <summary>The gameplay clock of a drawable ruleset; see <see cref="DrawableRuleset"/>.</summary>
    public class FrameStableClock : IFrameBasedClock
    {
        private readonly Func<IClock> source;
        private readonly Func<double?, double, double> stabilise;
        private bool started;

        /// <param name="stabilise">From the last time (null on the first frame) and the source's time, the time to go to.</param>
        public FrameStableClock(Func<IClock> source, Func<double?, double, double> stabilise)
        {
            this.source = source;
            this.stabilise = stabilise;
        }

        public double CurrentTime { get; private set; }
        public double LastFrameTime { get; private set; }
        public double ElapsedFrameTime => CurrentTime - LastFrameTime;
        public double FramesPerSecond => ElapsedFrameTime > 0 ? 1000 / ElapsedFrameTime : 0;
        public double Rate => source()?.Rate ?? 1;
        public bool IsRunning => source()?.IsRunning ?? false;
        public FrameTimeInfo TimeInfo => new FrameTimeInfo { Current = CurrentTime, Elapsed = ElapsedFrameTime };

        public void ProcessFrame()
        {
            var clock = source();
            if (clock == null) return;

            double time = stabilise(started ? CurrentTime : null, clock.CurrentTime);

            LastFrameTime = started ? CurrentTime : time;
            CurrentTime = time;
            started = true;
        }
    }
}
