/*
 * Fronts the game's player-platform services (stats, achievements, nickname, user ID, friends and
 * invites) through one Unity singleton that forwards calls to a backend picked in the inspector.
 * The backends share a local cache of stat values and achievement flags. Steam syncs that cache
 * with Steam user stats through a queue of retried calls drained each frame. The local backend
 * mirrors the cache in PlayerPrefs, Origin keeps stats in an XOR-scrambled file and grants
 * achievements remotely, and TempSDK holds them in memory only. Awake must run Init before other
 * calls, and a failed Init falls back to TempSDK. Setting a stat re-checks achievement conditions,
 * and granting an achievement runs its story actions and may queue hero-unlock dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Balance;
using FullInspector;
using Origin.Data;
using Origin.Framework;
using Steamworks;
using UniLinq;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class SDK : BaseBehavior
{
    /// <summary>
    /// Backend chosen in the inspector; Awake replaces it with TempSDK when it is unset or its Init
    /// fails, so after Awake it is normally non-null.
    /// </summary>
    [SerializeField]
    private ISDKImplementation impl;

    /// <summary>
    /// True while a hero-unlock dialog coroutine is waiting, so later unlocks in the same burst get
    /// a longer delay.
    /// </summary>
    private bool unlockedToolTipShown;

    public static SDK Instance { get; private set; }

    /// <summary>
    /// Achievement definitions handed to the backend's cache on Init; the Steam disconnect path
    /// copies this across to the replacement component.
    /// </summary>
    public Achievements Achievements { get; private set; }

    /// <summary>
    /// Keeps one SDK across scene loads: the first instance claims Instance and survives loads, and
    /// later copies destroy themselves before touching any backend.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        if (impl == null)
        {
            LogModule<LogModuleConfigs.Global>.e("Please choose some sdk before start!");
            impl = new TempSDK();
        }

        
        // If the chosen backend reports failure (for example, the Steam client failing to
        // initialize), TempSDK takes over so callers always have something to talk to.
        var success = impl.Init(this);
        if (!success)
        {
            impl = new TempSDK();
            success = impl.Init(this);
        }
    }

    /// <summary>
    /// Only the instance that owns the singleton shuts its backend down, so a destroyed duplicate
    /// cannot tear down the live backend.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            impl.Destroy();
            Instance = null;
        }
    }

    /// <summary>
    /// Drives backend work each frame; for Steam this drains the queued async calls.
    /// </summary>
    private void Update()
    {
        impl.Update();
    }

    private void OnApplicationFocus(bool focus)
    {
    }

    /// <summary>
    /// Inspector button: pushes cached stats to the backend, then grants any achievements whose
    /// conditions are now met.
    /// </summary>
    [InspectorButton]
    private void UpdateStats()
    {
        if (impl == null)
        {
            return;
        }

        impl.UpdateStats();
        UpdateAchievements();
    }

    [InspectorButton]
    public void ResetStats()
    {
        if (impl == null)
        {
            return;
        }
        impl.ResetStats();
    }

    /// <summary>
    /// Grants each not-yet-earned achievement whose conditions all hold; because All is true on an
    /// empty list, an achievement with no conditions is granted on the first check.
    /// </summary>
    private void UpdateAchievements()
    {
        if (impl == null)
        {
            return;
        }
        
        foreach (var ach in Achievements.Achs)
        {
            if (GetAchievement(ach))
            {
                continue;
            }
            // Conditions are evaluated against this SDK, so they can read stats through GetStat.
            if (ach.Conditions.All(c => c.IsCompleted(this)))
            {
                SetAchievement(ach);
            }
        }
    }

    public int GetStat(PlayerStatTag stat)
    {
        return impl != null ? impl.GetStat(stat) : 0;
    }

    /// <summary>
    /// Stat writes are dropped while multiplayer is selected in the main menu; otherwise each write
    /// immediately re-checks achievements.
    /// </summary>
    public void SetStat(PlayerStatTag stat, int value)
    {
        if(impl == null || MainMenuScene.MultiplayerSelected) return;
        impl.SetStat(stat, value);
        UpdateAchievements();
    }

    public bool GetAchievement(Achievement ach)
    {
        return impl != null && impl.GetAchievement(ach);
    }

    /// <summary>
    /// Grants an achievement: records it in the backend, applies its story actions to the game
    /// environment, and, when a GamePanel exists and unlocking by achievement is enabled, schedules
    /// an unlock dialog for each hero tied to it.
    /// </summary>
    public void SetAchievement(Achievement ach)
    {
        if (impl == null)
        {
            return;
        }

        LogModule<LogModuleConfigs.Global>.i($"Achieved {ach.name}!");
        impl.SetAchievement(ach);
        
        // Actions run even when no GamePanel exists; only the hero dialogs below depend on the
        // panel.
        foreach (IStoryEventAction a in ach.Actions)
        {
            a.Apply(R.game.env);
        }

        if (SceneObj<GamePanel>.SceneInstanceSilent == null || GameSettings.Instance.DontUnlockByAchievements)
        {
            return;
        }

        var allHeroes = GameSettings.Instance.WorldGenerationSettings.ArcticBaseConfig.characters.AllCharacters;
        var unlockedHeroes = allHeroes.Where(hero => hero.UnlockAchievement == ach);

        foreach (var hero in unlockedHeroes)
        {
            // StartCoroutine runs the coroutine up to its first yield at once, which sets the
            // flag. So with two heroes the first waits 1 s and the second 2.5 s, keeping their
            // dialogs apart.
            var dellayTime = !unlockedToolTipShown ? 1f : 2.5f;
            StartCoroutine(dellayShowUnlockedHeroes(hero, dellayTime));
        }
    }

    public void InviteFriend(string friendID, string connectMessage)
    {
        if (impl == null)
        {
            return;
        }
        impl.Invite(friendID, connectMessage);
    }

    /// <summary>
    /// Without a backend this returns a random placeholder; Random.Range with ints excludes the
    /// upper bound, giving Player1000 to Player99998.
    /// </summary>
    public string NickName()
    {
        if (impl == null)
        {
            return string.Format("Player{0}", Random.Range(1000, 99999));
        }

        return impl.Nickname();
    }

    public string FriendName(ulong ID)
    {
        if (impl == null)
        {
            return string.Format("No impl friendname");
        }

        return impl.FriendName(ID);
    }

    /// <summary>
    /// Accepts an ID as text; a numeric string is parsed to 64 bits and looked up, and anything
    /// else comes back unchanged as the display name.
    /// </summary>
    public string FriendName(string ID)
    {
        if (impl == null)
        {
            return string.Format("No impl friendname");
        }

        ulong id = 0;

        if (ulong.TryParse(ID, out id))
        {
            return impl.FriendName(id);
        }

        return ID;
    }

    public string ID()
    {
        if (impl == null)
        {
            return "0";
        }

        return impl.ID();
    }

    /// <summary>
    /// Returns null rather than an empty array when there is no backend, and TempSDK, LocalSDK and
    /// OriginSDK also return null, so callers must check.
    /// </summary>
    public FriendGUIDetails[] FriendsInfo()
    {
        LogModule<LogModuleConfigs.Global>.i("Requested Friedns Info from SDK");
        if (impl == null)
        {
            return null;
        }
        return impl.FriendsInfo();
    }

    /// <summary>
    /// Clears the flag only after the dialog shows, so unlocks started during the wait use the 2.5
    /// s delay; the localization key is the hero's name plus _unlocked.
    /// </summary>
    private IEnumerator dellayShowUnlockedHeroes(CharacterDescription hero, float time)
    {
        unlockedToolTipShown = true;
        yield return new WaitForSeconds(time);
        SceneObj<GamePanel>.SceneInstance.ShowDialog(null, hero, LC.T(hero.name + "_unlocked"), 0f, 0f, DialogStatus.None);
        unlockedToolTipShown = false;
    }

    /// <summary>
    /// Contract every backend implements. Init returns false to make Awake fall back to TempSDK.
    /// </summary>
    private interface ISDKImplementation
    {
        bool Init(SDK parent);
        void Update();
        void Focus();
        bool GetAchievement(Achievement ach);
        void SetAchievement(Achievement ach);
        int GetStat(PlayerStatTag stat);
        void SetStat(PlayerStatTag stat, int value);
        void UpdateStats();
        void ResetStats();
        void Destroy();
        void Invite(string friendID, string connectMessage);
        string Nickname();
        string FriendName(ulong ID);
        string ID();
        FriendGUIDetails[] FriendsInfo();
    }

    /// <summary>
    /// Base for every backend: holds the in-memory stat values and achievement flags that reads are
    /// served from.
    /// </summary>
    private abstract class ILocalCache
    {
        [SerializeField]
        protected Dictionary<PlayerStatTag, int> stats;
        protected Dictionary<Achievement, bool> achievements;

        [SerializeField]
        private Dictionary<Achievement, bool> Achievements => achievements;

        /// <summary>
        /// Rebuilds both maps from scratch: one entry per stat tag name set to 0 and one per
        /// achievement set to false. Add throws if the achievement list holds the same entry twice.
        /// </summary>
        protected void CreateCache(Achievements achs)
        {
            achievements = new Dictionary<Achievement, bool>();
            stats = new Dictionary<PlayerStatTag, int>();
            var tagList =
                GameSettings.Instance.tagSettings.GetTags(new PlayerStatTag());
            foreach (var tag in tagList)
            {
                stats[new PlayerStatTag() {name = tag}] = 0;
            }

            achs.Achs.ForEach(ach => { achievements.Add(ach, false); });
        }
    }

    /// <summary>
    /// In-memory fallback with no persistence; each method guards against a missing cache, since
    /// Init skips the cache when no achievements were assigned.
    /// </summary>
    private class TempSDK : ILocalCache, ISDKImplementation
    {
        public TempSDK()
        {
        }

        public bool Init(SDK parent)
        {
            if (parent.Achievements != null)
            {
                CreateCache(parent.Achievements);
            }

            return true;
        }

        public void Update()
        {
        }

        public void Focus()
        {
        }

        public bool GetAchievement(Achievement ach)
        {
            // With a cache present, the dictionary indexer throws for an achievement not in the
            // list it was built from.
            return achievements != null && achievements[ach];
        }

        public void SetAchievement(Achievement ach)
        {
            if (achievements != null)
            {
                achievements[ach] = true;
            }
        }

        public int GetStat(PlayerStatTag stat)
        {
            return stats != null ? stats[stat] : 0;
        }

        public void SetStat(PlayerStatTag stat, int value)
        {
            if (stats != null)
            {
                stats[stat] = value;
            }
        }

        public void UpdateStats()
        {
        }

        public void ResetStats()
        {
        }

        public void Destroy()
        {
        }

        public void Invite(string friendID, string connectMessage)
        {
        }

        public string Nickname()
        {
            // Uses the operating-system user name as both nickname and ID.
            return Environment.UserName;
        }

        public string FriendName(ulong ID)
        {
            return "Friend";
        }

        public string ID()
        {
            return Environment.UserName;
        }

        public FriendGUIDetails[] FriendsInfo()
        {
            return null;
        }
    }

    /// <summary>
    /// Steam backend: reads come from the local cache, writes update the cache first and then
    /// Steam, and calls that need a round trip are queued and retried until Steam accepts them.
    /// </summary>
    private class SteamSDK : ILocalCache, ISDKImplementation
    {
        private CGameID gameID;
        private Callback<UserStatsReceived_t> userStatsRecieved;
        private Callback<UserStatsStored_t> userStatsStored;
        private Callback<UserAchievementStored_t> userAchievementStored;

        /// <summary>
        /// Queued Steam calls, run in order from Update; each stays at the head until it returns
        /// true, so a call Steam rejects is retried next frame and blocks later ones.
        /// </summary>
        private Queue<Func<bool>> asyncCommands = new Queue<Func<bool>>();
        /// <summary>
        /// Non-null while the disconnect message box is open.
        /// </summary>
        private YesNoMessageBox message;

        public SteamSDK()
        {
        }

        /// <summary>
        /// Order matters: the cache must exist before stats arrive, and the app ID must be set
        /// before SteamManager is added, since adding the component starts its initialization.
        /// Current stats are requested through the queue, and the answer arrives in
        /// UserStatsRecieved.
        /// </summary>
        public bool Init(SDK parent)
        {
            CreateCache(parent.Achievements);
            SteamManager.AppID = parent.appID;
            parent.gameObject.AddComponent<SteamManager>();
            if (!SteamManager.Initialized)
            {
                LogModule<LogModuleConfigs.Global>.e("SteamManager is not initialized!");
                return false;
            }

            gameID = new CGameID((uint) SteamUtils.GetAppID());

            LogModule<LogModuleConfigs.Global>.i(
                $"AppID: {(uint) gameID}, user: {SteamFriends.GetPersonaName()}, SteamID: {SteamUser.GetSteamID()}.");

            userStatsRecieved = Callback<UserStatsReceived_t>.Create(UserStatsRecieved);
            userStatsStored = Callback<UserStatsStored_t>.Create(UserStatsStored);
            userAchievementStored = Callback<UserAchievementStored_t>.Create(UserAchievementStored);

            asyncCommands.Enqueue(SteamUserStats.RequestCurrentStats);

            return true;
        }

        /// <summary>
        /// Returns false and rebuilds the SDK when the Steam client is no longer running. While the
        /// disconnect box is open it returns true, so repeated calls do not rebuild again.
        /// </summary>
        private bool CheckSteamRunning()
        {
            if (!SteamAPI.IsSteamRunning() && message == null)
            {
                LogModule<LogModuleConfigs.Global>.e("STEAM DISCONNECTED! TempSDK created.");
                var go = SDK.Instance.gameObject;
                var achievments = SDK.Instance.Achievements;
                // Destroying the SDK component runs its OnDestroy, which clears Instance. The new
                // component's Awake runs inside AddComponent, before Achievements is copied
                // across, and it claims the singleton with its own backend.
                DestroyImmediate(SDK.Instance.GetComponent<SteamManager>());
                DestroyImmediate(SDK.Instance);
                go.AddComponent<SDK>().Achievements = achievments;
                message = YesNoMessageBox.Show("steam_failed_msg", "steam_failed_msg_ok", string.Empty, null, _ =>
                {
                    message = null;
                }, true, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs at most one queued call per frame, and only while Steam is running and initialized.
        /// </summary>
        public void Update()
        {
            if (!CheckSteamRunning())
            {
                return;
            }

            if (!SteamManager.Initialized)
            {
                return;
            }

            if (asyncCommands.Any() && asyncCommands.Peek()())
            {
                asyncCommands.Dequeue();
            }
        }

        public void Focus()
        {
            CheckSteamRunning();
        }

        public bool GetAchievement(Achievement ach)
        {
            return achievements[ach];
        }

        /// <summary>
        /// The cache is updated before the Steam check, so the game sees the achievement as earned
        /// even if Steam has gone away.
        /// </summary>
        public void SetAchievement(Achievement ach)
        {
            achievements[ach] = true;

            if (!CheckSteamRunning())
            {
                return;
            }

            SteamUserStats.SetAchievement(ach.name);
        }

        public int GetStat(PlayerStatTag stat)
        {
            return stats[stat];
        }

        /// <summary>
        /// Sends the value to Steam and queues a StoreStats so it is committed on the server.
        /// </summary>
        public void SetStat(PlayerStatTag stat, int value)
        {
            stats[stat] = value;

            if (!CheckSteamRunning())
            {
                return;
            }

            SteamUserStats.SetStat(stat.name, value);
            asyncCommands.Enqueue(SteamUserStats.StoreStats);
        }

        /// <summary>
        /// Pushes every cached stat to Steam, then queues one store for all of them.
        /// </summary>
        public void UpdateStats()
        {
            if (!CheckSteamRunning())
            {
                return;
            }

            foreach (var kvp in stats)
            {
                SteamUserStats.SetStat(kvp.Key.name, kvp.Value);
            }
            asyncCommands.Enqueue(SteamUserStats.StoreStats);
        }

        /// <summary>
        /// Clears the local cache first; with Steam running it also wipes server stats and
        /// achievements (the true argument), stores the wipe, then re-requests stats so the cache
        /// reloads from the server.
        /// </summary>
        public void ResetStats()
        {
            CreateCache(SDK.Instance.Achievements);

            if (!CheckSteamRunning())
            {
                return;
            }

            SteamUserStats.ResetAllStats(true);
            asyncCommands.Enqueue(SteamUserStats.StoreStats);
            asyncCommands.Enqueue(SteamUserStats.RequestCurrentStats);
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Loads Steam's values into the cache once stats for this game arrive successfully. Steam
        /// is re-checked before each item because CheckSteamRunning may rebuild the SDK mid-loop.
        /// </summary>
        private void UserStatsRecieved(UserStatsReceived_t userStats)
        {
            if (!CheckSteamRunning())
            {
                return;
            }

            LogModule<LogModuleConfigs.Global>.i($"UserStatsReceived_t result is {userStats.m_eResult}!");
            if ((ulong) gameID != userStats.m_nGameID)
            {
                return;
            }

            if (userStats.m_eResult != EResult.k_EResultOK)
            {
                return;
            }

            // Keys are copied to a list so the cache can be written while iterating.
            foreach (var ach in achievements.Keys.ToList())
            {
                if (!CheckSteamRunning())
                {
                    return;
                }

                var achieved = false;
                var success = SteamUserStats.GetAchievement(ach.name, out achieved);
                if (success)
                {
                    // Entries Steam cannot read keep their current cached value.
                    achievements[ach] = achieved;
                }
                else
                {
                    LogModule<LogModuleConfigs.Global>.e(
                        $"SteamUserStats.GetAchievement failed for Achievement {ach.name}! Is it registered in the Steam Partner site?");
                }
            }

            foreach (var stat in stats.Keys.ToList())
            {
                if (!CheckSteamRunning())
                {
                    return;
                }

                var data = 0;
                var success = SteamUserStats.GetStat(stat.name, out data);
                if (success)
                {
                    stats[stat] = data;
                }
                else
                {
                    LogModule<LogModuleConfigs.Global>.e(
                        $"SteamUserStats.GetStat failed for Stat {stat.name}! Is it registered in the Steam Partner site?");
                }
            }
        }

        /// <summary>
        /// When Steam rejects a store with InvalidParam, a successful stats-received event is
        /// simulated so the cache reloads Steam's accepted values instead of keeping the rejected
        /// ones.
        /// </summary>
        private void UserStatsStored(UserStatsStored_t userStats)
        {
            if (!CheckSteamRunning())
            {
                return;
            }

            LogModule<LogModuleConfigs.Global>.i($"UserStatsStored_t result is {userStats.m_eResult}!");
            if ((ulong) gameID != userStats.m_nGameID)
            {
                return;
            }

            if (userStats.m_eResult == EResult.k_EResultInvalidParam)
            {
                LogModule<LogModuleConfigs.Global>.e($"StoreStats - some failed to validate!");
                UserStatsReceived_t callback = new UserStatsReceived_t
                {
                    m_eResult = EResult.k_EResultOK,
                    m_nGameID = (ulong) gameID
                };
                UserStatsRecieved(callback);
            }
        }

        /// <summary>
        /// Only logs; a non-zero max progress marks a progress notice rather than a completed
        /// unlock.
        /// </summary>
        private void UserAchievementStored(UserAchievementStored_t userAchievement)
        {
            if (!CheckSteamRunning())
            {
                return;
            }

            if ((ulong) gameID != userAchievement.m_nGameID)
            {
                return;
            }

            string ach_name = userAchievement.m_rgchAchievementName;
            if (userAchievement.m_nMaxProgress == 0)
            {
                LogModule<LogModuleConfigs.Global>.i($"Achievement {ach_name} stored!");
            }
            else
            {
                LogModule<LogModuleConfigs.Global>.i(
                    $"Achievement {ach_name} progress callback, ({userAchievement.m_nCurProgress}, {userAchievement.m_nMaxProgress})");
            }
        }

        /// <summary>
        /// Parses the text ID into a 64-bit Steam ID before sending the game invite.
        /// </summary>
        public void Invite(string friendID, string connectMessage)
        {
            ulong friendSteamID;
            if (!ulong.TryParse(friendID, out friendSteamID))
            {
                Debug.Log("Could not find UINT64 in steamFriend");
            }

            CSteamID friendSteamId = new CSteamID(friendSteamID);
            SteamFriends.InviteUserToGame(friendSteamId, connectMessage);
        }

        public string Nickname()
        {
            return SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID());
        }

        public string FriendName(ulong ID)
        {
            return SteamFriends.GetFriendPersonaName(new CSteamID(ID));
        }

        public string ID()
        {
            CSteamID steamID = SteamUser.GetSteamID();
            return steamID.m_SteamID.ToString();
        }
        /// <summary>
        /// Builds one entry per immediate (regular) friend with persona name, Steam ID as text, a
        /// status localization key and an avatar texture.
        /// </summary>
        public FriendGUIDetails[] FriendsInfo()
        {
            int count = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagImmediate);

            FriendGUIDetails[] up = new FriendGUIDetails[count];

            for (int i = 0; i < count; i++)
            {
                CSteamID friendSteamId = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagImmediate);

                up[i] = new FriendGUIDetails();


                up[i].name = FriendName(friendSteamId);
                up[i].friendID = friendSteamId.m_SteamID.ToString();
                up[i].status = Status(friendSteamId);
                up[i].avatar = Avatar(friendSteamId);
            }

            return up;
        }

        /// <summary>
        /// Copies the friend's medium avatar into an RGBA32 texture, returning null when the size
        /// or pixel fetch fails. Rows are flipped top to bottom because Steam's data starts with
        /// the top row while Unity's raw texture data starts with the bottom.
        /// </summary>
        Texture2D Avatar(CSteamID friendSteamId)
        {

            int mediumAvatar = SteamFriends.GetMediumFriendAvatar(friendSteamId);
            Texture2D ret = null;

            uint width;
            uint height;

            bool success = SteamUtils.GetImageSize(mediumAvatar, out width, out height);
            if (success)
            {
                // Four bytes per pixel; a 64x64 avatar needs 16384 bytes.
                byte[] imageData = new byte[width * height * 4];

                success = SteamUtils.GetImageRGBA(mediumAvatar, imageData, (int)(width * height) * 4);

                if (success)
                {
                    ret = new Texture2D((int)width, (int)height, TextureFormat.RGBA32, false, true);

                    // Despite the name, this is the row count; the width value below is bytes per
                    // row.
                    int bytesCountInPicHeight = (int)height;
                    int bytesCountInPicWidth = (int)width * 4;

                    // Swaps row h with row height-1-h. For 64x64 (256 bytes per row), byte 0 of
                    // row 1 at index 256 swaps with index 62*256 = 15872; an odd middle row stays
                    // put.
                    for (int h = 0; h < bytesCountInPicHeight / 2; ++h)
                    {
                        for (int byteNum = 0; byteNum < bytesCountInPicWidth; ++byteNum)
                        {
                            int topRow = h * bytesCountInPicWidth + byteNum;
                            byte tempValue = imageData[topRow];

                            int bottomRow = (bytesCountInPicHeight - h - 1) * bytesCountInPicWidth + byteNum;

                            imageData[topRow] = imageData[bottomRow];
                            imageData[bottomRow] = tempValue;

                        }

                    }

                    ret.LoadRawTextureData(imageData);
                    ret.Apply();
                }
            }

            return ret;
        }

        string FriendName(CSteamID friendSteamId)
        {
            return SteamFriends.GetFriendPersonaName(friendSteamId);
        }

        /// <summary>
        /// Maps Steam persona state to a localization key: offline gives the offline key, and every
        /// other listed state, including away, busy and invisible, gives the online key. A state
        /// not listed returns an empty string.
        /// </summary>
        string Status(CSteamID friendSteamId)
        {

            EPersonaState status = SteamFriends.GetFriendPersonaState(friendSteamId);

            string ret = string.Empty;

            switch (status)
            {
                case EPersonaState.k_EPersonaStateOffline:
                    ret = "Coop_PlayerStatus_Offline";
                    break;

                case EPersonaState.k_EPersonaStateAway:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateBusy:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateInvisible:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateLookingToTrade:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateLookingToPlay:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateOnline:
                    ret = "Coop_PlayerStatus_Online";
                    break;

                case EPersonaState.k_EPersonaStateSnooze:
                    ret = "Coop_PlayerStatus_Online";
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// Offline backend that mirrors stats and achievement flags in PlayerPrefs, keyed by each
    /// stat's or achievement's name.
    /// </summary>
    private class LocalSDK : ILocalCache, ISDKImplementation
    {
        public LocalSDK()
        {
        }

        /// <summary>
        /// Loads saved values over the fresh cache; a missing key reads as 0, so unsaved stats are
        /// 0 and unsaved achievements false (1 means earned).
        /// </summary>
        public bool Init(SDK parent)
        {
            CreateCache(parent.Achievements);

            stats.Keys.ToList()
                .ForEach(
                    stat => { stats[stat] = PlayerPrefs.GetInt(stat.name); });
            achievements.Keys.ToList()
                .ForEach(ach => { achievements[ach] = PlayerPrefs.GetInt(ach.name) == 1; });
            return true;
        }

        public void Update()
        {
        }

        public void Focus()
        {
        }

        public bool GetAchievement(Achievement ach)
        {
            return achievements[ach];
        }

        public void SetAchievement(Achievement ach)
        {
            achievements[ach] = true;
            PlayerPrefs.SetInt(ach.name, 1);
        }

        public int GetStat(PlayerStatTag stat)
        {
            return stats[stat];
        }

        public void SetStat(PlayerStatTag stat, int value)
        {
            stats[stat] = value;
            PlayerPrefs.SetInt(stat.name, value);
        }

        public void UpdateStats()
        {
            stats.ForEach(pair => { PlayerPrefs.SetInt(pair.Key, pair.Value); });
        }

        /// <summary>
        /// Deletes every saved key before rebuilding the cache, so reloading starts from zero.
        /// </summary>
        public void ResetStats()
        {
            stats.ForEach(pair => { PlayerPrefs.DeleteKey(pair.Key.name); });
            achievements.ForEach(pair => { PlayerPrefs.DeleteKey(pair.Key.name); });

            CreateCache(SDK.Instance.Achievements);
        }

        public void Destroy()
        {
        }

        public void Invite(string friendID, string connectMessage)
        {
            Debug.Log("Friend Invitation not implemented in Local SDK");
        }

        public string Nickname()
        {
            return Environment.UserName;
        }

        public string FriendName(ulong ID)
        {
            return "Friend";
        }

        public string ID()
        {
            return "0";
        }

        public FriendGUIDetails[] FriendsInfo()
        {
            return null;
        }
    }

    #region Origin

    /// <summary>
    /// Origin backend: stats live in a scrambled file in the save folder, and achievements are
    /// queried and granted through the Origin client library using IDs from SDK.originIDs.
    /// </summary>
    private class OriginSDK : ILocalCache, ISDKImplementation
    {
        private Origin.SDK originSDK;
        
        [SerializeField]
        private int timeoutMS = 15000;

        [SerializeField]
        private string securityKey = "ORIGIN_SECURITY_KEY";
        [SerializeField]
        private string achievementSetID = "ORIGIN_ACHIEVEMENT_SET_ID";
        [SerializeField]
        private string achievementCode = "ORIGIN_ACHIEVEMENT_CODE";
        [SerializeField]
        private string originStats = "origin_stats.csv";

        /// <summary>
        /// Full path of the stats file, resolved inside the game's save folder.
        /// </summary>
        [SerializeField]
        private string OriginStatsFile => GameSessionControllersAggregator.GetFullSavePath(originStats);

        [SerializeField]
        private string encryptionKey = "ORIGIN_STATS_ENCRYPTION_KEY";

        /// <summary>
        /// Achievement-to-Origin-ID map filled by FillOriginIDs on the singleton; lookups through
        /// Single and the indexer throw for an achievement missing from it.
        /// </summary>
        private Dictionary<Achievement, string> OriginIDs => SDK.Instance.originIDs;

        /// <summary>
        /// Reads saved stats before starting the library; a read failure (for example, an unknown
        /// stat name in the file) returns false so the SDK falls back to TempSDK. After startup,
        /// achievement state is fetched asynchronously into OnAchievementCallback.
        /// </summary>
        public bool Init(SDK parent)
        {
            CreateCache(parent.Achievements);
            try
            {
                ReadOriginStats();
            }
            catch (Exception e)
            {
                LogModule<LogModuleConfigs.Global>.e(e.Message);
                return false;
            }
            originSDK = new Origin.SDK();
            Origin.SDK.StartupInputT input = new Origin.SDK.StartupInputT();
            Origin.SDK.StartupOutputT output = new Origin.SDK.StartupOutputT();

            var error = originSDK.Startup(0, securityKey, input, out output);
            var success = error == OriginErrorT.ORIGIN_SUCCESS;
            if (!success)
            {
                LogModule<LogModuleConfigs.Global>.e("OriginSDK initialization failed! {0}", error);
                return success;
            }
            originSDK.QueryAchievements(originSDK.DefaultUser, originSDK.DefaultPersona,
                true, new List<string>(), timeoutMS,
                OnAchievementCallback);

            return success;
        }

        public void Update()
        {
            originSDK.Update();
        }

        public void Focus()
        {
        }

        public bool GetAchievement(Achievement ach)
        {
            return achievements[ach];
        }

        /// <summary>
        /// Marks it earned locally, then grants it remotely with progress 1.
        /// </summary>
        public void SetAchievement(Achievement ach)
        {
            achievements[ach] = true;
            SetAchievement(ach, 1);
        }

        public int GetStat(PlayerStatTag stat)
        {
            return stats[stat];
        }

        /// <summary>
        /// Every stat write rewrites the whole stats file.
        /// </summary>
        public void SetStat(PlayerStatTag stat, int value)
        {
            stats[stat] = value;
            WriteOriginStats();
        }

        public void UpdateStats()
        {
            
        }

        /// <summary>
        /// Rebuilds the cache, sends progress 0 for every achievement, then saves the zeroed stats.
        /// </summary>
        public void ResetStats()
        {
            CreateCache(SDK.Instance.Achievements);
            foreach (var kvp in achievements)
            {
                SetAchievement(kvp.Key, 0);
            }

            WriteOriginStats();
        }

        /// <summary>
        /// Saves stats before shutting the library down.
        /// </summary>
        public void Destroy()
        {
            WriteOriginStats();
            originSDK.Shutdown();
        }

        /// <summary>
        /// Sends a grant with the given progress; the immediate error is logged here and the later
        /// result is logged in the callback.
        /// </summary>
        private void SetAchievement(Achievement ach, int progress)
        {
            var error = originSDK.GrantAchievement(
                originSDK.DefaultUser, originSDK.DefaultPersona,
                OriginIDs[ach], achievementCode,
                progress, timeoutMS, (achievement, err) =>
                {
                    if (achievement != null)
                    {
                        LogModule<LogModuleConfigs.Global>.i(
                            $"Achievement granted {achievement.Name}, progress {achievement.Progress}. {err}");
                    }
                    else
                    {
                        LogModule<LogModuleConfigs.Global>.e($"Achievement granted {err}");
                    }
                });

            if (error != OriginErrorT.ORIGIN_SUCCESS)
            {
                LogModule<LogModuleConfigs.Global>.e(error);
            }
        }

        /// <summary>
        /// For the configured achievement set only, marks each returned achievement earned when its
        /// progress is above 0. Single throws if an ID has no mapping or maps to several
        /// achievements.
        /// </summary>
        private void OnAchievementCallback(AchievementSetsT achSets, OriginErrorT error)
        {
            if (error != OriginErrorT.ORIGIN_SUCCESS)
            {
                LogModule<LogModuleConfigs.Global>.e(error);
                return;
            }

            foreach (var achSet in achSets.AchievementSet)
            {
                if (achSet.Name == achievementSetID)
                {
                    foreach (var achT in achSet.Achievement)
                    {
                        var id = OriginIDs.Single(pair => pair.Value == achT.Id);
                        var ach = achievements.Single(pair => pair.Key == id.Key);
                        achievements[ach.Key] = achT.Progress > 0;
                    }
                }
            }
        }

        /// <summary>
        /// A missing file leaves every stat at 0. Each decrypted line is name;value, and a name
        /// that matches no stat tag makes Single throw.
        /// </summary>
        private void ReadOriginStats()
        {
            if (!File.Exists(OriginStatsFile))
            {
                return;
            }
            var bytes = File.ReadAllBytes(OriginStatsFile);
            var decrypted = Decrypt(bytes, encryptionKey);
            var lines = decrypted.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var line in lines)
            {
                var parts = line.Split(';');
                var name = parts[0];
                var value = parts[1];
                var pair = stats.Single(p => p.Key.name == name);

                stats[pair.Key] = Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// Writes all stats as name;value lines, scrambles the text and overwrites the file;
        /// failures are logged rather than thrown.
        /// </summary>
        private void WriteOriginStats(bool atExit = false)
        {
            var builder = new StringBuilder();
            foreach (var kvp in stats)
            {
                var line = $"{kvp.Key.name};{kvp.Value}";
                builder.AppendLine(line);
            }

            try
            {
                File.WriteAllBytes(OriginStatsFile, Encrypt(builder.ToString(), encryptionKey));
            }
            catch (Exception e)
            {
                LogModule<LogModuleConfigs.Global>.e("WriteOriginStats failed because of " + e.Message);
            }
        }

        private byte[] Encrypt(string text, string key)
        {
            return Encoding.Default.GetBytes(EncryptOrDecrypt(text, key));
        }

        private string Decrypt(byte[] bytes, string key)
        {
            return EncryptOrDecrypt(Encoding.Default.GetString(bytes), key);
        }

        /// <summary>
        /// XORs each character with the key character at the same position modulo the key length,
        /// so applying it twice restores the text; with a 3-character key, character 5 uses key
        /// character 2.
        /// </summary>
        private string EncryptOrDecrypt(string text, string key)
        {
            var result = new StringBuilder();

            for (int c = 0; c < text.Length; c++)
                result.Append((char) ((uint) text[c] ^ (uint) key[c % key.Length]));

            return result.ToString();
        }

        public void Invite(string friendID, string connectMessage)
        {
            Debug.Log("Friend Invitation not implemented in ORIGIN SDK");
        }

        public string Nickname()
        {
            return Environment.UserName;
        }

        public string FriendName(ulong ID)
        {
            return "Friend";
        }

        public string ID()
        {
            return "0";
        }

        public FriendGUIDetails[] FriendsInfo()
        {
            return null;
        }
    }

    [SerializeField]
    [InspectorShowIf(nameof(ShowSteamAppID))]
    private uint appID;

    /// <summary>
    /// Inspector visibility switches: the app ID shows only for the Steam backend and the ID fields
    /// only for Origin.
    /// </summary>
    private bool ShowSteamAppID => impl is SteamSDK;
    private bool ShowOriginIDs => impl is OriginSDK;

    /// <summary>
    /// Path of the CSV read by FillOriginIDs.
    /// </summary>
    [SerializeField]
    [InspectorShowIf(nameof(ShowOriginIDs))]
    private string csvOriginIDs;
    [SerializeField]
    [InspectorShowIf(nameof(ShowOriginIDs))]
    private Dictionary<Achievement, string> originIDs = new Dictionary<Achievement, string>();
    /// <summary>
    /// Inspector button that fills originIDs from the CSV. Rows whose first cell contains
    /// digits/digits are data rows; column 1 is the Origin ID and column 2 is the achievement name.
    /// </summary>
    [InspectorShowIf(nameof(ShowOriginIDs))]
#pragma warning disable SA1201
    [InspectorButton]
    private void FillOriginIDs()
    {
        var regex = new Regex(@"\d+/\d+");
        var lines = new List<string>();
        using (var fs = new StreamReader(csvOriginIDs))
        {
            lines = CSVParser.GetLines(fs.ReadToEnd());
        }

        foreach (var line in lines)
        {
            var items = CSVParser.GetLine(line);
            var firstLine = items.FirstOrDefault();
            // IsMatch is unanchored, so any first cell containing a pattern such as 12/3
            // qualifies; other rows, such as headers, are skipped.
            if (firstLine != null && regex.IsMatch(firstLine))
            {
                // Single throws unless exactly one achievement has that name; a row with first
                // cell 1/2, ID 123 and achievement name X maps X to 123.
                var ach = Achievements.Achs.Single(ach1 => ach1.name == items[2]);
                originIDs[ach] = items[1];
            }
        }
    }
#pragma warning restore SA1201

    #endregion
}
