/*
 * Records replay frames for the ruleset, turning each captured frame into a YosoReplayFrame that
 * holds the current clock time and the pressed actions.
 */
using System.Collections.Generic;
using osu.Framework.Input.Events;
using osu.Game.Rulesets.Replays;
using osu.Game.Rulesets.UI;
using osu.Game.Scoring;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Replays;

public partial class YosoReplayRecorder : ReplayRecorder<YosoAction>
{
    public YosoReplayRecorder(Score score)
        : base(score)
    {
    }

    /// <summary>
    /// Mouse position and the previous frame are ignored.
    /// </summary>
    protected override ReplayFrame HandleFrame(Vector2 mousePosition, List<YosoAction> actions, ReplayFrame? previousFrame)
        => new YosoReplayFrame(Time.Current, actions.ToArray());
}
