/*
 * Converts small .adofai levels with YosoConversionExtensions into an .osz, imports it into a
 * headless osu! game, and checks both the converted tiles and how they play. ImportedLevel owns
 * the temp folder, the game runner and the imported BeatmapInfo. Tests create it from a level
 * string, then call Convert to read tiles, or Play followed by RunTo to step gameplay, and dispose
 * it to stop the game and remove the folder. GameplayTest judges presses scheduled on a
 * HeadlessPlayer, reads results per tile, and also runs the play command and parses its console
 * output.
 */
using System;
using System.IO;
using System.Linq;
using osu.Framework.Testing;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.Judgements;
using osu.Game.Rulesets.Scoring;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.Replays;
using osu.Game.Rulesets.Yoso.UI;
using osu.Game.Screens.Play;
using osuTK;
using Xunit;
using Yoso.Example;

namespace osu.Game.Rulesets.Yoso.Tests
{
    /// <summary>
    /// A level written here, converted by YosoConversionExtensions, imported as an archive into a
    /// headless game's library, then read back or played.
    /// </summary>
    internal sealed class ImportedLevel : IDisposable
    {
        /// <summary>
        /// These settings are shared by SQUARE and MIDSPIN. At 120 bpm one beat lasts 500 ms, and
        /// song.ogg matches the file the constructor writes.
        /// </summary>
        private const string settings = "\"version\": 12, \"bpm\": 120, \"offset\": 0, \"zoom\": 100, \"songFilename\": \"song.ogg\"";

        /// <summary>
        /// R, D, L and U go round a square back to the start, then R leaves it. The twirl on floor 2
        /// turns the rest anticlockwise, floor 3 doubles the speed, floor 4 holds for one loop and
        /// floor 5 sits one tile higher.
        /// </summary>
        public const string SQUARE = $$"""
            { "pathData": "RDLUR", "settings": { {{settings}} }, "actions": [
                { "floor": 2, "eventType": "Twirl" },
                { "floor": 3, "eventType": "SetSpeed", "speedType": "Bpm", "beatsPerMinute": 240 },
                { "floor": 4, "eventType": "Hold", "duration": 1 },
                { "floor": 5, "eventType": "PositionTrack", "positionOffset": [0, 1] } ] }
            """;

        /// <summary>
        /// Floor 2 is a midspin: the tile after it is passed at the same time and is not playable.
        /// </summary>
        public const string MIDSPIN = $$"""{ "pathData": "RR!RR", "settings": { {{settings}} }, "actions": [] }""";

        /// <summary>
        /// Each instance gets its own folder. Level input, converter output and the game's data all
        /// live under it, so Dispose removes them together.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "yoso-play-" + Guid.NewGuid().ToString("N"));

        public readonly HeadlessGameRunner Runner;
        public readonly OsuGame Game;
        public readonly BeatmapInfo BeatmapInfo;

        public ImportedLevel(string json)
        {
            string levelDir = Directory.CreateDirectory(Path.Combine(root, "Level")).FullName;
            // temp is out/Level, the folder CreateArchive packs into out/Level.osz.
            string temp = Directory.CreateDirectory(Path.Combine(root, "out", "Level")).FullName;
            // The song file holds only the OggS marker text, not audio.
            File.WriteAllText(Path.Combine(levelDir, "song.ogg"), "OggS");
            File.WriteAllText(Path.Combine(levelDir, "level.adofai"), json);

            // The converter's steps run in order: read, convert, write the song, helper and .osu
            // files into temp, then zip temp.
            var file = YosoConversionExtensions.ReadFromFile(Path.Combine(levelDir, "level.adofai"));
            file.Name = "level.adofai";
            var data = YosoConversionExtensions.Convert(file, levelDir);
            var (song, _) = YosoConversionExtensions.CreateSongFile(file, levelDir, temp);
            YosoConversionExtensions.CreateHelperFile(data, file, string.Empty, temp);
            YosoConversionExtensions.CreateOsuFile(file, data, "Level", temp, song, false, "abc", file);
            YosoConversionExtensions.CreateArchive("Level", Path.Combine(root, "out"), temp);

            // The game's data folder is also under root, so the library is empty before this
            // import. Single therefore checks that the archive yields exactly one set with one
            // beatmap.
            Runner = new HeadlessGameRunner(Game = new OsuGame(Path.Combine(root, "data"))).Start();
            BeatmapInfo = Game.Import(Path.Combine(root, "out", "Level.osz")).Single().Beatmaps.Single();
        }

        /// <summary>
        /// A new ruleset instance is created from the imported ruleset info on each read.
        /// </summary>
        public YosoRuleset Ruleset => (YosoRuleset)BeatmapInfo.Ruleset.CreateInstance();

