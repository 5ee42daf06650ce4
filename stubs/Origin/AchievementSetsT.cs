// Stand-in for the Origin SDK: Origin is not running on this machine.
using System.Collections.Generic;

namespace Origin.Data
{
    public class AchievementSetsT
    {
        public List<AchievementSetT> AchievementSet = new List<AchievementSetT>();
    }

    public class AchievementSetT
    {
        public string Name;
        public List<AchievementT> Achievement = new List<AchievementT>();
    }

    public class AchievementT
    {
        public string Id;
        public string Name;
        public int Progress;
    }
}
