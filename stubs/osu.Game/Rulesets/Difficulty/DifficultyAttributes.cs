// Stand-in for the osu! game: a beatmap's difficulty as stored in the game's database.
using System.Collections.Generic;
using osu.Game.Beatmaps;

namespace osu.Game.Rulesets.Difficulty
{
    public class DifficultyAttributes
    {
        protected const int ATTRIB_ID_DIFFICULTY = 1;
        protected const int ATTRIB_ID_MAX_COMBO = 2;

        public double StarRating { get; set; }
        public int MaxCombo { get; set; }

        public virtual IEnumerable<(int attributeId, object value)> ToDatabaseAttributes()
        {
            yield break;
        }

        public virtual void FromDatabaseAttributes(IReadOnlyDictionary<int, double> values, IBeatmapOnlineInfo onlineInfo)
        {
        }
    }
}
