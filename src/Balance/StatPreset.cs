/*
 * Stat presets: a set of Stat templates plus low, medium and high numbers for cooling rate, walk
 * speed and run speed, picked by a CharacterStatValue level, with description texts.
 */
namespace Balance
{
    public class StatsValue
    {
        public float low;
        public float medium;
        public float high;

        public float Value(CharacterStatValue statValue)
        {
            switch (statValue)
            {
                case CharacterStatValue.Low:
                    return low;
                case CharacterStatValue.Medium:
                    return medium;
                case CharacterStatValue.High:
                    return high;
            }
            // Any level not matched above falls back to the medium number.
            return medium;
        }
    }

    public class StatPreset : BalanceObject<StatPreset>
    {
        public Stat[] stats;

        public StatsValue CoolingRate;
        public StatsValue WalkSpeed;
        public StatsValue RunSpeed;
        public string CoolingRateDescription;
        public string WalkSpeedDescription;
        public string RunSpeedDescription;
    }
}
