// The "play" command: plays an imported beatmap in the headless game, with autoplay or with presses at the given times.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using osu.Framework.Testing;
using osu.Game;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Yoso;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.UI;
using osu.Game.Screens.Play;
using osuTK;
using osuTK.Graphics;
using System.Text;
using osu.Framework.Extensions.Color4Extensions;
using osu.Framework.Graphics.Shapes;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osu.Game.Rulesets.Yoso.Storyboard;

namespace Yoso.Example
{
    public static class PlayCommand
    {
        /// <summary>
        /// Plays the beatmap named by its difficulty (or the library's first Yoso one) to the end; prints each tile's
        /// judgement with where both planets and the camera are at its time, then the health and accuracy.
        /// </summary>
        public static int Run(HeadlessGameRunner runner, OsuGame game, List<string> words, Dictionary<string, string> options)
        {
            string name = words.Skip(1).FirstOrDefault();
            var beatmaps = game.BeatmapManager.GetAllUsableBeatmapSets().SelectMany(s => s.Beatmaps).Where(b => b.Ruleset?.OnlineID == YosoRuleset.ID);
            var beatmapInfo = beatmaps.FirstOrDefault(b => name == null || b.DifficultyName == name);

            if (beatmapInfo == null)
            {
                Console.WriteLine(name == null ? "The library holds no Yoso beatmap; convert some first." : $"The library holds no Yoso beatmap named \"{name}\".");
                return 1;
            }

            var ruleset = (YosoRuleset)beatmapInfo.Ruleset.CreateInstance();
            double[] presses = options.TryGetValue("press", out string list)
                ? list.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray()
                : null;

            var player = new HeadlessPlayer(new WorkingBeatmap(beatmapInfo), ruleset, presses == null ? new[] { ruleset.GetAutoplayMod() } : null);

            // The presses take turns on the two keys, so none comes while its key is still held.
            for (int i = 0; i < presses?.Length; i++)
                player.PressAt(presses[i], i % 2 == 0 ? YosoAction.Hit : YosoAction.HitAdditional);

            Console.WriteLine($"Playing {beatmapInfo} with {(presses == null ? "autoplay" : $"{presses.Length} presses")}");
            game.ScreenStack.Push(player);
            runner.RunUntil(() => player.DrawableRuleset?.IsLoaded == true && player.GameplayTime == player.GameplayStartTime, description: "the player to load");

            double clockOffset = runner.CurrentTime - player.GameplayTime;
            var playfield = ((YosoPlayfield)player.DrawableRuleset.Playfield).AdofaiPlayfield;
            var tiles = player.PlayableBeatmap.HitObjects.Cast<Tile>().ToList();
            var places = new List<string>();

            foreach (var tile in tiles)
            {
                double time = tile.StartTime;

                // Gameplay stops at each press, so a frame may end before the time the game's clock reached;
                // the playfield is sampled once its own clock has reached the tile's time.
                while (playfield.Time.Current < time)
                    runner.RunFrame(Math.Clamp(time + clockOffset - runner.CurrentTime, 1e-3, runner.FrameLength));

                var camera = new Vector2(playfield.XCameraPositions.ValueAt(time) + playfield.XCameraOffsets.ValueAt(time), playfield.YCameraPositions.ValueAt(time) + playfield.YCameraOffsets.ValueAt(time));
                places.Add($"blue {format(playfield.GetBluePlanetPosition())}  red {format(playfield.GetRedPlanetPosition())}  camera {format(camera)}"
                           + FormattableString.Invariant($" zoom {playfield.Zooms.ValueAt(time):0.#} rotation {playfield.ContentRotations.ValueAt(time):0.#}")
                           + storyboard(playfield));
            }

            runner.RunUntil(() => player.HasCompleted, 60000, "the end of the beatmap");

            for (int i = 0; i < tiles.Count; i++)
            {
                var result = player.Results.FirstOrDefault(r => r.HitObject == tiles[i]);
                string judgement = result == null ? "not judged" : $"{result.Type} ({result.TimeOffset:+0;-0;0} ms)";
                Console.WriteLine($"Tile {i,3} at {tiles[i].StartTime,7:0} ms{(tiles[i].Playable ? "" : " (not playable)")}: {judgement,-18} {places[i]}");
            }

            Console.WriteLine($"Health: {player.HealthProcessor.Health.Value:0.###}  Accuracy: {player.ScoreProcessor.Accuracy.Value:P2}");
            return 0;
        }

        /// <summary>What the storyboard shows now: decorations alive, filters switched on, and the flash colours.</summary>
        private static string storyboard(AdofaiPlayfield playfield)
        {
            var text = new StringBuilder();

            foreach (var decoration in playfield.Decorations.Where(d => d.IsAlive))
                text.Append(FormattableString.Invariant($"\n      decoration {format(decoration.Position)} alpha {decoration.Alpha:0.##}"));

            if (playfield.PostProcessingContainer is PostProcessingContainer effects)
            {
                foreach (var shader in effects.Shaders.Where(s => s.Enabled))
                    text.Append(FormattableString.Invariant($"\n      filter {shader.Filter} intensity {shader.GetType().GetProperty("Intensity")?.GetValue(shader) ?? "-"}"));
            }

            var flashes = playfield.ChildrenOfType<AdofaiStoryboardHandler>().Single().Parent.ChildrenOfType<Box>().Take(1)
                                   .Concat(playfield.PostProcessingContainer.ChildrenOfType<Box>().Where(b => b.Parent == playfield.PostProcessingContainer).Skip(1));
            var colours = flashes.Select(b => (Color4)b.Colour).ToList();
            if (colours.Any(c => c.A > 0))
                text.Append($"\n      flash background {colours[0].ToHex()} foreground {colours[1].ToHex()}");

            return text.ToString();
        }

        // Adding 0 turns a rounded -0 into 0.
        private static string format(Vector2 position) => FormattableString.Invariant($"({MathF.Round(position.X, 1) + 0f}, {MathF.Round(position.Y, 1) + 0f})");
    }
}
