// Stand-in for the osu! game: replays and their frames, and the legacy frame format.
using System.Collections.Generic;
using osu.Game.Beatmaps;
using osu.Game.Replays.Legacy;
using osu.Game.Rulesets.Replays;
using osuTK;

namespace osu.Game.Replays
{
    public class Replay
    {
        public List<ReplayFrame> Frames = new List<ReplayFrame>();
    }
}

namespace osu.Game.Rulesets.Replays
{
    public class ReplayFrame
    {
        public double Time;

        public ReplayFrame()
        {
        }

        public ReplayFrame(double time)
        {
            Time = time;
        }
    }
}

namespace osu.Game.Rulesets.Replays.Types
{
    public interface IConvertibleReplayFrame
    {
        void FromLegacy(LegacyReplayFrame currentFrame, IBeatmap beatmap, ReplayFrame lastFrame = null);

        LegacyReplayFrame ToLegacy(IBeatmap beatmap);
    }
}

namespace osu.Game.Replays.Legacy
{
    [System.Flags]
    public enum ReplayButtonState
    {
        None = 0,
        Left1 = 1,
        Right1 = 2,
        Left2 = 4,
        Right2 = 8,
        Smoke = 16,
    }

    public class LegacyReplayFrame : ReplayFrame
    {
        public Vector2 Position => new Vector2(MouseX ?? 0, MouseY ?? 0);
        public float? MouseX;
        public float? MouseY;
        public ReplayButtonState ButtonState;

        /// <summary>
        /// Only the first pair of buttons has properties here; osu!'s LegacyReplayFrame also has
        /// MouseLeft2, MouseRight2 and Smoke, plus MouseLeft and MouseRight, which are true for
        /// either button of a pair.
        /// </summary>
        public bool MouseLeft1 => ButtonState.HasFlag(ReplayButtonState.Left1);
        public bool MouseRight1 => ButtonState.HasFlag(ReplayButtonState.Right1);

        public LegacyReplayFrame(double time, float? mouseX, float? mouseY, ReplayButtonState buttonState)
            : base(time)
        {
            MouseX = mouseX;
            MouseY = mouseY;
            ButtonState = buttonState;
        }
    }
}
