/*
 * Shows a one-row control with a folder button and, beside it, the chosen folder path. Clicking
 * the button calls ShowPopover on the outer grid, which builds a DirectorySelectorPopover through
 * GetPopover and wires its DirectoryUpdated callback to onNewDirectory. When Select is pressed in
 * the popover, the selector's current directory flows back: the popover is hidden, and Path is set
 * to that directory's full name. The handler bound to Path then rewrites the label. Code outside
 * this class can read or set Path, and the label follows either way.
 */
using System;
using System.IO;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Extensions;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Cursor;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Framework.Graphics.UserInterface;
using osu.Framework.Input.Events;
using osu.Framework.Localisation;
using osu.Game.Graphics.Backgrounds;
using osu.Game.Graphics.Sprites;
using osu.Game.Graphics.UserInterfaceV2;
using osu.Game.Overlays;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Screens.Main
{
    public partial class YosoDirectoryPath : GridContainer, IHasPopover
    {
        public Action? ClickAction;

        public readonly Bindable<string?> Path = new();

        /// <summary>
        /// One row: the button that opens the folder picker, and the chosen path beside it.
        /// </summary>
        public YosoDirectoryPath()
        {
            // Declared before Content is built so the Path change handler further down can still
            // reach the label after it is placed in the grid.
            OsuSpriteText pathText;

            RelativeSizeAxes = Axes.X;
            Height = 40;
            // The first column auto-sizes to the button's fixed 50-pixel width, and the second
            // column takes whatever width of the row is left.
            ColumnDimensions = new[]
            {
                new Dimension(GridSizeMode.AutoSize),
                new Dimension()
            };
            Content = new[]
            {
                new Drawable[]
                {
                    new OpenFolderButton { ClickAction = this.ShowPopover },
                    pathText = new OsuSpriteText
                    {
                        Anchor = Anchor.CentreLeft,
                        Origin = Anchor.CentreLeft,
                        Margin = new MarginPadding { Left = 10 }
                    }
                }
            };

            // Passing true runs the handler at once, so the label is filled during construction.
            // While Path is null, the label reads "No folder selected" instead of a path.
            Path.BindValueChanged(p => pathText.Text = p.NewValue ?? "No folder selected", true);
        }

        /// <summary>
        /// Hides the popover before storing the result. A null directory sets Path to null, so the
        /// label goes back to the placeholder text.
        /// </summary>
        private void onNewDirectory(DirectoryInfo? directory)
        {
            this.HidePopover();
            Path.Value = directory?.FullName;
        }

        /// <summary>
        /// Called when ShowPopover asks this IHasPopover for its content. The popover reports its
        /// choice back through onNewDirectory.
        /// </summary>
        public Popover GetPopover() => new DirectorySelectorPopover
        {
            DirectoryUpdated = onNewDirectory
        };

        private partial class OpenFolderButton : CompositeDrawable, IHasTooltip
        {
            public Action? ClickAction;

            public LocalisableString TooltipText => "Select folder with adofai maps";

            /// <summary>
            /// The provider may be absent from the dependency tree. Each colour read from it then
            /// falls back to Color4.Cyan or Color4.LightCyan.
            /// </summary>
            [Resolved(canBeNull: true)]
            private OverlayColourProvider? colourProvider { get; set; }

            /// <summary>
            /// Kept as a field so the hover handlers can fade this box's colour.
            /// </summary>
            private Box background = null!;

            [BackgroundDependencyLoader]
            private void load()
            {
                // Sizing relatively on Y gives the button the full 40-pixel height of the row,
                // while its width stays fixed at 50.
                RelativeSizeAxes = Axes.Y;
                Width = 50;
                Masking = true;
                CornerRadius = 7.5f;

                InternalChildren = new Drawable[]
                {
                    background = new Box
                    {
                        RelativeSizeAxes = Axes.Both,
                        Colour = colourProvider?.Colour1 ?? Color4.Cyan
                    },
                    new TrianglesV2
                    {
                        Thickness = 0.02f,
                        SpawnRatio = 0.6f,
                        RelativeSizeAxes = Axes.Both,
                        Colour = ColourInfo.GradientVertical(colourProvider?.Highlight1.Lighten(0.3f) ?? Color4.LightCyan,
                            colourProvider?.Colour1 ?? Color4.Cyan)
                    },
                    new SpriteIcon
                    {
                        Anchor = Anchor.Centre,
                        Origin = Anchor.Centre,
                        Size = new Vector2(25),
                        Icon = FontAwesome.Solid.FolderOpen,
                        Shadow = true
                    }
                };
            }

            /// <summary>
            /// Fades to the same lightened highlight used at the top of the triangle gradient, over
            /// 250 ms. Returning true marks the hover as handled here.
            /// </summary>
            protected override bool OnHover(HoverEvent e)
            {
                base.OnHover(e);
                background.FadeColour(colourProvider?.Highlight1.Lighten(0.3f) ?? Color4.LightCyan,
                    250, easing: Easing.OutQuint);
                return true;
            }

            /// <summary>
            /// Fades back to the resting colour set in load, so the button looks as it did before
            /// the hover.
            /// </summary>
            protected override void OnHoverLost(HoverLostEvent e)
            {
                base.OnHoverLost(e);
                background.FadeColour(colourProvider?.Colour1 ?? Color4.Cyan,
                    250, easing: Easing.OutQuint);
            }

            /// <summary>
            /// Returning true stops the click from reaching drawables behind the button once
            /// ClickAction has run.
            /// </summary>
            protected override bool OnClick(ClickEvent e)
            {
                ClickAction?.Invoke();
                return true;
            }
        }

        private partial class DirectorySelectorPopover : OsuPopover
        {
            public Action<DirectoryInfo>? DirectoryUpdated;

            /// <summary>
            /// Held so onSelect can read the directory the user has navigated to.
            /// </summary>
            private OsuDirectorySelector directorySelector = null!;

            [BackgroundDependencyLoader]
            private void load()
            {
                // The content is a fixed 800 by 600 grid. The directory selector fills the top
                // row, and the Select button sits centred in a 50-pixel bottom row.
                Child = new GridContainer
                {
                    Size = new Vector2(800, 600),
                    RowDimensions = new[]
                    {
                        new Dimension(),
                        new Dimension(GridSizeMode.Absolute, 50f)
                    },
                    ColumnDimensions = new[]
                    {
                        new Dimension()
                    },
                    Content = new[]
                    {
                        new Drawable[]
                        {
                            directorySelector = new OsuDirectorySelector
                            {
                                RelativeSizeAxes = Axes.Both
                            }
                        },
                        new Drawable[]
                        {
                            new RoundedButton
                            {
                                Anchor = Anchor.Centre,
                                Origin = Anchor.Centre,
                                Size = new Vector2(300, 40),
                                Text = "Select",
                                Action = onSelect
                            }
                        }
                    }
                };
            }

            private void onSelect()
            {
                // Sends whatever directory the selector shows at the moment of the press. Nothing
                // here checks that directory first.
                DirectoryUpdated?.Invoke(directorySelector.CurrentPath.Value);
            }
        }
    }
}
