/*
 * A main-screen panel titled "Links" that sizes itself to its content and stacks three buttons
 * vertically, 10 units apart. Each button opens a fixed URL outside the game. The nested button
 * stores its URL when constructed and attaches its click action once dependency injection supplies
 * the GameHost.
 */
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Platform;
using osu.Game.Overlays.Settings;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Panels
{
    public partial class YosoLinksPanel : YosoMainScreenPanel
    {
        protected override string Header => "Links";

        protected override bool Autosize => true;

        protected override Drawable CreateContent() => new FillFlowContainer
        {
            RelativeSizeAxes = Axes.X,
            AutoSizeAxes = Axes.Y,
            Direction = FillDirection.Vertical,
            Spacing = new Vector2(0f, 10f),
            Children = new Drawable[]
            {
                new LinkButton("Patreon", "https://links.example/patreon"),
                new LinkButton("Boosty", "https://links.example/boosty"),
                new LinkButton("Report an issue", "https://tracker.example/issues")
            }
        };

        private partial class LinkButton : NoPaddingSettingsButton
        {
            /// <summary>
            /// The URL is kept until load, where it is used to build the click action.
            /// </summary>
            private readonly string url;

            public LinkButton(string text, string url)
            {
                Text = text;
                this.url = url;
            }

            [BackgroundDependencyLoader]
            private void load(GameHost host)
            {
                // The action is assigned here, not in the constructor, because GameHost is only
                // available after dependency resolution; until then a click does nothing.
                Action = () => host.OpenUrlExternally(url);
            }
        }
    }
}
