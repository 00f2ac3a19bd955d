using System;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Graphics.PostProcessing.AdofaiShaders;

/// <summary>
/// Bloom with a tint, an intensity and a brightness threshold, as the level gives them (block
/// m_BloomParameters). The container sets them from a bloom timing point.
/// </summary>
public class BloomShader() : AdofaiShader<BloomParameters>(AdofaiFilter.Bloom, "m_BloomParameters")
{
    public Vector3 RGB { get; set; } = new Vector3(1, 1, 1);

    public float Intensity { get; set; } = 100;

    public float Threshold { get; set; } = 50;

    protected override BloomParameters GetParameters(Vector2 resolution, float time)
        => new BloomParameters { RGB = RGB, Intensity = Intensity, Threshold = Threshold, Resolution = resolution };
}

/// <summary>
/// Repeats the screen <see cref="Tiling"/> times per axis (block m_TilingParameters). It has no
/// on/off switch of its own: it draws while the tiling differs from one.
/// </summary>
public class ScreenTilingShader() : AdofaiShader<TilingParameters>(AdofaiFilter.ScreenTiling, "m_TilingParameters")
{
    public Vector2 Tiling { get; set; } = Vector2.One;

    public override bool ShouldBeDrawn => IsLoaded && Tiling != Vector2.One;

    protected override TilingParameters GetParameters(Vector2 resolution, float time)
        => new TilingParameters { Tiling = Tiling };
}

/// <summary>
/// Scrolls the screen from the current scroll timing point (block m_ScrollParameters). Speed is in
/// percent of the screen per second and the start offset continues the previous scroll, so the
/// offset at a time is fract(seconds since StartTime * speed / 100 - start). It takes absolute
/// milliseconds because the wrapped clock would make the offset jump every 100 s. It draws while
/// the point moves or has an offset.
/// </summary>
public class ScreenScrollShader() : AdofaiShader<ScrollParameters>(AdofaiFilter.ScreenScroll, "m_ScrollParameters")
{
    public ScrollTimingPoint TimingPoint { get; set; }

    public override bool ShouldBeDrawn
        => IsLoaded && TimingPoint is { } t && (t.X != 0 || t.Y != 0 || t.StartX != 0 || t.StartY != 0);

    protected override ScrollParameters GetParameters(Vector2 resolution, float time)
    {
        var t = TimingPoint;

        if (t == null)
            return default;

        double seconds = (time - t.StartTime) / 1000.0;
        return new ScrollParameters { Offset = new Vector2(fract(seconds * t.X / 100 - t.StartX), fract(seconds * t.Y / 100 - t.StartY)) };
    }

    private static float fract(double value) => (float)(value - Math.Floor(value));
}
