/*
 * Provides a base panel with a background, 10 pixels of padding and a two-row grid inside. The top
 * row is a fixed 25 pixels and holds the Header text over a separation line. The bottom row holds
 * the drawable returned by CreateContent. Autosize picks one of two layouts for every nested level
 * together. When true, the panel fills the parent's width and its height grows with the content.
 * When false, it fills the parent on both axes.
 */
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.UI;

namespace osu.Game.Rulesets.Yoso.Screens.Main
{
    public abstract partial class YosoMainScreenPanel : CompositeDrawable
    {
        /// <summary>
        /// Read once, inside the base constructor. Overrides must not rely on state set up in the
        /// derived constructor, because that constructor has not run yet.
        /// </summary>
        protected abstract string Header { get; }
        /// <summary>
        /// Read during base construction too, so the value must not depend on the derived
        /// constructor.
        /// </summary>
        protected abstract bool Autosize { get; }

        public YosoMainScreenPanel()
        {
            // Example: with Autosize true, this gives RelativeSizeAxes X and AutoSizeAxes Y, so
            // the height comes from the content. With false, it gives Both and None, and the
            // parent decides the size.
            RelativeSizeAxes = Autosize ? Axes.X : Axes.Both;
            AutoSizeAxes = Autosize ? Axes.Y : Axes.None;

            InternalChildren = new Drawable[]
            {
                new YosoScreenPanelBackground(),
                new Container
                {
                    RelativeSizeAxes = Autosize ? Axes.X : Axes.Both,
                    AutoSizeAxes = Autosize ? Axes.Y : Axes.None,
                    Padding = new MarginPadding(10),
                    Child = new GridContainer
                    {
                        RelativeSizeAxes = Autosize ? Axes.X : Axes.Both,
                        AutoSizeAxes = Autosize ? Axes.Y : Axes.None,
                        RowDimensions = new[]
                        {
                            new Dimension(GridSizeMode.Absolute, 25),
                            new Dimension(Autosize ? GridSizeMode.AutoSize : GridSizeMode.Distributed)
                        },
                        ColumnDimensions = new[]
                        {
                            new Dimension()
                        },
                        Content = new[]
                        {
                            new Drawable[]
                            {
                                new Container
                                {
                                    // Fills the 25-pixel header row so the separation line can
                                    // span the full width.
                                    RelativeSizeAxes = Axes.Both,
                                    Children = new Drawable[]
                                    {
                                        new OsuSpriteText
                                        {
                                            Text = Header,
                                            Font = OsuFont.GetFont(size: 20, weight: FontWeight.SemiBold)
                                        },
                                        new SeparationLine()
                                    }
                                }
                            },
                            new Drawable[]
                            {
                                new Container
                                {
                                    // The 10-pixel top padding leaves a gap between the separation
                                    // line and the content.
                                    RelativeSizeAxes = Autosize ? Axes.X : Axes.Both,
                                    AutoSizeAxes = Autosize ? Axes.Y : Axes.None,
                                    Padding = new MarginPadding
                                    {
                                        Top = 10
                                    },
                                    Child = CreateContent()
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Called exactly once, from the base constructor, before any derived constructor body has
        /// run.
        /// </summary>
        protected abstract Drawable CreateContent();
    }
}
