/*
 * A log panel with a fixed 30-unit title row reading "Conversion logs" above a scrollable,
 * vertically stacked list of text lines. Each line is its own text flow. lastLine tracks the
 * newest line, so AddText can append coloured pieces to it and ReplaceLastLineWith can swap it
 * out. After Clear, or before anything is written, the next AddText opens a new line.
 */
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Sprites;
using osu.Game.Graphics;
using osu.Game.Graphics.Containers;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.Screens;
using osuTK.Graphics;

#nullable disable

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class YosoConsole : CompositeDrawable
    {
        /// <summary>
        /// Holds one text flow per line, 5 units apart, and grows in height with its content so the
        /// scroll container can scroll it.
        /// </summary>
        private readonly FillFlowContainer<TextFlowContainer> textFlow;
        /// <summary>
        /// The line AddText appends to. It is null before the first write and after Clear.
        /// </summary>
        private TextFlowContainer lastLine;

        public YosoConsole()
        {
            // The background comes first, so it is drawn behind the grid.
            InternalChildren = new Drawable[]
            {
                new YosoScreenPanelBackground(),
                new GridContainer
                {
                    RelativeSizeAxes = Axes.Both,
                    RowDimensions = new[]
                    {
                        new Dimension(GridSizeMode.Absolute, 30),
                        new Dimension()
                    },
                    ColumnDimensions = new[]
                    {
                        new Dimension()
                    },
                    Content = new[]
                    {
                        new[]
                        {
                            new Container
                            {
                                // The title text and the separation line share this padded
                                // container, with the text centred over the line.
                                RelativeSizeAxes = Axes.Both,
                                Padding = new MarginPadding { Horizontal = 10 },
                                Children = new Drawable[]
                                {
                                    new OsuSpriteText
                                    {
                                        Anchor = Anchor.Centre,
                                        Origin = Anchor.Centre,
                                        Font = OsuFont.GetFont(size: 15, weight: FontWeight.SemiBold),
                                        Text = "Conversion logs"
                                    },
                                    new SeparationLine()
                                }
                            }
                        },
                        new[]
                        {
                            new Container
                            {
                                RelativeSizeAxes = Axes.Both,
                                Padding = new MarginPadding { Vertical = 10, Left = 10 },
                                Child = new OsuScrollContainer
                                {
                                    RelativeSizeAxes = Axes.Both,
                                    Child = textFlow = new FillFlowContainer<TextFlowContainer>
                                    {
                                        RelativeSizeAxes = Axes.X,
                                        AutoSizeAxes = Axes.Y,
                                        Direction = FillDirection.Vertical,
                                        Spacing = new osuTK.Vector2(0, 5),
                                        Padding = new MarginPadding { Right = 10 }
                                    }
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Adds a new line at the bottom in a size-15 semi-bold font and the given colour, white
        /// when none is given, and makes it the last line.
        /// </summary>
        public void WriteLine(string line, Color4? color = null)
        {
            lastLine = null;
            textFlow.Add(lastLine = new TextFlowContainer(t =>
            {
                t.Font = OsuFont.GetFont(size: 15, weight: FontWeight.SemiBold);
                t.Colour = color ?? Color4.White;
            })
            {
                RelativeSizeAxes = Axes.X,
                AutoSizeAxes = Axes.Y,
                Text = line
            });
        }

        /// <summary>
        /// Continues the last line without a break. Each piece gets its own colour, so one line can
        /// mix colours. With no last line, the text starts a new one.
        /// </summary>
        public void AddText(string text, Color4? color = null)
        {
            if (lastLine == null)
            {
                WriteLine(text, color);
                return;
            }

            lastLine.AddText(text, t => t.Colour = color ?? Color4.White);
        }

        public void ReplaceLastLineWith(string newLine, Color4? color = null)
        {
            // The last line is disposed at once. Its replacement goes at the end and becomes the
            // new last line. With no current line, at the start or after Clear, it is only written.
            if (lastLine != null)
                textFlow.Remove(lastLine, true);
            WriteLine(newLine, color);
        }

        /// <summary>
        /// Resetting lastLine keeps AddText and ReplaceLastLineWith from acting on a line that has
        /// been removed.
        /// </summary>
        public void Clear()
        {
            lastLine = null;
            textFlow.Clear();
        }
    }
}
