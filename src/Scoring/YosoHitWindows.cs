/*
 * Sets Yoso's timing windows: only Miss, Good and Perfect can be scored, each from its own window.
 */
using osu.Game.Rulesets.Scoring;

namespace osu.Game.Rulesets.Yoso.Scoring
{
    public class YosoHitWindows : HitWindows
    {
        public override bool IsHitResultAllowed(HitResult result)
        {
            switch (result)
            {
                case HitResult.Miss:
                case HitResult.Good:
                case HitResult.Perfect:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Each range gives the window at low, mid and high overall difficulty, so Perfect narrows
        /// from 80 to 55 to 30 ms.
        /// </summary>
        private static readonly DifficultyRange[] yoso_ranges =
        {
            new DifficultyRange(HitResult.Perfect, 80, 55, 30),
            new DifficultyRange(HitResult.Good, 150, 115, 75),
            new DifficultyRange(HitResult.Miss, 160, 130, 100)
        };

        protected override DifficultyRange[] GetRanges() => yoso_ranges;
    }
}
