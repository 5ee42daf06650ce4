// Stand-in for Steamworks.NET: Steam is not running on this machine.
namespace Steamworks
{
    /// <summary>
    /// Every method ignores its arguments and returns a fixed empty, zero, nil or offline value,
    /// unlike Steamworks.NET, which asks the Steam client.
    /// </summary>
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return string.Empty;
        }

        public static int GetFriendCount(EFriendFlags iFriendFlags)
        {
            return 0;
        }

        public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
        {
            return CSteamID.k_steamIDNil;
        }

        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return string.Empty;
        }

        public static EPersonaState GetFriendPersonaState(CSteamID steamIDFriend)
        {
            return EPersonaState.k_EPersonaStateOffline;
        }

        public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
        {
            return 0;
        }

        public static bool InviteUserToGame(CSteamID steamIDFriend, string pchConnectString)
        {
            return false;
        }
    }

    [System.Flags]
    public enum EFriendFlags
    {
        k_EFriendFlagImmediate = 0x04
    }

    public enum EPersonaState
    {
        k_EPersonaStateOffline = 0,
        k_EPersonaStateOnline = 1,
        k_EPersonaStateBusy = 2,
        k_EPersonaStateAway = 3,
        k_EPersonaStateSnooze = 4,
        k_EPersonaStateLookingToTrade = 5,
        k_EPersonaStateLookingToPlay = 6,
        k_EPersonaStateInvisible = 7
    }
}
