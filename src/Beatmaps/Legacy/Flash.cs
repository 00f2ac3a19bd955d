/*
 * A timed colour flash that fades from a start colour to an end colour with easing, in front of or
 * behind the playfield.
 */
using osu.Framework.Graphics;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class Flash
{
    public bool Foreground { get; set; }
    public int StartTime { get; set; }
    public int Duration { get; set; }
    public Color4 StartColor { get; set; }
    public Color4 EndColor { get; set; }
    public Easing Easing { get; set; }
}
