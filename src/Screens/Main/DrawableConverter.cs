/*
 * Runs a four-step converter panel: path selection, map preparation, conversion, then a finish
 * screen, with one step drawable shown at a time above a console. Each step is built as a
 * DrawableConverterState and passed to loadDrawableState, which loads it asynchronously, fades the
 * previous step out and fades the new one in. The callbacks set on each state choose the next
 * step. Errors and cancellations send control back to path selection. A row of four dots marks the
 * current step number, and the console gathers error messages, the final error and warning report,
 * and lines pushed in from outside.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using osu.Framework.Allocation;
using osu.Framework.Bindables;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Sprites;
using osu.Game.Overlays;
using osu.Game.Overlays.Settings;
using osu.Game.Rulesets.Yoso.Screens.Main.Converter;
using osu.Game.Rulesets.Yoso.UI;
using osuTK;
using osuTK.Graphics;

namespace osu.Game.Rulesets.Yoso.Screens.Main
{
    public partial class DrawableConverter : CompositeDrawable
    {
        /// <summary>
        /// Holds the visible step. During a crossfade the outgoing and incoming states sit here
        /// together until the old one expires.
        /// </summary>
        private readonly Container<DrawableConverterState> contentContainer;
        private readonly DotsContainer dotsContainer;
        private readonly YosoConsole console;

        /// <summary>
        /// Belongs to the most recent asynchronous state load. Each new load cancels the previous
        /// source and replaces it, so a superseded load is abandoned rather than added over a newer
        /// step.
        /// </summary>
        private CancellationTokenSource? cancellationToken;

        /// <summary>
        /// Assigned only in the load callback, so it stays null until the first state has finished
        /// loading.
        /// </summary>
        private DrawableConverterState? currentState;

        /// <summary>
        /// Reports false before any state has loaded, and otherwise depends on whether the shown
        /// step says it is progressable.
        /// </summary>
        public bool InProgress => currentState?.IsProgressable ?? false;

        public DrawableConverter()
        {
            RelativeSizeAxes = Axes.Both;

            // The top row sizes to its content, a 250-pixel panel holding the step content and the
            // dots. The bottom row gives all remaining height to the console.
            InternalChild = new GridContainer
            {
                RelativeSizeAxes = Axes.Both,
                RowDimensions = new[]
                {
                    new Dimension(GridSizeMode.AutoSize),
                    new Dimension()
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
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding { Top = 10 },
                            Child = new Container
                            {
                                RelativeSizeAxes = Axes.X,
                                Height = 250,
                                Children = new Drawable[]
                                {
                                    new YosoScreenPanelBackground(),
                                    new Container
                                    {
                                        RelativeSizeAxes = Axes.Both,
                                        Padding = new MarginPadding(10),
                                        Child = new GridContainer
                                        {
                                            RelativeSizeAxes = Axes.Both,
                                            RowDimensions = new[]
                                            {
                                                new Dimension(),
                                                new Dimension(GridSizeMode.AutoSize)
                                            },
                                            ColumnDimensions = new[]
                                            {
                                                new Dimension()
                                            },
                                            Content = new[]
                                            {
                                                new Drawable[]
                                                {
                                                    contentContainer = new Container<DrawableConverterState>
                                                    {
                                                        RelativeSizeAxes = Axes.Both
                                                    },

                                                },
                                                new Drawable[]
                                                {
                                                    new Container
                                                    {
                                                        RelativeSizeAxes = Axes.X,
                                                        AutoSizeAxes = Axes.Y,
                                                        Padding = new MarginPadding { Top = 10 },
                                                        Child = dotsContainer = new DotsContainer(4)
                                                        {
                                                            Anchor = Anchor.Centre,
                                                            Origin = Anchor.Centre
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            },
                        },
                    },
                    new Drawable[]
                    {
                        new Container
                        {
                            RelativeSizeAxes = Axes.Both,
                            Padding = new MarginPadding { Top = 10 },
                            Child = console = new YosoConsole
                            {
                                RelativeSizeAxes = Axes.Both
                            }
                        },
                    },
                }
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();
            // Starts the flow at step one once the drawable has finished loading.
            loadPathSelection();
        }

        private void loadPathSelection()
        {
            dotsContainer.Current = 1;
            loadDrawableState(new PathSelectionState
            {
                OnStart = values =>
                {
                    // Clears output from any earlier run before a new attempt starts.
                    console.Clear();
                    tryLoadMapPreparation(values);
                }
            });
        }

        private void tryLoadMapPreparation((string path, bool autoImport) values)
        {
            // With a null or empty path, only the error is shown. No new state is loaded, so the
            // path selection step stays on screen.
            if (string.IsNullOrEmpty(values.path))
            {
                logError("Path is not defined.");
                return;
            }

            loadMapPreparation(values.path, values.autoImport);
        }

        private void loadMapPreparation(string path, bool autoImport)
        {
            dotsContainer.Current = 2;
            // Cancelling returns to step one. Completion passes on the map sets that were found.
            // An error is logged and then also returns to step one.
            loadDrawableState(new MapPreparationState(path, autoImport)
            {
                OnCancel = loadPathSelection,
                OnCompletion = sets => tryLoadConversion(path, sets, autoImport),
                NewError = s =>
                {
                    logError(s);
                    loadPathSelection();
                }
            });
        }

        private void tryLoadConversion(string path, List<AdofaiMapSet> sets, bool autoImport)
        {
            // An empty list of sets counts as a failure and restarts at path selection instead of
            // entering conversion.
            if (!sets.Any())
            {
                logError("Can't find any new maps.");
                loadPathSelection();
                return;
            }

            loadConversion(path, sets, autoImport);
        }

        private void loadConversion(string path, List<AdofaiMapSet> sets, bool autoImport)
        {
            dotsContainer.Current = 3;
            // Unlike the preparation step, no error callback is wired here. Cancelling returns to
            // step one, and completion moves to the finish screen.
            loadDrawableState(new ConversionState(path, sets, autoImport)
            {
                OnCancel = loadPathSelection,
                OnCompletion = finish
            });
        }

        private void finish(ConversionResult result)
        {
            // Setting the value to 4 makes all four dots active.
            dotsContainer.Current = 4;
            loadDrawableState(new FinishState(result));
            // The report is written after the finish state has been requested, so it replaces
            // whatever the console showed before.
            logResult(result);
        }

        private void loadDrawableState(DrawableConverterState drawableState)
        {
            // Abandons a still-pending load so that two quick transitions cannot both end up
            // added.
            cancellationToken?.Cancel();

            // The new state starts transparent so it does not appear at full opacity before its
            // fade-in.
            LoadComponentAsync(drawableState.With(s => s.Alpha = 0), loaded =>
            {
                // The outgoing state fades over 250 ms, and Expire removes it once that transform
                // ends.
                currentState?.FadeOut(250, Easing.OutQuint).Expire();
                contentContainer.Add(currentState = loaded);
                currentState.FadeInFromZero(250, Easing.OutQuint);
            }, (cancellationToken = new CancellationTokenSource()).Token);
        }

        /// <summary>
        /// Appends a line without clearing, unlike logError.
        /// </summary>
        public void AddConsoleLine(string line) => console.WriteLine(line);

        private void logError(string text)
        {
            // Replaces everything on the console with the single message.
            console.Clear();
            console.WriteLine(text);
        }

        private void logResult(ConversionResult result)
        {
            // Schedule defers the console writes to this drawable's update loop.
            Schedule(() =>
            {
                console.Clear();

                // Errors are printed before warnings. Under each red or yellow header, only sets
                // with entries of that kind are listed, each with its folder name in cyan. For
                // example, with two sets where only the first has errors and none has warnings,
                // the output is "Errors:", the first set's folder name, then its errors, and no
                // warnings header.
                if (result.HasErrors)
                {
                    console.WriteLine("Errors:", Color4.Red);
                    foreach (var set in result.Sets)
                    {
                        if (set.HasErrors)
                        {
                            console.WriteLine(set.FolderName, Color4.Cyan);
                            foreach (var error in set.Errors)
                                console.WriteLine(error);
                        }
                    }
                }

                if (result.HasWarnings)
                {
                    console.WriteLine("Warnings:", Color4.Yellow);
                    foreach (var set in result.Sets)
                    {
                        if (set.HasWarnings)
                        {
                            console.WriteLine(set.FolderName, Color4.Cyan);
                            foreach (var warning in set.Warnings)
                                console.WriteLine(warning);
                        }
                    }
                }
            });
        }

        protected override void Dispose(bool isDisposing)
        {
            // Cancels any pending state load before this drawable is torn down.
            cancellationToken?.Cancel();
            base.Dispose(isDisposing);
        }

        private partial class DotsContainer : FillFlowContainer
        {
            /// <summary>
            /// Fixed at construction and equal to the number of Dot children added.
            /// </summary>
            private readonly int total;

            public int Current
            {
                set
                {
                    // Marks the first value dots as active. For example, with total 4 and value 2,
                    // dots 0 and 1 become active and dots 2 and 3 inactive. A value of 0 or less
                    // clears them all.
                    for (int i = 0; i < total; i++)
                        ((Dot)Children[i]).IsActive.Value = i < value;
                }
            }

            public DotsContainer(int total)
            {
                this.total = total;

                AutoSizeAxes = Axes.Both;
                Direction = FillDirection.Horizontal;
                Spacing = new Vector2(5);

                for (int i = 0; i < total; i++)
                    Add(new Dot());
            }

            private partial class Dot : CircularContainer
            {
                /// <summary>
                /// The containing DotsContainer toggles this flag, and the fill colour follows it.
                /// </summary>
                public readonly BindableBool IsActive = new();

                private Box fill = null!;

                /// <summary>
                /// May be absent. Each use falls back to cyan when no provider is resolved.
                /// </summary>
                [Resolved(canBeNull: true)]
                private OverlayColourProvider colourProvider { get; set; } = null!;

                [BackgroundDependencyLoader]
                private void load()
                {
                    Size = new Vector2(10);
                    Masking = true;
                    BorderThickness = 3;
                    BorderColour = colourProvider?.Colour1 ?? Color4.Cyan;

                    // AlwaysPresent keeps the box present while its colour is transparent.
                    Child = fill = new Box
                    {
                        RelativeSizeAxes = Axes.Both,
                        AlwaysPresent = true
                    };
                }

                protected override void LoadComplete()
                {
                    base.LoadComplete();
                    // Passing true applies the colour right away, so the dot shows the correct
                    // initial fill before any change happens.
                    IsActive.BindValueChanged(active => fill.Colour = active.NewValue ? colourProvider?.Colour1 ?? Color4.Cyan : Color4.Transparent, true);
                }
            }
        }
    }
}
