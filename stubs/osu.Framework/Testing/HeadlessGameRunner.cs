// Stand-in for the osu! framework: runs a game without a window, one frame at a time, for the example and the tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using osu.Framework.Graphics;
using osu.Framework.Platform;
using osu.Framework.Timing;
using osuTK;

namespace osu.Framework.Testing
{
    /// <summary>
    /// Loads a <see cref="Game"/> with a <see cref="GameHost"/> and steps its clock by hand. Each frame
    /// advances the time, then updates the whole tree once.
    /// </summary>
    public class HeadlessGameRunner : IDisposable
    {
        public Game Game { get; }
        public GameHost Host { get; }

        /// <summary>Game time added by each frame of <see cref="Step"/> and <see cref="RunUntil"/>.</summary>
        public double FrameLength { get; set; } = 1000.0 / 60;

        public double CurrentTime => source.CurrentTime;
        public int FrameCount { get; private set; }
        public bool Started { get; private set; }

        private readonly ManualClock source = new ManualClock();

        public HeadlessGameRunner(Game game, GameHost host = null, Vector2? windowSize = null)
        {
            Game = game;
            Host = host ?? new GameHost();
            Game.Size = windowSize ?? new Vector2(1366, 768);
        }

        /// <summary>Loads the game and runs its first frame (at time 0). Called by the other methods if needed.</summary>
        public HeadlessGameRunner Start()
        {
            if (Started) return this;

            Started = true;
            Game.SetHost(Host);
            Game.Clock = new FramedClock(source);
            Game.IsAlive = true;
            Game.Load(Host.Dependencies);
            RunFrame(0);
            return this;
        }

        /// <summary>Advances the clock by <paramref name="elapsed"/> ms and updates the tree once.</summary>
        public void RunFrame(double? elapsed = null)
        {
            Start();
            source.CurrentTime += elapsed ?? FrameLength;
            Game.UpdateSubTree();
            FrameCount++;
        }

        /// <summary>Runs frames until <paramref name="milliseconds"/> of game time have passed (the last frame may be shorter).</summary>
        public void Step(double milliseconds)
        {
            Start();

            for (double remaining = milliseconds; remaining > 0; remaining -= FrameLength)
                RunFrame(Math.Min(FrameLength, remaining));
        }

        public void StepFrames(int frames = 1)
        {
            for (int i = 0; i < frames; i++) RunFrame();
        }

        /// <summary>
        /// Runs frames until <paramref name="condition"/> holds. Work on other threads (tasks, web requests) gets real
        /// time: it gives up only when both <paramref name="timeoutMs"/> of game time and of wall time have passed.
        /// </summary>
        /// <exception cref="TimeoutException">The condition never held.</exception>
        public void RunUntil(Func<bool> condition, double timeoutMs = 10000, string description = null)
        {
            Start();

            var wall = Stopwatch.StartNew();
            double startTime = CurrentTime;

            while (!condition())
            {
                if (CurrentTime - startTime >= timeoutMs && wall.Elapsed.TotalMilliseconds >= timeoutMs)
                    throw new TimeoutException($"Waited {timeoutMs} ms for {description ?? "a condition"}, which never held.");

                RunFrame();
                Thread.Sleep(1);
            }
        }

        public IEnumerable<T> ChildrenOfType<T>() => Game.ChildrenOfType<T>();

        /// <summary>The first drawable of type <typeparamref name="T"/> that matches, or an exception naming what was looked for.</summary>
        public T Find<T>(Func<T, bool> predicate = null)
            => ChildrenOfType<T>().FirstOrDefault(d => predicate?.Invoke(d) ?? true)
               ?? throw new InvalidOperationException($"No {typeof(T).Name} matching the condition is in the game.");

        /// <summary>Clicks the drawable (its <see cref="Drawable.TriggerClick"/>), then runs one frame so scheduled work happens.</summary>
        public bool Click(Drawable drawable)
        {
            Start();

            if (drawable.LoadState < LoadState.Ready)
                throw new InvalidOperationException($"{drawable} is not loaded, so it cannot be clicked.");

            bool handled = drawable.TriggerClick();
            RunFrame();
            return handled;
        }

        public void Dispose()
        {
            Game.Dispose();
            Host.Dispose();
        }
    }
}
