using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;

// The passes by the uniforms they take. Every animated one reads the wrapped 0–100 s clock, so
// float precision stays fine however long the level runs.

/// <summary>
/// Time only (block m_TimeParameters).
/// </summary>
public class TimeShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<TimeParameters>(filter, "m_TimeParameters", textureCount)
{
    public override ShaderTimeFormat TimeFormat => ShaderTimeFormat.Relative;

    protected override TimeParameters GetParameters(Vector2 resolution, float time)
        => new TimeParameters { Time = time };
}

/// <summary>
/// Intensity only (block m_IntensityParameters).
/// </summary>
public class IntensityShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<IntensityParameters>(filter, "m_IntensityParameters", textureCount)
{
    public float Intensity { get; set; } = 100;

    protected override IntensityParameters GetParameters(Vector2 resolution, float time)
        => new IntensityParameters { Intensity = Intensity };
}

/// <summary>
/// Intensity and time (block m_IntensityTimeParameters).
/// </summary>
public class IntensityTimeShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<IntensityTimeParameters>(filter, "m_IntensityTimeParameters", textureCount)
{
    public float Intensity { get; set; } = 100;

    public override ShaderTimeFormat TimeFormat => ShaderTimeFormat.Relative;

    protected override IntensityTimeParameters GetParameters(Vector2 resolution, float time)
        => new IntensityTimeParameters { Intensity = Intensity, Time = time };
}

/// <summary>
/// Resolution only (block m_ResolutionParameters).
/// </summary>
public class ResolutionShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<ResolutionParameters>(filter, "m_ResolutionParameters", textureCount)
{
    protected override ResolutionParameters GetParameters(Vector2 resolution, float time)
        => new ResolutionParameters { Resolution = resolution };
}

/// <summary>
/// Resolution and time (block m_ResolutionTimeParameters).
/// </summary>
public class ResolutionTimeShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<ResolutionTimeParameters>(filter, "m_ResolutionTimeParameters", textureCount)
{
    public override ShaderTimeFormat TimeFormat => ShaderTimeFormat.Relative;

    protected override ResolutionTimeParameters GetParameters(Vector2 resolution, float time)
        => new ResolutionTimeParameters { Resolution = resolution, Time = time };
}

/// <summary>
/// Resolution and intensity (block m_ResolutionIntensityParameters).
/// </summary>
public class ResolutionIntensityShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<ResolutionIntensityParameters>(filter, "m_ResolutionIntensityParameters", textureCount)
{
    public float Intensity { get; set; } = 100;

    protected override ResolutionIntensityParameters GetParameters(Vector2 resolution, float time)
        => new ResolutionIntensityParameters { Resolution = resolution, Intensity = Intensity };
}

/// <summary>
/// Particles or noise over the screen: resolution, intensity and time (block
/// m_WeatherParameters).
/// </summary>
public class WeatherShader(AdofaiFilter filter, int textureCount = 0)
    : AdofaiShader<WeatherParameters>(filter, "m_WeatherParameters", textureCount)
{
    public float Intensity { get; set; } = 100;

    public override ShaderTimeFormat TimeFormat => ShaderTimeFormat.Relative;

    protected override WeatherParameters GetParameters(Vector2 resolution, float time)
        => new WeatherParameters { Resolution = resolution, Intensity = Intensity, Time = time };
}
