using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Textures;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics;
using osu.Game.Rulesets.Yoso.Storyboard.Downsampling;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    /// <summary>
    /// Builds an AdofaiPlayfield's storyboard from a level's helper. The helper gives positions in
    /// tiles with y pointing up and rotations counter-clockwise; the playfield takes 60 units per
    /// tile with y pointing down, as <see cref="AdofaiHelperJson.GetInitialPosition"/> does, and
    /// clockwise rotations. Times are the beatmap's milliseconds.
    /// </summary>
    public static class AdofaiPlayfieldExtensions
    {
        private const float tile_distance = 60;

        /// <summary>
        /// The filters for the playfield's constructor: those a level switches on, plus bloom,
        /// tiling and scroll when it uses them, and the empty pass that Hall of Mirrors draws
        /// through.
        /// </summary>
        public static List<AdofaiFilter> GetFiltersToCompile(this EffectsDataSet effects)
        {
            var filters = effects.Filters.Where(f => f.TimingPoints.Any(p => p.Enabled)).Select(f => f.Filter).ToList();

            if (effects.BloomTimingPoints.Any(p => p.Enabled))
                filters.Add(AdofaiFilter.Bloom);
            if (effects.TilingTimingPoints.Any())
                filters.Add(AdofaiFilter.ScreenTiling);
            if (effects.ScrollTimingPoints.Any())
                filters.Add(AdofaiFilter.ScreenScroll);
            if (effects.HOMTimingPoints.Any(p => p.Enabled))
                filters.Add(AdofaiFilter.Empty);

            return filters;
        }

        /// <summary>
        /// Gives the playfield the level's camera, decorations, backgrounds, shakes, flashes,
        /// effects and video. Call it once, before or after the playfield loads; every change is
        /// placed at its own time.
        /// </summary>
        /// <param name="floors">Each floor's hit time and the position its tile has in the
        /// playfield's path, by floor. A camera relative to the player follows them.</param>
        /// <param name="beatmap">Its set holds the images and the video.</param>
        /// <param name="maxTextureSize">Images larger than this on a side are shrunk to it.</param>
        public static void LoadStoryboard(this AdofaiPlayfield playfield, AdofaiHelperJson helper, IReadOnlyList<(double Time, Vector2 Position)> floors,
                                          WorkingBeatmap beatmap, int maxTextureSize)
        {
            var textures = new LargeTextureStore(null, new DownsampledTextureLoaderStore(new TextureLoaderStore(beatmap.GetResourceStore()), maxTextureSize));

            addCamera(playfield, helper, floors);

            foreach (var shake in helper.Shakes)
            {
                using (playfield.BeginAbsoluteSequence(shake.StartTime, false))
                    playfield.ShakeCamera(shake);
            }

            foreach (var background in helper.StoryboardBackgrounds)
            {
                using (playfield.BeginAbsoluteSequence(background.StartTime, false))
                    playfield.ChangeBackgroundTo(new AdofaiBackground { Background = background, Texture = textures.Get(background.Name) });
            }

            for (int i = 0; i < helper.StoryboardSprites.Count; i++)
            {
                var decoration = createDecoration(helper.StoryboardSprites[i], i, floors, textures);

                if (decoration != null)
                    playfield.AddStoryboardElement(decoration);
            }

            playfield.AddFlashes(helper.Flashes, helper.LegacyFlash);
            playfield.AddEffects(helper.Effects);

            var video = helper.StoryboardVideo;

            if (!string.IsNullOrEmpty(video.Name))
                playfield.AddVideo(new DrawableYosoStoryboardVideo(beatmap.GetStream(video.Name), video.TimeOffset, video.Loop));
        }

        private static void addCamera(AdofaiPlayfield playfield, AdofaiHelperJson helper, IReadOnlyList<(double Time, Vector2 Position)> floors)
        {
            playfield.Zooms = new AdofaiTransformList<float>(helper.InitialZoom);

            foreach (var zoom in helper.ZoomTransforms)
                playfield.Zooms.Add(zoom.Zoom, zoom.StartTime, zoom.Duration, zoom.Easing);

            playfield.ContentRotations = new AdofaiTransformList<float>(helper.InitialRotation);

            foreach (var rotation in helper.RotationTransforms)
                playfield.ContentRotations.Add(rotation.EndRotation, rotation.StartTime, rotation.Duration, rotation.Easing);

            // The camera looks at an anchor plus an offset. The anchor is the player's floor, a
            // tile, the origin or where the camera was; the offset is the position given.
            var relativity = helper.InitialRelativity;
            var anchor = relativity == Relativity.Global ? Vector2.Zero : floors[0].Position;
            var offset = helper.GetInitialPosition;

            playfield.XCameraPositions = new AdofaiTransformList<float>(anchor.X);
            playfield.YCameraPositions = new AdofaiTransformList<float>(anchor.Y);
            playfield.XCameraOffsets = new AdofaiTransformList<float>(offset.X);
            playfield.YCameraOffsets = new AdofaiTransformList<float>(offset.Y);

            int floor = 0;

            // A camera relative to the player moves to each floor when it is hit, over the beat
            // that led there.
            void follow()
            {
                floor++;

                if (relativity != Relativity.Player || floors[floor].Position == anchor)
                    return;

                anchor = floors[floor].Position;
                double duration = floors[floor].Time - floors[floor - 1].Time;
                playfield.XCameraPositions.Add(anchor.X, floors[floor].Time, duration, Easing.Out);
                playfield.YCameraPositions.Add(anchor.Y, floors[floor].Time, duration, Easing.Out);
            }

            foreach (var move in helper.PositionTransforms)
            {
                // The floors hit by the move's time come first, its own floor included.
                while (floor + 1 < floors.Count && (floor + 1 <= move.Floor || floors[floor + 1].Time <= move.StartTime))
                    follow();

                relativity = move.RelativeTo ?? relativity;

                // From the last position, the camera moves by the given amount; otherwise a
                // left-out axis keeps its offset.
                if (relativity == Relativity.LastPosition)
                {
                    anchor += offset;
                    offset = new Vector2(move.X ?? 0, -(move.Y ?? 0)) * tile_distance;
                }
                else
                {
                    anchor = relativity switch
                    {
                        Relativity.Player => floors[floor].Position,
                        Relativity.Tile => floors[move.Floor].Position,
                        _ => Vector2.Zero
                    };
                    offset = new Vector2(move.X * tile_distance ?? offset.X, -move.Y * tile_distance ?? offset.Y);
                }

                playfield.XCameraPositions.Add(anchor.X, move.StartTime, move.Duration, move.Easing);
                playfield.YCameraPositions.Add(anchor.Y, move.StartTime, move.Duration, move.Easing);
                playfield.XCameraOffsets.Add(offset.X, move.StartTime, move.Duration, move.Easing);
                playfield.YCameraOffsets.Add(offset.Y, move.StartTime, move.Duration, move.Easing);
            }

            while (floor + 1 < floors.Count)
                follow();
        }

        private static Drawable createDecoration(StoryboardSprite sprite, int index, IReadOnlyList<(double Time, Vector2 Position)> floors, TextureStore textures)
        {
            var transforms = sprite.Transforms;

            // One hidden at start comes alive with the first move that can show it; one that no
            // move shows is left out.
            double firstMove(Func<DecorationTransform, bool> shows) => transforms.Where(shows).Select(t => (double)t.StartTime).DefaultIfEmpty(double.MaxValue).Min();

            double startTime = double.MinValue;

            if (sprite.IsHiddenAtStartByAlpha())
                startTime = Math.Max(startTime, firstMove(t => t.Alpha != null));
            if (sprite.IsHiddenAtStartByScale())
                startTime = Math.Max(startTime, firstMove(t => t.GetScale() != null));
            if (sprite.IsHiddenAtStartByColour())
                startTime = Math.Max(startTime, firstMove(t => t.Color != null));

            if (startTime == double.MaxValue)
                return null;

            var descriptor = new EntityDescriptor
            {
                LockPos = sprite.LockPos,
                LockRot = sprite.LockRot,
                LockScale = sprite.LockScale,
                RelativeTo = sprite.RelativeTo,
                // Only a tile-relative decoration is placed from its floor's tile.
                PositionOnLayer = toPlayfield(sprite.Position) + (sprite.RelativeTo == Relativity.Tile ? floors[sprite.Floor].Position : Vector2.Zero),
            };

            Drawable drawable;

            if (sprite.IsText)
            {
                var text = new AdofaiText(startTime, double.MaxValue, descriptor, index, sprite.Name);

                foreach (var change in sprite.TextTransforms)
                    text.TextTransforms.Add(new AdofaiString { Text = change.NewText }, change.StartTime);

                drawable = text;
            }
            else
            {
                var image = new AdofaiSprite(startTime, double.MaxValue, descriptor, index, sprite.MaskingType, sprite.UseMaskingDepth,
                    sprite.MaskingFrontDepth, sprite.MaskingBackDepth, textures.Get(sprite.Name), toSize(sprite.OriginalSize))
                {
                    Tiling = new Vector2Int(sprite.TilingX, sprite.TilingY),
                    NonMaskedBlending = sprite.BlendMode.ToLazerBlending(),
                };

                foreach (var t in transforms)
                {
                    if (t.Image != null)
                        image.Textures.Add(new AdofaiSpriteTexture { Texture = textures.Get(t.Image), ImageSize = toSize(t.ImageSize) }, t.StartTime);
                    if (t.MaskingType != null)
                        image.MaskingTypes.Add(t.MaskingType.Value, t.StartTime);
                    if (t.UseMaskingDepth != null)
                        image.MaskingDepthUsages.Add(t.UseMaskingDepth.Value, t.StartTime);
                    if (t.MaskingFrontDepth != null)
                        image.MaskingFrontDepths.Add(t.MaskingFrontDepth.Value, t.StartTime);
                    if (t.MaskingBackDepth != null)
                        image.MaskingBackDepths.Add(t.MaskingBackDepth.Value, t.StartTime);
                }

                drawable = image;
            }

            drawable.Name = sprite.Name;

            var entity = (IAdofaiEntity)drawable;
            var pivot = toPlayfield(sprite.PivotOffset);
            var parallaxOffset = toPlayfield(sprite.ParallaxOffset);

            entity.XPivotOffsets = new AdofaiTransformList<float>(pivot.X);
            entity.YPivotOffsets = new AdofaiTransformList<float>(pivot.Y);
            entity.XParallaxOffsets = new AdofaiTransformList<float>(parallaxOffset.X);
            entity.YParallaxOffsets = new AdofaiTransformList<float>(parallaxOffset.Y);
            entity.Scales = new AdofaiTransformList<Vector2>(sprite.GetScale());
            entity.Rotations = new AdofaiTransformList<float>(-sprite.Rotation);
            // Without a parallax of its own, a decoration takes its depth as its parallax.
            entity.Parallaxes = new AdofaiTransformList<Vector2>(sprite.Parallax == null ? new Vector2(float.NegativeInfinity) : new Vector2(sprite.Parallax[0], sprite.Parallax[1]));
            entity.Alphas = new AdofaiTransformList<float>(sprite.Alpha);
            entity.Colours = new AdofaiTransformList<Color4>(sprite.Color);
            entity.LegacyDepths = new AdofaiTransformList<int>(sprite.Depth);

            foreach (var t in transforms)
            {
                addAxes(entity.XOffsets, entity.YOffsets, t.PositionOffset, t);
                addAxes(entity.XPivotOffsets, entity.YPivotOffsets, t.PivotOffset, t);
                addAxes(entity.XParallaxOffsets, entity.YParallaxOffsets, t.ParallaxOffset, t);

                if (t.GetScale() is Vector2 scale)
                    entity.Scales.Add(scale, t.StartTime, t.Duration, t.Easing);
                // The rotation offset is from the decoration's own rotation.
                if (t.RotationOffset != null)
                    entity.Rotations.Add(-(sprite.Rotation + (float)t.RotationOffset.Value), t.StartTime, t.Duration, t.Easing);
                if (t.Parallax != null)
                    entity.Parallaxes.Add(new Vector2(t.Parallax[0], t.Parallax[1]), t.StartTime, t.Duration, t.Easing);
                if (t.Alpha != null)
                    entity.Alphas.Add(t.Alpha.Value, t.StartTime, t.Duration, t.Easing);
                if (t.Color != null)
                    entity.Colours.Add(t.Color.Value, t.StartTime, t.Duration, t.Easing);
                if (t.Depth != null)
                    entity.LegacyDepths.Add(t.Depth.Value, t.StartTime);
            }

            return drawable;
        }

        /// <summary>
        /// A move's offsets are from the decoration's place, not added up; a left-out axis keeps
        /// its offset.
        /// </summary>
        private static void addAxes(AdofaiTransformList<float> x, AdofaiTransformList<float> y, float?[] offset, DecorationTransform t)
        {
            if (offset?[0] is float ox)
                x.Add(ox * tile_distance, t.StartTime, t.Duration, t.Easing);
            if (offset?[1] is float oy)
                y.Add(-oy * tile_distance, t.StartTime, t.Duration, t.Easing);
        }

        private static Vector2 toPlayfield(float[] tiles) => tiles == null ? Vector2.Zero : new Vector2(tiles[0], -tiles[1]) * tile_distance;

        private static Vector2 toSize(int[] size) => new Vector2(size[0], size[1]);
    }
}
