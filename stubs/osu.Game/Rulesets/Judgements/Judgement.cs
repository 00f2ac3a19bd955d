// Stand-in for the osu! game: what a hit object can be judged, and the result it got.
using osu.Game.Rulesets.Objects;
using osu.Game.Rulesets.Scoring;

namespace osu.Game.Rulesets.Judgements
{
    public class Judgement
    {
        public virtual HitResult MaxResult => HitResult.Perfect;

        public HitResult MinResult => HitResult.Miss;
    }

    public class JudgementResult
    {
        public readonly HitObject HitObject;
        public readonly Judgement Judgement;

        public JudgementResult(HitObject hitObject, Judgement judgement)
        {
            HitObject = hitObject;
            Judgement = judgement;
        }

        public HitResult Type;
        public double TimeOffset;
        public double HealthAtJudgement;

        public double TimeAbsolute => HitObject.StartTime + TimeOffset;
        public bool HasResult => Type > HitResult.None;
        public bool IsHit => Type > HitResult.Miss;
    }
}
