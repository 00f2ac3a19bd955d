// Stand-in for the osu! game: a hit object's place on the playfield while no drawable shows it (lifetime and judgement are kept here).
using osu.Game.Rulesets.Judgements;

namespace osu.Game.Rulesets.Objects
{
    /// <summary>
    /// A pooled drawable takes the entry while the time is within its lifetime and gives it back after. Until a
    /// drawable has shown it, the lifetime starts <see cref="DEFAULT_LIFETIME_OFFSET"/> ms before the object.
    /// </summary>
    public class HitObjectLifetimeEntry
    {
        public const double DEFAULT_LIFETIME_OFFSET = 10000;

        public readonly HitObject HitObject;

        public double LifetimeStart { get; set; }

        public double LifetimeEnd { get; set; } = double.MaxValue;

        /// <summary>Made by the first drawable that shows the object; it stays with the entry.</summary>
        public JudgementResult Result { get; internal set; }

        public HitObjectLifetimeEntry(HitObject hitObject)
        {
            HitObject = hitObject;
            LifetimeStart = hitObject.StartTime - DEFAULT_LIFETIME_OFFSET;
        }

        public bool IsAliveAt(double time) => time >= LifetimeStart && time < LifetimeEnd;

        public override string ToString() => $"{HitObject} [{LifetimeStart}, {LifetimeEnd})";
    }
}
