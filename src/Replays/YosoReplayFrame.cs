/*
 * Holds the actions pressed at one replay time and converts them to and from legacy frames,
 * mapping Hit to the right mouse button and HitAdditional to the left.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Game.Beatmaps;
using osu.Game.Replays.Legacy;
using osu.Game.Rulesets.Replays;
using osu.Game.Rulesets.Replays.Types;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Replays
{
    public class YosoReplayFrame : ReplayFrame, IConvertibleReplayFrame
    {
        public List<YosoAction> Actions = new List<YosoAction>();

        public YosoReplayFrame()
        {
        }

        public YosoReplayFrame(double time, params YosoAction[] actions)
            : base(time)
        {
            // Passing no actions makes a release frame, as the auto generator does after each
            // press.
            Actions.AddRange(actions);
        }

        public void FromLegacy(LegacyReplayFrame currentFrame, IBeatmap beatmap, ReplayFrame lastFrame = null)
        {
            // Actions are appended, so a frame with both buttons down gets both actions.
            if (currentFrame.MouseRight1)
                Actions.Add(YosoAction.Hit);

            if (currentFrame.MouseLeft1)
                Actions.Add(YosoAction.HitAdditional);
        }

        public LegacyReplayFrame ToLegacy(IBeatmap beatmap)
        {
            ReplayButtonState state = ReplayButtonState.None;

            if (Actions.Contains(YosoAction.Hit))
                state |= ReplayButtonState.Right1;
            if (Actions.Contains(YosoAction.HitAdditional))
                state |= ReplayButtonState.Left1;

            // Legacy frames carry no position here, only the button state.
            return new LegacyReplayFrame(Time, null, null, state);
        }
    }
}
