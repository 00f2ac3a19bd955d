// Stand-in for the osu! framework: the renderer's interface and its state types; headless, no renderer draws anything.
using System;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Primitives;
using osu.Framework.Graphics.Rendering.Vertices;
using osu.Framework.Graphics.Textures;
using osuTK;

namespace osu.Framework.Graphics.Rendering
{
    public interface IRenderer
    {
        /// <summary>A 1x1 white texture, for drawing plain colours.</summary>
        Texture WhitePixel { get; }

        void DrawQuad(Texture texture, Quad vertexQuad, ColourInfo colour, RectangleF? drawRectangle = null, Action<TexturedVertex2D> vertexAction = null,
                      Vector2? inflationPercentage = null, Vector2? blendRangeOverride = null, RectangleF? textureCoords = null);

        /// <summary>Draws the frame buffer's texture over <paramref name="drawRectangle"/>.</summary>
        void DrawFrameBuffer(IFrameBuffer frameBuffer, RectangleF drawRectangle, ColourInfo colour, Action<TexturedVertex2D> vertexAction = null);

        bool BindTexture(Texture texture, int unit = 0);

        void SetBlend(BlendingParameters blendingParameters);

        void PushScissorState(bool enabled);
        void PopScissorState();

        void PushDepthInfo(DepthInfo depthInfo);
        void PopDepthInfo();

        void PushStencilInfo(StencilInfo stencilInfo);
        void PopStencilInfo();

        IFrameBuffer CreateFrameBuffer(RenderBufferFormat[] renderBufferFormats = null);

        IUniformBuffer<TData> CreateUniformBuffer<TData>() where TData : unmanaged, IEquatable<TData>;

        IVertexBatch<TVertex> CreateQuadBatch<TVertex>(int size, int maxBuffers) where TVertex : unmanaged, IEquatable<TVertex>, IVertex;
    }

    public interface IFrameBuffer : IDisposable
    {
        Texture Texture { get; }
        Vector2 Size { get; set; }
        void Bind();
        void Unbind();
    }

    public interface IUniformBuffer : IDisposable
    {
    }

    /// <summary>A uniform block's data; <typeparamref name="TData"/> is a struct laid out as the shader's block.</summary>
    public interface IUniformBuffer<TData> : IUniformBuffer
        where TData : unmanaged, IEquatable<TData>
    {
        TData Data { get; set; }
    }

    public interface IVertexBatch<in TVertex> : IDisposable
        where TVertex : unmanaged, IEquatable<TVertex>, IVertex
    {
        void Add(TVertex vertex);
    }

    public enum RenderBufferFormat
    {
        D16,
        D24,
        D24S8,
        D32,
        D32S8,
        S8,
    }

    public enum BufferTestFunction
    {
        Never,
        LessThan,
        Equal,
        LessThanOrEqual,
        GreaterThan,
        NotEqual,
        GreaterThanOrEqual,
        Always,
    }

    public enum StencilOperation
    {
        Zero,
        Invert,
        Keep,
        Replace,
        Increase,
        Decrease,
        IncreaseWrap,
        DecreaseWrap,
    }

    public readonly struct DepthInfo
    {
        public readonly bool DepthTest;
        public readonly bool WriteDepth;
        public readonly BufferTestFunction Function;

        public DepthInfo(bool depthTest = true, bool writeDepth = true, BufferTestFunction function = BufferTestFunction.LessThan)
        {
            DepthTest = depthTest;
            WriteDepth = writeDepth;
            Function = function;
        }
    }

    public readonly struct StencilInfo
    {
        public readonly bool StencilTest;
        public readonly BufferTestFunction TestFunction;
        public readonly int TestValue;
        public readonly int Mask;
        public readonly StencilOperation StencilTestFailOperation;
        public readonly StencilOperation DepthTestFailOperation;
        public readonly StencilOperation TestPassedOperation;

        public StencilInfo(bool stencilTest = true, BufferTestFunction testFunction = BufferTestFunction.Always, int testValue = 1, int mask = 0xff,
                           StencilOperation stencilFailed = StencilOperation.Keep, StencilOperation depthFailed = StencilOperation.Keep,
                           StencilOperation passed = StencilOperation.Replace)
        {
            StencilTest = stencilTest;
            TestFunction = testFunction;
            TestValue = testValue;
            Mask = mask;
            StencilTestFailOperation = stencilFailed;
            DepthTestFailOperation = depthFailed;
            TestPassedOperation = passed;
        }
    }
}
