/*
 * Final converter screen that shows a conversion's totals. It keeps the ConversionResult passed to
 * its constructor and builds an empty, centred vertical flow as its content. Once loading
 * completes, it fills that flow with four statistics lines: maps found, errors, warnings and time
 * taken. It reports itself as not progressable.
 */
using System;
using System.Collections.Generic;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Localisation;
using osu.Framework.Utils;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Screens.Main.Converter;

public partial class FinishState : DrawableConverterState
{
    private ConversionResult result;

    public override bool IsProgressable => false;

    private FillFlowContainer flow = null!;

    public FinishState(ConversionResult result)
    {
        this.result = result;
    }

    /// <summary>
    /// The flow is stored as it is created so that LoadComplete can add the lines to it later.
    /// </summary>
    protected override osu.Framework.Graphics.Drawable CreateContent() => flow = new FillFlowContainer
    {
        AutoSizeAxes = Axes.Both,
        Direction = FillDirection.Vertical,
        Spacing = new Vector2(0, 10),
        Anchor = Anchor.Centre,
        Origin = Anchor.Centre
    };

    protected override void LoadComplete()
    {
        base.LoadComplete();

        // Duration is in milliseconds; 150000 ms shows as "2m 30s", because minutes are floored
        // from the total and seconds are the remainder within the minute.
        var duration = TimeSpan.FromMilliseconds(result.Duration);
        
        flow.AddRange(new[]
        {
            new YosoStatisticsText($"Total maps found: {result.TotalMaps}"),
            new YosoStatisticsText($"Errors: {result.TotalErrors}"),
            new YosoStatisticsText($"Warnings: {result.TotalWarnings}"),
            new YosoStatisticsText($"Finished in {Math.Floor(duration.TotalMinutes)}m {duration.Seconds}s"),
        });
    }

    private partial class YosoStatisticsText : OsuSpriteText
    {
        /// <summary>
        /// Each line uses the same left-centred anchor and origin, so the entries line up on their
        /// left edges, in a 30-size semibold font.
        /// </summary>
        public YosoStatisticsText(string text)
        {
            Anchor = Anchor.CentreLeft;
            Origin = Anchor.CentreLeft;
            Font = OsuFont.GetFont(size: 30, weight: FontWeight.SemiBold);
            this.Text = text;
        }
    }
}
