// Stand-in for the osu! framework: the transform helpers (fade, move, scale, rotate, resize, colour, by member name).
using System;
using System.Collections.Concurrent;
using System.Reflection;
using osu.Framework.Graphics.Colour;
using osu.Framework.Graphics.Transforms;
using osuTK;

namespace osu.Framework.Graphics
{
    public static class TransformableExtensions
    {
        /// <summary>Starts a transform of one member at the drawable's <see cref="Drawable.TransformStartTime"/>.</summary>
        public static TransformSequence<T> MakeTransform<T, TValue>(this T drawable, string member, Func<TValue> getter, Action<TValue> setter, TValue newValue,
                                                                    double duration, Easing easing, Func<TValue, TValue> endFromStart = null)
            where T : Drawable
        {
            var sequence = new TransformSequence<T>(drawable);
            // A negative duration is clamped to zero here, so the transform ends at its start
            // time; the osu! framework instead throws an ArgumentOutOfRangeException for a
            // negative duration.
            var transform = new Transform<TValue>(member, getter, setter, newValue, endFromStart)
            {
                StartTime = drawable.TransformStartTime,
                EndTime = drawable.TransformStartTime + Math.Max(0, duration),
                Easing = easing,
            };

            drawable.AddTransform(transform);
            sequence.Add(transform);
            return sequence;
        }

        #region By member name

        private static readonly ConcurrentDictionary<(Type, string), (Type type, Func<object, object> get, Action<object, object> set)> accessors = new();

        private static (Type type, Func<object, object> get, Action<object, object> set) accessorFor(Type type, string name) => accessors.GetOrAdd((type, name), key =>
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            // The most derived settable member wins, so a member hidden with `new` is the one used.
            for (var t = key.Item1; t != null; t = t.BaseType)
            {
                if (t.GetProperty(name, flags) is PropertyInfo p && p.CanWrite && p.CanRead)
                    return (p.PropertyType, p.GetValue, p.SetValue);

                if (t.GetField(name, flags) is FieldInfo f && !f.IsInitOnly)
                    return (f.FieldType, f.GetValue, f.SetValue);
            }

            throw new InvalidOperationException($"{key.Item1.Name} has no settable member named \"{name}\" to transform.");
        });

        private static object convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;

