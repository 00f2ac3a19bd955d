using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

/// <summary>
/// One entry of a level's "actions" or "decorations" list; the JSON keys are the camelCase member
/// names. An event type that <see cref="AdofaiEventType"/> lacks, such as MultiPlanet, fails
/// deserialisation with its name in the message. A value that a level leaves out takes the
/// default that the converter reads as "not set": a decoration is visible, a conditional tag is
/// "NONE", a toggle that asks for something extra (editor only, disable others, ...) is Disabled.
/// </summary>
public class AdofaiAction
{
    public int Floor { get; set; }
    public AdofaiEventType EventType { get; set; }
    public float AngleOffset { get; set; }
    public string EventTag { get; set; }

    /// <summary>
    /// Set by the converter: the time in the beatmap, the creation order and whether this is a
    /// copy made by RepeatEvents.
    /// </summary>
    [JsonIgnore]
    public int StartTime { get; set; }

    [JsonIgnore]
    public int Index { get; set; }

    [JsonIgnore]
    public bool Repeated { get; set; }

    // SetSpeed
    public AdofaiSpeedType SpeedType { get; set; }
    public double BeatsPerMinute { get; set; }
    public double BPMMultiplier { get; set; } = 1;

    // SetConditionalEvents
    public string PerfectTag { get; set; } = "NONE";
    public string HitTag { get; set; } = "NONE";
    public string BarelyTag { get; set; } = "NONE";
    public string MissTag { get; set; } = "NONE";
    public string LossTag { get; set; } = "NONE";

    // RepeatEvents
    public int Repetitions { get; set; }
    public double Interval { get; set; }

    /// <summary>
    /// Space-separated tags, as written by RepeatEvents, decorations, MoveDecorations and SetText.
    /// </summary>
    public string Tag { get; set; }

    [JsonIgnore]
    public string[] Tags => splitTags(Tag);

    // ColorTrack, ChangeTrack, RecolorTrack
    public string TrackColor { get; set; }
    public string SecondaryTrackColor { get; set; }
    public TrackColorType TrackColorType { get; set; }
    public ColorPulseType TrackColorPulse { get; set; }
    public int TrackPulseLength { get; set; }
    public double TrackColorAnimDuration { get; set; }
    public float? TrackGlowIntensity { get; set; }
    public LegacyTrackStyle TrackStyle { get; set; }

    // AnimateTrack, ChangeTrack
    public TrackAppearAnimation TrackAnimation { get; set; }
    public TrackDisappearAnimation TrackDisappearAnimation { get; set; }
    public double BeatsAhead { get; set; }
    public double BeatsBehind { get; set; }

    /// <summary>
    /// [offset, "Start" | "End" | "ThisTile"], for RecolorTrack and MoveTrack. Left out, both mean
    /// this tile.
    /// </summary>
    public object[] StartTile { get; set; } = { 0, nameof(TileRelativity.ThisTile) };

    public object[] EndTile { get; set; } = { 0, nameof(TileRelativity.ThisTile) };

    // Timed events
    public double Duration { get; set; }
    public AdofaiEase Ease { get; set; }
    public int EaseParts { get; set; } = 1;

    // MoveCamera, decorations
    /// <summary>
    /// A name of <see cref="Relativity"/> for cameras and decorations; [offset, tile relativity]
    /// for PositionTrack.
    /// </summary>
    public object RelativeTo { get; set; }

    public object Zoom { get; set; }
    public float? Rotation { get; set; }
    public float? RotationOffset { get; set; }

    /// <summary>
    /// The two-number arrays stay JSON (either entry may be null) and are read by the converter.
    /// </summary>
    public object Position { get; set; }

    public object PositionOffset { get; set; }
    public object PivotOffset { get; set; }
    public object ParallaxOffset { get; set; }

    /// <summary>
    /// An array, or one number for both axes.
    /// </summary>
    public object Parallax { get; set; }

    /// <summary>
    /// Percentages: an array, or one number for both axes.
    /// </summary>
    public object Scale { get; set; }

    /// <summary>
    /// Tiling of a decoration or of ScreenTile.
    /// </summary>
    public object Tile { get; set; }

    // PositionTrack
    public Toggle EditorOnly { get; set; } = Toggle.Disabled;
    public Toggle JustThisTile { get; set; } = Toggle.Disabled;

    // MoveTrack, decorations
    public float? Opacity { get; set; }

