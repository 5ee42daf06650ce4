// Stand-in for the Origin SDK: Origin is not running on this machine.
using System.Collections.Generic;
using Origin.Data;
using Origin.Framework;

namespace Origin
{
    // Startup always fails, so every later request is refused as not initialised and no callback runs.
    public class SDK
    {
        public delegate void AchievementSetsCallback(AchievementSetsT achievementSets, OriginErrorT error);

        public delegate void AchievementCallback(AchievementT achievement, OriginErrorT error);

        public class StartupInputT
        {
        }

        public class StartupOutputT
        {
        }

        public ulong DefaultUser { get; }

        public ulong DefaultPersona { get; }

        public OriginErrorT Startup(int flags, string securityKey, StartupInputT input, out StartupOutputT output)
        {
            output = new StartupOutputT();
            return OriginErrorT.ORIGIN_ERROR_CORE_NOTLOADED;
        }

        public OriginErrorT Update()
        {
            return OriginErrorT.ORIGIN_ERROR_SDK_NOT_INITIALIZED;
        }

        public OriginErrorT Shutdown()
        {
            return OriginErrorT.ORIGIN_ERROR_SDK_NOT_INITIALIZED;
        }

        public OriginErrorT QueryAchievements(ulong user, ulong persona, bool all, List<string> achievementSetIds, int timeout, AchievementSetsCallback callback)
        {
            return OriginErrorT.ORIGIN_ERROR_SDK_NOT_INITIALIZED;
        }

        public OriginErrorT GrantAchievement(ulong user, ulong persona, string achievementId, string achievementCode, int progress, int timeout, AchievementCallback callback)
        {
            return OriginErrorT.ORIGIN_ERROR_SDK_NOT_INITIALIZED;
        }
    }
}