            var target = Nullable.GetUnderlyingType(type) ?? type;
            return value is IConvertible && typeof(IConvertible).IsAssignableFrom(target) ? Convert.ChangeType(value, target) : value;
        }

        /// <summary>Transforms any settable property or field, found by name; values are interpolated with <see cref="Utils.Interpolation"/>.</summary>
        public static TransformSequence<T> TransformTo<T, TValue>(this T drawable, string propertyOrFieldName, TValue newValue, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
        {
            var (type, get, set) = accessorFor(drawable.GetType(), propertyOrFieldName);
            return drawable.MakeTransform(propertyOrFieldName, () => (TValue)convert(get(drawable), typeof(TValue)), v => set(drawable, convert(v, type)), newValue, duration, easing);
        }

        public static TransformSequence<T> TransformTo<T, TValue>(this TransformSequence<T> t, string propertyOrFieldName, TValue newValue, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.TransformTo(propertyOrFieldName, newValue, duration, easing));

        #endregion

        #region On drawables

        public static TransformSequence<T> Delay<T>(this T drawable, double delay)
            where T : Drawable
            => new TransformSequence<T>(drawable).Delay(delay);

        public static TransformSequence<T> FadeTo<T>(this T drawable, float newAlpha, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Alpha), () => drawable.Alpha, v => drawable.Alpha = v, newAlpha, duration, easing);

        public static TransformSequence<T> FadeIn<T>(this T drawable, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.FadeTo(1, duration, easing);

        public static TransformSequence<T> FadeOut<T>(this T drawable, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.FadeTo(0, duration, easing);

        public static TransformSequence<T> FadeInFromZero<T>(this T drawable, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.FadeTo(0).Then().FadeIn(duration, easing);

        public static TransformSequence<T> FadeOutFromOne<T>(this T drawable, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.FadeTo(1).Then().FadeOut(duration, easing);

        public static TransformSequence<T> FadeColour<T>(this T drawable, ColourInfo newColour, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Colour), () => drawable.Colour, v => drawable.Colour = v, newColour, duration, easing);

        public static TransformSequence<T> MoveTo<T>(this T drawable, Vector2 newPosition, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Position), () => drawable.Position, v => drawable.Position = v, newPosition, duration, easing);

        public static TransformSequence<T> MoveToX<T>(this T drawable, float destination, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.X), () => drawable.X, v => drawable.X = v, destination, duration, easing);

        public static TransformSequence<T> MoveToY<T>(this T drawable, float destination, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Y), () => drawable.Y, v => drawable.Y = v, destination, duration, easing);

        /// <summary>Moves by <paramref name="offset"/> from wherever the drawable is when this transform starts.</summary>
        public static TransformSequence<T> MoveToOffset<T>(this T drawable, Vector2 offset, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Position), () => drawable.Position, v => drawable.Position = v, drawable.Position + offset, duration, easing, start => start + offset);

        public static TransformSequence<T> ScaleTo<T>(this T drawable, float newScale, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.ScaleTo(new Vector2(newScale), duration, easing);

        public static TransformSequence<T> ScaleTo<T>(this T drawable, Vector2 newScale, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Scale), () => drawable.Scale, v => drawable.Scale = v, newScale, duration, easing);

        public static TransformSequence<T> RotateTo<T>(this T drawable, float newRotation, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Rotation), () => drawable.Rotation, v => drawable.Rotation = v, newRotation, duration, easing);

        public static TransformSequence<T> ResizeTo<T>(this T drawable, float newSize, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.ResizeTo(new Vector2(newSize), duration, easing);

        public static TransformSequence<T> ResizeTo<T>(this T drawable, Vector2 newSize, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Size), () => drawable.Size, v => drawable.Size = v, newSize, duration, easing);

        public static TransformSequence<T> ResizeWidthTo<T>(this T drawable, float newWidth, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Width), () => drawable.Width, v => drawable.Width = v, newWidth, duration, easing);

        public static TransformSequence<T> ResizeHeightTo<T>(this T drawable, float newHeight, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => drawable.MakeTransform(nameof(Drawable.Height), () => drawable.Height, v => drawable.Height = v, newHeight, duration, easing);

        #endregion

        #region On sequences (each starts at the sequence's cursor)

        public static TransformSequence<T> FadeTo<T>(this TransformSequence<T> t, float newAlpha, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.FadeTo(newAlpha, duration, easing));

        public static TransformSequence<T> FadeIn<T>(this TransformSequence<T> t, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.FadeIn(duration, easing));

        public static TransformSequence<T> FadeOut<T>(this TransformSequence<T> t, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.FadeOut(duration, easing));

        public static TransformSequence<T> FadeInFromZero<T>(this TransformSequence<T> t, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.FadeInFromZero(duration, easing));

        public static TransformSequence<T> FadeColour<T>(this TransformSequence<T> t, ColourInfo newColour, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.FadeColour(newColour, duration, easing));

        public static TransformSequence<T> MoveTo<T>(this TransformSequence<T> t, Vector2 newPosition, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.MoveTo(newPosition, duration, easing));

        public static TransformSequence<T> MoveToX<T>(this TransformSequence<T> t, float destination, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.MoveToX(destination, duration, easing));

        public static TransformSequence<T> MoveToY<T>(this TransformSequence<T> t, float destination, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.MoveToY(destination, duration, easing));

        public static TransformSequence<T> MoveToOffset<T>(this TransformSequence<T> t, Vector2 offset, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.MoveToOffset(offset, duration, easing));

        public static TransformSequence<T> ScaleTo<T>(this TransformSequence<T> t, float newScale, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.ScaleTo(newScale, duration, easing));

        public static TransformSequence<T> ScaleTo<T>(this TransformSequence<T> t, Vector2 newScale, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.ScaleTo(newScale, duration, easing));

        public static TransformSequence<T> RotateTo<T>(this TransformSequence<T> t, float newRotation, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.RotateTo(newRotation, duration, easing));

        public static TransformSequence<T> ResizeTo<T>(this TransformSequence<T> t, Vector2 newSize, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.ResizeTo(newSize, duration, easing));

        public static TransformSequence<T> ResizeWidthTo<T>(this TransformSequence<T> t, float newWidth, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.ResizeWidthTo(newWidth, duration, easing));

        public static TransformSequence<T> ResizeHeightTo<T>(this TransformSequence<T> t, float newHeight, double duration = 0, Easing easing = Easing.None)
            where T : Drawable
            => t.Append(o => o.ResizeHeightTo(newHeight, duration, easing));

        #endregion
    }
}
