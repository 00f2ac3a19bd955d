/*
 * Holds one parsed level: its name, hash, path and angle data, settings, and its action and
 * decoration arrays.
 */
namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy;

public class AdofaiFile
{
    public string Name { get; set; }
    public string Hash { get; set; }
    public string PathData { get; set; }
    public float[] AngleData { get; set; }
    public AdofaiSettings Settings { get; set; }
    public AdofaiAction[] Actions { get; set; }
    public AdofaiAction[] Decorations { get; set; }
}
