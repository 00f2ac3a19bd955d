/*
 * Lists the ruleset version and the supported converter version as two stacked text lines, with
 * the panel sized to its content.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Panels
{
  public partial class YosoInfoPanel : YosoMainScreenPanel
  {
    protected override string Header => "Info";
    /// <summary>
    /// True here, unlike the changelog and conversion panels, because this content sizes itself
    /// vertically.
    /// </summary>
    protected override bool Autosize => true;

    protected override Drawable CreateContent() => new FillFlowContainer
    {
      RelativeSizeAxes = Axes.X,
      AutoSizeAxes = Axes.Y,
      Direction = FillDirection.Vertical,
      Spacing = new Vector2(0, 5),
      Children = new VersionText[]
      {
        new VersionText("Ruleset", YosoRuleset.RULESET_VERSION),
        new VersionText("Converter", YosoRuleset.SUPPORTED_CONVERTER_VERSION),
      },
    };

    private partial class VersionText : OsuSpriteText
    {
      /// <summary>
      /// The label is the project, then " version: ", then the version, so ("Ruleset", v) reads
      /// "Ruleset version: " followed by v.
      /// </summary>
      public VersionText(string project, string version)
      {
        Text = project + " version: " + version;
        Font = OsuFont.GetFont(size: 20, weight: FontWeight.Medium);
      }
    }
  }
}
