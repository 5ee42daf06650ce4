/*
 * Dictionary of stats keyed by StatType plus three integer speciality scores. It looks up a score
 * by Speciality, finds the stat with the lowest value and builds a multi-line text dump.
 */
using System.Collections.Generic;

namespace Balance
{
    public class Stats : Dictionary<StatType, Stat>
    {
        public int Srtength;
        public int Accuracy;
        public int Intelligence;

        public int GetSpeciality(Speciality speciality)
        {
            switch (speciality)
            {
                case Speciality.Accuracy:
                    return Accuracy;
                case Speciality.Srtength:
                    return Srtength;
                case Speciality.Intelligence:
                    return Intelligence;
            }
            // Specialities not matched above give 0.
            return 0;
        }

        public Stat FindMin()
        {
            // An empty dictionary returns null. On ties the first stat met in enumeration order
            // wins, since only a strictly smaller value replaces it.
            Stat stat = null;
            var min = double.MaxValue;
            foreach (var curStat in Values)
            {
                if (curStat.value < min)
                {
                    stat = curStat;
                    min = curStat.value;
                }
            }

            return stat;
        }

        public override string ToString()
        {
            var str = "Stats:\n";
            foreach (var stat in Values)
            {
                // One line per stat, in the stat's "[Type:value]" form.
                str += stat.ToString() + "\n";
            }

            return str;
        }
    }
}
