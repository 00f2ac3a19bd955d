// Stand-in for the osu! framework: eased interpolation between two values over a time range.
using System;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Transforms;
using osuTK;
using osuTK.Graphics;

namespace osu.Framework.Utils
{
    public static class Interpolation
    {
        private static double progress<TEasing>(double time, double startTime, double endTime, in TEasing easing) where TEasing : IEasingFunction
        {
            // Times before startTime are clamped here to progress 0, and times at or after endTime
            // to progress 1. The framework's ValueAt does not clamp, so with linear easing it
            // extrapolates past either end.
            if (time < startTime || endTime <= startTime) return time < startTime ? 0 : 1;
            if (time >= endTime) return 1;

            return easing.ApplyEasing((time - startTime) / (endTime - startTime));
        }

        public static double Lerp(double start, double final, double amount) => start + (final - start) * amount;

        public static double ValueAt(double time, double val1, double val2, double startTime, double endTime, Easing easing = Easing.None)
            => ValueAt(time, val1, val2, startTime, endTime, new DefaultEasingFunction(easing));

        public static float ValueAt(double time, float val1, float val2, double startTime, double endTime, Easing easing = Easing.None)
            => ValueAt(time, val1, val2, startTime, endTime, new DefaultEasingFunction(easing));

        public static Vector2 ValueAt(double time, Vector2 val1, Vector2 val2, double startTime, double endTime, Easing easing = Easing.None)
            => ValueAt(time, val1, val2, startTime, endTime, new DefaultEasingFunction(easing));

        public static Color4 ValueAt(double time, Color4 val1, Color4 val2, double startTime, double endTime, Easing easing = Easing.None)
            => ValueAt(time, val1, val2, startTime, endTime, new DefaultEasingFunction(easing));

        public static double ValueAt<TEasing>(double time, double val1, double val2, double startTime, double endTime, in TEasing easing) where TEasing : IEasingFunction
            => Lerp(val1, val2, progress(time, startTime, endTime, easing));

        public static float ValueAt<TEasing>(double time, float val1, float val2, double startTime, double endTime, in TEasing easing) where TEasing : IEasingFunction
            => (float)Lerp(val1, val2, progress(time, startTime, endTime, easing));

        public static Vector2 ValueAt<TEasing>(double time, Vector2 val1, Vector2 val2, double startTime, double endTime, in TEasing easing) where TEasing : IEasingFunction
            => Vector2.Lerp(val1, val2, (float)progress(time, startTime, endTime, easing));

        public static Color4 ValueAt<TEasing>(double time, Color4 val1, Color4 val2, double startTime, double endTime, in TEasing easing) where TEasing : IEasingFunction
        {
            float t = (float)progress(time, startTime, endTime, easing);
            return new Color4(val1.R + (val2.R - val1.R) * t, val1.G + (val2.G - val1.G) * t, val1.B + (val2.B - val1.B) * t, val1.A + (val2.A - val1.A) * t);
        }

        public static TValue ValueAt<TValue>(double time, TValue val1, TValue val2, double startTime, double endTime, Easing easing = Easing.None)
            => ValueAt(time, val1, val2, startTime, endTime, new DefaultEasingFunction(easing));

        /// <summary>Any value type: numbers, vectors, colours and values that interpolate themselves.</summary>
        public static TValue ValueAt<TValue, TEasing>(double time, TValue val1, TValue val2, double startTime, double endTime, in TEasing easing)
            where TEasing : IEasingFunction
        {
            object result = (object)val1 switch
            {
                double d => ValueAt(time, d, (double)(object)val2, startTime, endTime, easing),
                float f => ValueAt(time, f, (float)(object)val2, startTime, endTime, easing),
                int i => (int)Math.Round(ValueAt(time, (double)i, (int)(object)val2, startTime, endTime, easing)),
                Vector2 v => ValueAt(time, v, (Vector2)(object)val2, startTime, endTime, easing),
                Color4 c => ValueAt(time, c, (Color4)(object)val2, startTime, endTime, easing),
                Colour4 c => (Colour4)ValueAt(time, (Color4)c, (Color4)(Colour4)(object)val2, startTime, endTime, easing),
                IInterpolable<TValue> interpolable => interpolable.ValueAt(time, val1, val2, startTime, endTime, easing),
                _ => progress(time, startTime, endTime, easing) < 1 ? val1 : val2,
            };
            return (TValue)result;
        }
    }

    public static class Precision
    {
        public const float FLOAT_EPSILON = 1e-3f;
        public const double DOUBLE_EPSILON = 1e-7;

        public static bool AlmostEquals(float value1, float value2, float acceptableDifference = FLOAT_EPSILON) => Math.Abs(value1 - value2) <= acceptableDifference;
        public static bool AlmostEquals(double value1, double value2, double acceptableDifference = DOUBLE_EPSILON) => Math.Abs(value1 - value2) <= acceptableDifference;
        public static bool AlmostEquals(Vector2 value1, Vector2 value2, float acceptableDifference = FLOAT_EPSILON)
            => AlmostEquals(value1.X, value2.X, acceptableDifference) && AlmostEquals(value1.Y, value2.Y, acceptableDifference);
    }

    public static class RNG
    {
        private static readonly Random random = new Random();

        public static float NextSingle() => random.NextSingle();
        public static float NextSingle(float min, float max) => min + random.NextSingle() * (max - min);
        public static int Next(int max) => random.Next(max);
    }
}
