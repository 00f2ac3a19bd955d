// Stand-in for the osu! game: a plain player: plays a beatmap with a ruleset and mods on a gameplay clock driven by the game's frames.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Screens;
using osu.Framework.Timing;
using osu.Game.Beatmaps;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.UI;
using osu.Game.Scoring;

namespace osu.Game.Screens.Play
{
    /// <summary>
    /// Push it onto a screen stack or add it to the game. When it loads it makes the playable beatmap, the
    /// drawable ruleset, a health and a score processor fed by the playfield's results, and a gameplay clock
    /// that starts at <see cref="GameplayStartTime"/> on its first frame and then follows the game's clock.
    /// With an autoplay mod the generated replay plays; otherwise the presses given to <see cref="PressAt{T}"/>
    /// happen at their times and are recorded into <see cref="Score"/>'s replay.
    /// Its children can resolve the <see cref="WorkingBeatmap"/> (also as IBindable), the processors and the player.
    /// </summary>
    public partial class HeadlessPlayer : Screen
    {
        public WorkingBeatmap WorkingBeatmap { get; }
        public Ruleset Ruleset { get; }
        public IReadOnlyList<Mod> Mods { get; }

        public IBeatmap PlayableBeatmap { get; private set; }
        public DrawableRuleset DrawableRuleset { get; private set; }
        public HealthProcessor HealthProcessor { get; private set; }
        public ScoreProcessor ScoreProcessor { get; private set; }

        /// <summary>The play's score: the autoplay's (with its replay) or the recorded one; filled as results come in.</summary>
        public Score Score { get; private set; }

        public IReadOnlyList<JudgementResult> Results => results;

        public event Action<JudgementResult> NewResult;

        /// <summary>Where gameplay time starts; by default 2 s before the first object, and never after 0.</summary>
        public double? GameplayStartTime { get; set; }

        /// <summary>The drawable ruleset's time (frame-stable).</summary>
        public double GameplayTime => DrawableRuleset?.FrameStableClock.CurrentTime ?? 0;

        public double LastObjectTime => PlayableBeatmap?.HitObjects.Count > 0 ? PlayableBeatmap.HitObjects.Max(h => h.StartTime) : 0;

        public bool HasAutoplay => Mods.OfType<ModAutoplay>().Any();

        /// <summary>Every object judged and the last one's time passed.</summary>
        public bool HasCompleted => ScoreProcessor?.HasCompleted.Value == true && GameplayTime >= LastObjectTime;

        private readonly List<JudgementResult> results = new List<JudgementResult>();
        private readonly GameplayClock gameplayClock;
        private readonly Container gameplayContainer;
        private readonly List<Action<RulesetInputManager>> pendingPresses = new List<Action<RulesetInputManager>>();
        private DependencyContainer dependencies;

        public HeadlessPlayer(WorkingBeatmap workingBeatmap, Ruleset ruleset, IReadOnlyList<Mod> mods = null)
        {
            WorkingBeatmap = workingBeatmap;
            Ruleset = ruleset;
            Mods = mods ?? Array.Empty<Mod>();

            // The player itself keeps the game's clock; what plays runs on gameplay time.
            gameplayClock = new GameplayClock(this);
            InternalChild = gameplayContainer = new Container { RelativeSizeAxes = Axes.Both, Clock = new FramedClock(gameplayClock) };
        }

        protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
        {
            dependencies = new DependencyContainer(base.CreateChildDependencies(parent));
            dependencies.Cache(WorkingBeatmap);
            dependencies.CacheAs<IBindable<WorkingBeatmap>>(new Bindable<WorkingBeatmap>(WorkingBeatmap));
            dependencies.CacheAs(typeof(HeadlessPlayer), this);
            return dependencies;
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            PlayableBeatmap = WorkingBeatmap.GetPlayableBeatmap(Ruleset.RulesetInfo, Mods);
            DrawableRuleset = Ruleset.CreateDrawableRulesetWith(PlayableBeatmap, Mods)
                              ?? throw new InvalidOperationException($"The ruleset {Ruleset.RulesetInfo} makes no drawable ruleset.");

            double firstObjectTime = PlayableBeatmap.HitObjects.Count > 0 ? PlayableBeatmap.HitObjects.Min(h => h.StartTime) : 0;
            gameplayClock.StartTime = GameplayStartTime ??= Math.Min(0, firstObjectTime - 2000);

            HealthProcessor = Ruleset.CreateHealthProcessor(firstObjectTime);
            HealthProcessor.ApplyBeatmap(PlayableBeatmap);
            ScoreProcessor = Ruleset.CreateScoreProcessor();
            ScoreProcessor.ApplyBeatmap(PlayableBeatmap);

            dependencies.CacheAs(typeof(HealthProcessor), HealthProcessor);
            dependencies.CacheAs(typeof(ScoreProcessor), ScoreProcessor);

            var autoplay = Mods.OfType<ModAutoplay>().FirstOrDefault();

            if (autoplay != null)
            {
                Score = autoplay.CreateAutoplayScore(PlayableBeatmap, Mods);
                DrawableRuleset.SetReplayScore(Score);
            }
            else
            {
                Score = new Score { ScoreInfo = { BeatmapInfo = PlayableBeatmap.BeatmapInfo, Ruleset = Ruleset.RulesetInfo, Mods = Mods.ToArray() } };
                DrawableRuleset.SetRecordTarget(Score);
            }

            DrawableRuleset.NewResult += onNewResult;

            foreach (var press in pendingPresses) press(DrawableRuleset.KeyBindingInputManager);
            pendingPresses.Clear();

            gameplayContainer.Add(DrawableRuleset);
        }

        private void onNewResult(JudgementResult result)
        {
            HealthProcessor.ApplyResult(result);
            ScoreProcessor.ApplyResult(result);

            ScoreProcessor.PopulateScore(Score.ScoreInfo);
            Score.ScoreInfo.Passed = !HealthProcessor.HasFailed;

            results.Add(result);
            NewResult?.Invoke(result);
        }

        /// <summary>Presses the ruleset's <paramref name="action"/> at gameplay time <paramref name="time"/> for <paramref name="holdFor"/> ms (before or after loading).</summary>
        public void PressAt<T>(double time, T action, double holdFor = 20)
            where T : struct
        {
            Action<RulesetInputManager> press = manager =>
            {
                if (manager is not RulesetInputManager<T> typed)
                    throw new ArgumentException($"The ruleset's actions are not {typeof(T).Name}s.");

                typed.PressAt(time, action, holdFor);
            };

            if (DrawableRuleset != null) press(DrawableRuleset.KeyBindingInputManager);
            else pendingPresses.Add(press);
        }

        /// <summary>The player's time minus the time of the first frame it was read, plus <see cref="StartTime"/>.</summary>
        private class GameplayClock : IClock
        {
            private readonly HeadlessPlayer player;
            private double? offset;

            public double StartTime;

            public GameplayClock(HeadlessPlayer player)
            {
                this.player = player;
            }

            public double CurrentTime
            {
                get
                {
                    if (player.Clock is not IClock parent) return StartTime;

                    offset ??= parent.CurrentTime - StartTime;
                    return parent.CurrentTime - offset.Value;
                }
            }

            public double Rate => 1;

            public bool IsRunning => true;
        }
    }
}
