/*
 * Builds the ruleset's main screen as a two-column layout of panels inside a popover host. The
 * info, links and changelog panels are stacked in a fixed-width left column, and the converter
 * panel sits above the maintenance panel in the right column. A blue OverlayColourProvider is
 * cached for every descendant that resolves one. On exit the screen checks the converter panel and
 * refuses to leave while a conversion is running; otherwise it closes any open popover and defers
 * to the base screen.
 */
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Screens;
using osu.Game.Graphics.Sprites;
using osu.Game.Online.Chat;
using osu.Game.Overlays;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso.Screens.Main.Panels;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Screens
{
    public class YosoMainScreen : YosoScreen
    {
        /// <summary>
        /// Gap between neighbouring panels, used as the top spacing between stacked panels and as
        /// the left padding that separates the two columns.
        /// </summary>
        private const float spacing = 22;

        /// <summary>
        /// Cached through dependency injection, so descendants that resolve OverlayColourProvider
        /// receive this blue-scheme instance.
        /// </summary>
        [Cached]
        private readonly OverlayColourProvider colourProvider = new OverlayColourProvider(OverlayColourScheme.Blue);

        /// <summary>
        /// Kept as a field so OnExiting can ask whether a conversion is running and write to its
        /// console.
        /// </summary>
        private readonly YosoConverterPanel converterPanel;
        /// <summary>
        /// Wraps the whole layout so popovers opened from any panel are hosted here, and is kept as
        /// a field so they can be hidden on exit.
        /// </summary>
        private readonly PopoverContainer popoverContainer;

        public YosoMainScreen()
        {
            // The outer grid has one row and two columns: the first auto-sizes to the left
            // column's fixed 400 width, and the second takes all remaining width.
            InternalChild = popoverContainer = new PopoverContainer
            {
                RelativeSizeAxes = Axes.Both,
                Child = new Container
                {
                    RelativeSizeAxes = Axes.Both,
                    Padding = new MarginPadding(40),
                    Child = new GridContainer
                    {
                        RelativeSizeAxes = Axes.Both,
                        RowDimensions = new[]
                        {
                            new Dimension(),
                        },
                        ColumnDimensions = new[]
                        {
                            new Dimension(GridSizeMode.AutoSize, maxSize: float.MaxValue),
                            new Dimension(maxSize: float.MaxValue),
                        },
                        Content = new[]
                        {
                            new Drawable[]
                            {
                                new GridContainer
                                {
                                    // Fixed width with relative height; because the outer column
                                    // auto-sizes, this value alone sets the left column's width.
                                    Width = 400,
                                    RelativeSizeAxes = Axes.Y,
                                    RowDimensions = new[]
                                    {
                                        new Dimension(GridSizeMode.AutoSize, maxSize: float.MaxValue),
                                        new Dimension(GridSizeMode.AutoSize, maxSize: float.MaxValue),
                                        new Dimension(),
                                    },
                                    ColumnDimensions = new[]
                                    {
                                        new Dimension(),
                                    },
                                    Content = new[]
                                    {
                                        new Drawable[]
                                        {
                                            new YosoInfoPanel()
                                        },
                                        new Drawable[]
                                        {
                                            new Container
                                            {
                                                // Auto-sized height lets this auto-size row take the
                                                // links panel's own height, with the spacing margin
                                                // separating it from the info panel.
                                                RelativeSizeAxes = Axes.X,
                                                AutoSizeAxes = Axes.Y,
                                                Margin = new MarginPadding { Top = spacing },
                                                Child = new YosoLinksPanel()
                                            }
                                        },
                                        new Drawable[]
                                        {
                                            new Container
                                            {
                                                // This is the only non-auto row, so the changelog
                                                // fills whatever height the info and links panels
                                                // leave; padding inside the relative container keeps
                                                // the gap.
                                                RelativeSizeAxes = Axes.Both,
                                                Padding = new MarginPadding { Top = spacing },
                                                Child = new YosoChangelogPanel()
                                            }
                                        },
                                    }
                                },
                                new Container
                                {
                                    RelativeSizeAxes = Axes.Both,
                                    Padding = new MarginPadding { Left = spacing },
                                    Child = new GridContainer
                                    {
                                        RelativeSizeAxes = Axes.Both,
                                        RowDimensions = new[]
                                        {
                                            new Dimension(maxSize: float.MaxValue),
                                            new Dimension(GridSizeMode.AutoSize, maxSize: float.MaxValue),
                                        },
                                        ColumnDimensions = new[]
                                        {
                                            new Dimension(maxSize: float.MaxValue),
                                        },
                                        Content = new[]
                                        {
                                            new Drawable[]
                                            {
                                                converterPanel = new YosoConverterPanel(),
                                            },
                                            new Drawable[]
                                            {
                                                new Container
                                                {
                                                    // The maintenance row auto-sizes to its panel, so
                                                    // the converter panel above it takes all remaining
                                                    // height.
                                                    RelativeSizeAxes = Axes.X,
                                                    AutoSizeAxes = Axes.Y,
                                                    Padding = new MarginPadding { Top = spacing },
                                                    Child = new YosoMaintenancePanel()
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }

        public override bool OnExiting(ScreenExitEvent e)
        {
            // Returning true blocks the exit, so while a conversion runs the screen stays and the
            // user is told why in the converter's console.
            if (converterPanel.InProgress)
            {
                converterPanel.AddConsoleLine("Please cancel conversion or wait until completion!");
                return true;
            }

            // Closes any popover still shown before the screen leaves, so it does not outlive the
            // panels that opened it.
            popoverContainer.HidePopover();

            return base.OnExiting(e);
        }
    }
}
