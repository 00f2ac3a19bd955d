using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Scoring;

namespace osu.Game.Rulesets.Yoso.Judgements
{
    public class YosoJudgement : Judgement
    {
        /// <summary>
        /// The best result YosoHitWindows allows.
        /// </summary>
        public override HitResult MaxResult => HitResult.Perfect;
    }
}
