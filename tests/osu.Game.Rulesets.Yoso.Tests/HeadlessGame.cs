using System;
using System.IO;
using osu.Framework.Testing;
using osu.Game;

namespace osu.Game.Rulesets.Yoso.Tests
{
    /// <summary>
    /// The headless game with the ruleset, on a data folder of its own that goes with it.
    /// </summary>
    public sealed class HeadlessGame : IDisposable
    {
        public readonly string DataPath = Path.Combine(Path.GetTempPath(), "yoso-test-" + Guid.NewGuid().ToString("N"));
        public readonly HeadlessGameRunner Runner;

        public OsuGame Game => (OsuGame)Runner.Game;

        public HeadlessGame(string dataPath = null)
        {
            DataPath = dataPath ?? DataPath;
            Runner = new HeadlessGameRunner(new OsuGame(DataPath)).Start();
        }

        public void Dispose() => Runner.Dispose();
    }
}
