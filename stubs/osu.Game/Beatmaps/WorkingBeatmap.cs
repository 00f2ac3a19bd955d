// Stand-in for the osu! game: a beatmap ready to play, read from its set's folder in the library, with the set's other files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using osu.Framework.IO.Stores;
using osu.Game.Beatmaps.Formats;
using osu.Game.Rulesets;
using osu.Game.Rulesets.Mods;

namespace osu.Game.Beatmaps
{
    public class WorkingBeatmap : IWorkingBeatmap
    {
        public BeatmapInfo BeatmapInfo { get; }

        public BeatmapSetInfo BeatmapSetInfo => BeatmapInfo.BeatmapSet;

        public BeatmapMetadata Metadata => BeatmapInfo.Metadata;

        private readonly object beatmapLock = new object();
        private IBeatmap beatmap;

        /// <summary>The .osu file <see cref="BeatmapInfo.Path"/> in the set's <see cref="BeatmapSetInfo.FolderPath"/>, decoded on first use.</summary>
        public WorkingBeatmap(BeatmapInfo beatmapInfo)
        {
            BeatmapInfo = beatmapInfo ?? throw new ArgumentNullException(nameof(beatmapInfo));
        }

        /// <summary>A beatmap already in memory; its set's folder, if any, serves the other files.</summary>
        public WorkingBeatmap(IBeatmap beatmap)
            : this(beatmap.BeatmapInfo)
        {
            this.beatmap = beatmap;
        }

        public IBeatmap Beatmap
        {
            get
            {
                lock (beatmapLock) return beatmap ??= LoadBeatmap();
            }
        }

        protected virtual IBeatmap LoadBeatmap()
        {
            using var stream = GetStream(BeatmapInfo.Path)
                               ?? throw new FileNotFoundException($"The beatmap file \"{BeatmapInfo.Path}\" is not in \"{BeatmapSetInfo?.FolderPath}\".");

            var decoded = new LegacyBeatmapDecoder().Decode(stream);

            // The library's record stays the beatmap's identity; what it leaves blank comes from the file.
            var info = BeatmapInfo;
            var read = decoded.BeatmapInfo;
            if (string.IsNullOrEmpty(info.DifficultyName)) info.DifficultyName = read.DifficultyName;
            if (string.IsNullOrEmpty(info.Metadata.Title)) info.Metadata = read.Metadata;
            decoded.BeatmapInfo = info;
            return decoded;
        }

        /// <summary>A file of the beatmap's set by its name within the set (case is ignored when the exact name is missing); null when missing.</summary>
        public virtual Stream GetStream(string storagePath)
        {
            string path = resolvePath(BeatmapSetInfo?.FolderPath, storagePath);
            return path != null ? File.OpenRead(path) : null;
        }

        /// <summary>The set's files as a resource store (e.g. for a <see cref="Framework.Graphics.Textures.TextureLoaderStore"/>).</summary>
        public IResourceStore<byte[]> GetResourceStore() => new BeatmapSetResourceStore(BeatmapSetInfo?.FolderPath);

        /// <summary>
        /// Converts the beatmap with the ruleset's converter and applies defaults (hit windows from the
        /// overall difficulty) to every object.
        /// </summary>
        /// <exception cref="BeatmapInvalidForRulesetException">The ruleset has no converter or it refuses this beatmap.</exception>
        public virtual IBeatmap GetPlayableBeatmap(RulesetInfo ruleset, IReadOnlyList<Mod> mods = null, CancellationToken cancellationToken = default)
        {
            var rulesetInstance = ruleset.CreateInstance();
            var converter = rulesetInstance.CreateBeatmapConverter(Beatmap);

            if (converter == null || !converter.CanConvert())
                throw new BeatmapInvalidForRulesetException($"{BeatmapInfo} can't be converted for the ruleset {ruleset}.");

            var playable = converter.Convert(cancellationToken);

            foreach (var h in playable.HitObjects)
            {
                cancellationToken.ThrowIfCancellationRequested();
                h.ApplyDefaults(playable.ControlPointInfo, playable.Difficulty, cancellationToken);
            }

            return playable;
        }

        public override string ToString() => BeatmapInfo.ToString();

        private static string resolvePath(string folder, string name)
        {
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(name)) return null;

            string root = Path.GetFullPath(folder);
            string full = Path.GetFullPath(Path.Combine(root, name.Replace('\\', '/')));

            // Nothing outside the set's folder.
            if (!full.StartsWith(root.TrimEnd('/') + "/", StringComparison.Ordinal)) return null;
            if (File.Exists(full)) return full;

            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;

            return Directory.EnumerateFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase));
        }

        private class BeatmapSetResourceStore : IResourceStore<byte[]>
        {
            private readonly string folder;

            public BeatmapSetResourceStore(string folder)
            {
                this.folder = folder;
            }

            public byte[] Get(string name)
            {
                string path = resolvePath(folder, name);
                return path != null ? File.ReadAllBytes(path) : null;
            }

            public Task<byte[]> GetAsync(string name, CancellationToken cancellationToken = default) => Task.FromResult(Get(name));

            public Stream GetStream(string name)
            {
                string path = resolvePath(folder, name);
                return path != null ? File.OpenRead(path) : null;
            }

            public IEnumerable<string> GetAvailableResources()
                => folder != null && Directory.Exists(folder)
                    ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/')).ToArray()
                    : Array.Empty<string>();

            public void Dispose()
            {
            }
        }
    }
}
