/*
 * Writes small .adofai levels as JSON, with a placeholder song, into a temp folder, then drives
 * YosoConversionExtensions through the shared convert helper. The tests check the .osu sections,
 * the helper JSON, break points and archive entries. Expected times build on the 120 BPM in
 * settings, a 500 ms beat. xUnit makes a new instance per test, so each test gets its own root,
 * which Dispose deletes recursively.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json.Linq;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osuTK;
using osuTK.Graphics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace osu.Game.Rulesets.Yoso.Tests
{
    /// <summary>
    /// Levels written here into a temp folder go through the converter in the order ConversionState
    /// uses: read, convert, song, video, helper, .osu, backgrounds, sprites, archive.
    /// </summary>
    public class LevelConversionTest : IDisposable
    {
        /// <summary>
        /// Spliced into each level through the {{settings}} hole of the raw strings; its
        /// songFilename matches writeLevel's default file.
        /// </summary>
        private const string settings = "\"version\": 12, \"bpm\": 120, \"songFilename\": \"song.ogg\", \"song\": \"Song\", \"artist\": \"Artist\", \"author\": \"Me\", \"zoom\": 100";

        private readonly string root = Path.Combine(Path.GetTempPath(), "yoso-test-" + Guid.NewGuid().ToString("N"));
        private readonly string levelDir;
        private readonly string outputDir;

        public LevelConversionTest()
        {
            levelDir = Directory.CreateDirectory(Path.Combine(root, "Set")).FullName;
            outputDir = Directory.CreateDirectory(Path.Combine(root, "out")).FullName;
        }

        public void Dispose() => Directory.Delete(root, true);

        /// <summary>
        /// The song file holds only the text OggS, enough to be found by name; null leaves it out.
        /// Each call overwrites level.adofai.
        /// </summary>
        private string writeLevel(string json, string songFile = "song.ogg")
        {
            if (songFile != null)
                File.WriteAllText(Path.Combine(levelDir, songFile), "OggS");

            string path = Path.Combine(levelDir, "level.adofai");
            File.WriteAllText(path, json);
            return path;
        }

        /// <summary>
        /// Runs every step once on a fresh outputDir/Set temp folder and returns the .osu lines,
        /// the parsed helper, the data and the sorted archive entry names.
        /// </summary>
        private (string[] osu, JObject helper, LegacyDataCollection data, string[] archive) convert(string json)
        {
            var file = YosoConversionExtensions.ReadFromFile(writeLevel(json));
            // Set by hand because the outputs are named after them: abc123.osu and
            // level.adofai.helper.
            file.Name = "level.adofai";
            file.Hash = "abc123";

            var data = YosoConversionExtensions.Convert(file, levelDir);
            string temp = Directory.CreateDirectory(Path.Combine(outputDir, "Set")).FullName;

            var (song, songWarning) = YosoConversionExtensions.CreateSongFile(file, levelDir, temp);
            var (video, videoWarning) = YosoConversionExtensions.CopyVideo(file, levelDir, temp);
            // No level passed here sets bgVideo, so an empty video name and no warnings are
            // expected.
            Assert.Equal(("song.ogg", "", "", ""), (song, songWarning, video, videoWarning));

            YosoConversionExtensions.CreateHelperFile(data, file, video, temp);
            YosoConversionExtensions.CreateOsuFile(file, data, "Set", temp, song, false, file.Hash, file);
            string[] osu = File.ReadAllLines(Path.Combine(temp, "abc123.osu"));
            var helper = JObject.Parse(File.ReadAllText(Path.Combine(temp, "level.adofai.helper")));

            Assert.Empty(YosoConversionExtensions.CopyBackgrounds(data.Helper.StoryboardBackgrounds.Select(b => b.Name).ToList(), levelDir, temp));
            Assert.Empty(YosoConversionExtensions.CopySprites(data.Helper.StoryboardSprites, levelDir, temp));

            YosoConversionExtensions.CreateArchive("Set", outputDir, temp);
            Assert.False(Directory.Exists(temp));

            // ToArray reads the entry names before the using declaration disposes the archive.
            using var zip = ZipFile.OpenRead(Path.Combine(outputDir, "Set.osz"));
            return (osu, helper, data, zip.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray());
        }

        /// <summary>
        /// Lines after the [name] header up to the first blank line; with no such header, SkipWhile
        /// consumes everything and the result is empty.
        /// </summary>
        private static string[] section(string[] osu, string name)
            => osu.SkipWhile(l => l != $"[{name}]").Skip(1).TakeWhile(l => l.Length > 0).ToArray();

        [Fact]
        public void PathDataWithTwirlHoldAndSpeedChange()
        {
            // R then U turns 90 degrees; the twirl on floor 2 turns the 270 degree R the short way.
            var (osu, helper, _, archive) = convert($$"""
                { "pathData": "RURR", "settings": { {{settings}}, "offset": 100 }, "actions": [
                    { "floor": 1, "eventType": "Hold", "duration": 1 },
                    { "floor": 2, "eventType": "Twirl" },
                    { "floor": 3, "eventType": "SetSpeed", "speedType": "Bpm", "beatsPerMinute": 240 },
                    { "floor": 3, "eventType": "PositionTrack", "positionOffset": [1, 0] },
                    { "floor": 1, "eventType": "MoveCamera", "relativeTo": "Player", "rotation": 30, "zoom": 150, "duration": 1 } ] }
                """);

            // Offset 100 - 20; tile 1 at 3 ms; the hold adds two beats; floor 3 on runs at 240 BPM.
            Assert.Equal(new[] { "1000,2,80,1,0", "10130,2,83,1,0", "1100,2,1333,1,0", "1000,2,1583,1,0", "1000,2,1833,1,0" }, section(osu, "HitObjects"));
            // The second line is at 1583, floor 3's hit object time, with 60000 / 240 = 250.0 ms
            // per beat.
            Assert.Equal(new[] { "80,500.0,4,1,0,80,1,0", "1583,250.0,4,1,0,80,1,0" }, section(osu, "TimingPoints"));
            Assert.Contains($"Mode: {YosoRuleset.ID}", osu);
            // Set name, hash and converter version, joined in that order.
            Assert.Contains("Tags: Set, abc123, " + YosoRuleset.SUPPORTED_CONVERTER_VERSION, osu);
            Assert.Contains("AudioFilename: song.ogg", osu);
            Assert.Contains("Title: Song", osu);

            Assert.True(helper.Value<bool>("Experimental"));
            // Five tiles for four path letters, matching the five hit objects.
            Assert.Equal(new[] { 180f, 90, 90, 180, 180 }, helper["TileInfos"]!.Select(t => t.Value<float>("AngleOffset")));
            // The one-beat hold on floor 1 lands on tile index 1, so tile indices match floor
            // numbers.
            Assert.Equal(1, helper["TileInfos"]![1]!["HoldInfo"]!.Value<int>("Loops"));

            // Left out, a track offset is relative to its own tile and neither editor-only nor for this tile only.
            var offset = Assert.Single(helper["TrackOffsets"]!)!;
            // RelativeFrom 3 is the PositionTrack event's floor; X 1.0 is its first positionOffset
            // value.
            Assert.Equal((3, 1.0, false, false), (offset.Value<int>("RelativeFrom"), offset.Value<double>("X"), offset.Value<bool>("EditorOnly"), offset.Value<bool>("JustThisTile")));
            var zoom = Assert.Single(helper["ZoomTransforms"]!)!;
            // 500.0 is one beat at 120 BPM; 83 is floor 1's hit object time, where the camera
            // event sits.
            Assert.Equal((150f, 500.0, 83), (zoom.Value<float>("Zoom"), zoom.Value<double>("Duration"), zoom.Value<int>("StartTime")));
            var rotation = Assert.Single(helper["RotationTransforms"]!)!;
            Assert.Equal((30f, (int)Relativity.Player), (rotation.Value<float>("EndRotation"), rotation.Value<int>("RelativeTo")));
            Assert.Equal(new[] { "Set.osz" }, Directory.GetFileSystemEntries(outputDir).Select(Path.GetFileName));
            Assert.Equal(new[] { "abc123.osu", "level.adofai.helper", "song.ogg" }, archive);
        }

        [Fact]
        public void AngleDataWithMidspinPauseAndMultiplier()
        {
            // 999 is a midspin; the tile after it is not playable.
            var (osu, helper, data, _) = convert($$"""
                { "angleData": [0, 90, 999, 0, 0], "settings": { {{settings}}, "offset": 0 }, "actions": [
                    { "floor": 4, "eventType": "Pause", "duration": 2 },
                    { "floor": 5, "eventType": "SetSpeed", "speedType": "Multiplier", "bpmMultiplier": 2 } ] }
                """);

            // Offset 0 minus 20 puts floor 0 at -20; floor 4's two-beat pause puts floor 5 at 483
            // + 1000 + 500 = 1983. Floor 3 shares 233 with floor 2, the midspin, and alone has 1
            // in its second field.
            Assert.Equal(new[] { "1000,2,-20,1,0", "1000,2,-17,1,0", "2000,2,233,1,0", "1000,1,233,1,0", "1000,2,483,1,0", "1000,2,1983,1,0" }, section(osu, "HitObjects"));
            // The multiplier adds no timing line; its 500 / 2 = 250 ms beat shows only as tile 5's
            // BeatLength.
            Assert.Equal(new[] { "-20,500.0,4,1,0,80,1,0" }, section(osu, "TimingPoints"));

            Assert.Equal(2, helper["TileInfos"]![4]!.Value<double>("Pause"));
            Assert.Equal(250, helper["TileInfos"]![5]!.Value<double>("BeatLength"));
            // Floor 4 is hit at 503 ms; the two beat pause is a break 50 ms inside each end.
            var pause = Assert.Single(data.BreakPoints);
            // The break uses 503, not floor 4's .osu time 483: 503 + 50 = 553 and 503 + 1000 - 50
            // = 1453.
            Assert.Equal((553, 1453), (pause.StartTime, pause.EndTime));
        }

        [Fact]
        public void DecorationsFilterAndFlashGoIntoTheHelper()
        {
            // 3 by 2 pixels, the OriginalSize checked below.
            using (var image = new Image<Rgba32>(3, 2))
                image.SaveAsPng(Path.Combine(levelDir, "deco.png"));

            // A comma-decimal locale reads the level's numbers all the same.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var (_, helper, _, archive) = convert($$"""
                { "pathData": "RRRR", "settings": { {{settings}}, "offset": 20, "position": [1, 2] }, "actions": [
                    { "floor": 1, "eventType": "SetFilter", "filter": "Grayscale", "enabled": "Enabled", "intensity": 50, "duration": 0 },
                    { "floor": 2, "eventType": "Flash", "plane": "Foreground", "startColor": "ff0000", "endColor": "ff0000", "endOpacity": 0, "duration": 1 },
                    { "floor": 2, "eventType": "MoveDecorations", "tag": "b", "duration": 1, "scale": [50, 50], "opacity": 50, "positionOffset": [1.5, null] },
                    { "floor": 3, "eventType": "SetText", "tag": "t", "decText": "Bye" } ],
                  "decorations": [
                    { "floor": 1, "eventType": "AddDecoration", "decorationImage": "deco.png", "tag": "a b", "position": [1, 2] },
                    { "floor": 1, "eventType": "AddDecoration", "decorationImage": "hidden.png", "visible": false },
                    { "floor": 1, "eventType": "AddText", "decText": "<b>Hello</b>", "tag": "t" } ] }
                """);
            CultureInfo.CurrentCulture = culture;

            Assert.Equal(new[] { "abc123.osu", "deco.png", "level.adofai.helper", "song.ogg" }, archive);
            // Position [1, 2] becomes (60, -120): x times 60, the path part length from the math
            // test, and y times -60.
            Assert.Equal(new[] { 60f, -120 }, helper["GetInitialPosition"]!.Select(p => ((JProperty)p).Value.Value<float>()));

            var sprites = (JArray)helper["StoryboardSprites"]!;
            // The image and the text; the decoration with visible false is left out.
            Assert.Equal(2, sprites.Count);
            var deco = sprites[0]!;
            Assert.Equal("deco.png", deco.Value<string>("Name"));
            Assert.Equal(new[] { 3, 2 }, deco["OriginalSize"]!.Values<int>());
            // Unlike the initial position, this stays in the level's units.
            Assert.Equal(new[] { 1f, 2 }, deco["Position"]!.Values<float>());
            Assert.Equal((1f, 100f, 1, false), (deco.Value<float>("Alpha"), deco.Value<float>("ScaleX"), deco.Value<int>("TilingX"), deco.Value<bool>("LockRot")));
            // The move's tag b is one of the decoration's tags a b, so it lands on this sprite.
            var move = Assert.Single(deco["Transforms"]!);
            // Floor 2 starts at 503 ms, plus the offset of 20 - 20.
            Assert.Equal((503, 500, 50f, 0.5f), (move.Value<int>("StartTime"), move.Value<int>("Duration"), move.Value<float>("ScaleX"), move.Value<float>("Alpha")));
            // Scale 50 stays 50 while opacity 50 becomes alpha 0.5; the null offset stays null
            // rather than 0.
            Assert.Equal(new float?[] { 1.5f, null }, move["PositionOffset"]!.Values<float?>());

            var text = sprites[1]!;
            Assert.True(text.Value<bool>("IsText"));
            // The markup around Hello is stripped.
            Assert.Equal("Hello", text.Value<string>("Name"));
            Assert.Equal("Bye", Assert.Single(text["TextTransforms"]!)!.Value<string>("NewText"));

            var filter = Assert.Single(helper["Effects"]!["Filters"]!)!;
            Assert.Equal((int)AdofaiFilter.Grayscale, filter.Value<int>("Filter"));
            var point = Assert.Single(filter["TimingPoints"]!)!;
            // Floor 1 is at 3 ms under this offset of 20 minus 20, and the string Enabled reads as
            // true.
            Assert.Equal((3, true, 50), (point.Value<int>("StartTime"), point.Value<bool>("Enabled"), point.Value<int>("Intensity")));

            var flash = Assert.Single(helper["Flashes"]!)!;
            // Floor 2's time, one beat long; the Foreground plane gives true.
            Assert.Equal((503, 500, true), (flash.Value<int>("StartTime"), flash.Value<int>("Duration"), flash.Value<bool>("Foreground")));
            // Colour ff0000 gives R 1 at full alpha; endOpacity 0 gives an end alpha of 0.
            Assert.Equal((1f, 1f, 0f), (flash["StartColor"]!.Value<float>("R"), flash["StartColor"]!.Value<float>("A"), flash["EndColor"]!.Value<float>("A")));
        }

        [Fact]
        public void MathExtensionsWrapRotateAndConvertColours()
        {
            // -90 wraps to 270, 360 to 0 and 750 to 30; Fract is x minus floor(x), so -0.25 gives
            // 0.75.
            Assert.Equal((270f, 0f, 30f), ((-90f).GetSafeAngle(), 360f.GetSafeAngle(), 750f.GetSafeAngle()));
            Assert.Equal((0.25f, 0.75f), (1.25f.Fract(), (-0.25f).Fract()));

            // Angles turn clockwise on screen: 90 degrees points down (+y).
            Assert.True(Precision.AlmostEquals(new Vector2(10, 25), new Vector2(10, 5).Rotate(20, 90)));
            // A path part is 60 long, and angle 90 points along +y.
            Assert.True(Precision.AlmostEquals(new Vector2(0, 60), Vector2.Zero.GetPathPartTailPosition(90, 0)));
            // The first argument is the centre: (2, 1) sits 1 right of (1, 1), and a 90 degree
            // turn puts it 1 below, at (1, 2).
            Assert.True(Precision.AlmostEquals(new Vector2(1, 2), MathExtensions.RotateAround(new Vector2(1, 1), new Vector2(2, 1), 90)));

            var colour = new Color4(0.2f, 0.6f, 0.4f, 0.5f);
            var hsv = colour.ToHsv();
            // For (0.2, 0.6, 0.4), G is highest and the spread is 0.4, so hue = 60 × ((0.4 - 0.2)
            // / 0.4 + 2) = 150 degrees, kept as a 0..1 fraction; W is the alpha.
            Assert.True(Precision.AlmostEquals(150 / 360f, hsv.X) && Precision.AlmostEquals(0.5f, hsv.W));
            var back = Color4.FromHsv(hsv);
            Assert.True(Precision.AlmostEquals(colour.R, back.R) && Precision.AlmostEquals(colour.G, back.G) && Precision.AlmostEquals(colour.B, back.B));
        }

        [Fact]
        public void EmptyFileAndMultiPlanetEventFailToParse()
        {
            // Assert.Throws matches the exact type, so this must be a plain Exception.
            var empty = Assert.Throws<Exception>(() => YosoConversionExtensions.ReadFromFile(writeLevel("")));
            Assert.Equal(".adofai file is empty.", empty.Message);

            var multiPlanet = Assert.Throws<Exception>(() => YosoConversionExtensions.ReadFromFile(writeLevel($$"""
                { "pathData": "RR", "settings": { {{settings}} }, "actions": [ { "floor": 1, "eventType": "MultiPlanet", "planets": 3 } ] }
                """)));
            Assert.Contains("MultiPlanet", multiPlanet.Message);
        }

        [Fact]
        public void MissingSongAndVideoFallBackToAnotherFileOrWarn()
        {
            // With songFile null no song.ogg is written, and video.mp4 never exists.
            var file = YosoConversionExtensions.ReadFromFile(writeLevel($$"""
                { "pathData": "RR", "settings": { {{settings}}, "bgVideo": "video.mp4" }, "actions": [] }
                """, songFile: null));
            file.Name = "level.adofai";

            // With no other file of the kind present, each step returns an empty name and a
            // warning led by the level's Name.
            Assert.Equal(("", "level.adofai: Audio file is missing, can't find alternative."), YosoConversionExtensions.CreateSongFile(file, levelDir, outputDir));
            Assert.Equal(("", "level.adofai: Video file is missing, can't find alternative."), YosoConversionExtensions.CopyVideo(file, levelDir, outputDir));

            File.WriteAllText(Path.Combine(levelDir, "other.ogg"), "OggS");
            File.WriteAllText(Path.Combine(levelDir, "other.mp4"), "mp4");

            // Once other files exist, each step takes one as the alternative, returns its name and
            // copies it to outputDir.
            Assert.Equal(("other.ogg", "level.adofai: Audio file is missing, found alternative."), YosoConversionExtensions.CreateSongFile(file, levelDir, outputDir));
            Assert.Equal(("other.mp4", "level.adofai: Video file is missing, found alternative."), YosoConversionExtensions.CopyVideo(file, levelDir, outputDir));
            Assert.True(File.Exists(Path.Combine(outputDir, "other.ogg")));
            Assert.True(File.Exists(Path.Combine(outputDir, "other.mp4")));

            file.Settings.SongFileName = null;
            // This warning comes even though other.ogg exists, so the unspecified case wins over
            // the search.
            Assert.Equal(("", "level.adofai: Audio file isn't specified."), YosoConversionExtensions.CreateSongFile(file, levelDir, outputDir));
        }
    }
}
