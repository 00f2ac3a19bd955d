using osu.Game.Beatmaps;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Objects;

namespace osu.Game.Rulesets.Yoso.Beatmaps
{
    public class YosoBeatmap : Beatmap<YosoHitObject>
    {
        /// <summary>
        /// The level's .helper file, which the beatmap converter read beside the .osu file.
        /// </summary>
        public AdofaiHelperJson Helper { get; set; } = new AdofaiHelperJson();
    }
}
