// Stand-in for the osu! game: judgement results and the timing windows that give them.
using System;
using System.Linq;

namespace osu.Game.Rulesets.Scoring
{
    public enum HitResult
    {
        None,
        Miss,
        Meh,
        Ok,
        Good,
        Great,
        Perfect,
    }

    /// <summary>A window's half-width in milliseconds at low, mid and high difficulty.</summary>
    public readonly struct DifficultyRange
    {
        public readonly HitResult Result;
        public readonly double Min;
        public readonly double Average;
        public readonly double Max;

        public DifficultyRange(HitResult result, double min, double average, double max)
        {
            Result = result;
            Min = min;
            Average = average;
            Max = max;
        }

        /// <summary>Difficulty 0..5 goes from Min to Average, 5..10 from Average to Max.</summary>
        public double ValueAt(double difficulty)
            => difficulty > 5 ? Average + (Max - Average) * (difficulty - 5) / 5
                : difficulty < 5 ? Average - (Average - Min) * (5 - difficulty) / 5
                : Average;
    }

    public class HitWindows
    {
        private double[] windows;

        protected virtual DifficultyRange[] GetRanges() => Array.Empty<DifficultyRange>();

        public virtual bool IsHitResultAllowed(HitResult result) => result != HitResult.None;

        public void SetDifficulty(double difficulty)
            => windows = Enum.GetValues<HitResult>().Select(r => GetRanges().Where(d => d.Result == r).Select(d => d.ValueAt(difficulty)).DefaultIfEmpty(0).First()).ToArray();

        public double WindowFor(HitResult result)
        {
            if (windows == null) SetDifficulty(5);
            return windows[(int)result];
        }

        /// <summary>The best allowed result whose window holds the offset; none outside every window.</summary>
        public HitResult ResultFor(double timeOffset)
        {
            timeOffset = Math.Abs(timeOffset);

            for (var result = HitResult.Perfect; result >= HitResult.Miss; result--)
            {
                if (IsHitResultAllowed(result) && WindowFor(result) > 0 && timeOffset <= WindowFor(result))
                    return result;
            }

            return HitResult.None;
        }

        /// <summary>Whether a press at this offset (negative: early) can still be judged.</summary>
        public bool CanBeHit(double timeOffset) => timeOffset <= WindowFor(lowestSuccessfulResult());

        private HitResult lowestSuccessfulResult()
        {
            for (var result = HitResult.Meh; result <= HitResult.Perfect; result++)
            {
                if (IsHitResultAllowed(result)) return result;
            }

            return HitResult.None;
        }
    }
}
