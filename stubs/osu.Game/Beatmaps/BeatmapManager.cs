// Stand-in for the osu! game: the beatmap library in the data folder (import of .osz archives, list, delete, file access).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using osu.Game.Rulesets;
using osu.Game.Utils;

namespace osu.Game.Beatmaps
{
    /// <summary>
    /// Each imported set is a folder of the library holding the archive's files; <c>index.json</c> beside them lists
    /// the sets with what was read from their .osu files, so a later run sees what an earlier one imported.
    /// Safe to use from several threads.
    /// </summary>
    public partial class BeatmapManager
    {
        public const string INDEX_FILE = "index.json";

        /// <summary>The library folder.</summary>
        public string LibraryPath { get; }

        private readonly RulesetStore rulesets;
        private readonly List<BeatmapSetInfo> sets = new List<BeatmapSetInfo>();
        private readonly Dictionary<BeatmapSetInfo, string> hashes = new Dictionary<BeatmapSetInfo, string>();

        public BeatmapManager(string libraryPath, RulesetStore rulesets)
        {
            LibraryPath = Path.GetFullPath(libraryPath);
            this.rulesets = rulesets;
            Directory.CreateDirectory(LibraryPath);
            loadIndex();
        }

        /// <summary>
        /// Imports each archive; one whose content was imported before gives the existing set. An archive that cannot be
        /// read, or holds no .osu file, is skipped with a message on the error output.
        /// </summary>
        /// <returns>The sets, in the order of the paths that were imported.</returns>
        public List<BeatmapSetInfo> Import(params string[] paths)
        {
            // Imports synchronously here and returns the sets. The game's BeatmapManager.Import
            // starts the work and returns a Task instead.
            var imported = new List<BeatmapSetInfo>();

            lock (sets)
            {
                foreach (string path in paths)
                {
                    try
                    {
                        imported.Add(importArchive(Path.GetFullPath(path)));
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"Beatmap import of {path} failed: {e.Message}");
                    }
                }

                saveIndex();
            }

            return imported;
        }

        public List<BeatmapSetInfo> GetAllUsableBeatmapSets()
        {
            lock (sets) return sets.ToList();
        }

        /// <summary>Removes the sets from the library, their folders included.</summary>
        public void Delete(IEnumerable<BeatmapSetInfo> items)
        {
            lock (sets)
            {
                // The sets and their folders are removed at once here. The game's Delete only
                // marks sets as pending deletion, so they can still be restored until a later
                // cleanup.
                foreach (var set in items.ToList())
                {
                    if (!sets.Remove(set)) continue;

                    hashes.Remove(set);
                    if (Directory.Exists(set.FolderPath)) Directory.Delete(set.FolderPath, true);
                }

                saveIndex();
            }
        }

        /// <summary>The folder holding the files of the beatmap's set.</summary>
        public string GetBeatmapSetFolder(BeatmapInfo beatmap) => beatmap.BeatmapSet.FolderPath;

        /// <summary>Opens one of the set's files (name relative to the set's folder, '/' or '\' separated); null if it is not there.</summary>
        public Stream GetFileStream(BeatmapSetInfo set, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;

            string path = Path.GetFullPath(Path.Combine(set.FolderPath, name.Replace('\\', '/')));
            if (!path.StartsWith(set.FolderPath + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(path))
                return null;

            return File.OpenRead(path);
        }

        private BeatmapSetInfo importArchive(string archivePath)
        {
            string hash;
            using (var file = File.OpenRead(archivePath))
                hash = Convert.ToHexString(SHA256.HashData(file)).ToLowerInvariant();

            // A duplicate is found here by the hash of the whole archive's bytes. The game hashes
            // the contents of the set's .osu files instead, so repacked archives with the same
            // beatmaps also count as duplicates.
            var existing = hashes.FirstOrDefault(h => h.Value == hash).Key;
            if (existing != null) return existing;

            string name = FileNames.Sanitise(Path.GetFileNameWithoutExtension(archivePath), "beatmap");
            // Files are unpacked here into a folder named after the archive. The game keeps each
            // file once, in a shared store under its SHA-256 hash, and records the sets in its
            // database.
            string folder = Path.Combine(LibraryPath, name);
            for (int i = 2; Directory.Exists(folder) || File.Exists(folder); i++)
                folder = Path.Combine(LibraryPath, $"{name} ({i})");

            var set = new BeatmapSetInfo { FolderPath = folder };

            try
            {
                using (var archive = ZipFile.OpenRead(archivePath))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (string.IsNullOrEmpty(entry.Name)) continue; // a folder

                        string relative = entry.FullName.Replace('\\', '/');
                        string target = Path.GetFullPath(Path.Combine(folder, relative));
                        if (!target.StartsWith(folder + Path.DirectorySeparatorChar, StringComparison.Ordinal))
                            throw new InvalidDataException($"The archive's entry {entry.FullName} points outside its folder.");

                        Directory.CreateDirectory(Path.GetDirectoryName(target)!);
                        entry.ExtractToFile(target, true);
                        set.Files.Add(relative);
                    }
                }

                foreach (string file in set.Files.Where(f => f.EndsWith(".osu", StringComparison.OrdinalIgnoreCase)))
                {
                    var beatmap = readBeatmap(Path.Combine(folder, file));
                    beatmap.BeatmapSet = set;
                    beatmap.Path = file;
                    set.Beatmaps.Add(beatmap);
                }

                if (set.Beatmaps.Count == 0)
                    throw new InvalidDataException("The archive holds no .osu file.");
            }
            catch
            {
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
                throw;
            }

