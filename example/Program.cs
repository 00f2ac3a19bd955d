// The start: runs the ruleset in the headless stand-in game and does what a user does through its classes.
using System;
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Testing;
using osu.Game;

namespace Yoso.Example
{
    public static class Program
    {
        /// <summary>
        /// Printed for a missing or unknown command; the options in brackets are read into the
        /// options dictionary under their names without the leading dashes.
        /// </summary>
        private const string usage = @"Usage: dotnet run --project example -- <command> [--data <dir>]
Commands:
  convert <levels folder> [--no-import]
  play [<difficulty name>] [--press <ms,ms,...>]
  settings [--main-colour #rrggbb] [--secondary-colour #rrggbb] [--max-texture-size N]
  changelog
  delete-unsupported
  delete-all
  links
The data folder (default ./yoso-data) keeps the library and the settings between runs.";

        public static int Main(string[] args)
        {
            // Options map each flag's name to its value; words keep every other argument in order,
            // the first one naming the command.
            var options = new Dictionary<string, string>();
            var words = new List<string>();

            for (int i = 0; i < args.Length; i++)
            {
                // A flag takes the next argument as its value unless that is also a flag or
                // missing, giving an empty value; e.g. "convert levels --no-import --data d" gives
                // words convert, levels and options no-import "" and data d. A repeated flag keeps
                // its last value.
                if (args[i].StartsWith("--", StringComparison.Ordinal))
                    options[args[i][2..]] = i + 1 < args.Length && !args[i + 1].StartsWith("--", StringComparison.Ordinal) ? args[++i] : "";
                else
                    words.Add(args[i]);
            }

            // The runner is disposed when Main returns; the data folder defaults to yoso-data
            // under the working directory.
            using var runner = new HeadlessGameRunner(new OsuGame(options.GetValueOrDefault("data", "yoso-data"))).Start();
            var game = (OsuGame)runner.Game;

            // Joining no ruleset names gives an empty string, which the helper below turns into
            // "none".
            Console.WriteLine($"Rulesets: {string.Join(", ", game.Rulesets.AvailableRulesets.Select(r => r.Name)).DefaultIfEmpty("none")}");

            switch (words.FirstOrDefault())
            {
                case "convert":
                    // The second word is the levels folder; when it is missing the element is null
                    // and Convert leaves the folder picker alone.
                    ManagerCommands.Convert(runner, words.ElementAtOrDefault(1), !options.ContainsKey("no-import"));
                    ManagerCommands.PrintLibrary(game);
                    return 0;

                case "changelog":
                    ManagerCommands.Changelog(runner);
                    return 0;

                case "delete-unsupported":
                    ManagerCommands.Delete(runner, "Delete unsupported maps");
                    ManagerCommands.PrintLibrary(game);
                    return 0;

                case "delete-all":
                    ManagerCommands.Delete(runner, "Delete all converted maps");
                    ManagerCommands.PrintLibrary(game);
                    return 0;

                case "links":
                    ManagerCommands.Links(runner);
                    return 0;

                case "settings":
                    SettingsCommand.Run(runner, options);
                    return 0;

                case "play":
                    return PlayCommand.Run(runner, game, words, options);

                // With no command at all the usage is just help and the exit code is 0; an unknown
                // command exits with 1.
                default:
                    Console.WriteLine(usage);
                    return words.Count == 0 ? 0 : 1;
            }
        }

        private static string DefaultIfEmpty(this string text, string fallback) => string.IsNullOrEmpty(text) ? fallback : text;
    }
}
