/*
 * Turns a parsed .adofai level into a beatmap package for the Yoso ruleset. ReadFromFile parses
 * the level's JSON, retrying on some kinds of malformed input. Convert builds one tile per path
 * step, then fills in playability, angles, twirls, beat lengths, holds, pauses and start times, in
 * that order. It then turns the level's actions into timed transforms, collected in an
 * AdofaiHelperJson inside the returned LegacyDataCollection. The copy methods move audio, video
 * and images into the output folder, CreateOsuFile and CreateHelperFile write the .osu text and
 * the JSON helper, and CreateArchive zips and removes that folder. Convert rewrites
 * file.Settings.Offset and file.Actions, and the writers read the adjusted Offset, so Convert must
 * run first.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using osu.Framework.Graphics;
using osu.Framework.Utils;
using osu.Game.Rulesets.Yoso.Beatmaps.Legacy;
using osu.Game.Rulesets.Yoso.Objects;
using osuTK;
using osuTK.Graphics;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace osu.Game.Rulesets.Yoso.Extensions
{
    /// <summary>
    /// Static conversion helpers. The private List&lt;LegacyTile&gt; extensions return the same
    /// list they receive, so Convert can chain them, and each step reads fields the earlier steps
    /// wrote.
    /// </summary>
    public static class YosoConversionExtensions
    {
        /// <summary>
        /// Parsing errors from parse reach the caller as exceptions with a readable message,
        /// including the dedicated MultiPlanet message.
        /// </summary>
        public static AdofaiFile ReadFromFile(string adofaiFile)
        {
            return parse(adofaiFile);
        }

        /// <summary>
        /// Builds the tile list and every timed structure the ruleset needs from one level.
        /// directoryPath is used only to read image sizes. Throws when the path data is empty or
        /// holds an unsupported angle character. Most times produced here are milliseconds that
        /// already include the adjusted offset, so they can be compared directly with each other.
        /// </summary>
        public static LegacyDataCollection Convert(AdofaiFile file, string directoryPath)
        {
            // The helper collects all non-hit-object data. Later steps set Experimental to true
            // when they meet holds, pauses or planet scaling.
            var helper = new AdofaiHelperJson
            {
                StickToFloors = file.Settings.StickToFloors == Toggle.Enabled,
                FloorIconOutlines = file.Settings.FloorIconOutlines == Toggle.Enabled,
                Version = file.Settings.Version,
            };

            // A string path takes priority whenever one is present, and AngleData is used only
            // otherwise. pathData tells populateAngles which angle rules to apply, because the two
            // formats store directions differently.
            List<LegacyTile> tiles;
            var pathData = false;
            if (file.PathData != null)
            {
                pathData = true;
                tiles = getTilesFromString(file.PathData);
            }
            else
            {
                tiles = getTilesFromArray(file.AngleData);
            }

            var timingPoints = new List<TimingPoint>();
            var breakPoints = new List<BreakPoint>();

            // The order matters. Playability only needs the tile kinds. Angles need LegacyChar or
            // LegacyValue. Twirls need AngleIn and AngleOut to compute each tile's AngleOffset,
            // which start times later depend on.
            tiles.populatePlayability().populateAngles(pathData).populateTwirls(file);

            var offset = file.Settings.Offset;
            // The first tile's outgoing angle decides how far into the first beat the level
            // starts, which feeds the offset correction below.
            var firstTileAngle = tiles[0].AngleOut.GetSafeAngle();

            offset -= 20; // just match the timings, idk
            // Account for adofai starting in the round, required logic for the absurdly annoying Dev's Suite
            offset += (int)((firstTileAngle - 180f) / 180f * (60000 / file.Settings.BPM));
            // Worked example: Offset 0, BPM 120 and a first AngleOut of 90 give 0 - 20 + (int)(-90
            // / 180 * 500) = -270. A first angle of 180 adds nothing. The value is written back
            // into the settings, and every later time, in Convert and in the writers, adds it.
            file.Settings.Offset = offset;

            // Decorations are appended to Actions so they go through the same floor filtering,
            // cloning and timing as events. This replaces the array on the file object passed in.
            if (file.Decorations?.Any() == true)
            {
                file.Actions = file.Actions.Concat(file.Decorations).ToArray();
            }

            // The query stays lazy and is re-run for each tile. Because FirstOrDefault is used,
            // only the first SetSpeed on a floor has any effect.
            var speedActions = file.Actions.Where(a => a.EventType == AdofaiEventType.SetSpeed);
            var currentBPM = file.Settings.BPM;

            foreach (var t in tiles)
            {
                // currentBPM carries over from tile to tile, so a tile with no speed event keeps
                // the tempo of the last change before it.
                var action = speedActions.FirstOrDefault(c => c.Floor == t.Floor);

                if (action != null)
                {
                    switch (action.SpeedType)
                    {
                        case AdofaiSpeedType.Bpm:
                            // An absolute BPM of 0 falls back to the level's base BPM, which keeps
                            // the 60000 / BPM division below from producing an infinite beat
                            // length.
                            currentBPM = action.BeatsPerMinute;

                            if (currentBPM == 0)
                            {
                                currentBPM = file.Settings.BPM;
                            }

                            // Changes on floors 0 and 1 still set BeatLength but produce no timing
                            // point. Only the base BPM line written by CreateOsuFile covers the
                            // start.
                            if (t.Floor > 1)
                            {
                                timingPoints.Add(new TimingPoint { BPM = currentBPM, TileIndex = t.Floor });
                            }

                            break;

                        case AdofaiSpeedType.Multiplier:
                            // Multipliers compound on the current tempo. For example, 120 BPM with
                            // x2 and then x0.5 on later floors gives 240 and then 120 again.
                            currentBPM *= action.BPMMultiplier;
                            break;
                    }
                }

                // One beat in milliseconds: 120 BPM gives 500 ms. populateStartTime treats 180
                // degrees of travel as one such beat.
                t.BeatLength = 60000 / currentBPM;
            }

            // Holds and pauses must be on TileInfo before populateStartTime, which reads them.
            // Break points, timing points and every action time below read StartTime, so they
            // must come after it: applyPause runs once more to place the breaks.
            tiles.applyHolds(file, helper).applyPause(file, helper, new List<BreakPoint>()).populateStartTime().applyPause(file, helper, breakPoints);

            foreach (var t in timingPoints)
            {
                // TileIndex always comes from an existing tile's Floor, so the lookup finds a
                // tile. The time is shifted by the adjusted offset, like every other absolute
                // time.
                t.StartTime = (int)tiles.FirstOrDefault(tile => tile.Floor == t.TileIndex).StartTime + file.Settings.Offset;
            }

            // Rebuilds the action list floor by floor, from 0 through tiles.Count, so actions on
            // other floors are dropped. The result is grouped by floor and keeps the file order
            // within each floor.
            var actions = new List<AdofaiAction>();

            for (var i = 0; i < tiles.Count + 1; i++)
            {
                // When a floor has no SetConditionalEvents action, all of its actions are kept
                // unchanged.
                var applicableActions = file.Actions.Where(a => a.Floor == i);

                // Deal with keeping conditional events if they have start tiles

                if (!applicableActions.Any(a => a.EventType == AdofaiEventType.SetConditionalEvents))
                {
                    actions.AddRange(applicableActions);
                    continue;
                }

                // Collects the tags that conditional events fire on hit, barely, miss or loss
                // outcomes. Tags equal to the perfect tag and the literal "NONE" are left out.
                var tags = new List<string>();
                foreach (var a in applicableActions)
                {
                    if (a.EventType == AdofaiEventType.SetConditionalEvents)
                    {
                        if (a.HitTag != "NONE" && a.HitTag != a.PerfectTag)
                            tags.Add(a.HitTag);
                        if (a.BarelyTag != "NONE" && a.BarelyTag != a.PerfectTag)
                            tags.Add(a.BarelyTag);
                        if (a.MissTag != "NONE" && a.MissTag != a.PerfectTag)
                            tags.Add(a.MissTag);
                        if (a.LossTag != "NONE" && a.LossTag != a.PerfectTag)
                            tags.Add(a.LossTag);
                    }
                }

                if (tags.Any())
                {
                    foreach (var a in applicableActions)
                    {
                        // A duplicable event is removed from this floor only when its EventTag is
                        // one of those outcome tags. Untagged events, non-duplicable types and
                        // events that share the perfect tag stay.
                        if (!canBeDuplicated(a.EventType) || string.IsNullOrEmpty(a.EventTag) || !tags.Contains(a.EventTag))
                        {
                            actions.Add(a);
                        }
                    }
                }
                else
                {
                    actions.AddRange(applicableActions);
                }
            }

            // Index records the order in which actions are emitted. Every clone, including each
            // repetition, gets its own consecutive number.
            var actionIndex = 0;
            var orderedActions = new List<AdofaiAction>();

            foreach (var a in actions)
            {
                var tile = tiles.getTileByFloor(a.Floor);
                if (tile == null)
                    continue;

                // Base time for an action. On floor 0, a zero AngleOffset gives -2000000 and any
                // other AngleOffset gives minus four beats (-2000 at a 500 ms beat). Other floors
                // use the tile's StartTime. The adjusted offset is added in every case.
                var actionStartTime = (int)Math.Round((a.Floor == 0 ? a.AngleOffset == 0 ? -2000000 : -tile.BeatLength * 4 : tile.StartTime) + file.Settings.Offset);
                // A RepeatEvents action is not emitted itself. It adds copies of the matching
                // tagged events, which are still emitted on their own through the else branch when
                // the loop reaches them.
                if (a.EventType == AdofaiEventType.RepeatEvents)
                {
                    foreach (var taggedAction in actions.Where(ia => ia.Floor == a.Floor && canBeDuplicated(ia.EventType) && a.ContainsTag(ia.EventTag)))
                    {
                        for (int j = 1; j <= a.Repetitions; j++)
                        {
                            var newAction = taggedAction.Clone();
                            // The angle offset is converted at 180 degrees per beat, and each
                            // repetition adds Interval beats. Example: 500 ms beat, AngleOffset
                            // 90, Interval 1, Repetitions 2: the copies start 750 and 1250 ms
                            // after the base time.
                            newAction.StartTime = actionStartTime + (int)Math.Round((tile.BeatLength * taggedAction.AngleOffset) / 180 + (a.Interval * tile.BeatLength * j));
                            newAction.Index = actionIndex;
                            newAction.Repeated = true;

                            orderedActions.Add(newAction);

                            actionIndex++;
                        }
                    }
                }
                else
                {
                    var newAction = a.Clone();
                    newAction.StartTime = actionStartTime + (int)Math.Round((tile.BeatLength * a.AngleOffset) / 180);
                    newAction.Index = actionIndex;

                    orderedActions.Add(newAction);

                    actionIndex++;
                }
            }

            // The comparer decides the order of the later lists. Stateful passes, such as rotation
            // accumulation and screen scroll tracking, depend on this order.
            orderedActions.Sort(new AdofaiActionComparer());

            // Any planet or radius scaling event marks the map as experimental. Holds and pauses
            // set the same flag in applyHolds and applyPause.
            if (orderedActions.Any(x => x.EventType == AdofaiEventType.ScaleRadius || x.EventType == AdofaiEventType.ScalePlanets))
            {
                helper.Experimental = true;
            }

            var colors = new List<AdofaiAction>();
            var recolors = new List<AdofaiAction>();
            var cameras = new List<AdofaiAction>();
            var animations = new List<AdofaiAction>();
            var rotations = new List<AdofaiAction>();
            var shakes = new List<AdofaiAction>();
            var backgrounds = new List<AdofaiAction>();
            var decorations = new List<AdofaiAction>();
            var decorationMovements = new List<AdofaiAction>();
            var flashes = new List<AdofaiAction>();
            var positionTracks = new List<AdofaiAction>();
            var moveTracks = new List<AdofaiAction>();
            var texts = new List<AdofaiAction>();
            var filters = new List<AdofaiAction>();

            // Sorts the actions into per-feature lists. ChangeTrack feeds both the animation and
            // the colour list, and types with no case are dropped here.
            foreach (var a in orderedActions)
            {
                switch (a.EventType)
                {
                    case AdofaiEventType.ColorTrack:
                        colors.Add(a);

                        break;

                    case AdofaiEventType.RecolorTrack:
                        recolors.Add(a);
                        break;

                    case AdofaiEventType.MoveCamera:
                        cameras.Add(a);

                        break;

                    case AdofaiEventType.AnimateTrack:
                        animations.Add(a);
                        break;

                    case AdofaiEventType.SetPlanetRotation:
                        rotations.Add(a);
                        break;

                    case AdofaiEventType.ShakeScreen:
                        shakes.Add(a);
                        break;

                    case AdofaiEventType.CustomBackground:
                        backgrounds.Add(a);
                        break;

                    case AdofaiEventType.AddDecoration:
                    case AdofaiEventType.AddText:
                        decorations.Add(a);
                        break;

                    case AdofaiEventType.MoveDecorations:
                        decorationMovements.Add(a);
                        break;

                    case AdofaiEventType.Flash:
                        flashes.Add(a);
                        break;

                    case AdofaiEventType.PositionTrack:
                        positionTracks.Add(a);
                        break;

                    case AdofaiEventType.MoveTrack:
                        moveTracks.Add(a);
                        break;

                    case AdofaiEventType.SetText:
                        texts.Add(a);
                        break;

                    case AdofaiEventType.ChangeTrack:
                        animations.Add(a);
                        colors.Add(a);
                        break;

                    case AdofaiEventType.SetFilter:
                    case AdofaiEventType.Bloom:
                    case AdofaiEventType.HallOfMirrors:
                    case AdofaiEventType.ScreenScroll:
                    case AdofaiEventType.ScreenTile:
                        filters.Add(a);
                        break;
                }
            }

            // The base colour from the settings covers the track from tile 0. A missing track
            // colour defaults to white.
            var pathColour = new List<RecolourTransform>
            {
                new RecolourTransform
                {
                    StartTile = 0,
                    TileColourInfo = new TileColourInfo
                    {
                        TrackStyle = file.Settings.TrackStyle,
                        Color = fromHex(file.Settings.TrackColor ?? "ffffff"),
                        SecondaryColor = fromHex(file.Settings.SecondaryTrackColor ?? "ffffff"),
                        ColorType = file.Settings.TrackColorType,
                        PulseType = file.Settings.TrackColorPulse,
                        PulseLength = file.Settings.TrackPulseLength,
                        AnimationInterval = file.Settings.TrackColorAnimDuration,
                        GlowIntensity = file.Settings.TrackGlowIntensity,
                    }
                }
            };

            foreach (var c in colors)
            {
                // Each ColorTrack closes the previous range one floor before its own, never below
                // 0, and opens a new range from its floor. Example: 10 tiles and a ColorTrack on
                // floor 4 give ranges 0–3 and 4–9.
                pathColour.Last().EndTile = Math.Max(c.Floor - 1, 0);

                pathColour.Add(new RecolourTransform
                {
                    StartTile = c.Floor,
                    TileColourInfo = new TileColourInfo
                    {
                        TrackStyle = c.TrackStyle,
                        Color = fromHex(c.TrackColor),
                        SecondaryColor = fromHex(c.SecondaryTrackColor),
                        ColorType = c.TrackColorType,
                        PulseType = c.TrackColorPulse,
                        PulseLength = c.TrackPulseLength,
                        AnimationInterval = c.TrackColorAnimDuration,
                        GlowIntensity = c.TrackGlowIntensity,
                    }
                });
            }

            // The last range always runs to the final tile.
            pathColour.Last().EndTile = tiles.Count - 1;

            helper.PathColour = pathColour;

            foreach (var a in recolors)
            {
                // StartTile and EndTile hold an offset and a relativity. Both ends are turned into
                // clamped absolute floors and swapped if needed, so StartTile is never greater
                // than EndTile. Example: event floor 5, start (-1, ThisTile), end (2, Start):
                // floors 4 and 2 become range 2–4.
                var startOffset = int.Parse(a.StartTile[0].ToString());
                var startRelativity = (TileRelativity)Enum.Parse(typeof(TileRelativity), a.StartTile[1].ToString());
                var endOffset = int.Parse(a.EndTile[0].ToString());
                var endRelativity = (TileRelativity)Enum.Parse(typeof(TileRelativity), a.EndTile[1].ToString());

                var newStartTile = getFloorNumber(tiles.Count, startRelativity, a.Floor, startOffset);
                var newEndTile = getFloorNumber(tiles.Count, endRelativity, a.Floor, endOffset);

                helper.RecolourTransforms.Add(new RecolourTransform
                {
                    StartTile = Math.Min(newStartTile, newEndTile),
                    EndTile = Math.Max(newStartTile, newEndTile),
                    TileColourInfo = new TileColourInfo
                    {
                        StartTime = a.StartTime,
                        TrackStyle = a.TrackStyle,
                        Color = fromHex(a.TrackColor),
                        SecondaryColor = fromHex(a.SecondaryTrackColor),
                        ColorType = a.TrackColorType,
                        PulseType = a.TrackColorPulse,
                        PulseLength = a.TrackPulseLength,
                        AnimationInterval = a.TrackColorAnimDuration,
                        GlowIntensity = a.TrackGlowIntensity,
                    }
                });
            }

            // Camera
            helper.InitialRelativity = file.Settings.RelativeTo;
            // When the setting is absent, files with Version below 11 are treated as using legacy
            // camera relativity. LegacyFlash below follows the same pattern with Version below 4.
            helper.LegacyCamRelativeTo = file.Settings.LegacyCamRelativeTo ?? file.Settings.Version < 11;
            helper.InitialZoom = file.Settings.GetZoom();

            foreach (var c in cameras)
            {
                // Only camera events that set a zoom and sit on an existing floor produce a zoom
                // transform. Duration is converted from beats to milliseconds with that tile's
                // beat length.
                var zoom = c.GetZoom();

                if (zoom != null)
                {
                    var t = getTileByFloor(tiles, c.Floor);

                    if (t != null)
                    {
                        helper.ZoomTransforms.Add(new ZoomTransform
                        {
                            Duration = t.BeatLength * c.Duration,
                            Easing = c.Ease.toLazerEasing(),
                            Zoom = zoom.Value,
                            StartTime = c.StartTime,
                        });
                    }
                }
            }

            // Rotation
            var initialRotation = file.Settings.Rotation;
            helper.InitialRotation = initialRotation;

            // The relativity list starts with the level's setting. A rotation event that names a
            // relativity pushes it onto the list. One that names none inherits the most recent
            // entry, and events without a rotation never change the list.
            var tempRotations = new List<RotationTransform>();
            var tempRelativities = new List<Relativity> { file.Settings.RelativeTo };

            foreach (var c in cameras)
            {
                var activeTile = getTileByFloor(tiles, c.Floor);

                if (activeTile == null)
                {
                    continue;
                }

                var rotation = c.Rotation;

                if (rotation != null)
                {
                    var relativity = c.GetRelativity();
                    if (relativity != null)
                    {
                        tempRelativities.Add(relativity.Value);
                    }

                    tempRotations.Add(new RotationTransform
                    {
                        Duration = (int)(activeTile.BeatLength * c.Duration),
                        Easing = c.Ease.toLazerEasing(),
                        ActionRotation = c.Rotation.Value,
                        RelativeTo = tempRelativities.Last(),
                        StartTime = c.StartTime
                    });
                }
            }

            // Rotations accumulate in sorted order. LastPosition adds to the running total, and
            // any other relativity sets it absolutely. Example: start 0, then LastPosition 30,
            // LastPosition 15 and an absolute 90 give end rotations 30, 45 and 90.
            var currentRotation = initialRotation;

            foreach (var transform in tempRotations)
            {
                // A zero rotation relative to the last position would not change anything, so no
                // transform is emitted for it.
                if (transform.RelativeTo == Relativity.LastPosition && transform.ActionRotation == 0)
                {
                    continue;
                }

                currentRotation = transform.ActionRotation + (transform.RelativeTo == Relativity.LastPosition ? currentRotation : 0);

                var endTransform = transform;
                endTransform.EndRotation = currentRotation;

                helper.RotationTransforms.Add(endTransform);
            }

            // Position
            helper.InitialPosition = file.Settings.Position ?? new float[2];

            // A camera event yields a position transform when it names a relativity or sets at
            // least one coordinate. A missing coordinate stays null rather than becoming 0.
            foreach (var c in cameras)
            {
                var activeTile = getTileByFloor(tiles, c.Floor);

                if (activeTile == null)
                {
                    continue;
                }

                var position = getNullableArrayFromObject(c.Position);
                var rel = c.GetRelativity();

                if ((rel != null) || (position != null && (position[0] != null || position[1] != null)))
                {
                    Relativity? relativity = null;

                    if (rel != null)
                    {
                        relativity = rel.Value;

                        // LastPositionNoRotation is stored as plain LastPosition for position
                        // purposes.
                        if (relativity == Relativity.LastPositionNoRotation)
                        {
                            relativity = Relativity.LastPosition;
                        }
                    }

                    helper.PositionTransforms.Add(new PositionTransform
                    {
                        Duration = (int)(activeTile.BeatLength * c.Duration),
                        Easing = c.Ease.toLazerEasing(),
                        X = position?[0],
                        Y = position?[1],
                        Floor = c.Floor,
                        RelativeTo = relativity,
                        AngleOffset = c.AngleOffset,
                        StartTime = c.StartTime,
                    });
                }
            }

            // Track Offsets
            var trackOffsets = new List<TrackOffset>();

            // A track offset is kept unless it is relative to its own tile and has a missing or
            // zero offset. Missing coordinates become 0, and RelativeFrom is a clamped absolute
            // floor.
            foreach (var positionTrack in positionTracks)
            {
                var positionOffset = getArrayFromObject(positionTrack.PositionOffset);
                var relativeTo = positionTrack.GetTrackPositionRelativity();

                if (relativeTo.RelativityTile != TileRelativity.ThisTile || (positionOffset != null && (positionOffset[0] != 0 || positionOffset[1] != 0)))
                {
                    trackOffsets.Add(new TrackOffset
                    {
                        Floor = positionTrack.Floor,
                        X = getArrayFromObject(positionTrack.PositionOffset)?[0] ?? 0,
                        Y = getArrayFromObject(positionTrack.PositionOffset)?[1] ?? 0,
                        EditorOnly = positionTrack.EditorOnly == Toggle.Enabled,
                        JustThisTile = positionTrack.JustThisTile == Toggle.Enabled,
                        RelativeFrom = getFloorNumber(tiles.Count, relativeTo.RelativityTile, positionTrack.Floor, relativeTo.Offset),
                    });
                }
            }

            helper.TrackOffsets = trackOffsets;

            // Move Tiles
            foreach (var m in moveTracks)
            {
                var tile = getTileByFloor(tiles, m.Floor);

                if (tile == null)
                {
                    continue;
                }

                // Beats are converted to milliseconds with the beat length of the event's own
                // tile, truncated to an int.
                var duration = (int)(m.Duration * tile.BeatLength);

                // The start and end floors are resolved and ordered the same way as for
                // RecolorTrack.
                var startOffset = int.Parse(m.StartTile[0].ToString());
                var startRelativity = (TileRelativity)Enum.Parse(typeof(TileRelativity), m.StartTile[1].ToString());
                var endOffset = int.Parse(m.EndTile[0].ToString());
                var endRelativity = (TileRelativity)Enum.Parse(typeof(TileRelativity), m.EndTile[1].ToString());

                var newStartTile = getFloorNumber(tiles.Count, startRelativity, m.Floor, startOffset);
                var newEndTile = getFloorNumber(tiles.Count, endRelativity, m.Floor, endOffset);

                var positionOffset = getNullableArrayFromObject(m.PositionOffset);
                MoveTileTransform moveTileTransform = new MoveTileTransform
                {
                    StartFloor = Math.Min(newStartTile, newEndTile),
                    EndFloor = Math.Max(newStartTile, newEndTile),
                    Duration = duration,
                    X = positionOffset?[0],
                    Y = positionOffset?[1],
                    Opacity = m.Opacity,
                    RotationOffset = m.GetRotationOffset(),
                    Easing = m.Ease.toLazerEasing(),
                    StartTime = m.StartTime
                };

                // Scale is copied only when the event sets one, so the transform's scale fields
                // keep their defaults otherwise.
                Vector2? s = m.GetScale();

                if (s != null)
                {
                    moveTileTransform.ScaleX = s.Value.X;
                    moveTileTransform.ScaleY = s.Value.Y;
                }

                helper.TileTransforms.Add(moveTileTransform);
            }

            // settingsBeatLength always uses the base BPM and sets only the disappear duration.
            // animationBeatLength follows the tile where the current animation event sits.
            var settingsBeatLength = 60000 / file.Settings.BPM;
            double animationBeatLength = 60000 / file.Settings.BPM;
            // The level settings act as the first animation action. Each AnimateTrack or
            // ChangeTrack replaces it from its floor onward, and only the first such event on a
            // floor counts.
            AdofaiAction animationAction = new AdofaiAction
            {
                TrackAnimation = file.Settings.TrackAnimation,
                TrackDisappearAnimation = file.Settings.TrackDisappearAnimation,
                BeatsAhead = file.Settings.BeatsAhead,
                BeatsBehind = file.Settings.BeatsBehind,
            };

            for (int i = 0; i < tiles.Count; i++)
            {
                var t = tiles[i];
                var anim = animations.FirstOrDefault(a => a.Floor == i);

                if (anim != null)
                {
                    animationAction = anim;
                    animationBeatLength = t.BeatLength;
                }

                TrackAnimation trackAnimation = new TrackAnimation
                {
                    AppearAnimation = animationAction.TrackAnimation,
                    DisappearAnimation = animationAction.TrackDisappearAnimation,
                };

                if (trackAnimation.AppearAnimation != TrackAppearAnimation.None)
                {
                    // Drop and Rise use twice the BeatsAhead value, and their animation lasts that
                    // whole lead time. Other styles last half a beat. Example: BeatsAhead 3 with a
                    // 500 ms beat: Drop starts 3000 ms before the tile and lasts 3000 ms, while
                    // other styles start 1500 ms before and last 250 ms.
                    var isSpecial = trackAnimation.AppearAnimation == TrackAppearAnimation.Drop || trackAnimation.AppearAnimation == TrackAppearAnimation.Rise;
                    var beatsAhead = animationAction.BeatsAhead * (isSpecial ? 2 : 1);

                    trackAnimation.AppearStartTime = (int)(t.StartTime + file.Settings.Offset - (beatsAhead * animationBeatLength));
                    trackAnimation.AppearDuration = (int)(isSpecial ? animationBeatLength * beatsAhead : animationBeatLength / 2);
                }

                if (trackAnimation.DisappearAnimation != TrackDisappearAnimation.None)
                {
                    // Disappearing starts BeatsBehind beats after the next tile's start. The last
                    // tile uses its own start plus 5000 ms instead, and the offset is added in
                    // both cases.
                    trackAnimation.DisappearStartTime = (int)(file.Settings.Offset + (animationAction.BeatsBehind * animationBeatLength) + (i < tiles.Count - 1 ? tiles[i + 1].StartTime : t.StartTime + 5000));
                    trackAnimation.DisappearDuration = (int)(settingsBeatLength / 2);
                }

                t.TileInfo.Animation = trackAnimation;
            }

            // Planets
            var planetRots = new List<PlanetRotation>();

            // A default rotation entry from the settings is added only when no SetPlanetRotation
            // event sits on floor 0, so an event there replaces it.
            if (rotations.FirstOrDefault(c => c.Floor == 0) == null)
            {
                planetRots.Add(new PlanetRotation
                {
                    Floor = 0,
                    Easing = file.Settings.PlanetEase.toLazerEasing(),
                    Parts = file.Settings.PlanetEaseParts,
                });
            }

            foreach (var r in rotations)
            {
                planetRots.Add(new PlanetRotation
                {
                    Floor = r.Floor,
                    Easing = r.Ease.toLazerEasing(),
                    Parts = r.EaseParts,
                });
            }

            helper.PlanetRotations = planetRots;

            // Screen Shakes
            var screenShakes = new List<ScreenShake>();

            // If the floor is out of range, the shake falls back to the base BPM beat. Intensity
            // is truncated to an int.
            foreach (var s in shakes)
            {
                screenShakes.Add(new ScreenShake
                {
                    StartTime = s.StartTime,
                    Duration = (int)(s.Duration * (getTileByFloor(tiles, s.Floor)?.BeatLength ?? (60000 / file.Settings.BPM))),
                    Intensity = (int)s.Intensity,
                    Strength = s.Strength,
                    FadeOut = s.FadeOut == Toggle.Enabled,
                });
            }

            helper.Shakes = screenShakes;

            // Backgrounds
            var imageSizeCache = new Dictionary<string, int[]>();

            // The settings background is used only when no CustomBackground sits on floor 0.
            // tiles[0].StartTime is always 0, so it starts 10 seconds before the adjusted offset.
            // imageSizeCache is shared with the sprites below, so each image file is read only
            // once.
            if (backgrounds.FirstOrDefault(c => c.Floor == 0) == null)
            {
                helper.StoryboardBackgrounds.Add(new StoryboardBackground
                {
                    Name = file.Settings.BgImage,
                    StartTime = (int)(tiles[0].StartTime + file.Settings.Offset - 10000),
                    LockRotation = file.Settings.LockRot == Toggle.Enabled,
                    LoopBG = file.Settings.LoopBG == Toggle.Enabled,
                    Mode = file.Settings.BgDisplayMode,
                    Parallax = file.Settings.Parallax,
                    UnscaledSize = file.Settings.UnscaledSize,
                    ImageColor = fromHex(file.Settings.BgImageColor),
                    Color = fromHex(file.Settings.BackgroundColor),
                    OriginalSize = getImageResolution(imageSizeCache, directoryPath, file.Settings.BgImage),
                });
            }

            // Parallax arrives as a JSON array and is read element by element as floats. A null
            // value stays null.
            foreach (var a in backgrounds)
            {
                helper.StoryboardBackgrounds.Add(new StoryboardBackground
                {
                    Name = a.BgImage,
                    StartTime = a.StartTime,
                    LockRotation = a.GetLockRot(),
                    LoopBG = a.LoopBG == Toggle.Enabled,
                    Mode = a.BgDisplayMode,
                    Parallax = ((JArray)a.Parallax)?.Select(jt => jt.Value<float>()).ToArray(),
                    UnscaledSize = a.UnscaledSize,
                    ImageColor = fromHex(a.ImageColor),
                    Color = fromHex(a.Color),
                    OriginalSize = getImageResolution(imageSizeCache, directoryPath, a.BgImage),
                });
            }

            // Decorations
            var sprites = new List<StoryboardSprite>();

            foreach (var a in decorations)
            {
                // Hidden decorations are skipped entirely, together with any movements that target
                // them.
                if (!a.Visible)
                {
                    continue;
                }

                // DecText takes priority over DecorationImage. An image decoration with neither is
                // skipped, while text keeps an empty name.
                var imageName = a.DecText;
                if (string.IsNullOrEmpty(imageName))
                {
                    imageName = a.DecorationImage;
                }

                if (string.IsNullOrEmpty(imageName) && a.EventType == AdofaiEventType.AddDecoration)
                {
                    continue;
                }

                var isText = a.EventType == AdofaiEventType.AddText;

                if (isText)
                {
                    imageName = cleanString(imageName);
                }

                // Opacity is a percentage: 50 gives an alpha of 0.5, and null gives 1. Depth
                // defaults to 0, and both masking depths default to -1. Text sprites have no
                // image, so their size is 0 by 0.
                var storyboardSprite = new StoryboardSprite
                {
                    Depth = a.Depth ?? 0,
                    Name = imageName,
                    Alpha = a.Opacity / 100f ?? 1f,
                    Tag = a.Tag,
                    Position = getArrayFromObject(a.Position),
                    Floor = a.Floor,
                    Color = fromHex(a.Color),
                    Rotation = a.Rotation ?? 0,
                    PivotOffset = getArrayFromObject(a.PivotOffset) ?? new[] { 0f, 0f },
                    RelativeTo = a.GetRelativity() ?? default,
                    Parallax = getParallax(a.Parallax),
                    ParallaxOffset = getArrayFromObject(a.ParallaxOffset),
                    IsText = isText,
                    LockPos = a.GetLockPos(),
                    LockRot = a.GetLockRot(),
                    LockScale = a.GetLockScale(),
                    BlendMode = a.BlendMode,
                    OriginalSize = isText ? new[] { 0, 0 } : getImageResolution(imageSizeCache, directoryPath, imageName),
                    MaskingType = a.MaskingType ?? AdofaiMaskingType.None,
                    UseMaskingDepth = a.UseMaskingDepth == Toggle.Enabled,
                    MaskingBackDepth = a.MaskingBackDepth ?? -1,
                    MaskingFrontDepth = a.MaskingFrontDepth ?? -1,
                };

                // A missing scale defaults to 100 on both axes. Tiling values are truncated to
                // int.
                Vector2 scale = a.GetScale() ?? new Vector2(100, 100);
                storyboardSprite.ScaleX = scale.X;
                storyboardSprite.ScaleY = scale.Y;

                Vector2 tiling = a.GetDecorationTiling();
                storyboardSprite.TilingX = (int)tiling.X;
                storyboardSprite.TilingY = (int)tiling.Y;

                // An untagged decoration takes only untagged MoveDecorations. A tagged one takes
                // every movement that shares at least one of its tags. Each match is cloned before
                // use.
                foreach (var movement in decorationMovements.Where(e => string.IsNullOrEmpty(a.Tag) ? string.IsNullOrEmpty(e.Tag) : e.HasCommonTag(a.Tags)).Select(i2 => i2.Clone()).ToList())
                {
                    var movementTile = getTileByFloor(tiles, movement.Floor);

                    if (movementTile == null)
                    {
                        continue;
                    }

                    // Duration is rounded rather than truncated, unlike most other durations in
                    // this method.
                    var duration = (int)Math.Round(movement.Duration * movementTile.BeatLength);

                    var transform = new DecorationTransform
                    {
                        Duration = duration,
                        PositionOffset = getNullableArrayFromObject(movement.PositionOffset),
                        PivotOffset = getNullableArrayFromObject(movement.PivotOffset),
                        ParallaxOffset = getNullableArrayFromObject(movement.ParallaxOffset),
                        RotationOffset = movement.GetRotationOffset(),
                        StartTime = movement.StartTime,
                        Easing = movement.Ease.toLazerEasing(),
                        Parallax = getArrayFromObject(movement.Parallax),
                        MaskingType = movement.MaskingType,
                        UseMaskingDepth = movement.UseMaskingDepth.HasValue ? movement.UseMaskingDepth.Value == Toggle.Enabled : null,
                        MaskingBackDepth = movement.MaskingBackDepth,
                        MaskingFrontDepth = movement.MaskingFrontDepth,
                    };

                    Vector2? movementScale = movement.GetScale();
                    if (movementScale != null)
                    {
                        transform.ScaleX = movementScale.Value.X;
                        transform.ScaleY = movementScale.Value.Y;
                    }

                    if (movement.Opacity != null)
                    {
                        transform.Alpha = movement.Opacity / 100;
                    }

                    if (movement.Depth != null)
                    {
                        transform.Depth = movement.Depth.Value;
                    }

                    if (!string.IsNullOrEmpty(movement.Color))
                    {
                        transform.Color = fromHex(movement.Color);
                    }

                    // An image change is recorded whenever DecorationImage is present, even if it
                    // is empty. An empty image gets a size of 0 by 0.
                    if (movement.DecorationImage != null)
                    {
                        transform.Image = movement.DecorationImage;
                        transform.ImageSize = string.IsNullOrEmpty(movement.DecorationImage) ? new[] { 0, 0 } : getImageResolution(imageSizeCache, directoryPath, movement.DecorationImage);
                    }

                    storyboardSprite.Transforms.Add(transform);
                }

                sprites.Add(storyboardSprite);
            }

            // A SetText event applies to every text sprite whose tag it contains. Each sprite gets
            // its own transform carrying the cleaned text.
            foreach (var m in texts)
            {
                foreach (var sprite in sprites.Where(s => s.IsText && m.ContainsTag(s.Tag)))
                {
                    sprite.TextTransforms.Add(new ChangeTextTransform
                    {
                        NewText = cleanString(m.DecText),
                        StartTime = m.StartTime,
                    });
                }
            }

            helper.StoryboardSprites = sprites;

            helper.LegacyFlash = file.Settings.LegacyFlash ?? file.Settings.Version < 4;

            foreach (var f in flashes)
            {
                var tile = getTileByFloor(tiles, f.Floor);

                if (tile == null)
                {
                    continue;
                }

                // Opacities are percentages and go into the alpha channel: 40 gives 0.4. Other
                // channels come from the hex colours.
                var colorStart = fromHex(f.StartColor);
                colorStart.A = f.StartOpacity / 100f;

                var colorEnd = fromHex(f.EndColor);
                colorEnd.A = f.EndOpacity / 100f;

                helper.Flashes.Add(new Flash
                {
                    StartTime = f.StartTime,
                    Duration = (int)(tile.BeatLength * f.Duration),
                    Foreground = f.Plane == FlashPlane.Foreground,
                    StartColor = colorStart,
                    EndColor = colorEnd,
                    Easing = f.Ease.toLazerEasing(),
                });
            }

            // Effects

            var effectsDataSet = new EffectsDataSet();
            // These fields carry scroll state from one ScreenScroll event to the next in sorted
            // order: whether the previous scroll was still, its speeds, its starting offsets and
            // its time.
            var lastScrollStill = true;

            var lastSpeedX = 0f;
            var lastSpeedY = 0f;

            var lastStartX = 0f;
            var lastStartY = 0f;

            int lastScrollTime = 0;

            foreach (var f in filters)
            {
                var tile = getTileByFloor(tiles, f.Floor);

                if (tile == null)
                {
                    continue;
                }

                switch (f.EventType)
                {
                    case AdofaiEventType.HallOfMirrors:
                        effectsDataSet.AddHOM(f.StartTime, f.Enabled == Toggle.Enabled);
                        break;

                    case AdofaiEventType.Bloom:
                        effectsDataSet.AddBloom(f.StartTime, f.Enabled == Toggle.Enabled, (int)(f.Duration * tile.BeatLength), f.Ease.toLazerEasing(), (int)f.Intensity, f.Threshold, fromHex(f.Color));
                        break;

                    case AdofaiEventType.ScreenTile:
                        effectsDataSet.AddTiling(f.StartTime, f.GetDecorationTiling());
                        break;

                    case AdofaiEventType.SetFilter:
                        effectsDataSet.AddFilter(f.StartTime, f.Enabled == Toggle.Enabled, (int)(f.Duration * tile.BeatLength), f.Ease.toLazerEasing(), (int)f.Intensity, f.Filter, f.DisableOthers == Toggle.Enabled);
                        break;

                    case AdofaiEventType.ScreenScroll:
                    {
                        float x = f.Scroll[0];
                        float y = f.Scroll[1];

                        bool hasSpeed = x != 0 || y != 0f;

                        Vector2 localOffset = Vector2.Zero;

                        // Only when the previous scroll was moving is the offset it reached by now
                        // computed. It uses the elapsed seconds times the speed divided by 100,
                        // starting from the previous offset. After a still scroll the new one
                        // starts at zero.
                        if (!lastScrollStill)
                        {
                            float elapsedSeconds = (f.StartTime - lastScrollTime) / 1000f;
                            float localX = MathExtensions.Fract((-lastStartX) + (elapsedSeconds * lastSpeedX) / 100);
                            float localY = MathExtensions.Fract((-lastStartY) + (elapsedSeconds * lastSpeedY) / 100);

                            localOffset = new Vector2(1f - localX, 1f - localY);
                        }

                        effectsDataSet.AddScroll(f.StartTime, x, y, localOffset.X, localOffset.Y);
                        // The current event becomes the previous one for the next ScreenScroll,
                        // whether or not it moves.
                        lastScrollStill = !hasSpeed;
                        lastScrollTime = f.StartTime;
                        lastSpeedX = x;
                        lastSpeedY = y;
                        lastStartX = localOffset.X;
                        lastStartY = localOffset.Y;
                        break;
                    }
                }
            }

            helper.Effects = effectsDataSet;

            // TileInfos is built only after every step has written into each tile's TileInfo,
            // including holds, pauses, angle offsets and animations.
            helper.TileInfos = tiles.Select(t => t.TileInfo).ToList();
            return new LegacyDataCollection
            {
                Tiles = tiles,
                TimingPoints = timingPoints,
                BreakPoints = breakPoints,
                Helper = helper,
            };
        }

        /// <summary>
        /// Result categories for audio and video lookups. None becomes an empty message, and the
        /// others become "name: reason".
        /// </summary>
        enum AdofaiFileError
        {
            None,
            NotSpecified,
            MissingFileNoAlternative,
            MissingFileHasAlternative,
        }

        /// <summary>
        /// Returns the audio file name to write into the beatmap, or empty, together with a message
        /// that is empty on success. The named file is used only if it resolves inside both folders
        /// and exists. An existing copy in the output is never overwritten.
        /// </summary>
        public static (string, string) CreateSongFile(AdofaiFile file, string originalPath, string outputDir)
        {
            string songName = file.Settings.SongFileName;

            if (string.IsNullOrEmpty(songName))
            {
                return (string.Empty, getAudioErrorString(AdofaiFileError.NotSpecified, file.Name));
            }

            var audioPath = originalPath + "/" + songName;

            if (isWithinFolder(originalPath, songName) && isWithinFolder(outputDir, songName) && File.Exists(audioPath))
            {
                if (!File.Exists(outputDir + "/" + songName))
                    File.Copy(audioPath, outputDir + "/" + songName);

                return (songName, getAudioErrorString(AdofaiFileError.None, file.Name));
            }
            else
            {
                // Falls back to the first file in the folder whose path contains ".mp3" or ".ogg".
                var files = Directory.GetFiles(originalPath);
                var fileLocation = files.FirstOrDefault(f => f.Contains(".mp3") || f.Contains(".ogg"));

                // When an alternative is found, its name replaces the configured one and the
                // message reports it.
                if (!string.IsNullOrEmpty(fileLocation))
                {
                    songName = Path.GetFileName(fileLocation);
                    if (!File.Exists(outputDir + "/" + songName))
                        File.Copy(originalPath + "/" + songName, outputDir + "/" + songName);

                    return (songName, getAudioErrorString(AdofaiFileError.MissingFileHasAlternative, file.Name));
                }

                return (string.Empty, getAudioErrorString(AdofaiFileError.MissingFileNoAlternative, file.Name));
            }
        }

        /// <summary>
        /// Picks the first named background with FitToScreen mode, then the first with Unscaled
        /// mode. Returns empty when there is neither, so backgrounds in other modes are never
        /// chosen.
        /// </summary>
        public static string GetMapBackground(LegacyDataCollection data)
        {
            string backgroundLocation = string.Empty;

            if (data.Helper.StoryboardBackgrounds.Any())
            {
                var bg = data.Helper.StoryboardBackgrounds.FirstOrDefault(b => !string.IsNullOrEmpty(b.Name) && b.Mode == DisplayMode.FitToScreen);

                if (bg == null)
                {
                    bg = data.Helper.StoryboardBackgrounds.FirstOrDefault(b => !string.IsNullOrEmpty(b.Name) && b.Mode == DisplayMode.Unscaled);
                }

                backgroundLocation = bg == null ? string.Empty : bg.Name;
            }

            return backgroundLocation;
        }

        /// <summary>
        /// Writes hash + ".osu" into outputDir. file.Settings.Offset must already have been
        /// adjusted by Convert, because times and the preview point use it. Title and artist come
        /// from metadataParent, while creator and difficulty name come from file.
        /// </summary>
        public static void CreateOsuFile(AdofaiFile file, LegacyDataCollection data, string folderName, string outputDir, string songName, bool hasVideo, string hash, AdofaiFile metadataParent)
        {
            var bgLocation = GetMapBackground(data);

            using (var streamWriter = File.CreateText(outputDir + "/" + hash + ".osu"))
            {
                streamWriter.WriteLine("osu file format v14");
                streamWriter.WriteLine();

                streamWriter.WriteLine("[General]");

                if (!string.IsNullOrEmpty(songName))
                {
                    streamWriter.WriteLine("AudioFilename: " + songName);
                }

                streamWriter.WriteLine("AudioLeadIn: 0");

                // A preview start of 0 means unset, and the adjusted offset is used instead.
                int previewTime = file.Settings.PreviewSongStart;
                streamWriter.WriteLine($"PreviewTime: {(previewTime == 0 ? file.Settings.Offset : previewTime)}");

                streamWriter.WriteLine("Countdown: 0");

                streamWriter.WriteLine($"Mode: {YosoRuleset.ID}");
                streamWriter.WriteLine("LetterboxInBreaks: 0");

                if (file.Settings.SeizureWarning == Toggle.Enabled)
                {
                    streamWriter.WriteLine("EpilepsyWarning: 1");
                }

                streamWriter.WriteLine();

                streamWriter.WriteLine("[Metadata]");

                // Title falls back to the folder name, and artist and creator fall back to fixed
                // placeholder text when cleaning leaves them empty.
                string title = cleanString(metadataParent.Settings.Song);

                if (string.IsNullOrEmpty(title))
                {
                    title = folderName;
                }

                string artist = cleanString(metadataParent.Settings.Artist);

                if (string.IsNullOrEmpty(artist))
                {
                    artist = "Unknown artist";
                }

                streamWriter.WriteLine("Title: " + title);
                streamWriter.WriteLine("TitleUnicode: " + title);

                streamWriter.WriteLine("Artist: " + artist);
                streamWriter.WriteLine("ArtistUnicode: " + artist);

                streamWriter.WriteLine("Source: A Dance of Fire and Ice");

                string creator = cleanString(file.Settings.Author);

                if (string.IsNullOrEmpty(creator))
                {
                    creator = "Unknown creator";
                }

                streamWriter.WriteLine("Creator: " + creator);
                streamWriter.WriteLine("Version: " + file.Name);
                // The tags carry the folder name, the hash and the converter version, followed by
                // " Video" when a video was copied.
                string tagLine = $"Tags: {folderName}, {hash}, {YosoRuleset.SUPPORTED_CONVERTER_VERSION}";

                if (hasVideo)
                {
                    tagLine += " Video";
                }

                streamWriter.WriteLine(tagLine);

                streamWriter.WriteLine();

                streamWriter.WriteLine("[Difficulty]");

                streamWriter.WriteLine("HPDrainRate: 6.5");
                streamWriter.WriteLine("CircleSize: 6");
                streamWriter.WriteLine("OverallDifficulty: 8");
                streamWriter.WriteLine("ApproachRate: 7");
                streamWriter.WriteLine("SliderMultiplier: 1.0");
                streamWriter.WriteLine("SliderTickRate: 1");

                streamWriter.WriteLine();

                streamWriter.WriteLine("[Events]");
                if (!string.IsNullOrEmpty(bgLocation))
                {
                    streamWriter.WriteLine("0,0," + bgLocation + ",0,0");
                }

                streamWriter.WriteLine();

                streamWriter.WriteLine("[TimingPoints]");
                // The first timing line always uses the base BPM, written with one decimal and
                // en-US formatting: 120 BPM gives "500.0". Tempo changes follow through
                // TimingPoint.ToString.
                var beatLength = (60000 / file.Settings.BPM).ToString("F1", new CultureInfo("en-US"));
                streamWriter.WriteLine($"{file.Settings.Offset},{beatLength},4,1,0,80,1,0");

                foreach (var t in data.TimingPoints)
                {
                    streamWriter.WriteLine(t.ToString());
                }

                streamWriter.WriteLine();

                streamWriter.WriteLine("[HitObjects]");

                foreach (var t in data.Tiles)
                {
                    int beatMapTime = (int)t.StartTime + file.Settings.Offset;
                    var isHold = t.TileInfo.HoldInfo.IsHold;
                    int holdNumber = isHold ? 1 : 0;
                    // The hold distance is (1 + 2 * Loops) * DistanceMultiplier / 10 in integer
                    // arithmetic. For example, Loops 1 and DistanceMultiplier 100 give 30.
                    int holdDistance = isHold ? ((1 + (t.TileInfo.HoldInfo.Loops * 2)) * t.TileInfo.HoldInfo.DistanceMultiplier / 10) : 0;

                    var twirl = t.Twirl ? 1 : 0;

                    switch (t)
                    {
                        case LegacyBasicTile _:
                            // The first field is built from digits: 1 for a basic tile, the twirl
                            // flag, the hold flag and the hold distance. A twirled hold with
                            // distance 30 gives "11130". The second field is 2 for a playable tile
                            // and 1 otherwise.
                            streamWriter.WriteLine($"1{twirl}{holdNumber}{holdDistance},{(t.Playable ? 2 : 1)},{beatMapTime},1,0");
                            break;

                        default:
                            // Midspin tiles use 2 as the leading digit, always write 0 for the
                            // distance and are always marked 2 in the second field.
                            streamWriter.WriteLine($"2{twirl}{holdNumber}0,2,{beatMapTime},1,0");
                            break;
                    }
                }

                streamWriter.Close();
            }
        }

        /// <summary>
        /// Adds video details to data.Helper itself when a video name is given, then writes the
        /// whole helper as JSON to file.Name + ".helper".
        /// </summary>
        public static void CreateHelperFile(LegacyDataCollection data, AdofaiFile file, string videoName, string outputDir)
        {
            var helper = data.Helper;

            if (!string.IsNullOrEmpty(videoName))
            {
                // TimeOffset subtracts the adjusted offset from the video offset, so it depends on
                // Convert having run.
                helper.StoryboardVideo = new YosoStoryboardVideo
                {
                    Name = videoName,
                    TimeOffset = (int)file.Settings.VidOffset - file.Settings.Offset,
                    Loop = file.Settings.LoopVideo == Toggle.Enabled,
                };
            }

            using (StreamWriter streamWriter = File.CreateText(outputDir + "/" + file.Name + ".helper"))
            {
                streamWriter.WriteLine(JsonConvert.SerializeObject(helper));
                streamWriter.Close();
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is copied until the result is enumerated. Names appear
        /// once thanks to the set. It yields each name it cannot copy, because the name resolves
        /// outside a folder or the source is missing. Files already in the output are left
        /// untouched and are not yielded.
        /// </summary>
        public static IEnumerable<string> CopyBackgrounds(List<string> backgrounds, string originalPath, string outputDir)
        {
            var bgs = new HashSet<string>(backgrounds);

            foreach (var b in bgs)
            {
                if (string.IsNullOrEmpty(b))
                {
                    continue;
                }

                var bgPath = originalPath + "/" + b;

                if (!isWithinFolder(originalPath, b) || !isWithinFolder(outputDir, b) || !File.Exists(bgPath))
                {
                    yield return b;
                }
                else if (!File.Exists(outputDir + "/" + b))
                {
                    File.Copy(bgPath, outputDir + "/" + b);
                }
            }
        }

        /// <summary>
        /// Collects the images of non-text sprites and the images swapped in by their transforms,
        /// then copies them the same way as CopyBackgrounds. It is lazy and yields the names it
        /// cannot copy.
        /// </summary>
        public static IEnumerable<string> CopySprites(List<StoryboardSprite> data, string originalPath, string outputDir)
        {
            var sprites = new List<string>();

            foreach (var d in data)
            {
                if (!d.IsText)
                {
                    sprites.Add(d.Name);

                    foreach (var transform in d.Transforms)
                    {
                        if (!string.IsNullOrEmpty(transform.Image))
                        {
                            sprites.Add(transform.Image);
                        }
                    }
                }
            }

            var uniqueSprites = new HashSet<string>(sprites);

            foreach (var sprite in uniqueSprites)
            {
                if (string.IsNullOrEmpty(sprite))
                {
                    continue;
                }

                var spritePath = originalPath + "/" + sprite;

                if (!isWithinFolder(originalPath, sprite) || !isWithinFolder(outputDir, sprite) || !File.Exists(spritePath))
                {
                    yield return sprite;
                }
                else if (!File.Exists(outputDir + "/" + sprite))
                {
                    File.Copy(spritePath, outputDir + "/" + sprite);
                }
            }
        }

        /// <summary>
        /// Like CreateSongFile, but an unset video is not an error: it gives an empty name and an
        /// empty message. The fallback is the first file whose path contains ".mp4".
        /// </summary>
        public static (string, string) CopyVideo(AdofaiFile file, string originalPath, string outputDir)
        {
            string videoName = file.Settings.BgVideo;

            if (string.IsNullOrEmpty(videoName))
            {
                return (string.Empty, getVideoErrorString(AdofaiFileError.None, file.Name));
            }

            var videoPath = originalPath + "/" + videoName;

            if (isWithinFolder(originalPath, videoName) && isWithinFolder(outputDir, videoName) && File.Exists(videoPath))
            {
                if (!File.Exists(outputDir + "/" + videoName))
                    File.Copy(videoPath, outputDir + "/" + videoName);

                return (videoName, getVideoErrorString(AdofaiFileError.None, file.Name));
            }

            var files = Directory.GetFiles(originalPath);
            var fileLocation = files.FirstOrDefault(f => f.Contains(".mp4"));

            if (fileLocation != null)
            {
                videoName = Path.GetFileName(fileLocation);
            }

            // If no .mp4 was found, videoName is still the configured name, which fails the same
            // checks again and ends in the no-alternative result.
            if (!string.IsNullOrEmpty(videoName))
            {
                videoPath = originalPath + "/" + videoName;

                if (isWithinFolder(originalPath, videoName) && isWithinFolder(outputDir, videoName) && File.Exists(videoPath))
                {
                    if (!File.Exists(outputDir + "/" + videoName))
                        File.Copy(videoPath, outputDir + "/" + videoName);

                    return (videoName, getVideoErrorString(AdofaiFileError.MissingFileHasAlternative, file.Name));
                }
            }

            return (string.Empty, getVideoErrorString(AdofaiFileError.MissingFileNoAlternative, file.Name));
        }

        /// <summary>
        /// Must run after every file has been written. ZipFile.CreateFromDirectory throws if the
        /// .osz already exists, and in that case the output folder is not deleted.
        /// </summary>
        public static void CreateArchive(string folderName, string outputPath, string outputDir)
        {
            ZipFile.CreateFromDirectory(outputDir, outputPath + "/" + folderName + ".osz");
            Directory.Delete(outputDir, true);
        }

        /// <summary>
        /// Works in two modes. With data null or empty it reads path line by line, leaving out the
        /// 1-based lines in linesToSkip. Otherwise it deserializes the given text. On some errors
        /// it calls itself again with more lines to skip or with patched text.
        /// </summary>
        private static AdofaiFile parse(string path, List<int> linesToSkip = null, string data = null)
        {
            int skippedLines = 0;
            bool readFromFile = string.IsNullOrEmpty(data);

            if (readFromFile)
            {
                string readLine;
                int line = 0;

                using (var streamReader = File.OpenText(path))
                {
                    while ((readLine = streamReader.ReadLine()) != null)
                    {
                        line++;

                        // skippedLines counts the lines left out in this pass. It is used below to
                        // map a parser line number back to a line of the file.
                        if (linesToSkip != null && linesToSkip.Contains(line))
                        {
                            skippedLines++;
                        }
                        else
                        {
                            data += readLine + "\n";
                        }
                    }

                    streamReader.Close();
                }

                if (string.IsNullOrEmpty(data))
                {
                    throw new Exception(".adofai file is empty.");
                }

                // Collapses empty list entries such as ",," and ", ," into one comma before
                // deserializing, since JSON does not allow them.
                data = data.Replace(",,", ",");
                data = data.Replace(", ,", ",");
            }

            AdofaiFile result;

            try
            {
                result = JsonConvert.DeserializeObject<AdofaiFile>(data);
            }
            catch (Exception e)
            {
                // Error handling matches on the parser's message text, so it depends on the
                // wording Json.NET produces.
                if (e.Message.Contains("MultiPlanet"))
                {
                    throw new Exception("MultiPlanet action isn't supported.");
                }

                if (e.Message.Contains("After parsing a value an unexpected character was encountered"))
                {
                    if (e.Message.Contains("{"))
                    {
                        // Skip the offending line to deal with malformed JSON (e.g. Missing ',' after `pathData: xyz,`)

                        int lineIndex = e.Message.LastIndexOf(", line");
                        int columnIndex = e.Message.LastIndexOf(',');

                        var length = columnIndex - lineIndex - 6;
                        var lineNumber = int.Parse(e.Message.Substring(lineIndex + 6, length)) - 1 + skippedLines;

                        if (linesToSkip == null)
                        {
                            linesToSkip = new List<int> { lineNumber };
                        }
                        else
                        {
                            linesToSkip.Add(lineNumber);
                        }

                        // Re-reads the file from disk with the extended skip list. This repeats
                        // until parsing succeeds or a different error is raised.
                        result = parse(path, linesToSkip);
                    }
                    else if (e.Message.Contains("\"."))
                    {
                        // Inserts a comma before the "decorations" key and reparses that text.
                        // Because the recursive call is no longer reading from the file, a second
                        // failure of this kind throws.
                        if (readFromFile)
                        {
                            data = data.Replace("\"decorations\":", ",\"decorations\":");
                            result = parse(path, data: data);
                        }
                        else
                        {
                            throw new Exception("Can't parse .adofai file.\n" + e.Message);
                        }
                    }
                    else
                    {
                        throw new Exception("Can't parse .adofai file.\n" + e.Message);
                    }
                }
                else
                {
                    throw new Exception("Can't parse .adofai file.\n" + e.Message);
                }
            }

            return result;
        }

        /// <summary>
        /// Each character is one path step and one floor. A '!' adds a midspin tile that carries
        /// the preceding character, but only when that character is not also '!'. Example: "RU!L"
        /// gives basic R, basic U, midspin U and basic L on floors 0–3, plus a closing tile on
        /// floor 4.
        /// </summary>
        private static List<LegacyTile> getTilesFromString(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new Exception("Path data is empty.");
            }

            List<LegacyTile> tiles = new List<LegacyTile>();
            int floor = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == '!')
                {
                    if (data[i - 1] != '!')
                    {
                        tiles.Add(new LegacyMidspinTile { Floor = floor, LegacyChar = data[i - 1] });
                    }
                }
                else
                {
                    tiles.Add(new LegacyBasicTile { Floor = floor, LegacyChar = data[i] });
                }

                floor++;
            }

            // The extra closing tile repeats the last basic character, or uses 'R' when the path
            // ends on a midspin.
            tiles.Add(new LegacyBasicTile { Floor = floor, LegacyChar = tiles.Last() is LegacyBasicTile ? tiles.Last().LegacyChar : 'R' });

            return tiles;
        }

        /// <summary>
        /// Each value is one floor. 999 marks a midspin, which takes its value from the previous
        /// entry, and other values are stored as 180 minus the angle. A closing tile is appended
        /// after the last entry.
        /// </summary>
        private static List<LegacyTile> getTilesFromArray(float[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new Exception("Path data is empty.");
            }

            List<LegacyTile> tiles = new List<LegacyTile>();
            int floor = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 999)
                {
                    tiles.Add(new LegacyMidspinTile { Floor = floor, LegacyValue = (180 - data[i - 1]).GetSafeAngle() });
                }
                else
                {
                    tiles.Add(new LegacyBasicTile { Floor = floor, LegacyValue = (180 - data[i]).GetSafeAngle() });
                }

                floor++;
            }

            // After a basic tile the closing tile repeats its value. After a midspin it uses the
            // value two tiles back plus 180, which is the entry just before the midspin.
            tiles.Add(new LegacyBasicTile { Floor = floor, LegacyValue = tiles.Last() is LegacyBasicTile ? tiles.Last().LegacyValue : (tiles[tiles.Count - 2].LegacyValue + 180).GetSafeAngle() });

            return tiles;
        }

        /// <summary>
        /// Midspins are always playable. A basic tile is playable when it is the first tile or
        /// follows another basic tile, so the tile right after a midspin is not. Example: Basic,
        /// Midspin, Basic, Basic gives true, true, false, true.
        /// </summary>
        private static List<LegacyTile> populatePlayability(this List<LegacyTile> tiles)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                LegacyTile tile = tiles[i];

                switch (tile)
                {
                    case LegacyMidspinTile _:
                        tile.Playable = true;

                        break;

                    case LegacyBasicTile t:
                        t.Playable = i == 0 || tiles[i - 1] is LegacyBasicTile;
                        break;
                }
            }

            return tiles;
        }

        private static List<LegacyTile> populateAngles(this List<LegacyTile> tiles, bool useString)
        {
            // In string mode a basic tile's incoming angle is the previous outgoing angle minus
            // 180, and its outgoing angle comes from its character. The first tile's incoming
            // angle is 0.
            if (useString)
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    LegacyTile tile = tiles[i];
                    float aIn, aOut;

                    if (tile is LegacyBasicTile)
                    {
                        aIn = i == 0 ? 0 : (tiles[i - 1].AngleOut - 180).GetSafeAngle();
                        var trueAngle = getAngleOut(tile.LegacyChar);

                        // The characters '5' to '9' are relative turns added to the incoming
                        // angle: ±108, ±900/7 (about 128.57) or +210. Every other character maps
                        // to an absolute direction through getAngleOut.
                        switch (tile.LegacyChar)
                        {
                            case '5': aOut = aIn + 108; break;
                            case '6': aOut = aIn - 108; break;
                            case '7': aOut = aIn + (900f / 7f); break;
                            case '8': aOut = aIn - (900f / 7f); break;
                            case '9': aOut = aIn + 210f; break;

                            default:
                                if (trueAngle == -1)
                                {
                                    throw new Exception($"Path data contains unsupported angles. (Angle character '{tile.LegacyChar}')");
                                }

                                aOut = trueAngle;
                                break;
                        }
                    }
                    else
                    {
                        // A midspin enters at the previous outgoing angle plus 180 and leaves in
                        // that same direction, so its own sweep is 0.
                        aIn = i == 0 ? 0 : (tiles[i - 1].AngleOut + 180).GetSafeAngle();
                        aOut = aIn;
                    }

                    tile.AngleIn = aIn.GetSafeAngle();
                    tile.AngleOut = aOut.GetSafeAngle();
                }
            }
            else
            {
                for (int i = 0; i < tiles.Count; i++)
                {
                    LegacyTile tile = tiles[i];
                    float aIn, aOut;

                    if (tile is LegacyBasicTile)
                    {
                        // In array mode the previous outgoing angle is offset by +180 rather than
                        // -180. This pairs with the 180 - value conversion in getTilesFromArray.
                        // Outgoing angles come straight from LegacyValue.
                        aIn = i == 0 ? 0 : (tiles[i - 1].AngleOut + 180).GetSafeAngle();
                        aOut = tile.LegacyValue;
                    }
                    else
                    {
                        // Midspins in array mode take both angles from their own stored value plus
                        // 180, not from the previous tile.
                        aIn = aOut = (tile.LegacyValue + 180).GetSafeAngle();
                    }

                    tile.AngleOut = aOut;
                    tile.AngleIn = aIn;
                }
            }

            return tiles;
        }

        private static List<LegacyTile> populateTwirls(this List<LegacyTile> tiles, AdofaiFile file)
        {
            int i = 0;
            while (i < tiles.Count)
            {
                bool twirl = false;

                // Counts Twirl events per floor and keeps the first pass separate from the
                // direction walk below. Each floor is compared through Actions once.
                int twirlCount = file.Actions.Where(a => a.EventType == AdofaiEventType.Twirl && a.Floor == tiles[i].Floor).Count();

                if (twirlCount == 1)
                {
                    twirl = true;
                }
                else if (twirlCount > 1)
                {
                    // An odd number of Twirl events on a floor flips direction and an even number
                    // cancels out. The twirlCount == 1 branch is the same rule.
                    twirl = twirlCount % 2 == 1;
                }

                tiles[i].Twirl = twirl;
                i++;
            }

            // Rotation starts clockwise. A twirl flips direction before its own tile's offset is
            // computed, so the tile carrying the twirl already turns the new way.
            bool isClockwise = true;

            foreach (var t in tiles)
            {
                if (t.Twirl)
                {
                    isClockwise = !isClockwise;
                }

                if (t is LegacyBasicTile basicTile)
                {
                    // Only basic tiles get an angle offset. It is stored both on the tile for
                    // timing and on TileInfo for the helper.
                    var aOffset = calculateOffset(isClockwise, new Vector2(basicTile.AngleIn, basicTile.AngleOut));

                    basicTile.AngleOffset = aOffset;
                    basicTile.TileInfo.AngleOffset = aOffset;
                }

                t.Clockwise = isClockwise;
            }

            return tiles;
        }

        /// <summary>
        /// Uses the first Hold event on each floor. Loops is the event's Duration truncated to int.
        /// Holds must be set before populateStartTime, which adds two beats per loop.
        /// </summary>
        private static List<LegacyTile> applyHolds(this List<LegacyTile> tiles, AdofaiFile file, AdofaiHelperJson helper)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                LegacyTile tile = tiles[i];
                var hold = file.Actions.FirstOrDefault(a => a.EventType == AdofaiEventType.Hold && a.Floor == tile.Floor);

                if (hold != null)
                {
                    helper.Experimental = true;
                    tile.TileInfo.HoldInfo = new HoldInfo
                    {
                        IsHold = true,
                        DistanceMultiplier = hold.DistanceMultiplier,
                        LandingAnimation = hold.LandingAnimation == Toggle.Enabled,
                        Loops = (int)hold.Duration,
                    };
                }
            }

            return tiles;
        }

        private static List<LegacyTile> applyPause(this List<LegacyTile> tiles, AdofaiFile file, AdofaiHelperJson helper, List<BreakPoint> breakPoints)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                LegacyTile tile = tiles[i];

                if (tile is LegacyBasicTile basicTile)
                {
                    // Only basic tiles can pause, and only the first Pause event on a floor
                    // counts.
                    var pause = file.Actions.FirstOrDefault(a => a.EventType == AdofaiEventType.Pause && a.Floor == tile.Floor);

                    if (pause != null)
                    {
                        helper.Experimental = true;

                        var pauseDuration = pause.Duration;

                        // On a tile that turns a full 360 degrees, a pause longer than one beat is
                        // shortened by one beat, except for a duration of exactly 6, which the
                        // next check restores. Example: 3 becomes 2, while 6 and 1 stay as they
                        // are.
                        if (pauseDuration > 1 && Precision.AlmostEquals(basicTile.AngleOffset, 360f))
                        {
                            pauseDuration--;
                        }

                        if (Precision.AlmostEquals(pause.Duration, 6, 0.0000001) && Precision.AlmostEquals(basicTile.AngleOffset, 360f))
                        {
                            pauseDuration++;
                        }

                        tile.TileInfo.Pause = pauseDuration;

                        // The break covers the pause's original Duration, not the adjusted one,
                        // trimmed by 50 ms at each end. Example: start 1000, Duration 2, 500 ms
                        // beat: 1050 to 1950. A break is added only when it has positive length.
                        var pauseStart = tile.StartTime + 50;
                        var pauseEnd = tile.StartTime + (pause.Duration * tile.BeatLength) - 50;

                        if (pauseEnd > pauseStart)
                        {
                            breakPoints.Add(new BreakPoint
                            {
                                StartTime = (int)pauseStart,
                                EndTime = (int)pauseEnd,
                            });
                        }
                    }
                }
            }

            return tiles;
        }

        /// <summary>
        /// Accumulates start times in milliseconds. Each tile starts where the previous tile's
        /// travel, hold and pause have ended. Tile 0's own travel is never counted, because the
        /// loop starts at tile 1.
        /// </summary>
        private static List<LegacyTile> populateStartTime(this List<LegacyTile> tiles)
        {
            // Tile 1 starts at 3 ms, and tile 0 is set to 0 at the end. Example: tile 1 sweeps 180
            // degrees with a 500 ms beat, so tile 2 starts at 503.
            double time = 3;
            for (int i = 1; i < tiles.Count; i++)
            {
                LegacyTile tile = tiles[i];
                tile.StartTime = time;

                if (tile is LegacyBasicTile basicTile)
                {
                    // Travel time is AngleOffset / 180 beats. Midspins add no travel time.
                    time += basicTile.AngleOffset / 180 * tile.BeatLength;
                }

                // Account for holds
                double holdTime = 0;

                if (tile.TileInfo.HoldInfo.IsHold)
                {
                    // A hold lasts two beats per loop and a pause lasts Pause beats. When a tile
                    // has both, only the longer one is added.
                    holdTime = tile.BeatLength * 2 * tile.TileInfo.HoldInfo.Loops;
                }

                double pauseTime = 0;

                if (tile.TileInfo.HasPause)
                {
                    pauseTime = tile.BeatLength * tile.TileInfo.Pause;
                }

                time += Math.Max(holdTime, pauseTime);
            }

            tiles[0].StartTime = 0;
            return tiles;
        }

        /// <summary>
        /// Absolute directions in 15 degree steps from 15 to 360. Any other character, including
        /// the relative '5' to '9', returns -1, which populateAngles turns into an exception.
        /// </summary>
        private static int getAngleOut(char c)
        {
            switch (c)
            {
                case 'W': return 15;
                case 'H': return 30;
                case 'Q': return 45;
                case 'G': return 60;
                case 'q': return 75;
                case 'U': return 90;
                case 'o': return 105;
                case 'T': return 120;
                case 'E': return 135;
                case 'J': return 150;
                case 'p': return 165;
                case 'R': return 180;
                case 'A': return 195;
                case 'M': return 210;
                case 'C': return 225;
                case 'B': return 240;
                case 'Y': return 255;
                case 'D': return 270;
                case 'V': return 285;
                case 'F': return 300;
                case 'Z': return 315;
                case 'N': return 330;
                case 'x': return 345;
                case 'L': return 360;
                default: return -1;
            }
        }

        /// <summary>
        /// Degrees swept from the incoming angle (X) to the outgoing angle (Y) in the given
        /// direction, always in (0, 360]. Example: in 90 and out 180 give 90 clockwise and 270
        /// counter-clockwise.
        /// </summary>
        private static float calculateOffset(bool clockwise, Vector2 angles)
        {
            float offset;

            if (clockwise)
            {
                if (angles.Y > angles.X)
                {
                    offset = angles.Y - angles.X;
                }
                else
                {
                    offset = 360 - (angles.X - angles.Y);
                }
            }
            else
            {
                if (angles.Y < angles.X)
                {
                    offset = angles.X - angles.Y;
                }
                else
                {
                    offset = 360 - (angles.Y - angles.X);
                }
            }

            // Equal angles mean a full turn, so zero becomes 360. This is the value applyPause
            // compares against.
            if (offset == 0)
            {
                offset = 360;
            }

            return offset;
        }

        /// <summary>
        /// Accepts RRGGBB or RRGGBBAA without a prefix, so "ff8000" gives (1, 0.502, 0, 1). Null,
        /// empty or any other length, including a leading '#', gives opaque white.
        /// </summary>
        private static Color4 fromHex(string hex)
        {
            if (string.IsNullOrEmpty(hex))
            {
                return Color4.White;
            }

            var span = hex.AsSpan();
            byte r = 255, g = 255, b = 255, a = 255;

            switch (span.Length)
            {
                case 6:
                    // byte.TryParse writes 0 on failure, so an unreadable pair makes that channel
                    // 0 rather than 255.
                    byte.TryParse(span[..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                    byte.TryParse(span.Slice(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                    byte.TryParse(span.Slice(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
                    break;

                case 8:
                    byte.TryParse(span[..2], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out r);
                    byte.TryParse(span.Slice(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out g);
                    byte.TryParse(span.Slice(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out b);
                    byte.TryParse(span.Slice(6, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out a);
                    break;
            }

            return new Color4(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Matches by enum member name, case-sensitively. Any ease name without a matching Easing
        /// member becomes Easing.None instead of throwing.
        /// </summary>
        private static Easing toLazerEasing(this AdofaiEase adofaiEase)
        {
            try
            {
                return (Easing)Enum.Parse(typeof(Easing), adofaiEase.ToString());
            }
            catch
            {
                return Easing.None;
            }
        }

        /// <summary>
        /// Returns single-line plain text. Example: "a&lt;b&gt;x&lt;/b&gt;\n&amp;amp;" becomes
        /// "ax&amp;". Null or empty input gives an empty string.
        /// </summary>
        private static string cleanString(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return string.Empty;
            }

            // Newlines and tags are removed before entities are decoded, so "&lt;b&gt;" survives
            // as the literal text "<b>".
            return WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(input, @"\r\n?|\n", string.Empty), "<(.|\\n)*?>", string.Empty));
        }

        /// <summary>
        /// Turns a relative tile reference into an absolute floor and clamps it to the tile range.
        /// Example with 10 tiles: End with -2 gives 7, and ThisTile on floor 8 with +5 gives 13,
        /// clamped to 9.
        /// </summary>
        private static int getFloorNumber(int tileCount, TileRelativity relativity, int eventFloor, int offset)
        {
            int floor;

            switch (relativity)
            {
                case TileRelativity.Start:
                    floor = offset;
                    break;

                case TileRelativity.ThisTile:
                    floor = eventFloor + offset;
                    break;

                case TileRelativity.End:
                    floor = tileCount - 1 + offset;
                    break;

                default:
                    throw new Exception($"Unknown tile relativity value: {relativity}");
            }

            return Math.Clamp(floor, 0, tileCount - 1);
        }

        /// <summary>
        /// Looks tiles up by list position rather than by the Floor property. Out-of-range floors
        /// return null, which callers treat as skipping the event.
        /// </summary>
        private static LegacyTile getTileByFloor(this List<LegacyTile> tiles, int floor)
        {
            if (floor >= 0 && floor < tiles.Count)
            {
                return tiles[floor];
            }

            return null;
        }

        private static bool canBeDuplicated(AdofaiEventType type)
        {
            // An event type counts as duplicable only when it comes after EditorComment, so the
            // enum order matters here.
            return type > AdofaiEventType.EditorComment;
        }

        private static string getAudioErrorString(AdofaiFileError error, string fileName)
        {
            if (error == AdofaiFileError.None)
            {
                return string.Empty;
            }

            string reason = string.Empty;

            switch (error)
            {
                case AdofaiFileError.NotSpecified:
                    reason = "Audio file isn't specified.";
                    break;

                case AdofaiFileError.MissingFileNoAlternative:
                    reason = "Audio file is missing, can't find alternative.";
                    break;

                case AdofaiFileError.MissingFileHasAlternative:
                    reason = "Audio file is missing, found alternative.";
                    break;
            }

            return fileName + ": " + reason;
        }

        private static string getVideoErrorString(AdofaiFileError error, string fileName)
        {
            if (error == AdofaiFileError.None)
            {
                return string.Empty;
            }

            // This switch has no NotSpecified case, so that value would give "name: " with an
            // empty reason. CopyVideo reports an unset video as None instead.
            string reason = string.Empty;

            switch (error)
            {
                case AdofaiFileError.MissingFileNoAlternative:
                    reason = "Video file is missing, can't find alternative.";
                    break;

                case AdofaiFileError.MissingFileHasAlternative:
                    reason = "Video file is missing, found alternative.";
                    break;
            }

            return fileName + ": " + reason;
        }

        /// <summary>
        /// Reads the first two elements of a JSON array as floats. Null input gives null, and so
        /// does anything the cast or indexing rejects, such as a non-array, a short array or a null
        /// element, through the catch.
        /// </summary>
        private static float[] getArrayFromObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            try
            {
                JArray jArray = (JArray)obj;

                return new[] { (float)jArray[0], (float)jArray[1] };
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An array gives its first two values. Any other value is parsed as one number and used
        /// for both axes.
        /// </summary>
        private static float[] getParallax(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            if (obj is JArray jArray)
            {
                return new[] { (float)jArray[0], (float)jArray[1] };
            }

            var paral = float.Parse(obj.ToString());

            return new[] { paral, paral };
        }

        /// <summary>
        /// Like getArrayFromObject, but keeps null elements. Arrays that hold a null fail the float
        /// cast and are handled by the text fallback.
        /// </summary>
        private static float?[] getNullableArrayFromObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            try
            {
                JArray jArray = (JArray)obj;

                return new float?[] { (float)jArray[0], (float)jArray[1] };
            }
            catch
            {
                // Parses the array's indented JSON text once tabs and line breaks are removed.
                // Example: "[  null,  5.0]" gives "null" from index 3 up to the comma and "5.0"
                // after the comma and two spaces, without the closing bracket, so the result is
                // [null, 5].
                string text = Regex.Replace(obj.ToString(), @"\t|\n|\r", "");

                int index = text.IndexOf(',');
                string s1 = text.Substring(3, index - 3);
                string s2 = text.Substring(index + 3, text.Length - 4 - index);

                return new[] { s1 == "null" ? null : (float?)float.Parse(s1, CultureInfo.InvariantCulture), s2 == "null" ? null : (float?)float.Parse(s2, CultureInfo.InvariantCulture) };
            }
        }

        /// <summary>
        /// Resolves both paths and requires the name to land strictly below the folder, using an
        /// ordinal prefix test. "../x.png" resolves outside and an empty name resolves to the
        /// folder itself, so both give false.
        /// </summary>
        private static bool isWithinFolder(string folder, string name)
        {
            var root = Path.GetFullPath(folder + "/");
            var full = Path.GetFullPath(folder + "/" + name);

            return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Names that resolve outside the folder get a size of 0 by 0 without touching the disk.
        /// </summary>
        private static int[] getImageResolution(Dictionary<string, int[]> cache, string folder, string name)
        {
            return isWithinFolder(folder, name) ? getImageResolution(cache, folder + "/" + name) : new[] { 0, 0 };
        }

        /// <summary>
        /// The cache is keyed by the full path string. Missing files return 0 by 0 and are not
        /// cached, so they are checked again on each call.
        /// </summary>
        private static int[] getImageResolution(Dictionary<string, int[]> cache, string path)
        {
            if (cache.ContainsKey(path))
            {
                return cache[path];
            }

            var imgRes = new[] { 0, 0 };

            if (!File.Exists(path))
            {
                return imgRes;
            }

            // ImageSharp decodes the file only to read its width and height, then the image is
            // disposed.
            var image = SixLabors.ImageSharp.Image.Load(path);
            imgRes[0] = image.Width;
            imgRes[1] = image.Height;
            image.Dispose();

            cache.Add(path, imgRes);

            return imgRes;
        }
    }
}
