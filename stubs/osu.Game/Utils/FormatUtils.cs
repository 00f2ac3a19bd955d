// Stand-in for the osu! game: formatting of play results for display.
using System.Globalization;

namespace osu.Game.Utils
{
    public static class FormatUtils
    {
        /// <summary>0.9876 gives "98.76%".</summary>
        public static string FormatAccuracy(this double accuracy) => (accuracy * 100).ToString("0.00", CultureInfo.InvariantCulture) + "%";
    }
}
