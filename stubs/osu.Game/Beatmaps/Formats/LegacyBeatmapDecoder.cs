// Stand-in for the osu! game: reads a .osu file (general, metadata, difficulty, background, timing points, hit objects).
using System;
using System.Globalization;
using System.IO;
using osu.Game.Beatmaps.ControlPoints;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Objects.Legacy;
using osuTK;

namespace osu.Game.Beatmaps.Formats
{
    /// <summary>
    /// Hit objects become <see cref="ConvertHitObject"/>s with position and start time (sliders and spinners too,
    /// without their shape); uninherited timing points become <see cref="TimingControlPoint"/>s. The "Mode" of
    /// [General] is kept as the beatmap's ruleset online id.
    /// </summary>
    public class LegacyBeatmapDecoder
    {
        private static readonly CultureInfo invariant = CultureInfo.InvariantCulture;

        public int FormatVersion { get; private set; }

        public static Beatmap DecodeFile(string path)
        {
            using var stream = File.OpenRead(path);
            return new LegacyBeatmapDecoder().Decode(stream);
        }

        public Beatmap Decode(Stream stream)
        {
            using var reader = new StreamReader(stream);
            return Decode(reader);
        }

        public Beatmap Decode(TextReader reader)
        {
            var beatmap = new Beatmap();
            beatmap.BeatmapInfo.Ruleset = new RulesetInfo { OnlineID = 0 };
            string section = null;
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal)) continue;

                if (line.StartsWith("osu file format v", StringComparison.Ordinal))
                {
                    FormatVersion = int.TryParse(line["osu file format v".Length..], out int v) ? v : 0;
                    continue;
                }

                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line[1..^1];
                    continue;
                }

                try
                {
                    switch (section)
                    {
                        case "General":
                        case "Metadata":
                        case "Difficulty":
                            int colon = line.IndexOf(':');
                            if (colon > 0) handleValue(beatmap, line[..colon].Trim(), line[(colon + 1)..].Trim());
                            break;

                        case "Events":
                            handleEvent(beatmap, line.Split(','));
                            break;

                        case "TimingPoints":
                            handleTimingPoint(beatmap, line.Split(','));
                            break;

                        case "HitObjects":
                            handleHitObject(beatmap, line.Split(','));
                            break;
                    }
                }
                catch (FormatException e)
                {
                    throw new FormatException($"Bad line in [{section}]: \"{line}\" ({e.Message})", e);
                }
            }

            // A file without an ApproachRate line keeps the default here. The game's decoder sets
            // ApproachRate to OverallDifficulty in that case.
            return beatmap;
        }

        private static void handleValue(Beatmap beatmap, string key, string value)
        {
            var info = beatmap.BeatmapInfo;
            var difficulty = beatmap.Difficulty;

            switch (key)
            {
                case "AudioFilename": info.Metadata.AudioFile = value; break;
                case "Mode": info.Ruleset.OnlineID = int.Parse(value, invariant); break;
                case "Title": info.Metadata.Title = value; break;
                case "Artist": info.Metadata.Artist = value; break;
                case "Creator": info.Metadata.Author = value; break;
                case "Source": info.Metadata.Source = value; break;
                case "Tags": info.Metadata.Tags = value; break;
                case "Version": info.DifficultyName = value; break;
                case "HPDrainRate": difficulty.DrainRate = parseFloat(value); break;
                case "CircleSize": difficulty.CircleSize = parseFloat(value); break;
                case "OverallDifficulty": difficulty.OverallDifficulty = parseFloat(value); break;
                case "ApproachRate": difficulty.ApproachRate = parseFloat(value); break;
                case "SliderMultiplier": difficulty.SliderMultiplier = parseDouble(value); break;
                case "SliderTickRate": difficulty.SliderTickRate = parseDouble(value); break;
            }
        }

        /// <summary>Only the background ("0,0,file,x,y") is kept.</summary>
        private static void handleEvent(Beatmap beatmap, string[] parts)
        {
            if (parts.Length >= 3 && parts[0].Trim() == "0")
                beatmap.BeatmapInfo.Metadata.BackgroundFile = parts[2].Trim().Trim('"');
        }

        private static void handleTimingPoint(Beatmap beatmap, string[] parts)
        {
            // Times are taken as written here. The game's decoder adds 24 ms to timing-point and
            // hit-object times in files older than format version 5.
            double time = parseDouble(parts[0]);
            double beatLength = parseDouble(parts[1]);
            bool uninherited = parts.Length < 7 || parts[6].Trim() == "1";

            // Inherited lines are dropped here. The game's decoder turns every timing line into
            // difficulty, effect and sample control points as well, which carry slider velocity
            // and hitsound changes.
            if (!uninherited || beatLength <= 0 || double.IsNaN(beatLength)) return;

            beatmap.ControlPointInfo.Add(new TimingControlPoint
            {
                Time = time,
                BeatLength = beatLength,
                TimeSignature = parts.Length > 2 && int.TryParse(parts[2], NumberStyles.Integer, invariant, out int meter) && meter > 0 ? meter : 4,
            });
        }

        private static void handleHitObject(Beatmap beatmap, string[] parts)
        {
            int type = parts.Length > 3 ? int.Parse(parts[3], invariant) : 1;

            // Coordinates keep their fractions here. The game's hit object parser truncates them
            // to whole numbers.
            beatmap.HitObjects.Add(new ConvertHitObject
            {
                Position = new Vector2(parseFloat(parts[0]), parseFloat(parts[1])),
                StartTime = parseDouble(parts[2]),
                LegacyType = type,
                NewCombo = (type & 4) != 0,
            });
        }

        private static float parseFloat(string s) => float.Parse(s.Trim(), NumberStyles.Float, invariant);

        private static double parseDouble(string s) => double.Parse(s.Trim(), NumberStyles.Float, invariant);
    }
}

namespace osu.Game.Rulesets.Objects.Legacy
{
    /// <summary>A hit object as a .osu file gives it, before a ruleset's converter turns it into its own.</summary>
    public class ConvertHitObject : HitObject, Types.IHasPosition
    {
        public Vector2 Position { get; set; }

        public float X => Position.X;

        public float Y => Position.Y;

        /// <summary>The type bits of the .osu line (1 circle, 2 slider, 4 new combo, 8 spinner, 128 hold).</summary>
        public int LegacyType { get; set; }

        public bool NewCombo { get; set; }

        public override string ToString() => $"{StartTime}: ({X}, {Y})";
    }
}
