/*
 * Marks where a tempo takes effect, by start time and tile index.
 */
using System.Globalization;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class TimingPoint
    {
        public int StartTime { get; set; }
        public double BPM { get; set; }
        public int TileIndex { get; set; }

        /// <summary>
        /// Formats an osu! timing line; for example, BPM 120 at time 1000 gives
        /// 1000,500.0,4,1,0,80,1,0.
        /// </summary>
        public override string ToString()
        {
            string beatLength = (60000d / BPM).ToString("F1", new CultureInfo("en-US"));
            return $"{StartTime},{beatLength},4,1,0,80,1,0";
        }
    }
}