        /// <summary>
        /// Runs the ruleset's beatmap conversion on the imported map, giving the tiles gameplay
        /// would use.
        /// </summary>
        public YosoBeatmap Convert() => (YosoBeatmap)new WorkingBeatmap(BeatmapInfo).GetPlayableBeatmap(BeatmapInfo.Ruleset);

        /// <summary>
        /// Runner time minus gameplay time at gameplay start, recorded by Play. RunTo uses it to
        /// turn a gameplay time into a runner time.
        /// </summary>
        private double clockOffset;

        /// <summary>
        /// Pushes a player with autoplay, or with the presses given, and runs it to its first frame.
        /// </summary>
        public HeadlessPlayer Play(bool autoplay, params (double Time, YosoAction Action)[] presses)
        {
            // With autoplay off there are no mods, so only the scheduled presses act.
            var player = new HeadlessPlayer(new WorkingBeatmap(BeatmapInfo), Ruleset, autoplay ? new[] { Ruleset.GetAutoplayMod() } : null);
            foreach (var (time, action) in presses)
                player.PressAt(time, action);

            Game.ScreenStack.Push(player);
            // Waits for the ruleset to load and for the clock to sit exactly at gameplay start, so
            // clockOffset is measured at a known point.
            Runner.RunUntil(() => player.DrawableRuleset?.IsLoaded == true && player.GameplayTime == player.GameplayStartTime);
            clockOffset = Runner.CurrentTime - player.GameplayTime;
            return player;
        }

        /// <summary>
        /// Runs frames until gameplay reaches the time exactly (it stops at each press on the way).
        /// </summary>
        public void RunTo(HeadlessPlayer player, double time)
        {
            // Each frame lasts just long enough to reach the target, never negative and never
            // longer than one normal frame. For example, with clockOffset 1000, a target of 500
            // and runner time 1490, the frame is 10 ms. The 1e-6 slack keeps a floating-point
            // remainder from requiring another frame.
            while (player.GameplayTime < time - 1e-6)
                Runner.RunFrame(Math.Clamp(time + clockOffset - Runner.CurrentTime, 0, Runner.FrameLength));
        }

        public void Dispose()
        {
            // The runner is disposed first, so the game has stopped before its data folder under
            // root is deleted.
            Runner.Dispose();
            Directory.Delete(root, true);
        }
    }

    public class BeatmapConverterTest
    {
        [Fact]
        public void TilesFollowTheLevelsPath()
        {
            using var level = new ImportedLevel(ImportedLevel.SQUARE);
            var beatmap = level.Convert();
            var tiles = beatmap.HitObjects.Cast<Tile>().ToArray();

            // The helper data comes back with the imported beatmap and marks it experimental.
            Assert.True(beatmap.Helper.Experimental);
            Assert.All(tiles, t => Assert.True(t is BasicTile { IsLegacy: true, Playable: true }));
            // Offset 0 - 20; tile 1 at 3 ms; 270 and 90 degree turns at 500 then 250 ms a beat; the hold adds two beats.
            Assert.Equal(new double[] { -20, -17, 733, 983, 1108, 1733 }, tiles.Select(t => t.StartTime));
            // Tiles are 60 units apart and y grows downward: D from (60,0) lands on (60,60). Floor
            // 5 ends 60 units up, at (180,-60).
            Assert.Equal(new[] { new Vector2(0, 0), new Vector2(60, 0), new Vector2(60, 60), new Vector2(0, 60), new Vector2(0, 0), new Vector2(180, -60) },
                tiles.Select(t => new Vector2(MathF.Round(t.Position.X), MathF.Round(t.Position.Y))));
            Assert.Equal(new[] { (0f, 180f), (0, 270), (90, 0), (180, 90), (270, 180), (0, 180) }, tiles.Select(t => t.Angles.Value));
            Assert.Equal(new[] { 180f, 270, 90, 90, 90, 180 }, tiles.Cast<BasicTile>().Select(t => t.AngleOffset));
            // Clockwise turns false from floor 2 on, the twirl, which is also the only tile with
            // Reverse set.
            Assert.Equal(new[] { true, true, false, false, false, false }, tiles.Select(t => t.Clockwise));
            Assert.Equal(new[] { false, false, true, false, false, false }, tiles.Select(t => t.Reverse));
            Assert.Equal(new[] { false, false, false, false, true, false }, tiles.Select(t => t.Hold));
            // The hold on floor 4 lasts one loop, and the tile after it ends that hold.
            Assert.Equal((1, true), (tiles[4].HoldLoops, tiles[5].HoldEnd));
            // Only floor 3, where the bpm goes from 120 to 240, is marked as a speed-up.
            Assert.Equal(new[] { SpeedState.None, SpeedState.None, SpeedState.None, SpeedState.Fast, SpeedState.None, SpeedState.None }, tiles.Select(t => t.SpeedChangeState.Value));
            // Only the final tile is marked as last.
            Assert.Equal(new[] { false, false, false, false, false, true }, tiles.Select(t => t.IsLast.Value));
        }

