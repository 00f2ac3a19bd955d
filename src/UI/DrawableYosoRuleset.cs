/*
 * Sets up Yoso gameplay on top of osu!'s DrawableRuleset, which asks this class for the playfield,
 * its scaling container, the input manager and the replay handler and recorder. During load,
 * drawable pools are registered for the two tile kinds. Then each selected mod that implements
 * IApplicableToYosoPlayfield gets to change the playfield.
 */
using System.Collections.Generic;
using System.Linq;
using osu.Framework.Allocation;
using osu.Game.Beatmaps;
using osu.Game.Input.Handlers;
using osu.Game.Replays;
using osu.Game.Rulesets.Mods;
using osu.Game.Rulesets.UI;
using osu.Game.Rulesets.Yoso.Beatmaps;
using osu.Game.Rulesets.Yoso.Mods;
using osu.Game.Rulesets.Yoso.Objects;
using osu.Game.Rulesets.Yoso.Objects.Drawables;
using osu.Game.Rulesets.Yoso.Replays;
using osu.Game.Scoring;

namespace osu.Game.Rulesets.Yoso.UI
{
    public partial class DrawableYosoRuleset : DrawableRuleset<YosoHitObject>
    {
        public DrawableYosoRuleset(YosoRuleset ruleset, IBeatmap beatmap, IReadOnlyList<Mod> mods = null)
            : base(ruleset, beatmap, mods)
        {
        }

        [BackgroundDependencyLoader]
        private void load()
        {
            // The numbers are the initial pool sizes: drawables reused for tiles as they come into
            // view.
            RegisterPool<BasicTile, DrawableBasicTile>(20);
            RegisterPool<MidspinTile, DrawableMidspinTile>(5);

            foreach (var mod in Mods.OfType<IApplicableToYosoPlayfield>())
                mod.ApplyToYosoPlayfield((YosoPlayfield)Playfield);
        }

        /// <summary>
        /// Expects the converted beatmap to be a YosoBeatmap; any other type makes this cast throw.
        /// </summary>
        protected override Playfield CreatePlayfield() => new YosoPlayfield((YosoBeatmap)Beatmap);

        protected override PlayfieldAdjustmentContainer CreatePlayfieldAdjustmentContainer() => new YosoPlayfieldAdjustmentContainer();

        protected override RulesetInputManager CreateInputManager() => new YosoInputManager(Ruleset.RulesetInfo);

        protected override ReplayInputHandler CreateReplayInputHandler(Replay replay) => new YosoFramedReplayInputHandler(replay);

        protected override ReplayRecorder CreateReplayRecorder(Score score) => new YosoReplayRecorder(score);
    }
}
