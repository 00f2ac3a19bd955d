/*
 * A sprite that fills its parent on both axes and collapses to zero scale while its texture is
 * null.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Textures;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing
{
    public class FrameBufferReceiver : FastSprite
    {
        public new Texture Texture
        {
            get => base.Texture;
            set
            {
                Scale = value is null ? Vector2.Zero : Vector2.One;
                base.Texture = value;
            }
        }
        public FrameBufferReceiver()
        {
            RelativeSizeAxes = Axes.Both;
        }
    }
}
