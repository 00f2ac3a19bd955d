// Stand-in for the osu! game: a play's score and its replay.
using System;
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Replays;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.Scoring;

namespace osu.Game.Scoring
{
    public class Score
    {
        public ScoreInfo ScoreInfo = new ScoreInfo();

        public Replay Replay = new Replay();
    }

    public class ScoreInfo
    {
        public string User { get; set; } = "Guest";
        public BeatmapInfo BeatmapInfo { get; set; }
        public RulesetInfo Ruleset { get; set; }
        public Mod[] Mods { get; set; } = Array.Empty<Mod>();

        /// <summary>0..1.</summary>
        public double Accuracy { get; set; } = 1;

        public int MaxCombo { get; set; }
        public bool Passed { get; set; }
        public Dictionary<HitResult, int> Statistics { get; set; } = new Dictionary<HitResult, int>();
        public DateTimeOffset Date { get; set; } = DateTimeOffset.Now;

        public override string ToString() => $"{User}: {Accuracy:P2} ({MaxCombo}x)";
    }
}
