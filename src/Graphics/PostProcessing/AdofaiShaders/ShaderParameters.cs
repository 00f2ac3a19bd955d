using System.Runtime.InteropServices;
using osu.Framework.Graphics.Shaders.Types;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;

// Uniform block layouts of the post-processing passes, each padded to a multiple of 16 bytes.
// Time is in the pass's ShaderTimeFormat, intensity is the level's value (100 = default
// strength) and resolution is the target buffer's size in pixels.

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct TimeParameters
{
    public UniformFloat Time;
    private readonly UniformPadding12 pad;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct IntensityParameters
{
    public UniformFloat Intensity;
    private readonly UniformPadding12 pad;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct IntensityTimeParameters
{
    public UniformFloat Intensity;
    public UniformFloat Time;
    private readonly UniformPadding8 pad;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct ResolutionParameters
{
    public UniformVector2 Resolution;
    private readonly UniformPadding8 pad;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct ResolutionTimeParameters
{
    public UniformVector2 Resolution;
    public UniformFloat Time;
    private readonly UniformPadding4 pad;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct ResolutionIntensityParameters
{
    public UniformVector2 Resolution;
    public UniformFloat Intensity;
    private readonly UniformPadding4 pad;
}

/// <summary>
/// 8 + 4 + 4 = 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct WeatherParameters
{
    public UniformVector2 Resolution;
    public UniformFloat Intensity;
    public UniformFloat Time;
}

/// <summary>
/// 16 (padded vec3) + 4 + 4 + 8 = 32 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct BloomParameters
{
    public UniformVector3 RGB;
    public UniformFloat Intensity;
    public UniformFloat Threshold;
    public UniformVector2 Resolution;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct TilingParameters
{
    public UniformVector2 Tiling;
    private readonly UniformPadding8 pad;
}

/// <summary>
/// The scroll position as a fraction of the screen per axis, in [0, 1).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public record struct ScrollParameters
{
    public UniformVector2 Offset;
    private readonly UniformPadding8 pad;
}
