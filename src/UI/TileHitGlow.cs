/*
 * A sprite, 160 units square and centred on its parent, whose texture is whatever the texture
 * store returns for the hit-glow key at load time.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Textures;
using osu.Game.Rulesets.Yoso.Graphics;
using osuTK;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class TileHitGlow : FastSprite
    {
        public TileHitGlow()
        {
            Anchor = Origin = Anchor.Centre;
            Size = new Vector2(160);
        }

        [BackgroundDependencyLoader]
        private void load(TextureStore textures)
        {
            Texture = textures.Get(@"hit-glow");
        }
    }
}
