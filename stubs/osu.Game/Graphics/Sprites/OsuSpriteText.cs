// Stand-in for the osu! game: sprite text in the game's default font, with a shadow.
using osu.Framework.Graphics.Sprites;

namespace osu.Game.Graphics.Sprites
{
    public partial class OsuSpriteText : SpriteText
    {
        public OsuSpriteText()
        {
            Font = OsuFont.Default;
            Shadow = true;
        }
    }
}
