/*
 * Draws the path a hold sweeps between two tiles. The path is built from a fan of vertices, each
 * tagged with a 0–1 progress value, and derived classes decide how to render those vertices and
 * that progress. Each frame, Update samples both tiles' positions, rebuilds the curve only when
 * either has moved, and passes the eased playback progress to UpdateProgress. The path is alive
 * from the start tile's appearance until the end tile's out animation, fading in and out over 200
 * ms at those edges.
 */
namespace osu.Game.Rulesets.Yoso.Objects.Drawables.Parts;

using System.Collections.Generic;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.UI;
using osuTK;

public abstract partial class DrawableHoldPath : CompositeDrawable
{
    private const float fade_duration = 200;

    /// <summary>
    /// Vertices per loop section. The vertex count grows with this value times the number of loops
    /// plus one.
    /// </summary>
    public abstract int PartsPerSection { get; }

    private readonly Tile start;
    private readonly Tile end;
    private Vector2 lastStartPosition;
    private Vector2 lastEndPosition;

    public DrawableHoldPath(Tile start, Tile end)
    {
        this.start = start;
        this.end = end;

        // The path appears together with the start tile and lasts until the end tile's out
        // animation begins.
        LifetimeStart = start.StartTime - start.TimePreempt;
        LifetimeEnd = end.StartTime + end.DelayBeforeOutAnimation;

        AutoSizeAxes = Axes.Both;
        Origin = Anchor.Centre;
        Anchor = Anchor.Centre;
    }

    /// <summary>
    /// The drawable stays in its parent after its lifetime ends, so seeking back can show it again.
    /// </summary>
    public override bool RemoveWhenNotAlive => false;

    protected override void LoadComplete()
    {
        base.LoadComplete();

        rebuildCurve();
        using (this.BeginAbsoluteSequence(LifetimeStart))
        {
            this.FadeInFromZero(fade_duration, Easing.OutQuint);
        }

        // Starts the fade early enough that it finishes exactly at LifetimeEnd.
        using (this.BeginAbsoluteSequence(LifetimeEnd - fade_duration))
        {
            this.FadeOut(fade_duration, Easing.OutQuint);
        }
    }

    private void rebuildCurve()
    {
        ApplyVertices(createPathPoints());
        OriginPosition = GetOriginPosition();
        Position = lastStartPosition.GetPathPartTailPosition(start.Angles.Value.Item1 + 180, 0f);
    }

    protected abstract Vector2 GetOriginPosition();

    protected override void Update()
    {
        base.Update();

        double time = Time.Current;

        Vector2 startPosition = start.PositionAtTime(time);
        Vector2 endPosition = end.PositionAtTime(time);

        // Rebuilding is skipped while both tiles stay still.
        if (startPosition != lastStartPosition || endPosition != lastEndPosition)
        {
            lastStartPosition = startPosition;
            lastEndPosition = endPosition;
            rebuildCurve();
        }

        // Progress is 0 before the start tile and 1.1 after the end tile, and is eased between
        // them with the start tile's planet rotation easing. For example, halfway through with
        // linear easing gives 0.5.
        UpdateProgress(time < start.StartTime ? 0 : time > end.StartTime ? 1.1 : Interpolation.ValueAt(time, 0d, 1d, start.StartTime, end.StartTime, start.PlanetRotationEasing));
    }

    protected virtual void UpdateProgress(double progress)
    {
    }

    protected struct HoldVertex
    {
        public Vector2 Position;
        public double Progress;
    }

    private IEnumerable<HoldVertex> createPathPoints()
    {
        // For example, HoldLoops 1 with PartsPerSection 32 gives 64 vertices after the origin
        // vertex.
        int total = (start.HoldLoops + 1) * PartsPerSection;

        yield return new HoldVertex { Position = Vector2.Zero, Progress = 0 };

        for (int i = 1; i <= total; i++)
        {
            var progress = i / (float)total;
            // The pivot moves linearly from the origin toward the end tile's offset, shifted by a
            // rotated TILE_DISTANCE at the end angle + 180.
            var pivot = Vector2.Lerp(Vector2.Zero, lastEndPosition - lastStartPosition + Vector2.Zero.Rotate(Planet.TILE_DISTANCE, end.Angles.Value.Item1 + 180), progress);

            var startAngle = start.Angles.Value.Item1 - 180;
            // The sweep adds the basic tile's angle offset (0 for other tile types) plus 360 per
            // loop, negated for counter-clockwise. For example, start angle 90, offset 180, one
            // loop, clockwise: -90 + 540 = 450.
            var endAngle = startAngle + (
                ((start is BasicTile basicTile ? basicTile.AngleOffset : 0) + start.HoldLoops * 360) * (start.Clockwise ? 1 : -1)
            );
            var angle = Interpolation.ValueAt(progress, startAngle, endAngle, 0, 1);

            // The subtracted term uses start angle + 180, while the sweep begins at start angle -
            // 180. These are a full turn apart.
            yield return new HoldVertex { Position = pivot.Rotate(Planet.TILE_DISTANCE, angle) - Vector2.Zero.Rotate(Planet.TILE_DISTANCE, start.Angles.Value.Item1 + 180), Progress = progress };
        }
    }

    protected abstract void ApplyVertices(IEnumerable<HoldVertex> vertices);
}
