/*
 * Pairs a storyboard background's settings with its loaded texture, which the backgrounds handler
 * reads together.
 */
using osu.Framework.Graphics.Textures;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

namespace osu.Game.Rulesets.Yoso.Storyboard
{

    public class AdofaiBackground
    {
        public StoryboardBackground Background { get; set; } = null!;

        public Texture Texture { get; set; } = null!;
    }
}