            sets.Add(set);
            hashes[set] = hash;
            return set;
        }

        /// <summary>Reads what the library needs of a .osu file: [General] Mode and AudioFilename, and the [Metadata].</summary>
        private BeatmapInfo readBeatmap(string path)
        {
            var beatmap = new BeatmapInfo();
            var metadata = beatmap.Metadata;
            int mode = 0;
            string section = null;

            foreach (string raw in File.ReadLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal)) continue;

                if (line.StartsWith('[') && line.EndsWith(']'))
                {
                    section = line[1..^1];
                    if (section is "TimingPoints" or "HitObjects") break;

                    continue;
                }

                int colon = line.IndexOf(':');
                if (colon < 0) continue;

                string key = line[..colon].Trim(), value = line[(colon + 1)..].Trim();

                switch (section, key)
                {
                    case ("General", "Mode"): int.TryParse(value, out mode); break;
                    case ("General", "AudioFilename"): metadata.AudioFile = value; break;
                    case ("Metadata", "Title"): metadata.Title = value; break;
                    case ("Metadata", "Artist"): metadata.Artist = value; break;
                    case ("Metadata", "Creator"): metadata.Author = value; break;
                    case ("Metadata", "Source"): metadata.Source = value; break;
                    case ("Metadata", "Tags"): metadata.Tags = value; break;
                    case ("Metadata", "Version"): beatmap.DifficultyName = value; break;
                }
            }

            beatmap.Ruleset = rulesetFor(mode);
            return beatmap;
        }

        private RulesetInfo rulesetFor(int onlineId)
            => rulesets?.AvailableRulesets.FirstOrDefault(r => r.OnlineID == onlineId) ?? new RulesetInfo { OnlineID = onlineId, Name = $"mode {onlineId}" };

        private string indexPath => Path.Combine(LibraryPath, INDEX_FILE);

        private class IndexEntry
        {
            public string Folder { get; set; }
            public string Hash { get; set; }
            public List<string> Files { get; set; } = new List<string>();
            public List<IndexBeatmap> Beatmaps { get; set; } = new List<IndexBeatmap>();
        }

        private class IndexBeatmap
        {
            public string Path { get; set; }
            public string DifficultyName { get; set; }
            public int RulesetID { get; set; }
            public BeatmapMetadata Metadata { get; set; }
        }

        private void loadIndex()
        {
            if (!File.Exists(indexPath)) return;

            foreach (var entry in JsonConvert.DeserializeObject<List<IndexEntry>>(File.ReadAllText(indexPath)) ?? new List<IndexEntry>())
            {
                var set = new BeatmapSetInfo { FolderPath = Path.Combine(LibraryPath, entry.Folder) };
                if (!Directory.Exists(set.FolderPath)) continue;

                set.Files.AddRange(entry.Files);
                foreach (var b in entry.Beatmaps)
                {
                    set.Beatmaps.Add(new BeatmapInfo
                    {
                        BeatmapSet = set,
                        Path = b.Path,
                        DifficultyName = b.DifficultyName ?? string.Empty,
                        Ruleset = rulesetFor(b.RulesetID),
                        Metadata = b.Metadata ?? new BeatmapMetadata(),
                    });
                }

                sets.Add(set);
                hashes[set] = entry.Hash;
            }
        }

        private void saveIndex()
        {
            var entries = sets.Select(s => new IndexEntry
            {
                Folder = Path.GetFileName(s.FolderPath),
                Hash = hashes.GetValueOrDefault(s),
                Files = s.Files,
                Beatmaps = s.Beatmaps.Select(b => new IndexBeatmap { Path = b.Path, DifficultyName = b.DifficultyName, RulesetID = b.Ruleset?.OnlineID ?? 0, Metadata = b.Metadata }).ToList(),
            }).ToList();

            string temp = indexPath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(entries, Formatting.Indented));
            File.Move(temp, indexPath, true);
        }
    }
}
