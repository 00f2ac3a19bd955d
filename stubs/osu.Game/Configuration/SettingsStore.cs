// Stand-in for the osu! game: the game's settings storage, one JSON file in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace osu.Game.Configuration
{
    public class SettingsStore
    {
        private readonly string path;
        private readonly Dictionary<string, Dictionary<string, string>> sections;

        /// <param name="path">The file; null keeps the settings in memory only.</param>
        public SettingsStore(string path = null)
        {
            this.path = path;
            sections = path != null && File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                : new Dictionary<string, Dictionary<string, string>>();
        }

        public IReadOnlyDictionary<string, string> Query(string section)
            => sections.TryGetValue(section, out var values) ? values : new Dictionary<string, string>();

        public void Write(string section, string key, string value)
        {
            if (!sections.TryGetValue(section, out var values))
                sections[section] = values = new Dictionary<string, string>();

            values[key] = value;

            if (path != null)
                File.WriteAllText(path, JsonConvert.SerializeObject(sections, Formatting.Indented));
        }
    }
}
