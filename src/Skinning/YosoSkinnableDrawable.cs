/*
 * Abstract base for a drawable filled by one sprite, whose texture is looked up under TextureName
 * and looked up again each time the skin changes.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.Textures;
using osu.Game.Skinning;

namespace osu.Game.Rulesets.Yoso.Skinning
{
    public abstract partial class YosoSkinnableDrawable : SkinReloadableDrawable
    {
        private readonly Sprite sprite;

        protected abstract string TextureName { get; }

        [Resolved]
        private TextureStore textures { get; set; } = null!;

        public YosoSkinnableDrawable()
        {
            InternalChild = sprite = new Sprite
            {
                RelativeSizeAxes = Axes.Both
            };
        }

        protected override void SkinChanged(ISkinSource skin)
        {
            // The skin's texture wins. The resolved TextureStore is only the fallback when the
            // skin has no texture by that name.
            sprite.Texture = skin.GetTexture(TextureName) ?? textures.Get(TextureName);
        }
    }
}
