/*
 * Scales each health change by a multiplier: misses by the multiplier itself, every other result
 * by its inverse.
 */
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Scoring;

namespace osu.Game.Rulesets.Yoso.Scoring;

public partial class YosoHealthProcessor : HealthProcessor
{
    public double Multiplier { get; set; } = 1.0;
    
    /// <summary>
    /// With Multiplier 2, a miss costs double health and any other result gives half.
    /// </summary>
    protected override double GetHealthIncreaseFor(JudgementResult result)
        => base.GetHealthIncreaseFor(result) * (result.Type == HitResult.Miss ? Multiplier : (1.0 / Multiplier));
}
