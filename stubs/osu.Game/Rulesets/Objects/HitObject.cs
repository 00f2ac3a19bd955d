// Stand-in for the osu! game: a timed object of a beatmap, with its hit windows and judgement.
using System.Threading;
using osu.Game.Beatmaps;
using osu.Game.Beatmaps.ControlPoints;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Scoring;
using osuTK;

namespace osu.Game.Rulesets.Objects
{
    public class HitObject
    {
        public virtual double StartTime { get; set; }

        private HitWindows hitWindows;

        public HitWindows HitWindows
        {
            get => hitWindows ??= CreateHitWindows();
            set => hitWindows = value;
        }

        private Judgement judgement;

        public Judgement Judgement => judgement ??= CreateJudgement();

        protected virtual HitWindows CreateHitWindows() => new HitWindows();

        public virtual Judgement CreateJudgement() => new Judgement();

        /// <summary>Run on each object of a playable beatmap; by default sets the hit windows from the overall difficulty.</summary>
        public void ApplyDefaults(ControlPointInfo controlPointInfo, BeatmapDifficulty difficulty, CancellationToken cancellationToken = default)
            => ApplyDefaultsToSelf(controlPointInfo, difficulty);

        protected virtual void ApplyDefaultsToSelf(ControlPointInfo controlPointInfo, BeatmapDifficulty difficulty)
            => HitWindows?.SetDifficulty(difficulty.OverallDifficulty);
    }
}

namespace osu.Game.Rulesets.Objects.Types
{
    public interface IHasXPosition
    {
        float X { get; }
    }

    public interface IHasYPosition
    {
        float Y { get; }
    }

    public interface IHasPosition : IHasXPosition, IHasYPosition
    {
        Vector2 Position { get; }
    }

    public interface IHasComboInformation
    {
        int IndexInCurrentCombo { get; set; }
        int ComboIndex { get; set; }
        bool NewCombo { get; }
        bool LastInCombo { get; set; }
        int ComboOffset { get; }
    }
}
