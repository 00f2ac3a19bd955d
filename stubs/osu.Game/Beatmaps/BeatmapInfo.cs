// Stand-in for the osu! game: what the game's library knows of a beatmap set and its difficulties.
using System.Collections.Generic;
using osu.Game.Rulesets;

namespace osu.Game.Beatmaps
{
    public class BeatmapSetInfo
    {
        /// <summary>The set's folder in the library, holding every file of its archive.</summary>
        public string FolderPath { get; set; }

        public List<BeatmapInfo> Beatmaps { get; } = new List<BeatmapInfo>();

        /// <summary>The names of the set's files, relative to <see cref="FolderPath"/>.</summary>
        public List<string> Files { get; } = new List<string>();

        public override string ToString() => Beatmaps.Count > 0 ? Beatmaps[0].Metadata.ToString() : FolderPath;
    }

    public class BeatmapInfo
    {
        public BeatmapSetInfo BeatmapSet { get; set; }

        /// <summary>The .osu file's name within the set.</summary>
        public string Path { get; set; }

        public string DifficultyName { get; set; } = string.Empty;

        public RulesetInfo Ruleset { get; set; }

        public BeatmapMetadata Metadata { get; set; } = new BeatmapMetadata();

        public override string ToString() => $"{Metadata} [{DifficultyName}]";
    }

    public class BeatmapMetadata
    {
        public string Title { get; set; } = string.Empty;
        public string Artist { get; set; } = string.Empty;
        public string Author { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
        public string Tags { get; set; } = string.Empty;
        public string AudioFile { get; set; } = string.Empty;
        public string BackgroundFile { get; set; } = string.Empty;

        public override string ToString() => $"{Artist} - {Title}";
    }
}