        [Fact]
        public void MidspinIsFollowedByAnUnplayableTileOnTheTileBefore()
        {
            using var level = new ImportedLevel(ImportedLevel.MIDSPIN);
            var tiles = level.Convert().HitObjects.Cast<Tile>().ToArray();

            // The level yields six tiles, and only tile 2 is a MidspinTile.
            Assert.Equal(new[] { false, false, true, false, false, false }, tiles.Select(t => t is MidspinTile));
            // Only tile 3, the one right after the midspin, is not playable.
            Assert.Equal(new[] { true, true, true, false, true, true }, tiles.Select(t => t.Playable));
            Assert.Equal(tiles[2].StartTime, tiles[3].StartTime);
            // Tile 3 sits back at x 60 and the path then continues from 120, so the tiles after
            // the midspin retrace part of the line.
            Assert.Equal(new[] { 0f, 60, 120, 60, 120, 180 }, tiles.Select(t => MathF.Round(t.Position.X)));
        }
    }

    public class GameplayTest
    {
        /// <summary>
        /// Exactly one judgement per tile is expected; Assert.Single fails on none or several.
        /// </summary>
        private static JudgementResult resultOf(HeadlessPlayer player, Tile tile) => Assert.Single(player.Results, r => r.HitObject == tile);

        [Theory]
        [InlineData(ImportedLevel.SQUARE)]
        [InlineData(ImportedLevel.MIDSPIN)]
        public void AutoplayHitsEveryTileWithTheMovingPlanetLandingOnIt(string json)
        {
            using var level = new ImportedLevel(json);
            var player = level.Play(true);
            var tiles = player.PlayableBeatmap.HitObjects.Cast<Tile>().ToArray();
            var playfield = (YosoPlayfield)player.DrawableRuleset.Playfield;

            for (int i = 0; i < tiles.Length; i++)
            {
                // The blue planet reaches the even tiles and the red one the odd ones.
                Func<Vector2> planet = i % 2 == 0 ? playfield.AdofaiPlayfield.GetBluePlanetPosition : playfield.AdofaiPlayfield.GetRedPlanetPosition;

                // 0.01 ms before the tile's time the planet must be within 1 unit of it, and at
                // the time itself within 0.01. This checks that the planet moves onto the tile
                // rather than appearing there.
                level.RunTo(player, tiles[i].StartTime - 0.01);
                Assert.True(Vector2.Distance(planet(), tiles[i].Position) < 1, $"tile {i}: {planet()} is not near {tiles[i].Position} just before its time");
                level.RunTo(player, tiles[i].StartTime);
                Assert.True(Vector2.Distance(planet(), tiles[i].Position) < 0.01f, $"tile {i}: {planet()} is not on {tiles[i].Position}");
            }

            level.Runner.RunUntil(() => player.HasCompleted);

            // Every tile, playable or not, yields one result, all of them Perfect, with full
            // health and accuracy.
            Assert.Equal(tiles.Length, player.Results.Count);
            Assert.All(player.Results, r => Assert.Equal(HitResult.Perfect, r.Type));
            Assert.Equal((1.0, 1.0), (player.HealthProcessor.Health.Value, player.ScoreProcessor.Accuracy.Value));
        }

