/*
 * Builds a layered, time-driven scene and moves a shared camera over it each frame. The layers,
 * back to front, are a solid background colour, a video slot, a frame-buffer receiver, a camera
 * view holding backgrounds, a background flash and the main storyboard content, then a foreground
 * flash and a countdown. Setup calls such as AddEffects, AddFlashes and UpdateCountdown schedule
 * time-keyed data ahead of playback. Update samples the transform lists at the current time and
 * writes camera position, rotation and scale into a cached AdofaiPlayfieldState, which the nested
 * CameraViewContainer and BGFlash read back. The camera and zoom lists must be assigned before the
 * first Update, because Update dereferences them without a null check; only Shake may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Transforms;
using osu.Framework.Utils;
using osuTK;
using osuTK.Graphics;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osu.Game.Rulesets.Yoso.UI;
using Container = osu.Framework.Graphics.Containers.Container;
using osu.Framework.Graphics.Textures;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public partial class AdofaiPlayfield : CompositeDrawable
    {
        /// <summary>
        /// Completed transforms on this drawable are kept rather than discarded, so seeking back in
        /// time can still evaluate them.
        /// </summary>
        public override bool RemoveCompletedTransforms => false;

        public IEnumerable<Drawable> Decorations => mainContent.Decorations;

        /// <summary>
        /// Both flash lists start transparent and are sampled at the current time in Update, so a
        /// layer shows nothing until a flash is added.
        /// </summary>
        private readonly AdofaiTransformList<Color4> bgFlashes = new AdofaiTransformList<Color4>(Color4.Transparent);
        private readonly AdofaiTransformList<Color4> fgFlashes = new AdofaiTransformList<Color4>(Color4.Transparent);

        public IReadOnlyList<Drawable> Children
        {
            // Write-only: each assignment appends the given drawables to the path container and
            // never replaces what is already there.
            set => path.AddRange(value);
        }

        public bool HidePath
        {
            set
            {
                // Only true has an effect: it adds an alpha keyframe of 0 at time -10000 with zero
                // duration, so the path stays hidden from then on, and setting false does not undo
                // it.
                if (value)
                    path.Alphas.Add(0f, -10000, 0);
            }
        }

        public Vector2 PathSize
        {
            set => path.Size = value;
        }

        public AdofaiTransformList<float> XCameraPositions { get; set; }
        public AdofaiTransformList<float> YCameraPositions { get; set; }
        public AdofaiTransformList<float> XCameraOffsets { get; set; }
        public AdofaiTransformList<float> YCameraOffsets { get; set; }
        public ScreenShake Shake { get; set; }
        public AdofaiTransformList<float> Zooms { get; set; }
        public AdofaiTransformList<float> ContentRotations { get; set; }

        /// <summary>
        /// The wrappers added in the constructor read these fields when they are called, so they
        /// can be assigned after construction but must be set before the main content asks for a
        /// planet position.
        /// </summary>
        public Func<Vector2> GetBluePlanetPosition;
        public Func<Vector2> GetRedPlanetPosition;

        private AdofaiBackgroundsHandler backgrounds;
        private AdofaiStoryboardHandler mainContent;

        private readonly PathContainer path;
        private BGFlash bgFlash;
        private Box fgFlash;

        private Box backgroundColour;

        private Container videoContainer;

        /// <summary>
        /// Shared through dependency injection: Update writes it, and CameraViewContainer and
        /// BGFlash resolve the same instance and apply it.
        /// </summary>
        [Cached]
        private AdofaiPlayfieldState playfieldState { get; set; } = new AdofaiPlayfieldState();

        public readonly Container PostProcessingContainer;

        private FrameBufferReceiver frameBufferReceiver;

        public AdofaiBackground Background
        {
            get => backgrounds.Background;
            // The colour box takes the background colour without its alpha, and falls back to
            // black when the background is null.
            set
            {
                backgrounds.Background = value;
                backgroundColour.Colour = value?.Background.GetColourWithNoAlpha() ?? Color4.Black;
            }
        }

        public AdofaiPlayfield(bool adofai, List<AdofaiFilter> filtersToCompile)
        {
            RelativeSizeAxes = Axes.Both;
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;

            // The container type depends on the filter list; see createPPContainer.
            InternalChild = PostProcessingContainer = createPPContainer(filtersToCompile).With(c =>
            {
                c.RelativeSizeAxes = Axes.Both;

                // Child order is draw order, so the foreground flash and countdown render above
                // the camera view, and the background colour sits at the very back.
                c.Children = new Drawable[]
                {
                    backgroundColour = new Box
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,
                        RelativeSizeAxes = Axes.Both,
                        Colour = Colour4.Black,
                        Alpha = adofai ? 1 : 0
                    },

                    videoContainer = new Container
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,
                        RelativeSizeAxes = Axes.Both,
                    },

                    frameBufferReceiver = new FrameBufferReceiver(),

                    new CameraViewContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,

                        Children = new Drawable[]
                        {
                            backgrounds = new AdofaiBackgroundsHandler(),
                            bgFlash = new BGFlash(),
                            mainContent = new AdofaiStoryboardHandler(),
                        }
                    },

                    fgFlash = new Box
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,
                        RelativeSizeAxes = Axes.Both,
                        Colour = Colour4.Transparent
                    },

                    countdown = new YosoCountdown()
                };
            });

            mainContent.Add(path = new PathContainer(), false);
            mainContent.GetBluePlanetPosition += () => GetBluePlanetPosition.Invoke();
            mainContent.GetRedPlanetPosition += () => GetRedPlanetPosition.Invoke();

            // With a plain container this hookup is skipped and the receiver never gets a texture;
            // Schedule defers the texture assignment to this drawable's own update loop rather
            // than setting it inside the callback.
            if (PostProcessingContainer is PostProcessingContainer ppc)
            {
                ppc.Action = t =>
                {
                    Schedule(() =>
                    {
                        frameBufferReceiver.Texture = t;
                    });
                };
            }
        }

        /// <summary>
        /// With an empty filter list a masked plain container is returned; AddEffects then does
        /// nothing, because its type check fails.
        /// </summary>
        private Container createPPContainer(List<AdofaiFilter> filtersToCompile)
        {
            if (filtersToCompile.Any())
                return new PostProcessingContainer(filtersToCompile);

            return new Container
            {
                Masking = true
            };
        }

        private Vector2 cameraPositionAt(double time) => new Vector2(XCameraPositions.ValueAt(time), YCameraPositions.ValueAt(time));
        private Vector2 cameraOffsetAt(double time) => new Vector2(XCameraOffsets.ValueAt(time), YCameraOffsets.ValueAt(time));

        protected override void Update()
        {
            base.Update();

            var time = Time.Current;

            bgFlash.Colour = bgFlashes.ValueAt(time);
            fgFlash.Colour = fgFlashes.ValueAt(time);
            var zoom = Zooms.ValueAt(time);
            // A larger zoom value gives a smaller scale: zoom 100 gives 2.7 and zoom 200 gives
            // 1.35. A zoom within .001 of zero is replaced by .1 to avoid dividing by zero, giving
            // 2.7 / 0.001 = 2700.
            float scale = 2.7f / ((Precision.AlmostEquals(zoom, 0, .001f) ? .1f : zoom) / 100f);

            // The sum of position, offset and shake is negated so the content moves opposite to
            // the camera; for example position (10, 0) and offset (2, 0) with no shake give (-12,
            // 0).
            playfieldState.CameraPosition = -cameraPositionAt(time) - cameraOffsetAt(time) - (Shake?.GetOffsetAtTime(time) ?? Vector2.Zero);
            playfieldState.Rotation = ContentRotations.ValueAt(time);
            playfieldState.Scale = scale;
            // The inverse scale lets BGFlash cancel the camera scale applied by its parent.
            playfieldState.ScreenScale = new Vector2(1f / scale);
        }

        /// <summary>
        /// Goes into the path container, while AddStoryboardElement adds straight to the main
        /// content with the flag set to true.
        /// </summary>
        public void Add(Drawable d)
        {
            path.Add(d);
        }

        public void AddStoryboardElement(Drawable d)
        {
            mainContent.Add(d, true);
        }

        public void AddVideo(DrawableYosoStoryboardVideo video)
        {
            // Assigning Child replaces any video added before.
            videoContainer.Child = video;
        }

        public void AddEffects(EffectsDataSet effects)
        {
            // This relies on the enum order: only filters that come after SuperDot take an
            // intensity.
            bool hasIntensityParameter(AdofaiFilter filter) => filter > AdofaiFilter.SuperDot;

            if (PostProcessingContainer is PostProcessingContainer ppc)
            {
                foreach (var effect in effects.HOMTimingPoints)
                {
                    // Each absolute sequence places the call's transforms at the timing point's
                    // start time rather than at the current clock time.
                    using (PostProcessingContainer.BeginAbsoluteSequence(effect.StartTime))
                        ppc.EnableHOM(effect.Enabled);
                }

                foreach (var effect in effects.ScrollTimingPoints)
                {
                    using (PostProcessingContainer.BeginAbsoluteSequence(effect.StartTime))
                        ppc.ChangeScrollTo(effect);
                }

                foreach (var effect in effects.TilingTimingPoints)
                {
                    using (PostProcessingContainer.BeginAbsoluteSequence(effect.StartTime))
                        ppc.ChangeTilingTo(new Vector2(effect.X, effect.Y));
                }

                foreach (var effect in effects.BloomTimingPoints)
                {
                    using (PostProcessingContainer.BeginAbsoluteSequence(effect.StartTime))
                    {
                        // Bloom is switched at every timing point, but its parameters change only
                        // when that point enables it.
                        ppc.EnableFilter(AdofaiFilter.Bloom, effect.Enabled);

                        if (effect.Enabled)
                            ppc.ChangeBloomTo(effect, effect.Duration, effect.Easing);
                    }
                }

                foreach (var filter in effects.Filters)
                {
                    // These three filters are skipped entirely and receive no transforms here.
                    switch (filter.Filter)
                    {
                        case AdofaiFilter.MotionBlur:
                        case AdofaiFilter.Petals:
                        case AdofaiFilter.PetalsInstant:
                            continue;
                    }

                    // Reset for each filter, so a disabled first point issues no call and
                    // EnableFilter runs only on changes; points enabled, enabled, disabled give
                    // EnableFilter(true) at the first, only an intensity change at the second, and
                    // EnableFilter(false) at the third.
                    bool lastEnabled = false;

                    foreach (var effect in filter.TimingPoints)
                    {
                        using (PostProcessingContainer.BeginAbsoluteSequence(effect.StartTime))
                        {
                            if (effect.Enabled != lastEnabled)
                                ppc.EnableFilter(filter.Filter, effect.Enabled);

                            if (hasIntensityParameter(filter.Filter) && effect.Enabled)
                                ppc.ChangeFilterTo(filter.Filter, effect.Intensity, effect.Duration, effect.Easing);
                        }

                        lastEnabled = effect.Enabled;
                    }
                }
            }
        }

        public void AddFlashes(List<Flash> flashes, bool legacy)
        {
            foreach (var f in flashes)
            {
                if (f.Foreground)
                {
                    // A zero-duration keyframe snaps the layer to the start colour, then the
                    // second one eases it to the end colour over the flash's duration.
                    fgFlashes.Add(f.StartColor, f.StartTime, 0d, Easing.None);
                    fgFlashes.Add(f.EndColor, f.StartTime, f.Duration, f.Easing);

                    // In legacy mode a flash on one layer also clears the other layer to
                    // transparent at the same moment.
                    if (legacy)
                        bgFlashes.Add(Color4.Transparent, f.StartTime, 0d, Easing.None);
                }
                else
                {
                    bgFlashes.Add(f.StartColor, f.StartTime, 0d, Easing.None);
                    bgFlashes.Add(f.EndColor, f.StartTime, f.Duration, f.Easing);

                    if (legacy)
                        fgFlashes.Add(Color4.Transparent, f.StartTime, 0d, Easing.None);
                }
            }
        }

        public void UpdateCountdown(double startTime, double beatLength)
        {
            // States fall on the four beats before the start; with startTime 10000 and beatLength
            // 500 they are Three at 8000, Two at 8500, One at 9000, Go at 9500 and None at 10000.
            countdown.AddState(CountdownStateEnum.Three, startTime - (beatLength * 4));
            countdown.AddState(CountdownStateEnum.Two, startTime - (beatLength * 3));
            countdown.AddState(CountdownStateEnum.One, startTime - (beatLength * 2));
            countdown.AddState(CountdownStateEnum.Go, startTime - (beatLength * 1));
            countdown.AddState(CountdownStateEnum.None, startTime);
        }

        /// <summary>
        /// Assigned in the constructor as the topmost child of the post-processing container.
        /// </summary>
        private YosoCountdown countdown;

        private partial class CameraViewContainer : Container
        {
            [Resolved]
            private AdofaiPlayfieldState playfieldState { get; set; }

            /// <summary>
            /// Applies the shared scale and rotation each frame, so everything inside turns and
            /// zooms with the camera.
            /// </summary>
            protected override void Update()
            {
                base.Update();
                Scale = new Vector2(playfieldState.Scale);
                Rotation = playfieldState.Rotation;
            }
        }

        private partial class BGFlash : Box
        {
            public BGFlash()
            {
                Anchor = Anchor.Centre;
                Origin = Anchor.Centre;
                RelativeSizeAxes = Axes.Both;
                Colour = Colour4.Transparent;
            }

            [Resolved]
            private AdofaiPlayfieldState playfieldState { get; set; }

            /// <summary>
            /// Counters the parent's transform: the parent's scale times ScreenScale nets to 1, and
            /// the negated rotation nets to 0, so the flash stays full-screen and upright whatever
            /// the camera does.
            /// </summary>
            protected override void Update()
            {
                base.Update();

                Scale = playfieldState.ScreenScale;
                Rotation = -playfieldState.Rotation;
            }
        }

        private partial class PathContainer : Container, IAdofaiEntity
        {
            /// <summary>
            /// Kept in the hierarchy even when not alive, so the path is not removed from the main
            /// content while outside its lifetime.
            /// </summary>
            public override bool RemoveWhenNotAlive => false;

            public EntityDescriptor EntityDescriptor { get; set; }

            public int CurrentLegacyDepth { get; set; }

            /// <summary>
            /// Every list defaults to a neutral value (zero offsets, unit scale, full alpha,
            /// white), so the path draws untransformed unless keyframes are added.
            /// </summary>
            public AdofaiTransformList<float> XOffsets { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<float> YOffsets { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<float> XPivotOffsets { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<float> YPivotOffsets { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<Vector2> Scales { get; set; } = new AdofaiTransformList<Vector2>(Vector2.One);

            public AdofaiTransformList<float> Rotations { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<Vector2> Parallaxes { get; set; } = new AdofaiTransformList<Vector2>(Vector2.Zero);
            public AdofaiTransformList<float> XParallaxOffsets { get; set; } = new AdofaiTransformList<float>(0);
            public AdofaiTransformList<float> YParallaxOffsets { get; set; } = new AdofaiTransformList<float>(0);

            public AdofaiTransformList<float> Alphas { get; set; } = new AdofaiTransformList<float>(1);
            public AdofaiTransformList<Color4> Colours { get; set; } = new AdofaiTransformList<Color4>(Color4.White);
            public AdofaiTransformList<int> LegacyDepths { get; set; } = new AdofaiTransformList<int>(0);

            public PathContainer()
            {
                Anchor = Anchor.Centre;
                Origin = Anchor.Centre;
                // AlwaysPresent keeps the container updating and measured even when HidePath has
                // taken its alpha to 0.
                AlwaysPresent = true;
            }
        }
    }
}
