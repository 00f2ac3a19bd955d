// Stand-in for the osu! framework: easing functions and interpolable values.
using System;
using osu.Framework.Graphics;

namespace osu.Framework.Graphics.Transforms
{
    public interface IEasingFunction
    {
        double ApplyEasing(double time);
    }

    public interface IInterpolable<TValue>
    {
        TValue ValueAt<TEasing>(double time, TValue startValue, TValue endValue, double startTime, double endTime, in TEasing easing)
            where TEasing : IEasingFunction;
    }

    public readonly struct DefaultEasingFunction : IEasingFunction
    {
        private readonly Easing easing;

        public DefaultEasingFunction(Easing easing)
        {
            this.easing = easing;
        }

        public double ApplyEasing(double time) => Apply(easing, time);

        private const double back = 1.70158, back2 = back * 1.525, elastic = 0.3;

        public static double Apply(Easing easing, double t)
        {
            switch (easing)
            {
                case Easing.In:
                case Easing.InQuad: return t * t;
                case Easing.Out:
                case Easing.OutQuad: return t * (2 - t);
                case Easing.InOutQuad: return t < .5 ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Easing.InCubic: return t * t * t;
                case Easing.OutCubic: return 1 - Math.Pow(1 - t, 3);
                case Easing.InOutCubic: return t < .5 ? 4 * t * t * t : 1 - Math.Pow(2 - 2 * t, 3) / 2;
                case Easing.InQuart: return Math.Pow(t, 4);
                case Easing.OutQuart: return 1 - Math.Pow(1 - t, 4);
                case Easing.InOutQuart: return t < .5 ? 8 * Math.Pow(t, 4) : 1 - Math.Pow(2 - 2 * t, 4) / 2;
                case Easing.InQuint: return Math.Pow(t, 5);
                case Easing.OutQuint: return 1 - Math.Pow(1 - t, 5);
                case Easing.InOutQuint: return t < .5 ? 16 * Math.Pow(t, 5) : 1 - Math.Pow(2 - 2 * t, 5) / 2;
                case Easing.InSine: return 1 - Math.Cos(t * Math.PI / 2);
                case Easing.OutSine: return Math.Sin(t * Math.PI / 2);
                case Easing.InOutSine: return (1 - Math.Cos(t * Math.PI)) / 2;
                case Easing.InExpo: return t == 0 ? 0 : Math.Pow(2, 10 * t - 10);
                case Easing.OutExpo: return t == 1 ? 1 : 1 - Math.Pow(2, -10 * t);
                case Easing.InOutExpo: return t is 0 or 1 ? t : t < .5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
                case Easing.InCirc: return 1 - Math.Sqrt(1 - t * t);
                case Easing.OutCirc: return Math.Sqrt(1 - (t - 1) * (t - 1));
                case Easing.InOutCirc: return t < .5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
                case Easing.InElastic: return t is 0 or 1 ? t : -Math.Pow(2, 10 * t - 10) * Math.Sin((t - 1 - elastic / 4) * 2 * Math.PI / elastic);
                case Easing.OutElastic: return t is 0 or 1 ? t : Math.Pow(2, -10 * t) * Math.Sin((t - elastic / 4) * 2 * Math.PI / elastic) + 1;
                case Easing.InOutElastic: return t < .5 ? Apply(Easing.InElastic, 2 * t) / 2 : (1 + Apply(Easing.OutElastic, 2 * t - 1)) / 2;
                case Easing.InBack: return t * t * ((back + 1) * t - back);
                case Easing.OutBack: return 1 + (t - 1) * (t - 1) * ((back + 1) * (t - 1) + back);
                case Easing.InOutBack: return t < .5 ? Math.Pow(2 * t, 2) * ((back2 + 1) * 2 * t - back2) / 2 : (Math.Pow(2 * t - 2, 2) * ((back2 + 1) * (t * 2 - 2) + back2) + 2) / 2;
                case Easing.InBounce: return 1 - Apply(Easing.OutBounce, 1 - t);
                case Easing.OutBounce:
                    if (t < 1 / 2.75) return 7.5625 * t * t;
                    if (t < 2 / 2.75) return 7.5625 * (t -= 1.5 / 2.75) * t + .75;
                    if (t < 2.5 / 2.75) return 7.5625 * (t -= 2.25 / 2.75) * t + .9375;
                    return 7.5625 * (t -= 2.625 / 2.75) * t + .984375;
                case Easing.InOutBounce: return t < .5 ? (1 - Apply(Easing.OutBounce, 1 - 2 * t)) / 2 : (1 + Apply(Easing.OutBounce, 2 * t - 1)) / 2;
                default: return t;
            }
        }
    }
}
