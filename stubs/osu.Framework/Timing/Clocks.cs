// Stand-in for the osu! framework: clocks; the headless host steps a manual clock and drawables read framed time.
namespace osu.Framework.Timing
{
    public interface IClock
    {
        double CurrentTime { get; }
        double Rate { get; }
        bool IsRunning { get; }
    }

    public interface IFrameBasedClock : IClock
    {
        double ElapsedFrameTime { get; }
        double FramesPerSecond { get; }
        FrameTimeInfo TimeInfo { get; }
        void ProcessFrame();
    }

    public struct FrameTimeInfo
    {
        public double Current;
        public double Elapsed;

        public override string ToString() => $"{Current:N2} ({Elapsed:N2} elapsed)";
    }

    /// <summary>A clock whose time is set by hand.</summary>
    public class ManualClock : IClock
    {
        public double CurrentTime { get; set; }
        public double Rate { get; set; } = 1;
        public bool IsRunning { get; set; } = true;
    }

    /// <summary>Takes its source's time once per <see cref="ProcessFrame"/>, so it stays fixed during a frame.</summary>
    public class FramedClock : IFrameBasedClock
    {
        public IClock Source { get; private set; }

        private readonly bool processSource;

        public FramedClock(IClock source = null, bool processSource = true)
        {
            this.processSource = processSource;
            ChangeSource(source ?? new ManualClock());
        }

        public void ChangeSource(IClock source)
        {
            Source = source;
            CurrentTime = LastFrameTime = source.CurrentTime;
        }

        public double CurrentTime { get; private set; }
        public double LastFrameTime { get; private set; }
        public double ElapsedFrameTime => CurrentTime - LastFrameTime;
        /// <summary>
        /// The stub derives the rate from the latest frame alone (16.67 ms elapsed gives 60, zero
        /// gives 0); the framework's FramedClock instead averages frames counted over a short
        /// interval.
        /// </summary>
        public double FramesPerSecond => ElapsedFrameTime > 0 ? 1000 / ElapsedFrameTime : 0;
        public double Rate => Source.Rate;
        public bool IsRunning => Source.IsRunning;
        public FrameTimeInfo TimeInfo => new FrameTimeInfo { Current = CurrentTime, Elapsed = ElapsedFrameTime };

        public virtual void ProcessFrame()
        {
            if (processSource && Source is IFrameBasedClock framed)
                framed.ProcessFrame();

            LastFrameTime = CurrentTime;
            CurrentTime = Source.CurrentTime;
        }
    }
}
