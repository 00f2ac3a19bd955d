/*
 * A 150-unit square tile for the settings preview. It stacks a basic tile part in a fixed colour
 * and the standard track style, an icon showing the given texture, and a hit glow that starts
 * hidden. The glow is public so the owner can fade it in. InitialX keeps the starting horizontal
 * offset.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.UI.Settings.Preview
{
    public partial class PreviewTile : Container
    {
        public float InitialX { get; private set; }

        public readonly TileHitGlow HitGlow;

        public PreviewTile(float initialX, TileIconTexture texture)
        {
            InitialX = initialX;
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;

            Size = new Vector2(150);

            // Horizontal offset only; the centre anchor and origin keep the tile vertically
            // centred.
            Position = new Vector2(initialX, 0);

            TileIcon icon = new TileIcon()
            {
                IconTexture = { Value = (texture, false) }
            };

            Children = new Drawable[]
            {
                new DrawableBasicTilePart()
                {
                    TileColourInfo = new TileColourInfo()
                    {
                        Color = new Color4(0.87058824f, 0.73333335f, 0.5466667f, 1f),
                        TrackStyle = LegacyTrackStyle.Standard
                    }
                },
                icon,
                HitGlow = new TileHitGlow()
                {
                    Alpha = 0
                }
            };

            // Called on the icon after it has been placed among the tile's children.
            icon.UpdateProperties();
        }
    }
}
