/*
 * Writes a level as JSON into a per-test temporary directory, converts it, reads the generated
 * helper file back and loads it into an AdofaiPlayfield inside a headless game. The tests then
 * advance the game clock to chosen times and check decoration, filter, flash, camera, background,
 * text, shake and video state. `play` starts the runner that `stepTo` and `Dispose` rely on, so it
 * must come first in any test that steps time. One test exercises AdofaiTransformList directly
 * without a game.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using osu.Framework.Allocation;
using osu.Framework.Graphics;
using osu.Framework.Graphics.Containers;
using osu.Framework.Graphics.Shapes;
using osu.Framework.Graphics.Video;
using osu.Framework.Testing;
using osu.Game.Beatmaps;
using osu.Game.Rulesets.UI;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Extensions;
using osu.Game.Rulesets.Yoso.Graphics.PostProcessing;
using osu.Game.Rulesets.Yoso.Storyboard;
using osuTK;
using osuTK.Graphics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace osu.Game.Rulesets.Yoso.Tests
{
    /// <summary>
    /// A level made here is converted, its helper file read back and fed to an AdofaiPlayfield,
    /// which then runs in a headless game. At 120 BPM floors 1, 2 and 3 are hit at 3, 503 and
    /// 1003 ms; the floors are laid out 60 units apart to the right.
    /// </summary>
    public class StoryboardPlayfieldTest : IDisposable
    {
        /// <summary>
        /// Spliced into each level's settings object; every asserted time and position in the tests
        /// depends on the bpm and offset given here.
        /// </summary>
        private const string settings = "\"version\": 12, \"bpm\": 120, \"offset\": 20, \"zoom\": 100, \"backgroundColor\": \"000000\"";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own directory; the "N"
        /// format keeps the GUID free of hyphens.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "yoso-test-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Stays null for tests that never call play, which is why Dispose uses a null-conditional
        /// call.
        /// </summary>
        private HeadlessGameRunner runner;

        public void Dispose()
        {
            runner?.Dispose();
            // Recursive, so the level, its helper file and any images written by a test go with
            // it.
            Directory.Delete(dir, true);
        }

        private AdofaiPlayfield play(string level, string video = null)
        {
            string path = Path.Combine(dir, "level.adofai");
            File.WriteAllText(path, level);

            var file = YosoConversionExtensions.ReadFromFile(path);
            file.Name = "level.adofai";
            var data = YosoConversionExtensions.Convert(file, dir);
            // The helper is written next to the level as "level.adofai.helper", which the
            // following line reads back.
            YosoConversionExtensions.CreateHelperFile(data, file, video, dir);
            var helper = JsonConvert.DeserializeObject<AdofaiHelperJson>(File.ReadAllText(path + ".helper"));

            // Each tile becomes its hit time plus the level offset and a point 60 units per floor
            // along x, so floor 2 sits at (120, 0).
            var floors = data.Tiles.Select(t => (t.StartTime + file.Settings.Offset, new Vector2(t.Floor * 60, 0))).ToList();
            var playfield = new AdofaiPlayfield(true, helper.Effects.GetFiltersToCompile());
            // The folder path lets image names in the level resolve inside the temporary
            // directory; 256 is the texture size limit that the decoration test checks against.
            playfield.LoadStoryboard(helper, floors, new WorkingBeatmap(new BeatmapInfo { BeatmapSet = new BeatmapSetInfo { FolderPath = dir } }), 256);

            runner = new HeadlessGameRunner(new osu.Framework.Game()).Start();
            // Wrapping the playfield gives it the ruleset resources it would get from a drawable
            // ruleset.
            runner.Game.Add(new RulesetDependencies { RelativeSizeAxes = Axes.Both, Child = playfield });
            return playfield;
        }

        /// <summary>
        /// Times are absolute, so the step is the gap from the current time: at 400, stepTo(753)
        /// steps 353 ms, and calls must go forward in time.
        /// </summary>
        private void stepTo(double time) => runner.Step(time - runner.CurrentTime);

        private static void image(string name, int width, int height)
        {
            // A blank image of the requested size; only its dimensions matter to the tests.
            using var png = new Image<Rgba32>(width, height);
            png.SaveAsPng(name);
        }

        [Fact]
        public void DecorationFilterFlashZoomAndBackgroundChangeAtTheirTimes()
        {
            image(Path.Combine(dir, "deco.png"), 600, 300);
            image(Path.Combine(dir, "bg.png"), 32, 16);

            var playfield = play($$"""
                { "pathData": "RRRR", "settings": { {{settings}} }, "actions": [
                    { "floor": 2, "eventType": "SetFilter", "filter": "Grayscale", "enabled": "Enabled", "intensity": 50, "duration": 0 },
                    { "floor": 2, "eventType": "Flash", "plane": "Foreground", "startColor": "ff0000", "endColor": "ff0000", "endOpacity": 50, "duration": 1 },
                    { "floor": 2, "eventType": "MoveCamera", "zoom": 200, "duration": 0 },
                    { "floor": 2, "eventType": "CustomBackground", "bgImage": "bg.png", "color": "0000ff" },
                    { "floor": 2, "eventType": "MoveDecorations", "tag": "a", "duration": 1, "positionOffset": [2, 0], "opacity": 50 },
                    { "floor": 4, "eventType": "CustomBackground", "bgImage": "bg.png", "bgDisplayMode": "Tiled" } ],
                  "decorations": [ { "floor": 1, "eventType": "AddDecoration", "decorationImage": "deco.png", "tag": "a", "position": [1, 2] } ] }
                """);

            var ppc = Assert.IsType<PostProcessingContainer>(playfield.PostProcessingContainer);
            var boxes = ppc.Children.OfType<Box>().ToArray();
            // The first box is read as the background colour and the last as the flash overlay.
            Color4 backgroundColour() => boxes.First().Colour;
            Color4 flash() => boxes.Last().Colour;
            // Camera zoom is read as the scale of the storyboard handler's parent.
            float cameraScale() => playfield.ChildrenOfType<AdofaiStoryboardHandler>().Single().Parent.Scale.X;

            // 400 ms is before floor 2 is hit, so none of floor 2's events have applied yet.
            stepTo(400);

            // Floor 1's tile is at (60, 0); the decoration sits a tile right and two up of it.
            var deco = Assert.IsType<AdofaiSprite>(Assert.Single(playfield.Decorations));
            Assert.Equal((new Vector2(120, -120), 1f), (deco.Position, deco.Alpha));
            // The 600x300 image is shrunk to the texture size limit, but keeps its size on screen.
            Assert.Equal((256, 128, new Vector2(240, 120)), (deco.Texture.Width, deco.Texture.Height, deco.Size));

            // Before the SetFilter event grayscale is off at intensity 100.
            Assert.Equal((false, 100f), (ppc.Grayscale, ppc.GrayscaleIntensity));
            // Only filters the level uses get a shader, so Grayscale has one and Sepia does not.
            Assert.NotNull(ppc.Shaders.Single(s => s.Filter == AdofaiFilter.Grayscale).Shader);
            Assert.Null(ppc.Shaders.Single(s => s.Filter == AdofaiFilter.Sepia).Shader);
            Assert.Equal(0f, flash().A);
            // Zoom 100 gives a scale of 2.7; zoom 200 later halves it to 1.35.
            Assert.Equal(2.7f, cameraScale(), 4);
            Assert.Null(playfield.Background.Texture);
            Assert.Equal(Color4.Black, backgroundColour());

            // Half way through the decoration's move and the flash.
            stepTo(753);
            // 250 ms into the one-beat move the offset of two 60-unit tiles is half done, x 120 to
            // 180, and opacity 1 to 0.5 is at 0.75; the flash fades from full to half the same
            // way.
            Assert.Equal((new Vector2(180, -120), 0.75f), (deco.Position, deco.Alpha));
            Assert.Equal(new Color4(1f, 0, 0, 0.75f), flash());

            // Past the end of every floor 2 event, so all of them hold their final values.
            stepTo(1100);
            Assert.Equal((new Vector2(240, -120), 0.5f), (deco.Position, deco.Alpha));
            Assert.Equal((true, 50f), (ppc.Grayscale, ppc.GrayscaleIntensity));
            Assert.Equal(new Color4(1f, 0, 0, 0.5f), flash());
            Assert.Equal(1.35f, cameraScale(), 4);
            Assert.Equal(("bg.png", 32), (playfield.Background.Background.Name, playfield.Background.Texture.Width));
            Assert.Equal(new Color4(0, 0, 1f, 1f), backgroundColour());
            // The handler draws the very texture object the background holds, not a second load of
            // it.
            Assert.Same(playfield.Background.Texture, playfield.ChildrenOfType<AdofaiBackgroundsHandler>().Single().Texture);

            // A tiled background shows all of its image but a thousandth trimmed at the borders.
            stepTo(1600);
            // Read after floor 4's tiled CustomBackground has applied.
            var tiled = playfield.ChildrenOfType<AdofaiBackgroundsHandler>().Single().TextureRectangle;
            // 0.999 is 1 minus twice the 0.0005 trimmed at each edge.
            Assert.Equal((0.0005f, 0.999f), (tiled.X, tiled.Width));
        }

        [Fact]
        public void TransformListUsesAValueAddedAfterALookup()
        {
            var list = new AdofaiTransformList<float>(0);
            list.Add(10, 100);
            // 150 is past the only key, so the value at 100 holds.
            Assert.Equal(10f, list.ValueAt(150));

            // Added after a lookup has been made; the next lookup must still see it.
            list.Add(20, 200);
            Assert.Equal(20f, list.ValueAt(250));
        }

        [Fact]
        public void CameraTextShakeVideoAndTexturedFilterFollowTheirTimes()
        {
            // A placeholder file so the level's video has something to resolve to.
            File.WriteAllText(Path.Combine(dir, "video.mp4"), "mp4");

            var playfield = play($$"""
                { "pathData": "RRRR", "settings": { {{settings}}, "relativeTo": "Player", "vidOffset": 600 }, "actions": [
                    { "floor": 1, "eventType": "SetFilter", "filter": "VHS", "enabled": "Enabled", "intensity": 30 },
                    { "floor": 2, "eventType": "SetText", "tag": "t", "decText": "Bye" },
                    { "floor": 2, "eventType": "ShakeScreen", "duration": 1, "intensity": 20, "strength": 100 },
                    { "floor": 3, "eventType": "MoveCamera", "relativeTo": "Tile", "position": [0, 1], "duration": 0 } ],
                  "decorations": [ { "floor": 1, "eventType": "AddText", "decText": "Hi", "tag": "t", "relativeTo": "Global" } ] }
                """, "video.mp4");

            // A global decoration at the origin shows where the camera is, turned around.
            var text = Assert.IsType<AdofaiText>(Assert.Single(playfield.Decorations));
            // The camera position on each axis is the sum of its position list and its offset
            // list.
            Vector2 camera(double time) => new Vector2(playfield.XCameraPositions.ValueAt(time) + playfield.XCameraOffsets.ValueAt(time),
                playfield.YCameraPositions.ValueAt(time) + playfield.YCameraOffsets.ValueAt(time));
            var video = playfield.ChildrenOfType<DrawableYosoStoryboardVideo>().Single().ChildrenOfType<Video>().Single();

            stepTo(400);
            Assert.Equal(("Hi", -camera(400)), (text.Text.ToString(), text.Position));
            // No shake exists before the ShakeScreen event on floor 2.
            Assert.Null(playfield.Shake);
            Assert.Equal(0f, video.Alpha);

            var vhs = ((PostProcessingContainer)playfield.PostProcessingContainer).Shaders.Single(s => s.Filter == AdofaiFilter.VHS);
            // The VHS filter, enabled on floor 1, carries one texture and is drawn by 400 ms.
            Assert.NotNull(vhs.Textures.Single());
            Assert.True(vhs.ShouldBeDrawn);

            // Following the player, the camera has reached floor 1 when floor 2 is hit, and
            // floor 2 when floor 3 is.
            Assert.Equal((new Vector2(60, 0), new Vector2(120, 0)), (camera(503), camera(1002.99)));

            // Shaking through floor 2's beat moves the decoration off the camera's mirror.
            stepTo(750);
            Assert.Equal("Bye", text.Text.ToString());
            Assert.NotNull(playfield.Shake);
            // 750 lies within the shake, which runs one beat from floor 2's hit.
            Assert.NotEqual(-camera(750), text.Position);
            Assert.Equal(1f, video.Alpha);

            // From floor 3 the camera is a tile above it and follows no more.
            stepTo(1700);
            // Floor 3 is at x 180 and a tile above is y -60.
            Assert.Equal(new Vector2(180, -60), camera(1003));
            Assert.Equal(camera(1003), camera(3000));
            // The shake is over by 1700 ms, so the text mirrors the camera again.
            Assert.Equal(-camera(1700), text.Position);
        }

        /// <summary>
        /// What a drawable ruleset gives its playfield: the ruleset's textures, shaders, samples
        /// and config.
        /// </summary>
        private partial class RulesetDependencies : Container
        {
            /// <summary>
            /// Adds a new YosoRuleset's dependencies on top of what the parent provides.
            /// </summary>
            protected override IReadOnlyDependencyContainer CreateChildDependencies(IReadOnlyDependencyContainer parent)
                => new DrawableRulesetDependencies(new YosoRuleset(), base.CreateChildDependencies(parent));
        }
    }
}
