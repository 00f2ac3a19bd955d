// Stand-in for the osu! framework: draw nodes (a snapshot of a drawable for the draw thread) and buffered drawing; headless, never run.
using System;
using System.Collections.Generic;
using osu.Framework.Allocation;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Shaders;
using osuTK;
using osuTK.Graphics;

namespace osu.Framework.Graphics
{
    public class DrawNode : IDisposable
    {
        protected IDrawable Source { get; }

        protected DrawInfo DrawInfo { get; private set; }

        protected DrawColourInfo DrawColourInfo { get; private set; }

        public DrawNode(IDrawable source)
        {
            Source = source;
        }

        /// <summary>Copies what drawing needs from <see cref="Source"/>.</summary>
        public virtual void ApplyState()
        {
            DrawInfo = Source.DrawInfo;
            DrawColourInfo = Source.DrawColourInfo;
        }

        public virtual void Draw(IRenderer renderer)
        {
            renderer.SetBlend(DrawColourInfo.Blending);
        }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            if (IsDisposed) return;

            Dispose(true);
            IsDisposed = true;
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    /// <summary>A draw node whose <see cref="Children"/> are the child draw nodes of its drawable.</summary>
    public interface ICompositeDrawNode
    {
        List<DrawNode> Children { get; set; }

        /// <summary>Whether the child draw nodes should be made (again) for this frame.</summary>
        bool AddChildDrawNodes { get; }
    }

    /// <summary>A drawable that draws its content into a frame buffer first.</summary>
    public interface IBufferedDrawable : IDrawable
    {
        IShader TextureShader { get; }
        Color4 BackgroundColour { get; }
        DrawColourInfo? FrameBufferDrawColour { get; }
        Vector2 FrameBufferScale { get; }
    }

    /// <summary>
    /// The frame buffers of a buffered drawable, kept across its draw nodes: a main buffer and effect
    /// buffers that passes ping-pong between. Made by the renderer on first draw.
    /// </summary>
    public class BufferedDrawNodeSharedData : IDisposable
    {
        private readonly RenderBufferFormat[] mainBufferFormats;
        private readonly IFrameBuffer[] effectBuffers;
        private int currentEffectBuffer = -1;

        public BufferedDrawNodeSharedData(int effectBufferCount = 0, RenderBufferFormat[] mainBufferFormats = null)
        {
            effectBuffers = new IFrameBuffer[effectBufferCount];
            this.mainBufferFormats = mainBufferFormats;
        }

        public IFrameBuffer MainBuffer { get; private set; }

        public bool IsInitialised => MainBuffer != null;

        /// <summary>The buffer last drawn into: the main buffer until an effect buffer was taken.</summary>
        public IFrameBuffer CurrentEffectBuffer => currentEffectBuffer < 0 ? MainBuffer : effectBuffers[currentEffectBuffer];

        /// <summary>The next effect buffer, which becomes the current one.</summary>
        public IFrameBuffer GetNextEffectBuffer()
        {
            if (effectBuffers.Length == 0) return MainBuffer;

            currentEffectBuffer = (currentEffectBuffer + 1) % effectBuffers.Length;
            return effectBuffers[currentEffectBuffer];
        }

        public void ResetCurrentEffectBuffer() => currentEffectBuffer = -1;

        public void Initialise(IRenderer renderer)
        {
            if (IsInitialised) return;

            MainBuffer = renderer.CreateFrameBuffer(mainBufferFormats);
            for (int i = 0; i < effectBuffers.Length; i++)
                effectBuffers[i] = renderer.CreateFrameBuffer();
        }

        public void Dispose()
        {
            MainBuffer?.Dispose();
            foreach (var b in effectBuffers) b?.Dispose();
            MainBuffer = null;
        }
    }

    /// <summary>Draws <see cref="Child"/> into the main buffer (<see cref="PopulateContents"/>), then that buffer to the screen (<see cref="DrawContents"/>).</summary>
    public class BufferedDrawNode : DrawNode
    {
        protected new IBufferedDrawable Source => (IBufferedDrawable)base.Source;

        protected DrawNode Child { get; }

        protected BufferedDrawNodeSharedData SharedData { get; }

        protected RectangleF DrawRectangle { get; private set; }

        public BufferedDrawNode(IBufferedDrawable source, DrawNode child, BufferedDrawNodeSharedData sharedData)
            : base(source)
        {
            Child = child;
            SharedData = sharedData;
        }

        /// <summary>Headless there is no cached frame to reuse, so every draw redraws.</summary>
        protected bool RequiresRedraw => true;

        public bool AddChildDrawNodes => RequiresRedraw;

        public override void ApplyState()
        {
            base.ApplyState();
            DrawRectangle = Source.DrawRectangle;
            Child.ApplyState();
        }

        public override void Draw(IRenderer renderer)
        {
            SharedData.Initialise(renderer);

            if (RequiresRedraw)
            {
                SharedData.ResetCurrentEffectBuffer();
                PopulateContents(renderer);
            }

            base.Draw(renderer);
            DrawContents(renderer);
        }

        protected virtual void PopulateContents(IRenderer renderer)
        {
            using (BindFrameBuffer(SharedData.MainBuffer))
                Child.Draw(renderer);
        }

        protected virtual void DrawContents(IRenderer renderer)
            => renderer.DrawFrameBuffer(SharedData.CurrentEffectBuffer, DrawRectangle, DrawColourInfo.Colour);

        /// <summary>Binds the buffer until the result is disposed.</summary>
        protected IDisposable BindFrameBuffer(IFrameBuffer frameBuffer)
        {
            frameBuffer.Bind();
            return new InvokeOnDisposal(frameBuffer.Unbind);
        }

        protected override void Dispose(bool isDisposing)
        {
            base.Dispose(isDisposing);
            Child?.Dispose();
        }
    }
}
