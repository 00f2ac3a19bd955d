/*
 * Holds a tile's position offset and which floors it applies to.
 */
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class TrackOffset
    {
        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// Negates X and scales both axes by 60, so X 1 and Y 2 give (-60, 120).
        /// </summary>
        public Vector2 Offset => new Vector2((float)-X, (float)Y) * 60f;

        public int Floor { get; set; }

        public int RelativeFrom { get; set; }

        public bool EditorOnly { get; set; }

        public bool JustThisTile { get; set; }
    }
}
