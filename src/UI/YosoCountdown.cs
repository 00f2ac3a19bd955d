/*
 * Large centred text showing the countdown state scheduled for the current time. A sample plays
 * when the state changes while time is moving forward.
 */
using osu.Framework.Allocation;
using osu.Framework.Audio.Sample;
using osu.Framework.Extensions;
using osu.Framework.Graphics;
using osu.Game.Graphics;
using osu.Game.Graphics.Sprites;
using osu.Game.Rulesets.Yoso.Extensions;

#nullable disable

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class YosoCountdown : OsuSpriteText
    {
        private readonly AdofaiTransformList<CountdownState> states = new AdofaiTransformList<CountdownState>(new CountdownState(CountdownStateEnum.None));

        private Sample sample;

        /// <summary>
        /// Starting at -1 and minus infinity means the first Update always applies a state and
        /// counts as moving forward.
        /// </summary>
        private int lastIndex = -1;
        private double lastFrameTime = double.NegativeInfinity;

        public YosoCountdown()
        {
            Anchor = Anchor.Centre;
            Origin = Anchor.Centre;
            Font = OsuFont.GetFont(size: 200);
            AlwaysPresent = true;
        }

        [BackgroundDependencyLoader]
        private void load(ISampleStore samples)
        {
            sample = samples.Get(@"Gameplay/catch-banana");
        }

        public void AddState(CountdownStateEnum state, double time)
            => states.Add(new CountdownState(state), time);

        protected override void Update()
        {
            base.Update();

            double time = Time.Current;

            int index = states.TransformIndexAt(time);

            if (index != lastIndex)
            {
                // The sample is skipped when time went backwards or stood still since the last
                // frame, and also for the None state.
                changeStateTo(states.Values[index].Value.State, lastFrameTime < time);
                lastIndex = index;
            }

            lastFrameTime = time;
        }

        private void changeStateTo(CountdownStateEnum state, bool playSample)
        {
            // The displayed text is the description of the enum value.
            Text = state.GetDescription();
            if (state != CountdownStateEnum.None && playSample)
                sample?.Play();
        }

        private struct CountdownState
        {
            public CountdownStateEnum State { get; set; }

            public CountdownState(CountdownStateEnum state)
            {
                State = state;
            }
        }
    }
}
