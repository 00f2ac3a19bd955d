/*
 * Mirrors the settings block of a level file. It holds song and timing data, track colours and
 * animations, background and camera values, and on/off toggles, with one accessor that turns the
 * loosely typed zoom into a float.
 */
using osu.Game.Rulesets.Yoso.Objects;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class AdofaiSettings
{
    public int Version { get; set; }
    public double BPM { get; set; }
    public int Offset { get; set; }
    public string SongFileName { get; set; }
    public int PreviewSongStart { get; set; }
    public string Song { get; set; }
    public string Artist { get; set; }
    public string Author { get; set; }
    public string BgImage { get; set; }
    public string BgVideo { get; set; }
    public double VidOffset { get; set; }
    public string TrackColor { get; set; }
    public string SecondaryTrackColor { get; set; }
    public TrackColorType TrackColorType { get; set; }
    public ColorPulseType TrackColorPulse { get; set; }
    public LegacyTrackStyle TrackStyle { get; set; }
    public int TrackPulseLength { get; set; }
    /// <summary>
    /// Nullable, so null stays distinct from an explicit zero intensity.
    /// </summary>
    public float? TrackGlowIntensity { get; set; }
    public double TrackColorAnimDuration { get; set; }

    public Toggle SeizureWarning { get; set; }
    public DisplayMode BgDisplayMode { get; set; }
    /// <summary>
    /// Typed as object because it may arrive as either a number or a string.
    /// </summary>
    public object Zoom { get; set; }

    public float GetZoom()
    {
        // Goes through ToString so that a numeric value and a numeric string both parse. A null
        // Zoom throws NullReferenceException, and non-numeric text throws FormatException.
        return float.Parse(Zoom.ToString());
    }

    public string BackgroundColor { get; set; }
    public string BgImageColor { get; set; }
    public float UnscaledSize { get; set; }
    public float Rotation { get; set; }
    public Relativity RelativeTo { get; set; }
    public float[] Position { get; set; }
    /// <summary>
    /// Nullable like the camera flag below, so null stays distinct from false.
    /// </summary>
    public bool? LegacyFlash { get; set; }
    public Toggle LoopBG { get; set; }
    public Toggle LockRot { get; set; }
    public float[] Parallax { get; set; }
    public Toggle StickToFloors { get; set; }
    public Toggle FloorIconOutlines { get; set; }
    public Toggle LoopVideo { get; set; }
    public double BeatsAhead { get; set; }
    public double BeatsBehind { get; set; }
    public TrackAppearAnimation TrackAnimation { get; set; }
    public TrackDisappearAnimation TrackDisappearAnimation { get; set; }
    public AdofaiEase PlanetEase { get; set; }
    public int PlanetEaseParts { get; set; }
    public bool? LegacyCamRelativeTo { get; set; }
}
