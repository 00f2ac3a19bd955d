/*
 * Names a video with a time offset and a loop flag.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class YosoStoryboardVideo
    {
        public string Name { get; set; }

        public int TimeOffset { get; set; }

        public bool Loop { get; set; }
    }
}
