/*
 * Collects the values a level conversion produces for play. It holds initial camera rotation,
 * zoom, position and relativity, plus one list of timed entries for each effect kind: zoom,
 * rotation, position, track offsets, tile moves, recolours, planet rotations, shakes, flashes and
 * storyboard elements. Every list and nested set starts out empty rather than null, so callers can
 * add entries without checking first.
 */
using System.Collections.Generic;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class AdofaiHelperJson
{
    public int Version { get; set; }

    public float InitialRotation { get; set; }
    /// <summary>
    /// Defaults to true, while the flash flag below defaults to false; a level that never sets them
    /// keeps these values.
    /// </summary>
    public bool LegacyCamRelativeTo { get; set; } = true;
    public float InitialZoom { get; set; } = 100;
    /// <summary>
    /// Always two entries, x then y, in level units; the default is the origin.
    /// </summary>
    public float[] InitialPosition { get; set; } = new float[2];
    public bool LegacyFlash { get; set; }
    public Relativity InitialRelativity { get; set; } = Relativity.Player;
    public List<ZoomTransform> ZoomTransforms { get; set; } = new List<ZoomTransform>();
    public List<RotationTransform> RotationTransforms { get; set; } = new List<RotationTransform>();
    public List<PositionTransform> PositionTransforms { get; set; } = new List<PositionTransform>();
    public List<TrackOffset> TrackOffsets { get; set; } = new List<TrackOffset>();
    public List<TileInfo> TileInfos { get; set; } = new List<TileInfo>();
    public List<MoveTileTransform> TileTransforms { get; set; } = new List<MoveTileTransform>();
    public List<RecolourTransform> PathColour { get; set; } = new List<RecolourTransform>();
    public List<RecolourTransform> RecolourTransforms { get; set; } = new List<RecolourTransform>();
    public List<PlanetRotation> PlanetRotations { get; set; } = new List<PlanetRotation>();
    public List<ScreenShake> Shakes { get; set; } = new List<ScreenShake>();
    public List<StoryboardSprite> StoryboardSprites { get; set; } = new List<StoryboardSprite>();
    public List<Flash> Flashes { get; set; } = new List<Flash>();
    public EffectsDataSet Effects { get; set; } = new EffectsDataSet();
    public List<StoryboardBackground> StoryboardBackgrounds { get; set; } = new List<StoryboardBackground>();
    public YosoStoryboardVideo StoryboardVideo { get; set; } = new YosoStoryboardVideo();
    public bool StickToFloors { get; set; }
    public bool FloorIconOutlines { get; set; }
    public bool Experimental { get; set; }

    /// <summary>
    /// Flips y and scales both axes by 60 to get screen units. For example, [1, 2] becomes (60,
    /// -120). It needs InitialPosition to hold at least two entries.
    /// </summary>
    public Vector2 GetInitialPosition => new Vector2(InitialPosition[0], -InitialPosition[1]) * 60;
}
