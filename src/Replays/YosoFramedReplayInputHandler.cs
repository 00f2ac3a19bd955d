/*
 * Plays back Yoso replay frames by reporting the current frame's actions as the pressed set.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Input.StateChanges;
using osu.Game.Input.Handlers;
using osu.Game.Replays;
using osu.Game.Rulesets.Replays;

namespace osu.Game.Rulesets.Yoso.Replays
{
    public class YosoFramedReplayInputHandler : FramedReplayInputHandler<YosoReplayFrame>
    {
        public YosoFramedReplayInputHandler(Replay replay)
            : base(replay)
        {
        }

        /// <summary>
        /// Only frames that press at least one action count as important.
        /// </summary>
        protected override bool IsImportant(YosoReplayFrame frame) => frame.Actions.Any();

        public override void CollectPendingInputs(List<IInput> inputs)
        {
            // Before any frame is current, nothing is reported as pressed.
            inputs.Add(new ReplayState<YosoAction>
            {
                PressedActions = CurrentFrame?.Actions ?? new List<YosoAction>(),
            });
        }
    }
}
