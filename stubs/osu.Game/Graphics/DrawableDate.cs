// Stand-in for the osu! game: a date shown as how long ago it was ("3 days ago").
using System;
using osu.Game.Graphics.Sprites;

namespace osu.Game.Graphics
{
    public partial class DrawableDate : OsuSpriteText
    {
        public DateTimeOffset Date { get; }

        public DrawableDate(DateTimeOffset date, float textSize = OsuFont.DEFAULT_FONT_SIZE, bool italic = true)
        {
            Date = date;
            Font = OsuFont.GetFont(size: textSize, italics: italic);
            // This stub sets the text once and never refreshes it, whereas osu!'s DrawableDate
            // reschedules updates so the relative time stays current.
            Text = Format(date, DateTimeOffset.Now);
        }

        public static string Format(DateTimeOffset date, DateTimeOffset now)
        {
            var ago = now - date;

            if (ago < TimeSpan.Zero) return "in the future";
            if (ago.TotalMinutes < 1) return "just now";
            if (ago.TotalHours < 1) return plural((int)ago.TotalMinutes, "minute");
            if (ago.TotalDays < 1) return plural((int)ago.TotalHours, "hour");
            if (ago.TotalDays < 30) return plural(ago.Days, "day");
            if (ago.TotalDays < 365) return plural((int)(ago.TotalDays / 30), "month");

            return plural((int)(ago.TotalDays / 365), "year");

            static string plural(int n, string unit) => $"{n} {unit}{(n == 1 ? "" : "s")} ago";
        }
    }
}
