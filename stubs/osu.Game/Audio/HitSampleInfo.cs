// Stand-in for the osu! game: which sample a hit object plays.
namespace osu.Game.Audio
{
    public class HitSampleInfo
    {
        public const string HIT_NORMAL = @"hitnormal";
        public const string BANK_NORMAL = @"normal";

        public readonly string Name;
        public readonly string Bank;
        public readonly int Volume;

        public HitSampleInfo(string name, string bank = BANK_NORMAL, int volume = 100)
        {
            Name = name;
            Bank = bank;
            Volume = volume;
        }

        /// <summary>The sample store name, e.g. "Gameplay/normal-hitnormal".</summary>
        public string LookupName => $"Gameplay/{Bank}-{Name}";
    }
}
