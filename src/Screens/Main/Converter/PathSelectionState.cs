/*
 * Converter screen where the user picks a folder and chooses whether to import on success, then
 * presses Start to hand both values to the OnStart subscriber. The layout is a single-column grid.
 * Its first row takes the remaining height and centres the path picker above the checkbox. Its
 * second row auto-sizes to hold the Start button. The screen reports itself as not progressable.
 */
using System;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Game.Overlays.Settings;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter;

public partial class PathSelectionState : DrawableConverterState
{
    /// <summary>
    /// Receives the chosen path and the checkbox state as a tuple when Start is pressed; if nothing
    /// is subscribed, pressing Start does nothing.
    /// </summary>
    public Action<(string path, bool shouldImport)>? OnStart;

    /// <summary>
    /// Defaults to true, so importing stays on unless the user unticks the box.
    /// </summary>
    private readonly osu.Framework.Bindables.BindableBool importOnSuccess = new(true);

    public override bool IsProgressable => false;

    /// <summary>
    /// Assigned while the content is built, and read when Start is pressed to get the current path.
    /// </summary>
    private YosoDirectoryPath drawablePath = null!;

    protected override Drawable CreateContent() => new GridContainer
    {
        RelativeSizeAxes = Axes.Both,
        RowDimensions = new[]
        {
            new Dimension(),
            new Dimension(GridSizeMode.AutoSize)
        },
        ColumnDimensions = new Dimension[]
        {
            new(),
        },
        Content = new[]
        {
            new Drawable[]
            {
                new FillFlowContainer
                {
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    RelativeSizeAxes = Axes.X,
                    AutoSizeAxes = Axes.Y,
                    Spacing = new osuTK.Vector2(0, 10),
                    Direction = FillDirection.Vertical,
                    Children = new osu.Framework.Graphics.Drawable[]
                    {
                        new Container
                        {
                            RelativeSizeAxes = Axes.X,
                            AutoSizeAxes = Axes.Y,
                            Padding = new MarginPadding
                            {
                                Left = 18,
                                Right = 25
                            },
                            Child = drawablePath = new YosoDirectoryPath()
                        },
                        new SettingsCheckbox
                        {
                            LabelText = "Import maps on success",
                            Current = importOnSuccess
                        },
                    }
                },
            },
            new Drawable[]
            {
                new Container
                {
                    // A container of width 200 with a relative-width button gives the button a
                    // fixed width of 200 and a height of 30.
                    Anchor = Anchor.Centre,
                    Origin = Anchor.Centre,
                    AutoSizeAxes = Axes.Y,
                    Width = 200,
                    Child = new NoPaddingSettingsButton
                    {
                        RelativeSizeAxes = Axes.X,
                        Height = 30,
                        Text = "Start",
                        Action = onContinueClicked
                    }
                }
            },
        }
    };

    private void onContinueClicked()
    {
        // Both bindables are read at click time, so the tuple carries the latest path and checkbox
        // state.
        OnStart?.Invoke((drawablePath.Path.Value, importOnSuccess.Value));
    }
}
