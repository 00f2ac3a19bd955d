/*
 * Produces a camera shake offset for times inside [StartTime, StartTime + Duration] and zero at
 * other times. The first GetOffsetAtTime call runs initialize, which derives the shake period,
 * count and distance and rolls the random angles once, so the properties must be set before that
 * call. Each offset blends linearly between two neighbouring random directions and shrinks towards
 * the end when FadeOut is set.
 */
using System;
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;

namespace osu.Game.Rulesets.Yoso.Beatmaps.Legacy
{
    public class ScreenShake
    {
        private bool initialized;
        private float[] angles;
        private float singleShakeDuration;
        private float distance;
        private bool ignore;
        private int shakeCount;

        private void initialize()
        {
            // Example: Intensity 20 gives 50 ms per shake, Duration 500 then gives 10 shakes, and
            // Strength 50 gives a distance of 10.
            singleShakeDuration = 1000f / Math.Clamp(Intensity, 1, 1000);
            shakeCount = (int)Math.Floor(Duration / singleShakeDuration);
            distance = Math.Clamp(Strength, 0, 1000) * 0.2f;

            ignore = Intensity == 0 || Strength == 0 || Duration == 0 || shakeCount == 0;

            if (!ignore)
            {
                // Seeding with Duration makes equal durations produce the same angles.
                var rnd = new Random(Duration);
                // The two extra angles let the final index still read the neighbour after it.
                angles = new float[shakeCount + 2];

                for (int i = 0; i < shakeCount + 2; i++)
                    angles[i] = rnd.NextSingle() * 360f;
            }

            initialized = true;
        }

        private Vector2 getOffsetByIndex(int shakeIndex) => Vector2.Zero.Rotate(distance, angles[shakeIndex]);

        public int StartTime { get; set; }

        public int Duration { get; set; }

        public int Intensity { get; set; }

        public float Strength { get; set; }

        public bool FadeOut { get; set; }

        public Vector2 GetOffsetAtTime(double time)
        {
            if (!initialized)
                initialize();

            if (ignore || time < StartTime || time > StartTime + Duration)
                return Vector2.Zero;

            double progressTime = time - StartTime;
            float progress = (float)progressTime / Duration;

            int currentShakeIndex = (int)Math.Floor(shakeCount * progress);

            if (currentShakeIndex > shakeCount)
                return Vector2.Zero;

            float betweenShakesProgress = (float)Math.Clamp((progressTime - currentShakeIndex * singleShakeDuration) / singleShakeDuration, 0, 1);

            return Vector2.Lerp(getOffsetByIndex(currentShakeIndex), getOffsetByIndex(currentShakeIndex + 1), betweenShakesProgress) * (FadeOut ? (1 - progress) : 1);
        }
    }
}