        [Fact]
        public void PressesOffTheWindowsAreJudgedWorseAndRecorded()
        {
            using var level = new ImportedLevel(ImportedLevel.SQUARE);
            // Start times come from a separate conversion, so the press times are known before the
            // player exists.
            var t = level.Convert().HitObjects.Select(h => h.StartTime).ToArray();

            // On time, 60 ms late, none, 100 ms early, 30 ms early, 300 ms early (outside every window).
            var player = level.Play(false, (t[0], YosoAction.Hit), (t[1] + 60, YosoAction.HitAdditional), (t[3] - 100, YosoAction.Hit),
                (t[4] - 30, YosoAction.HitAdditional), (t[5] - 300, YosoAction.Hit));
            level.Runner.RunUntil(() => player.HasCompleted);

            // Tile 2 gets no press and misses. The press 100 ms before tile 3 is a miss, not an
            // early Good, while 60 ms late on tile 1 still gives Good.
            Assert.Equal(new[] { HitResult.Perfect, HitResult.Good, HitResult.Miss, HitResult.Miss, HitResult.Perfect, HitResult.Miss },
                player.PlayableBeatmap.HitObjects.Select(h => resultOf(player, (Tile)h).Type));
            // The miss at tile 3 still records when the press came.
            Assert.Equal(-100, resultOf(player, (Tile)player.PlayableBeatmap.HitObjects[3]).TimeOffset, 3);
            // Health after three misses, one Good and two Perfects, compared to three decimals.
            Assert.Equal(0.73, player.HealthProcessor.Health.Value, 3);
            Assert.True(player.ScoreProcessor.Accuracy.Value < 1);

            // Each press and release is a recorded frame, and a frame's legacy form gives the same actions back.
            var frames = player.Score.Replay.Frames.Cast<YosoReplayFrame>().ToArray();
            // Five presses, each with a release, make ten frames. Counting press, release, press,
            // release, frames[4] is the third press, the one 100 ms before tile 3.
            Assert.Equal(10, frames.Length);
            Assert.Equal((t[3] - 100, YosoAction.Hit), (frames[4].Time, Assert.Single(frames[4].Actions)));

            // A frame holding both actions survives the round trip through the legacy frame
            // format.
            var both = new YosoReplayFrame(5, YosoAction.Hit, YosoAction.HitAdditional);
            var back = (YosoReplayFrame)level.Ruleset.CreateConvertibleReplayFrame();
            back.FromLegacy(both.ToLegacy(player.PlayableBeatmap), player.PlayableBeatmap);
            Assert.Equal(both.Actions, back.Actions);
        }

        [Fact]
        public void UnplayableTileIsJudgedByTimeNotByAPress()
        {
            using var level = new ImportedLevel(ImportedLevel.MIDSPIN);
            // Start times come from a separate conversion, before the player exists.
            var t = level.Convert().HitObjects.Select(h => h.StartTime).ToArray();

            // The midspin is pressed 50 ms early; the press 30 ms before the tile after it passes it by.
            var player = level.Play(false, (t[0], YosoAction.Hit), (t[1], YosoAction.HitAdditional), (t[2] - 50, YosoAction.Hit),
                (t[3] - 30, YosoAction.HitAdditional), (t[4], YosoAction.Hit), (t[5], YosoAction.HitAdditional));
            level.Runner.RunUntil(() => player.HasCompleted);

            var tiles = player.PlayableBeatmap.HitObjects.Cast<Tile>().ToArray();
            // 50 ms early on the midspin gives Good, just as 60 ms late did on the square level.
            Assert.Equal(HitResult.Good, resultOf(player, tiles[2]).Type);
            Assert.Equal(HitResult.Perfect, resultOf(player, tiles[3]).Type);
            // Tile 3 is judged after its time, so the press 30 ms before it did not count for it,
            // and no result cost any health.
            Assert.True(resultOf(player, tiles[3]).TimeOffset > 0);
            Assert.Equal(1.0, player.HealthProcessor.Health.Value);
        }

        [Fact]
        public void PlayCommandShowsAFlashAtTheTileWhereItStarts()
        {
            // Tile 6 is at 1958 ms, where the playfield's clock comes a hair short of the tile's time.
            using var level = new ImportedLevel("""
                { "pathData": "RRRRUUUULLLL", "settings": { "version": 12, "bpm": 120, "offset": 100, "zoom": 100, "songFilename": "song.ogg" }, "actions": [
                    { "floor": 2, "eventType": "Twirl" },
                    { "floor": 3, "eventType": "SetSpeed", "speedType": "Bpm", "beatsPerMinute": 240 },
                    { "floor": 6, "eventType": "Flash", "duration": 1, "plane": "Background", "startColor": "ffffff", "startOpacity": 100, "endColor": "ffffff", "endOpacity": 0 } ] }
                """);
            // Console output is captured and restored in finally, so a failing Run still leaves
            // the console as it was.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Runs the play command against this level's game and expects exit code 0.
                Assert.Equal(0, PlayCommand.Run(level.Runner, level.Game, new() { "play" }, new()));
            }
            finally
            {
                Console.SetOut(console);
            }

            string[] lines = output.ToString().Split('\n');
            // The output pads the tile number and the time, so the spaces in this prefix are part
            // of the match.
            int tile = Array.FindIndex(lines, l => l.StartsWith("Tile   6 at    1958 ms"));
            // The line right after a tile's line lists that tile's events, here the flash from
            // floor 6.
            Assert.StartsWith("      flash background #ffffff ", lines[tile + 1]);
        }
    }
}
