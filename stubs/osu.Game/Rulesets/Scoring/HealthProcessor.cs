// Stand-in for the osu! game: what follows the judgements of a play: health, and score with accuracy and combo.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Bindables;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Judgements;
using osu.Game.Scoring;

namespace osu.Game.Rulesets.Scoring
{
    public abstract class JudgementProcessor
    {
        /// <summary>How many judgements the beatmap gives (one per hit object).</summary>
        public int MaxHits { get; private set; }

        public int JudgedHits { get; private set; }

        /// <summary>True once every hit object was judged.</summary>
        public readonly BindableBool HasCompleted = new BindableBool();

        public event Action<JudgementResult> NewJudgement;

        public virtual void ApplyBeatmap(IBeatmap beatmap)
        {
            // This stub counts only the beatmap's top-level hit objects, while the game counts
            // every judgement, nested objects included, by simulating an autoplay run of the
            // beatmap.
            MaxHits = beatmap.HitObjects.Count;
            JudgedHits = 0;
            HasCompleted.Value = MaxHits == 0;
        }

        public void ApplyResult(JudgementResult result)
        {
            JudgedHits++;
            ApplyResultInternal(result);
            NewJudgement?.Invoke(result);
            HasCompleted.Value = JudgedHits >= MaxHits;
        }

        protected abstract void ApplyResultInternal(JudgementResult result);
    }

    /// <summary>Health starts full (1) and moves by <see cref="GetHealthIncreaseFor"/> with each result; at 0 the play has failed.</summary>
    public class HealthProcessor : JudgementProcessor
    {
        public readonly BindableDouble Health = new BindableDouble(1) { MinValue = 0, MaxValue = 1 };

        public bool HasFailed { get; private set; }

        public event Action Failed;

        public override void ApplyBeatmap(IBeatmap beatmap)
        {
            base.ApplyBeatmap(beatmap);
            Health.Value = 1;
            HasFailed = false;
        }

        protected override void ApplyResultInternal(JudgementResult result)
        {
            result.HealthAtJudgement = Health.Value;
            Health.Value += GetHealthIncreaseFor(result);

            if (!HasFailed && Health.Value <= 0)
            {
                HasFailed = true;
                Failed?.Invoke();
            }
        }

        /// <summary>
        /// This stub uses a fixed amount for each result, while the game takes the increase from
        /// the result's judgement, so it differs by ruleset and by object.
        /// </summary>
        protected virtual double GetHealthIncreaseFor(JudgementResult result)
        {
            switch (result.Type)
            {
                case HitResult.Miss: return -0.1;
                case HitResult.Meh: return 0.005;
                case HitResult.Ok: return 0.01;
                case HitResult.Good: return 0.02;
                case HitResult.Great:
                case HitResult.Perfect: return 0.03;
                default: return 0;
            }
        }
    }

    /// <summary>Accuracy is the results' base scores over the best ones their judgements allow; a miss breaks the combo.</summary>
    public class ScoreProcessor : JudgementProcessor
    {
        public readonly BindableDouble Accuracy = new BindableDouble(1) { MinValue = 0, MaxValue = 1 };
        public readonly BindableInt Combo = new BindableInt();
        public readonly BindableInt HighestCombo = new BindableInt();

        private readonly Dictionary<HitResult, int> statistics = new Dictionary<HitResult, int>();
        private double baseScore;
        private double maxBaseScore;

        public IReadOnlyDictionary<HitResult, int> Statistics => statistics;

        public override void ApplyBeatmap(IBeatmap beatmap)
        {
            base.ApplyBeatmap(beatmap);
            statistics.Clear();
            baseScore = maxBaseScore = 0;
            Accuracy.Value = 1;
            Combo.Value = HighestCombo.Value = 0;
        }

        protected override void ApplyResultInternal(JudgementResult result)
        {
            statistics[result.Type] = statistics.GetValueOrDefault(result.Type) + 1;

            Combo.Value = result.IsHit ? Combo.Value + 1 : 0;
            HighestCombo.Value = Math.Max(HighestCombo.Value, Combo.Value);

            baseScore += GetBaseScoreFor(result.Type);
            maxBaseScore += GetBaseScoreFor(result.Judgement.MaxResult);
            Accuracy.Value = maxBaseScore > 0 ? baseScore / maxBaseScore : 1;
        }

        protected virtual double GetBaseScoreFor(HitResult result)
        {
            switch (result)
            {
                case HitResult.Meh: return 50;
                case HitResult.Ok: return 100;
                case HitResult.Good: return 200;
                case HitResult.Great:
                case HitResult.Perfect: return 300;
                default: return 0;
            }
        }

        public void PopulateScore(ScoreInfo score)
        {
            score.Accuracy = Accuracy.Value;
            score.MaxCombo = HighestCombo.Value;
            score.Statistics = statistics.ToDictionary(p => p.Key, p => p.Value);
        }
    }
}
