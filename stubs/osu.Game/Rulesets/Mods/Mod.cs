// Stand-in for the osu! game: a gameplay modifier.
namespace osu.Game.Rulesets.Mods
{
    public abstract class Mod
    {
        public abstract string Name { get; }

        public abstract string Acronym { get; }

        public virtual ModType Type => ModType.Fun;

        public override string ToString() => Acronym;
    }

    public enum ModType
    {
        DifficultyReduction,
        DifficultyIncrease,
        Conversion,
        Automation,
        Fun,
        System,
    }
}
