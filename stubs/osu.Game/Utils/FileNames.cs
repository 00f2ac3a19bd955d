// Stand-in for the osu! game: file name helpers (the library names set folders with them).
using System.IO;
using System.Linq;

namespace osu.Game.Utils
{
    public static class FileNames
    {
        /// <summary>The name with characters no file system accepts replaced by '_'; <paramref name="fallback"/> when nothing is left.</summary>
        public static string Sanitise(string name, string fallback = "unnamed")
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }).ToHashSet();
            string clean = new string((name ?? string.Empty).Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray()).Trim().TrimEnd('.');
            return clean.Length == 0 || clean == "." || clean == ".." ? fallback : clean;
        }
    }
}
