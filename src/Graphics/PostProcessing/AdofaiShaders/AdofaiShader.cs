using System;
using osu.Framework.Graphics.Rendering;
using osu.Framework.Graphics.Shaders;
using osu.Framework.Graphics.Textures;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;

/// <summary>
/// One full-screen post-processing pass for a filter. The container flags it with
/// <see cref="Compile"/>, loads its <see cref="Shader"/> and <see cref="Textures"/>, switches it
/// with <see cref="Enabled"/> and, on the draw thread, calls <see cref="ApplyUniforms"/> before
/// binding the shader. A plain <see cref="AdofaiShader"/> has no uniforms.
/// </summary>
public class AdofaiShader
{
    public AdofaiShader(AdofaiFilter filter, int textureCount = 0)
    {
        Filter = filter;
        Textures = new Texture[textureCount];
    }

    public AdofaiFilter Filter { get; }

    /// <summary>
    /// Set by the container's filter members, i.e. by the storyboard's transforms.
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Whether the level uses this filter, so its shader and textures are loaded.
    /// </summary>
    public bool Compile { get; set; }

    public IShader Shader { get; set; }

    /// <summary>
    /// Extra textures the pass samples, bound to units 1 and up (unit 0 is the frame buffer).
    /// </summary>
    public int TextureCount => Textures.Length;

    public Texture[] Textures { get; }

    /// <summary>
    /// Which clock <see cref="ApplyUniforms"/> receives: milliseconds, or the container's wrapped
    /// 0–100 s window.
    /// </summary>
    public virtual ShaderTimeFormat TimeFormat => ShaderTimeFormat.Absolute;

    protected bool IsLoaded => Compile && Shader != null;

    /// <summary>
    /// Whether the pass runs this frame.
    /// </summary>
    public virtual bool ShouldBeDrawn => Enabled && IsLoaded;

    /// <summary>
    /// Sets the pass's uniforms. <paramref name="resolution"/> is the target buffer's size in
    /// pixels and <paramref name="time"/> is in <see cref="TimeFormat"/>.
    /// </summary>
    public virtual void ApplyUniforms(IRenderer renderer, Vector2 resolution, float time)
    {
        for (int i = 0; i < Textures.Length; i++)
        {
            if (Textures[i]?.Available == true)
                renderer.BindTexture(Textures[i], i + 1);
        }
    }

    /// <summary>
    /// Releases the renderer objects made in <see cref="ApplyUniforms"/>; they are made again on
    /// the next draw.
    /// </summary>
    public virtual void DisposeBuffer()
    {
    }
}

/// <summary>
/// A pass whose uniforms are one block of <typeparamref name="TParameters"/>, kept in a uniform
/// buffer made on first draw.
/// </summary>
public abstract class AdofaiShader<TParameters> : AdofaiShader
    where TParameters : unmanaged, IEquatable<TParameters>
{
    private readonly string blockName;
    private IUniformBuffer<TParameters> parametersBuffer;

    protected AdofaiShader(AdofaiFilter filter, string blockName, int textureCount = 0)
        : base(filter, textureCount)
    {
        this.blockName = blockName;
    }

    protected abstract TParameters GetParameters(Vector2 resolution, float time);

    public override void ApplyUniforms(IRenderer renderer, Vector2 resolution, float time)
    {
        base.ApplyUniforms(renderer, resolution, time);

        parametersBuffer ??= renderer.CreateUniformBuffer<TParameters>();
        parametersBuffer.Data = GetParameters(resolution, time);
        Shader.BindUniformBlock(blockName, parametersBuffer);
    }

    public override void DisposeBuffer()
    {
        parametersBuffer?.Dispose();
        parametersBuffer = null;
    }
}
