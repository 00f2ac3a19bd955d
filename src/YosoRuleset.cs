namespace osu.Game.Rulesets.Yoso
{
    public class YosoRuleset
    {
        /// <summary>
        /// The .osu "Mode:" of converted beatmaps, and the ruleset's legacy and online id. It must
        /// not be one of the built-in modes 0 to 3.
        /// </summary>
        public const int ID = 7;

        /// <summary>
        /// The release tag of this build, compared with the changelog's release tags.
        /// </summary>
        public const string RULESET_VERSION = "1.0.0";

        /// <summary>
        /// Written into a converted beatmap's tags next to the level's hash. A beatmap whose tags
        /// lack it was converted by another converter version: it is unsupported and is converted
        /// again.
        /// </summary>
        public const string SUPPORTED_CONVERTER_VERSION = "converter-1";
    }
}
