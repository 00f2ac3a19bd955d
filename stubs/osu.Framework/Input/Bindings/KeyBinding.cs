// Stand-in for the osu! framework: keys, key combinations and the bindings of combinations to actions.
using System;
using System.Linq;

namespace osu.Framework.Input.Bindings
{
    public enum InputKey
    {
        None,
        Shift, Control, Alt, Super,
        LShift, RShift, LControl, RControl, LAlt, RAlt,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Up, Down, Left, Right,
        Enter, Escape, Space, Tab, BackSpace, Insert, Delete, PageUp, PageDown, Home, End,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Number0, Number1, Number2, Number3, Number4, Number5, Number6, Number7, Number8, Number9,
        Comma, Period, Semicolon, Quote, Slash, BackSlash, Minus, Plus, BracketLeft, BracketRight, Tilde,
        MouseLeft, MouseRight, MouseMiddle, MouseButton1, MouseButton2,
        MouseWheelUp, MouseWheelDown,
    }

    /// <summary>Keys that must all be held for a binding to fire.</summary>
    public readonly struct KeyCombination : IEquatable<KeyCombination>
    {
        public readonly InputKey[] Keys;

        public KeyCombination(params InputKey[] keys)
        {
            Keys = keys?.Where(k => k != InputKey.None).Distinct().OrderBy(k => k).ToArray() ?? Array.Empty<InputKey>();
        }

        public static implicit operator KeyCombination(InputKey key) => new KeyCombination(key);

        public static implicit operator KeyCombination(InputKey[] keys) => new KeyCombination(keys);

        public bool Equals(KeyCombination other) => (Keys ?? Array.Empty<InputKey>()).SequenceEqual(other.Keys ?? Array.Empty<InputKey>());
        public override bool Equals(object obj) => obj is KeyCombination other && Equals(other);
        public override int GetHashCode() => (Keys ?? Array.Empty<InputKey>()).Aggregate(17, (h, k) => h * 31 + (int)k);
        public override string ToString() => string.Join("-", Keys ?? Array.Empty<InputKey>());
    }

    public interface IKeyBinding
    {
        KeyCombination KeyCombination { get; set; }
        object Action { get; set; }
    }

    public class KeyBinding : IKeyBinding
    {
        public KeyCombination KeyCombination { get; set; }
        public object Action { get; set; }

        public KeyBinding(KeyCombination keys, object action)
        {
            KeyCombination = keys;
            Action = action;
        }

        public T GetAction<T>() => (T)Action;

        public override string ToString() => $"{KeyCombination} : {Action}";
    }

    /// <summary>How many actions may be held at once.</summary>
    public enum SimultaneousBindingMode
    {
        /// <summary>One: pressing another action releases the held one.</summary>
        None,

        /// <summary>Any number, each action at most once.</summary>
        Unique,

        /// <summary>Any number; an action may be pressed again while held.</summary>
        All,
    }

    public enum KeyCombinationMatchingMode
    {
        Any,
        Exact,
        Modifiers,
    }
}
