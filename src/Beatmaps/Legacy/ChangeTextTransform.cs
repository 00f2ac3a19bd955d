/*
 * Pairs a start time with the text a decoration switches to.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class ChangeTextTransform
    {
        public int StartTime { get; set; }

        public string NewText { get; set; }
    }
}
