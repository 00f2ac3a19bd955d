/*
 * Draws the current storyboard background as one sprite that follows the shared playfield state.
 * Assigning Background fires a change callback, registered in LoadComplete. The callback sets the
 * texture, size, texture rectangle and colour, resets the transforms, and records the camera
 * position at that moment. Each frame, Update then counter-rotates the sprite, scales
 * fit-to-screen backgrounds to the screen, or moves the sprite by the camera's travel since the
 * change, scaled by the parallax factor.
 */
using System;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Bindables;
using osuTK;
using osuTK.Graphics;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Framework.Graphics.Textures;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public partial class AdofaiBackgroundsHandler : Sprite
    {
        /// <summary>
        /// Factor by which a looping unscaled background's size is multiplied.
        /// </summary>
        private const int bg_tiling = 1000;

        [Resolved]
        private AdofaiPlayfieldState playfieldState { get; set; } = null!;

        private readonly Bindable<AdofaiBackground?> background = new Bindable<AdofaiBackground?>();
        public AdofaiBackground? Background { get => background.Value; set => background.Value = value; }

        private Vector2 cameraPositionAtStart;

        /// <summary>
        /// Null when no background is set; Update then reads it as zero, which gives a full
        /// parallax factor of 1.
        /// </summary>
        private Vector2? parallaxVector;

        /// <summary>
        /// While this is null, Update leaves the sprite untouched.
        /// </summary>
        private StoryboardBackground? currentBG;

        public AdofaiBackgroundsHandler()
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            // Passing true runs the callback once with the current value, so a Background assigned
            // before loading is applied too.
            background.BindValueChanged(value =>
            {
                // Stored negated so that CameraPosition plus this value is the camera's travel
                // since the change, which is zero right now.
                cameraPositionAtStart = -playfieldState.CameraPosition;

                // These defaults stay in place when there is no background or no texture: no
                // texture, zero size, the full texture and white.
                Texture? baseTexture = null;
                Vector2 size = Vector2.Zero;
                RectangleF textureRectangle = new RectangleF(0, 0, 1, 1);
                Color4 imageColour = Color4.White;

                Vector2? backgroundParallaxVector = null;

                currentBG = value.NewValue?.Background;
                if (currentBG is not null)
                {
                    baseTexture = value.NewValue?.Texture;

                    backgroundParallaxVector = currentBG.GetParallaxVector();

                    imageColour = currentBG.ImageColor;

                    if (baseTexture is not null)
                    {
                        size = new Vector2(currentBG.OriginalSize[0], currentBG.OriginalSize[1]);

                        switch (currentBG.Mode)
                        {
                            case DisplayMode.FitToScreen:
                                // The size becomes 1920x1080 whatever the original was, for
                                // example 1280x720 times (1.5, 1.5).
                                size *= new Vector2(1920 / size.X, 1080 / size.Y);
                                break;

                            case DisplayMode.Unscaled:
                                // UnscaledSize is a percentage, so at 100 a 1000x500 image becomes
                                // 400x200.
                                size *= 0.4f * (currentBG.UnscaledSize / 100);

                                if (currentBG.LoopBG)
                                    size *= bg_tiling;
                                break;

                            case DisplayMode.Tiled:
                                size *= 400;
                                break;
                        }

                        if (currentBG.Mode == DisplayMode.Tiled || (currentBG.Mode == DisplayMode.Unscaled && currentBG.LoopBG))
                        {
                            float borderTrim = 0.001f; // trimming an extra pixel from the borders to get around seams between tiles

                            // With a trim of 0.001 the rectangle is (0.0005, 0.0005, 0.999,
                            // 0.999), so the outermost edge is cut away.
                            textureRectangle = new RectangleF(borderTrim / 2, borderTrim / 2, 1 - borderTrim, 1 - borderTrim);
                        }
                    }
                }

                Texture = baseTexture;

                Size = size;
                TextureRectangle = textureRectangle;
                Colour = imageColour;

                // Clears rotation, scale and position left by Update for the previous background.
                Rotation = 0;
                Scale = Vector2.One;
                Position = Vector2.Zero;

                parallaxVector = backgroundParallaxVector;
            }, true);
        }

        protected override void Update()
        {
            base.Update();

            if (currentBG is null)
                return;

            // Turns the sprite opposite to the playfield so the background keeps its screen
            // orientation.
            if (currentBG.LockRotation || currentBG.Mode == DisplayMode.FitToScreen)
                Rotation = -playfieldState.Rotation;

            if (currentBG.Mode == DisplayMode.FitToScreen)
            {
                // Position is not touched here, so a fit-to-screen background stays at the zero
                // position set on change.
                Scale = playfieldState.ScreenScale;
                return;
            }

            if (currentBG.Mode == DisplayMode.Tiled && currentBG.LockRotation)
            {
                Position = Vector2.Zero;
                return;
            }

            // Clamps parallax to 0..100 and maps it to a factor from 1 down to 0: 0 gives 1 and
            // follows the camera fully, 50 gives 0.5, and 100 gives 0, so the sprite stays put.
            float parallaxX = (Math.Clamp(parallaxVector.GetValueOrDefault().X, 0, 100) - 100) / -100;
            float parallaxY = (Math.Clamp(parallaxVector.GetValueOrDefault().Y, 0, 100) - 100) / -100;

            Position = (playfieldState.CameraPosition + cameraPositionAtStart) * new Vector2(parallaxX, parallaxY);
        }
    }
}
