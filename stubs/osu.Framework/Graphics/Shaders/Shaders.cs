// Stand-in for the osu! framework: shaders and the shader manager; headless, a shader is a named object and no GLSL is compiled.
using System;
using System.Collections.Generic;
using osu.Framework.Graphics.Rendering;
using osu.Framework.IO.Stores;

namespace osu.Framework.Graphics.Shaders
{
    public interface IShader : IDisposable
    {
        string Name { get; }
        bool IsLoaded { get; }
        void Bind();
        void Unbind();
        void BindUniformBlock(string blockName, IUniformBuffer buffer);
    }

    /// <summary>A vertex and a fragment shader by name. It records binding and its uniform blocks.</summary>
    public class Shader : IShader
    {
        public string VertexName { get; }
        public string FragmentName { get; }
        public string Name => $"{VertexName}/{FragmentName}";
        public bool IsLoaded => !isDisposed;
        public bool IsBound { get; private set; }

        private readonly Dictionary<string, IUniformBuffer> uniformBlocks = new Dictionary<string, IUniformBuffer>();
        private bool isDisposed;

        public Shader(string vertexName, string fragmentName)
        {
            VertexName = vertexName;
            FragmentName = fragmentName;
        }

        public void Bind() => IsBound = true;

        public void Unbind() => IsBound = false;

        public void BindUniformBlock(string blockName, IUniformBuffer buffer) => uniformBlocks[blockName] = buffer;

        public void Dispose() => isDisposed = true;

        public override string ToString() => Name;
    }

    /// <summary>Hands out one shader object per (vertex, fragment) pair. The store of shader sources is kept but not read.</summary>
    public class ShaderManager : IDisposable
    {
        private readonly Dictionary<(string, string), Shader> shaders = new Dictionary<(string, string), Shader>();

        public IRenderer Renderer { get; }
        public IResourceStore<byte[]> Store { get; }

        public ShaderManager(IRenderer renderer = null, IResourceStore<byte[]> store = null)
        {
            Renderer = renderer;
            Store = store;
        }

        public IShader Load(string vertex, string fragment)
        {
            lock (shaders)
            {
                if (!shaders.TryGetValue((vertex, fragment), out var shader))
                    shaders[(vertex, fragment)] = shader = new Shader(vertex, fragment);
                return shader;
            }
        }

        public void Dispose()
        {
            lock (shaders)
            {
                foreach (var s in shaders.Values) s.Dispose();
                shaders.Clear();
            }
        }
    }

    public static class VertexShaderDescriptor
    {
        public const string TEXTURE_2 = "Texture2D";
    }
}
