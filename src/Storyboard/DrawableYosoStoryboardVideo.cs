/*
 * Plays a storyboard video stream over the whole area, aligned in time so that playback position
 * zero falls at the given start time, and fades it in from there.
 */
using System.IO;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Video;

namespace osu.Game.Rulesets.Yoso.Storyboard
{
    public class DrawableYosoStoryboardVideo : CompositeDrawable
    {
        public override bool RemoveWhenNotAlive => false;

        private readonly Stream stream;
        private readonly int startTime;
        private readonly bool loop;

        /// <summary>
        /// Created in load and stays null if load has not run, which LoadComplete checks.
        /// </summary>
        private Video video;

        public DrawableYosoStoryboardVideo(Stream stream, int startTime, bool loop)
        {
            this.stream = stream;
            this.startTime = startTime;
            this.loop = loop;
            RelativeSizeAxes = Axes.Both;
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            // Starts fully transparent and becomes visible only through the fade in LoadComplete.
            InternalChild = video = new Video(stream)
            {
                RelativeSizeAxes = Axes.Both,

                // The video should cover the whole height.
                FillMode = FillMode.Fill,

                Anchor = Anchor.Centre,
                Origin = Anchor.Centre,

                Loop = loop,
                Alpha = 0f
            };
        }

        protected override void LoadComplete()
        {
            base.LoadComplete();

            if (video == null)
                return;

            // Transforms in this block start at startTime on the clock, so the fade-in begins when
            // the video starts.
            using (video.BeginAbsoluteSequence(startTime))
            {
                // Scheduled to the next update; with the clock at 5000 and startTime 2000,
                // playback starts 3000 ms into the video.
                Schedule(() => video.PlaybackPosition = Time.Current - startTime);

                video.FadeIn(100);
            }
        }
    }
}
