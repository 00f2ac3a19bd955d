// Stand-in for the osu! game: plays a replay's frames by time, and the base of a ruleset's autoplay replay generator.
using System.Collections.Generic;
using System.Linq;
using osu.Game.Beatmaps;
using osu.Game.Input.Handlers;
using osu.Game.Replays;
using osu.Game.Rulesets.Objects;

namespace osu.Game.Rulesets.Replays
{
    /// <summary>
    /// The current frame is the last one at or before the time. Going forward, the time stops at every
    /// important frame (see <see cref="IsImportant"/>) on the way, so each is played at its own time.
    /// </summary>
    public abstract class FramedReplayInputHandler<TFrame> : ReplayInputHandler
        where TFrame : ReplayFrame
    {
        protected readonly Replay Replay;

        /// <summary>The replay's frames ordered by time.</summary>
        protected readonly List<TFrame> Frames;

        public int CurrentFrameIndex { get; private set; } = -1;

        public TFrame CurrentFrame => CurrentFrameIndex >= 0 ? Frames[CurrentFrameIndex] : null;

        /// <summary>Null until the first <see cref="SetFrameFromTime"/>.</summary>
        public double? CurrentTime { get; private set; }

        /// <summary>When false, important frames are not waited for.</summary>
        public bool FrameAccuratePlayback { get; set; } = true;

        protected FramedReplayInputHandler(Replay replay)
        {
            Replay = replay;
            Frames = replay.Frames.OfType<TFrame>().OrderBy(f => f.Time).ToList();
        }

        protected virtual bool IsImportant(TFrame frame) => false;

        public override double SetFrameFromTime(double time)
        {
            if (CurrentTime == null || time < CurrentTime)
            {
                // First use or going back: jump straight to the frame.
                CurrentFrameIndex = Frames.FindLastIndex(f => f.Time <= time);
            }
            else
            {
                while (CurrentFrameIndex + 1 < Frames.Count && Frames[CurrentFrameIndex + 1].Time <= time)
                {
                    var next = Frames[++CurrentFrameIndex];

                    if (FrameAccuratePlayback && IsImportant(next) && next.Time > CurrentTime)
                    {
                        time = next.Time;
                        break;
                    }
                }
            }

            CurrentTime = time;
            return time;
        }
    }

    /// <summary>Makes the replay that plays a beatmap perfectly.</summary>
    public abstract class AutoGenerator
    {
        public IBeatmap Beatmap { get; }

        protected AutoGenerator(IBeatmap beatmap)
        {
            Beatmap = beatmap;
        }

        public abstract Replay Generate();

        protected virtual HitObject GetNextObject(int currentIndex)
            => currentIndex + 1 < Beatmap.HitObjects.Count ? Beatmap.HitObjects[currentIndex + 1] : null;
    }
}
