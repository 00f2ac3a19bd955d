/*
 * Hosts a converter drawable that fills the panel and passes its progress flag and console lines
 * through to callers.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Panels
{
  public partial class YosoConverterPanel : YosoMainScreenPanel
  {
    protected override string Header => "Conversion";
    protected override bool Autosize => false;

    /// <summary>
    /// Reports false until CreateContent has assigned the converter.
    /// </summary>
    public bool InProgress => converter?.InProgress ?? false;

    private DrawableConverter converter;

    protected override Drawable CreateContent() => new Container
    {
      RelativeSizeAxes = Axes.Both,
      Child = converter = new DrawableConverter(),
    };

    public void AddConsoleLine(string line) => converter.AddConsoleLine(line);
  }
}
