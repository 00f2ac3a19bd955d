/*
 * A container that draws its children into a framebuffer and then runs that image through a chain
 * of full-screen shader passes. The constructor builds a fixed list of filter objects and marks
 * which ones to compile from the list it is given. load then compiles only those shaders and
 * fetches their textures. Each Update decides whether the chain runs at all and invalidates the
 * draw node, which copies the time, flags and filter list in ApplyState. The draw node runs the
 * enabled passes in list order, draws the last buffer, and hands its texture or null to Action.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Rendering.Vertices;
using osu.Framework.Graphics.Shaders;
using osu.Framework.Graphics.Textures;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;
using osuTK;
using osuTK.Graphics;
using osuTK.Graphics.ES30;
using System;
using System.Collections.Generic;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing
{
    public partial class PostProcessingContainer : Container, IBufferedDrawable
    {
        /// <summary>
        /// Called from the draw node on every draw, through onBufferReceived. It receives the final
        /// effect buffer's texture only when the chain ran with HallOfMirrors on; otherwise it
        /// receives null.
        /// </summary>
        public Action<Texture> Action;

        #region Filters

        /// <summary>
        /// Every filter field is also an entry in Shaders. The order of the array built in the
        /// constructor, not this declaration order, decides the order in which passes run.
        /// </summary>
        private readonly VHSShader vhs;
        private readonly TimeShader funk;
        private readonly AdofaiShader edgeBlackLine;
        private readonly LedShader led;
        private readonly ResolutionShader superDot;
        private readonly HexagonShader hexagon;
        private readonly BlurFocusShader blurFocus;
        private readonly WeatherShader staticShader;
        private readonly ResolutionIntensityShader oilPaint;
        private readonly PosterizeShader posterize;
        private readonly ContrastShader contrast;
        private readonly SharpenShader sharpen;
        private readonly WaterDropShader waterDrop;
        private readonly LightWaterShader lightWater;
        private readonly FisheyeShader fisheye;
        private readonly ResolutionTimeShader fifties;
        private readonly ResolutionTimeShader eighties;
        private readonly DrawingShader drawing;
        private readonly ResolutionTimeShader arcade;
        private readonly TimeShader glitch;
        private readonly IntensityTimeShader compression;
        private readonly WavesShader waves;
        private readonly TimeShader nightVision;
        private readonly PixelateShader pixelate;
        private readonly IntensityShader sepia;
        private readonly IntensityShader grayscale;
        private readonly RainShader rain;
        private readonly AdofaiShader invert;
        private readonly AdofaiShader weird3D;
        private readonly BlizzardShader blizzard;
        private readonly AdofaiShader neon;
        private readonly AdofaiShader handheld;
        private readonly PixelSnowShader pixelSnow;
        private readonly IntensityTimeShader grain;
        private readonly AberrationShader aberration;
        private readonly AdofaiShader tunnel;
        private readonly BlurShader blur;
        private readonly ResolutionIntensityShader gaussianBlur;
        private readonly BloomShader bloom;
        private readonly ScreenTilingShader tiling;
        private readonly ScreenScrollShader scroll;
        private readonly AdofaiShader empty;

        #endregion

        #region Properties

        /// <summary>
        /// Assigned in load, so it is null until dependencies are loaded. It is the plain texture
        /// shader the buffered draw node uses to draw its framebuffers.
        /// </summary>
        public IShader TextureShader { get; private set; }
        /// <summary>
        /// Transparent black, so areas the children do not cover stay empty in the buffer instead
        /// of taking a colour.
        /// </summary>
        public Color4 BackgroundColour => new Color4(0, 0, 0, 0);
        public DrawColourInfo? FrameBufferDrawColour => DrawColourInfo;
        public Vector2 FrameBufferScale => Vector2.One;

        /// <summary>
        /// One main buffer with a D32S8 depth-stencil format plus two effect buffers. Passes
        /// alternate between the two effect buffers. The container disposes it in Dispose.
        /// </summary>
        private readonly BufferedDrawNodeSharedData sharedData = new BufferedDrawNodeSharedData(2, new[] { RenderBufferFormat.D32S8 });
        /// <summary>
        /// Computed in Update by updateEmptyShader and copied into the draw node in ApplyState. The
        /// draw node only reads that copy.
        /// </summary>
        private bool applyPostProcessing;

        /// <summary>
        /// When true, the chain runs even if no filter is drawn, because the Empty pass is enabled.
        /// The final buffer's texture is then handed to Action.
        /// </summary>
        public bool HallOfMirrors { get; set; }

        /// <summary>
        /// Each bool property only forwards Enabled to one filter object. Enabling a filter that
        /// was not in the constructor's list leaves its Compile flag false, so load never gives it
        /// a shader.
        /// </summary>
        public bool Tunnel
        {
            get => tunnel.Enabled;
            set => tunnel.Enabled = value;
        }

        public bool Handheld
        {
            get => handheld.Enabled;
            set => handheld.Enabled = value;
        }

        public bool Invert
        {
            get => invert.Enabled;
            set => invert.Enabled = value;
        }

        public bool Neon
        {
            get => neon.Enabled;
            set => neon.Enabled = value;
        }

        public bool NightVision
        {
            get => nightVision.Enabled;
            set => nightVision.Enabled = value;
        }

        public bool Weird3D
        {
            get => weird3D.Enabled;
            set => weird3D.Enabled = value;
        }

        public bool SuperDot
        {
            get => superDot.Enabled;
            set => superDot.Enabled = value;
        }

        public bool Arcade
        {
            get => arcade.Enabled;
            set => arcade.Enabled = value;
        }

        public bool EightiesTV
        {
            get => eighties.Enabled;
            set => eighties.Enabled = value;
        }

        public bool FiftiesTV
        {
            get => fifties.Enabled;
            set => fifties.Enabled = value;
        }

        public bool Funk
        {
            get => funk.Enabled;
            set => funk.Enabled = value;
        }

        public bool EdgeBlackLine
        {
            get => edgeBlackLine.Enabled;
            set => edgeBlackLine.Enabled = value;
        }

        public bool Glitch
        {
            get => glitch.Enabled;
            set => glitch.Enabled = value;
        }

        public bool Aberration
        {
            get => aberration.Enabled;
            set => aberration.Enabled = value;
        }

        /// <summary>
        /// Each float property forwards Intensity to the matching filter object, with no clamping
        /// here.
        /// </summary>
        public float AberrationIntensity
        {
            get => aberration.Intensity;
            set => aberration.Intensity = value;
        }

        public bool Fisheye
        {
            get => fisheye.Enabled;
            set => fisheye.Enabled = value;
        }

        public float FisheyeIntensity
        {
            get => fisheye.Intensity;
            set => fisheye.Intensity = value;
        }

        public bool Compression
        {
            get => compression.Enabled;
            set => compression.Enabled = value;
        }

        public float CompressionIntensity
        {
            get => compression.Intensity;
            set => compression.Intensity = value;
        }

        public bool Drawing
        { 
            get => drawing.Enabled;
            set => drawing.Enabled = value;
        }

        public float DrawingIntensity
        {
            get => drawing.Intensity;
            set => drawing.Intensity = value;
        }

        public bool Grain
        {
            get => grain.Enabled;
            set => grain.Enabled = value;
        }

        public float GrainIntensity
        {
            get => grain.Intensity;
            set => grain.Intensity = value;
        }

        public bool Grayscale
        {
            get => grayscale.Enabled;
            set => grayscale.Enabled = value;
        }

        public float GrayscaleIntensity
        {
            get => grayscale.Intensity;
            set => grayscale.Intensity = value;
        }

        public bool PixelSnow
        {
            get => pixelSnow.Enabled;
            set => pixelSnow.Enabled = value;
        }

        public float PixelSnowIntensity
        {
            get => pixelSnow.Intensity;
            set => pixelSnow.Intensity = value;
        }

        public bool Rain
        {
            get => rain.Enabled;
            set => rain.Enabled = value;
        }

        public float RainIntensity
        {
            get => rain.Intensity;
            set => rain.Intensity = value;
        }

        public bool Sepia
        {
            get => sepia.Enabled;
            set => sepia.Enabled = value;
        }

        public float SepiaIntensity
        {
            get => sepia.Intensity;
            set => sepia.Intensity = value;
        }

        public bool Static
        {
            get => staticShader.Enabled;
            set => staticShader.Enabled = value;
        }

        public float StaticIntensity
        {
            get => staticShader.Intensity;
            set => staticShader.Intensity = value;
        }

        public bool Waves
        {
            get => waves.Enabled;
            set => waves.Enabled = value;
        }

        public float WavesIntensity
        {
            get => waves.Intensity;
            set => waves.Intensity = value;
        }

        public bool Blizzard
        {
            get => blizzard.Enabled;
            set => blizzard.Enabled = value;
        }

        public float BlizzardIntensity
        {
            get => blizzard.Intensity;
            set => blizzard.Intensity = value;
        }

        public bool LED
        {
            get => led.Enabled;
            set => led.Enabled = value;
        }

        public float LEDIntensity
        {
            get => led.Intensity;
            set => led.Intensity = value;
        }

        public bool VHS
        {
            get => vhs.Enabled;
            set => vhs.Enabled = value;
        }

        public float VHSIntensity
        {
            get => vhs.Intensity;
            set => vhs.Intensity = value;
        }

        public bool Sharpen
        {
            get => sharpen.Enabled;
            set => sharpen.Enabled = value;
        }

        public float SharpenIntensity
        {
            get => sharpen.Intensity;
            set => sharpen.Intensity = value;
        }

        public bool Posterize
        {
            get => posterize.Enabled;
            set => posterize.Enabled = value;
        }

        public float PosterizeIntensity
        {
            get => posterize.Intensity;
            set => posterize.Intensity = value;
        }

        public bool Contrast
        {
            get => contrast.Enabled;
            set => contrast.Enabled = value;
        }

        public float ContrastIntensity
        {
            get => contrast.Intensity;
            set => contrast.Intensity = value;
        }

        public bool OilPaint
        {
            get => oilPaint.Enabled;
            set => oilPaint.Enabled = value;
        }

        public float OilPaintIntensity
        {
            get => oilPaint.Intensity;
            set => oilPaint.Intensity = value;
        }

        public bool WaterDrop
        {
            get => waterDrop.Enabled;
            set => waterDrop.Enabled = value;
        }

        public float WaterDropIntensity
        {
            get => waterDrop.Intensity;
            set => waterDrop.Intensity = value;
        }

        public bool LightWater
        {
            get => lightWater.Enabled;
            set => lightWater.Enabled = value;
        }

        public float LightWaterIntensity
        {
            get => lightWater.Intensity;
            set => lightWater.Intensity = value;
        }

        public bool HexagonBlack
        {
            get => hexagon.Enabled;
            set => hexagon.Enabled = value;
        }

        public float HexagonBlackIntensity
        {
            get => hexagon.Intensity;
            set => hexagon.Intensity = value;
        }

        public bool BlurFocus
        {
            get => blurFocus.Enabled;
            set => blurFocus.Enabled = value;
        }

        public float BlurFocusIntensity
        {
            get => blurFocus.Intensity;
            set => blurFocus.Intensity = value;
        }

        public bool Blur
        {
            get => blur.Enabled;
            set => blur.Enabled = value;
        }

        public float BlurIntensity
        {
            get => blur.Intensity;
            set => blur.Intensity = value;
        }

        public bool GaussianBlur
        {
            get => gaussianBlur.Enabled;
            set => gaussianBlur.Enabled = value;
        }

        public float GaussianBlurIntensity
        {
            get => gaussianBlur.Intensity;
            set => gaussianBlur.Intensity = value;
        }

        public bool Pixelate
        {
            get => pixelate.Enabled;
            set => pixelate.Enabled = value;
        }

        public float PixelateIntensity
        {
            get => pixelate.Intensity;
            set => pixelate.Intensity = value;
        }

        public bool Bloom
        {
            get => bloom.Enabled;
            set => bloom.Enabled = value;
        }

        public BloomTimingPoint BloomValue
        {
            // The getter builds a new value on each read, and the (int) cast truncates the bloom
            // intensity toward zero, so 2.7 reads back as 2. Because of that, a get followed by a
            // set can change the intensity.
            get => new BloomTimingPoint { R = bloom.RGB.X, G = bloom.RGB.Y, B = bloom.RGB.Z, Threshold = bloom.Threshold, Intensity = (int)bloom.Intensity };
            set
            {
                bloom.RGB = new Vector3(value.R, value.G, value.B);
                bloom.Intensity = value.Intensity;
                bloom.Threshold = value.Threshold;
            }
        }

        /// <summary>
        /// Forwarded straight to the tiling filter. Its effect only shows when that filter is
        /// enabled and compiled.
        /// </summary>
        public Vector2 Tiling
        {
            get => tiling.Tiling;
            set => tiling.Tiling = value;
        }

        public ScrollTimingPoint Scroll
        {
            get => scroll.TimingPoint;
            set => scroll.TimingPoint = value;
        }

        /// <summary>
        /// The fixed filter list, in pass order. The draw node copies its references every
        /// ApplyState, so later changes to this list reach the draw side on the next invalidation.
        /// </summary>
        public List<AdofaiShader> Shaders { get; } = new List<AdofaiShader>();

        /// <summary>
        /// filtersToCompile must not be null, because Contains is called on it for every filter.
        /// Duplicate entries have no extra effect.
        /// </summary>
        public PostProcessingContainer(List<AdofaiFilter> filtersToCompile)
        {
            // Each element both assigns its field and adds the object to Shaders. Moving an
            // element here changes the order in which its pass runs relative to the others. Empty
            // is last.
            Shaders.AddRange(new AdofaiShader[]
            {
                vhs = new VHSShader(),

                funk = new TimeShader(AdofaiFilter.Funk),

                led = new LedShader(),

                staticShader = new WeatherShader(AdofaiFilter.Static),

                fisheye = new FisheyeShader(),

                fifties = new ResolutionTimeShader(AdofaiFilter.FiftiesTV),
                eighties = new ResolutionTimeShader(AdofaiFilter.EightiesTV),

                drawing = new DrawingShader(),

                arcade = new ResolutionTimeShader(AdofaiFilter.Arcade),

                glitch = new TimeShader(AdofaiFilter.Glitch),

                compression = new IntensityTimeShader(AdofaiFilter.Compression),

                waves = new WavesShader(),

                nightVision = new TimeShader(AdofaiFilter.NightVision),
                pixelate = new PixelateShader(),

                sepia = new IntensityShader(AdofaiFilter.Sepia),
                grayscale = new IntensityShader(AdofaiFilter.Grayscale),

                rain = new RainShader(),

                invert = new AdofaiShader(AdofaiFilter.Invert),

                weird3D = new AdofaiShader(AdofaiFilter.Weird3D),

                // snow
                blizzard = new BlizzardShader(),

                neon = new AdofaiShader(AdofaiFilter.Neon),

                // camera shake
                handheld = new AdofaiShader(AdofaiFilter.Handheld),

                pixelSnow = new PixelSnowShader(),

                grain = new IntensityTimeShader(AdofaiFilter.Grain),

                aberration = new AberrationShader(),

                tunnel = new AdofaiShader(AdofaiFilter.Tunnel),

                posterize = new PosterizeShader(),

                hexagon = new HexagonShader(),

                blur = new BlurShader(),
                blurFocus = new BlurFocusShader(),
                gaussianBlur = new ResolutionIntensityShader(AdofaiFilter.GaussianBlur),

                sharpen = new SharpenShader(),
                contrast = new ContrastShader(),
                waterDrop = new WaterDropShader(),

                edgeBlackLine = new AdofaiShader(AdofaiFilter.EdgeBlackLine),
                oilPaint = new ResolutionIntensityShader(AdofaiFilter.OilPaint),

                lightWater = new LightWaterShader(),

                superDot = new ResolutionShader(AdofaiFilter.SuperDot),

                bloom = new BloomShader(),

                // tiling
                tiling = new ScreenTilingShader(),

                scroll = new ScreenScrollShader(),

                empty = new AdofaiShader(AdofaiFilter.Empty)
            });

            // Compile is true exactly when the filter's enum value appears in filtersToCompile.
            // load uses this flag to skip shaders that will never be needed.
            foreach (var shader in Shaders)
                shader.Compile = filtersToCompile.Contains(shader.Filter);
        }

        #endregion

        #region Load and Update

        /// <summary>
        /// Runs before the container is first updated. Only filters marked Compile get a Shader and
        /// textures; the rest keep whatever defaults they had.
        /// </summary>
        [BackgroundDependencyLoader]
        private void load(ShaderManager shaders, TextureStore textures)
        {
            // default osu! shader for the framebuffers
            TextureShader = shaders.Load("Texture2D", "Texture");

            foreach (var shader in Shaders)
                if (shader.Compile)
                {
                    // The fragment shader name is the filter's enum name in lower case plus
                    // "_yoso", with the "PostProcessing" vertex shader. For example, GaussianBlur
                    // loads "gaussianblur_yoso".
                    shader.Shader = shaders.Load("PostProcessing", shader.Filter.ToString().ToLowerInvariant() + "_yoso");
                    // Texture names keep the enum's original casing and add a zero-based index. A
                    // filter with TextureCount 2 named Rain fetches "shaders/Rain-0" and
                    // "shaders/Rain-1".
                    for (int t = 0; t < shader.TextureCount; ++t)
                        shader.Textures[t] = textures.Get($"shaders/{shader.Filter}-{t}");
                }
        }

        /// <summary>
        /// The steps must run in this order: applyPostProcessing and the Empty flag are set first,
        /// and only then is the draw node invalidated.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            updateEmptyShader();
            // Forces the draw node to run ApplyState every frame. This keeps the time and the
            // enable flags current even when nothing else in the container changed.
            Invalidate(Invalidation.DrawNode);
        }

        /// <summary>
        /// Scans Shaders for any filter other than Empty whose ShouldBeDrawn is true and stops at
        /// the first one found.
        /// </summary>
        private void updateEmptyShader()
        {
            var anyFilterDrawn = false;
            foreach (var shader in Shaders)
                if (shader.Filter is not AdofaiFilter.Empty && shader.ShouldBeDrawn)
                {
                    anyFilterDrawn = true;
                    break;
                }

            // anyFilterDrawn ends up true when any filter other than Empty will draw this frame. The
            // chain runs if that is true or if Hall of Mirrors is on.
            applyPostProcessing = HallOfMirrors || anyFilterDrawn;
            // Empty is enabled only when HallOfMirrors is on and nothing else draws. With
            // HallOfMirrors on and Blur drawing, Empty is off and Blur alone produces the buffer.
            // With HallOfMirrors off, Empty is always off.
            empty.Enabled = HallOfMirrors && !anyFilterDrawn;
        }

        /// <summary>
        /// Ignores the incoming maskingBounds and uses this container's own screen-space bounding
        /// box. Children are therefore masked only by this container's area.
        /// </summary>
        protected override RectangleF ComputeChildMaskingBounds(RectangleF maskingBounds)
            => ScreenSpaceDrawQuad.AABBFloat;

        /// <summary>
        /// Each draw node forwards its buffer callback through onBufferReceived. That method reads
        /// the container's Action at call time, so reassigning Action later still takes effect.
        /// </summary>
        protected override DrawNode CreateDrawNode()
            => new PostProcessingContainerDrawNode(this, sharedData)
            {
                Action = onBufferReceived
            };

        private void onBufferReceived(Texture t)
        {
            Action?.Invoke(t);
        }

        /// <summary>
        /// Always updates the children, whatever the base class would decide.
        /// </summary>
        protected override bool RequiresChildrenUpdate => true;

        /// <summary>
        /// sharedData holds the framebuffers, so it is released after the base disposal.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            sharedData.Dispose();
        }

        #endregion

        #region Draw Node

        /// <summary>
        /// The draw-side half of the container. It holds its own copies of the time, the flags and
        /// the filter list, taken in ApplyState, and uses sharedData's buffers to run the passes.
        /// </summary>
        protected class PostProcessingContainerDrawNode : BufferedDrawNode, ICompositeDrawNode
        {
            protected new PostProcessingContainer Source => (PostProcessingContainer)base.Source;
            protected CompositeDrawable.CompositeDrawableDrawNode Child => (CompositeDrawable.CompositeDrawableDrawNode)base.Child;

            public List<DrawNode> Children
            {
                get => Child.Children;
                set => Child.Children = value;
            }

            /// <summary>
            /// Child draw nodes are only regenerated when the buffered node needs to be redrawn.
            /// </summary>
            public new bool AddChildDrawNodes => base.RequiresRedraw;

            public Action<Texture> Action;

            public PostProcessingContainerDrawNode(PostProcessingContainer source, BufferedDrawNodeSharedData sharedData)
                : base(source, new CompositeDrawable.CompositeDrawableDrawNode(source), sharedData)
            {
                // Converts each TexturedVertex2D from the framebuffer draw into the wider
                // PostProcessingVertex. The lambda reads ppQuadBatch when it runs, which works
                // because drawEffectBuffers creates the batch before any draw.
                addVertexAction = v => ppQuadBatch.Add(new PostProcessingVertex
                {
                    Position = v.Position,
                    TexturePosition = v.TexturePosition,
                    TextureRect = v.TextureRect
                });
            }

            private readonly List<AdofaiShader> shaders = new List<AdofaiShader>();
            private readonly Action<TexturedVertex2D> addVertexAction;
            private IVertexBatch<PostProcessingVertex> ppQuadBatch;
            private float absoluteTime;
            private float relativeTime;
            private bool homEnabled;
            private bool applyPostProcessing;

            public override void ApplyState()
            {
                base.ApplyState();

                absoluteTime = (float)Source.Time.Current;
                // Gives time in seconds wrapped into a 100-second range, offset by 100000 ms. For
                // example, 2500 ms becomes 102.5 % 100 = 2.5, and -5000 ms becomes 95. Below
                // -100000 ms the C# remainder stays negative, so -150000 gives -50.
                relativeTime = ((absoluteTime + 100000) / 1000f) % 100;
                homEnabled = Source.HallOfMirrors;
                applyPostProcessing = Source.applyPostProcessing;

                // Only the list is copied. The filter objects themselves are shared with the
                // container, so each pass reads their enable flags and intensities as they are
                // when the pass runs.
                shaders.Clear();
                shaders.AddRange(Source.Shaders);
            }

            /// <summary>
            /// The base call draws the children into the main buffer. The passes then read from
            /// that buffer.
            /// </summary>
            protected override void PopulateContents(IRenderer renderer)
            {
                base.PopulateContents(renderer);

                if (applyPostProcessing)
                {
                    // Scissoring is turned off so the full-buffer passes are not cropped by an
                    // outer scissor rectangle. The previous state is restored afterwards.
                    renderer.PushScissorState(false);

                    drawEffectBuffers(renderer);

                    renderer.PopScissorState();
                }
            }

            /// <summary>
            /// With the chain active, the last effect buffer is drawn in place of the base output.
            /// Without it, the base draws the buffer normally, and Action still runs with null.
            /// </summary>
            protected override void DrawContents(IRenderer renderer)
            {
                if (applyPostProcessing)
                {
                    // draw main framebuffer
                    renderer.DrawFrameBuffer(SharedData.CurrentEffectBuffer, DrawRectangle, DrawColourInfo.Colour);

                    // The texture is handed over only with HallOfMirrors on. If a filter drew but
                    // HallOfMirrors is off, the callback gets null.
                    Action?.Invoke(homEnabled ? SharedData.CurrentEffectBuffer.Texture : null);
                }
                else
                {
                    base.DrawContents(renderer);

                    Action?.Invoke(null);
                }
            }

            /// <summary>
            /// Each drawn filter reads the current buffer and writes the next one, so the result
            /// chains. Starting from the main buffer, three passes go main→A, A→B, B→A, and
            /// DrawContents then shows A.
            /// </summary>
            private void drawEffectBuffers(IRenderer renderer)
            {
                foreach (var shader in shaders)
                    if (shader.ShouldBeDrawn)
                    {
                        // Created on first use with room for one quad, then reused for every pass
                        // and frame until the node is disposed.
                        if (ppQuadBatch == null)
                            ppQuadBatch = renderer.CreateQuadBatch<PostProcessingVertex>(1, 1);

                        var current = SharedData.CurrentEffectBuffer;
                        var target = SharedData.GetNextEffectBuffer();

                        // Turning blending off makes the pass output replace the target's contents
                        // instead of mixing with what the buffer held from earlier passes.
                        renderer.SetBlend(BlendingParameters.None);

                        using (BindFrameBuffer(target))
                        {
                            // Each filter chooses whether it gets the wrapped relativeTime or the
                            // raw clock time in milliseconds. Uniforms are sized to the target
                            // buffer.
                            shader.ApplyUniforms(renderer, target.Size, shader.TimeFormat == ShaderTimeFormat.Relative ? relativeTime : absoluteTime);
                            shader.Shader.Bind();

                            // Draws the whole of the current buffer's texture. addVertexAction
                            // routes the vertices into ppQuadBatch so that TextureRect reaches the
                            // bound shader.
                            renderer.DrawFrameBuffer(current, new RectangleF(Vector2.Zero, current.Texture.Size), Color4.White, addVertexAction);
                            shader.Shader.Unbind();
                        }
                    }
            }

            protected override void Dispose(bool isDisposing)
            {
                base.Dispose(isDisposing);
                // The filter objects are shared with the container, so this releases their buffers
                // from the draw side. The quad batch is released after them.
                shaders.ForEach(s => s.DisposeBuffer());
                ppQuadBatch?.Dispose();
            }

            /// <summary>
            /// The vertex layout is two, two and four floats, in this field order, and it must
            /// match the attributes the post-processing vertex shader reads.
            /// </summary>
            public struct PostProcessingVertex : IEquatable<PostProcessingVertex>, IVertex
            {
                [VertexMember(2, VertexAttribPointerType.Float)]
                public Vector2 Position;

                [VertexMember(2, VertexAttribPointerType.Float)]
                public Vector2 TexturePosition;

                [VertexMember(4, VertexAttribPointerType.Float)]
                public Vector4 TextureRect;

                /// <summary>
                /// Vertices are equal only when all three fields match.
                /// </summary>
                public readonly bool Equals(PostProcessingVertex other)
                    => Position.Equals(other.Position) && TexturePosition.Equals(other.TexturePosition) && TextureRect.Equals(other.TextureRect);
            }
        }

        #endregion
    }
}
