// Stand-in for the osu! framework: a video drawable; headless, it decodes nothing and only keeps its playback clock.
using System.IO;
using osu.Framework.Graphics.Containers;

namespace osu.Framework.Graphics.Video
{
    /// <summary>
    /// Plays along with its clock from the time it first updates. The stream is kept (and disposed with the
    /// video) but never read, so the duration is unknown and <see cref="Loop"/> changes nothing.
    /// </summary>
    public class Video : CompositeDrawable
    {
        private readonly Stream stream;
        private double? startTime;

        public Video(Stream stream, bool startAtCurrentTime = true)
        {
            this.stream = stream;
            if (!startAtCurrentTime) startTime = 0;
        }

        public bool Loop { get; set; }

        /// <summary>Milliseconds into the video; setting it seeks.</summary>
        public double PlaybackPosition
        {
            get => startTime == null ? 0 : Time.Current - startTime.Value;
            set => startTime = Time.Current - value;
        }

        protected override void Update()
        {
            base.Update();
            startTime ??= Time.Current;
        }

        protected override void Dispose(bool isDisposing)
        {
            stream?.Dispose();
            base.Dispose(isDisposing);
        }
    }
}