    // ShakeScreen (intensity also for filters and bloom)
    public float Intensity { get; set; } = 100;
    public float Strength { get; set; } = 100;
    public Toggle FadeOut { get; set; }

    // Filters, Bloom, HallOfMirrors, ScreenScroll
    public Toggle Enabled { get; set; }
    public Toggle DisableOthers { get; set; } = Toggle.Disabled;
    public AdofaiFilter Filter { get; set; }
    public float Threshold { get; set; }
    public string Color { get; set; }
    public float[] Scroll { get; set; } = new float[2];

    // Hold
    public int DistanceMultiplier { get; set; } = 100;
    public Toggle LandingAnimation { get; set; } = Toggle.Disabled;

    // CustomBackground
    public string BgImage { get; set; }
    public DisplayMode BgDisplayMode { get; set; }
    public float UnscaledSize { get; set; }
    public string ImageColor { get; set; }
    public Toggle LoopBG { get; set; } = Toggle.Disabled;

    /// <summary>
    /// Backgrounds write "lockRot", decorations "lockRotation".
    /// </summary>
    public Toggle? LockRot { get; set; }

    public Toggle? LockRotation { get; set; }
    public Toggle? LockPosition { get; set; }
    public Toggle? LockScale { get; set; }

    // AddDecoration, AddText, SetText, MoveDecorations
    public bool Visible { get; set; } = true;
    public string DecText { get; set; }
    public string DecorationImage { get; set; }
    public int? Depth { get; set; }
    public AdofaiBlendMode BlendMode { get; set; }
    public AdofaiMaskingType? MaskingType { get; set; }
    public Toggle? UseMaskingDepth { get; set; }
    public int? MaskingFrontDepth { get; set; }
    public int? MaskingBackDepth { get; set; }

    // Flash
    public string StartColor { get; set; }
    public string EndColor { get; set; }
    public float StartOpacity { get; set; } = 100;
    public float EndOpacity { get; set; } = 100;
    public FlashPlane Plane { get; set; }

    /// <summary>
    /// A shallow copy: the JSON arrays are shared with the original.
    /// </summary>
    public AdofaiAction Clone() => (AdofaiAction)MemberwiseClone();

    /// <summary>
    /// True when one of the given space-separated tags is one of this action's tags. An empty tag
    /// is never contained.
    /// </summary>
    public bool ContainsTag(string tag) => HasCommonTag(splitTags(tag));

    public bool HasCommonTag(string[] tags) => tags != null && Tags.Intersect(tags).Any();

    public float? GetZoom() => Zoom == null ? null : Convert.ToSingle(Zoom, CultureInfo.InvariantCulture);

    /// <summary>
    /// Null when RelativeTo is missing, not a name, or a name that <see cref="Relativity"/> lacks.
    /// </summary>
    public Relativity? GetRelativity()
        => RelativeTo is string name && Enum.TryParse(name, out Relativity relativity) ? relativity : null;

    /// <summary>
    /// PositionTrack's [offset, tile relativity]; left out, it is this tile.
    /// </summary>
    public (TileRelativity RelativityTile, int Offset) GetTrackPositionRelativity()
    {
        if (RelativeTo is JArray array && array.Count >= 2)
            return (Enum.Parse<TileRelativity>(array[1].ToString()), array[0].Value<int>());

        return (TileRelativity.ThisTile, 0);
    }

    public float? GetRotationOffset() => RotationOffset;

    /// <summary>
    /// Null unless both axes are given.
    /// </summary>
    public Vector2? GetScale() => getVector(Scale);

    /// <summary>
    /// One copy on each axis when not given.
    /// </summary>
    public Vector2 GetDecorationTiling() => getVector(Tile) ?? Vector2.One;

    public bool GetLockRot() => (LockRot ?? LockRotation) == Toggle.Enabled;

    public bool GetLockPos() => LockPosition == Toggle.Enabled;

    public bool GetLockScale() => LockScale == Toggle.Enabled;

    private static string[] splitTags(string tag) => tag?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();

    private static Vector2? getVector(object value)
    {
        switch (value)
        {
            case JArray array:
                if (array.Count < 2 || array[0].Type == JTokenType.Null || array[1].Type == JTokenType.Null)
                    return null;

                return new Vector2(array[0].Value<float>(), array[1].Value<float>());

            case null:
                return null;

            default:
                float both = Convert.ToSingle(value, CultureInfo.InvariantCulture);
                return new Vector2(both, both);
        }
    }
}
