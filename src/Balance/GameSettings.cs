/*
 * A serialized balance asset that holds game-wide tuning values: time, networking, inventory,
 * sound, jacket, logging and character counts, grouped into nested serializable classes. Its
 * singleton Instance is assigned by GameBalanceSingletones.Reset from a serialized reference, and
 * other code reads values through that Instance, as GameLoadingScreen does with
 * delayFramesAfterClickOnLoadingScreen. The only logic is the WorldGenerationSettings getter. It
 * searches the loaded scene once for a WorldGenerationProxy and prefers that proxy's settings over
 * the asset's own. Several groups are get-only auto properties with private setters, so code
 * outside the class can read them but not replace them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Balance
{
    public class GameSettings : SingletonBalanceObject<GameSettings>
    {
        /// <summary>
        /// Cached result of the one-time scene search in WorldGenerationSettings; it stays null
        /// when no proxy was found. It is not serialized, so it is never written into the asset.
        /// </summary>
        [NonSerialized]
        private WorldGenerationProxy proxy;

        /// <summary>
        /// Records that the scene search has already run. It is not serialized, so each loaded
        /// instance starts with false and searches once.
        /// </summary>
        [NonSerialized]
        private bool once;

        /// <summary>
        /// Fallback returned by WorldGenerationSettings whenever no proxy is cached or the cached
        /// proxy has been destroyed.
        /// </summary>
        [SerializeField]
        private WorldGenerationSettings worldGenerationSettings;

        public GameSettings.IsomestricSettings isometricSettings;

        /// <summary>
        /// Space(1000f) only inserts 1000 pixels of empty Inspector space above this field; it has
        /// no effect at runtime.
        /// </summary>
        [Space(1000f)]
        public float timeScale = 60f;

        public float updateRateSec = 1f;

        public GameSettings.NetworkSettings networkSettings;

        public int pathfindingIterationsPerFrame = 100;

        public float loadingZoneTime = 1.5f;

        public bool devConsoleEnabled = true;

        public ResourceSettings resourcesSettings;

        public TagSettings tagSettings;

        public StatSettings statTypeSettings;

        public VisualSettings visual;

        public TutorialSettings tutorialSettings;

        public SaveSettings save;

        public CheatSettings cheats;

        /// <summary>
        /// Unlike the other nested settings fields, this one is created inline, so a freshly
        /// constructed GameSettings already has a Coop object.
        /// </summary>
        public CoopSettings Coop = new CoopSettings();

        /// <summary>
        /// FullInspector shows this field in the Inspector only while the member named
        /// DontUnlockByAchievements evaluates to true.
        /// </summary>
        [FullInspector.InspectorShowIf("DontUnlockByAchievements")]
        public int openedCharactersCount;

        public int unlockedCharactersCount;

        public int charactersCount;

        public int minCharactersToStart;

        public int delayFramesAfterClickOnLoadingScreen;

        public GameSettings.DayDuration dayDuration;

        public GameSettings.GameLogSettings gameLogSettings;

        public Effect SleepEffect;

        public bool debugPathVisualizer;

        public int zonesCount;

        public Sprite alienShipImage;

        public string feedbackURL;

        public RevisionVersion revision;

        /// <summary>
        /// Returns the scene proxy's settings when one exists, otherwise the serialized
        /// worldGenerationSettings.
        /// </summary>
        public WorldGenerationSettings WorldGenerationSettings
        {
            get
            {
                // FindObjectOfType scans all loaded objects, so it runs only on the first read. A
                // proxy that appears later is never picked up because once stays true.
                if (!this.once)
                {
                    this.once = true;
                    this.proxy = (Object.FindObjectOfType(typeof(WorldGenerationProxy)) as WorldGenerationProxy);
                }
                // Unity's overloaded == makes a destroyed proxy compare equal to null, so the
                // getter falls back to the serialized settings after the proxy's scene unloads.
                return (!(this.proxy == null)) ? this.proxy.WorldGenerationSettings : this.worldGenerationSettings;
            }
        }

        /// <summary>
        /// This is the member named by the InspectorShowIf attribute on openedCharactersCount. Its
        /// private setter means only this class can change it.
        /// </summary>
        public bool DontUnlockByAchievements { get; private set; }

        public bool SecretAchievement { get; private set; }

        public bool ArcticTripEnable { get; private set; }

        public GameSettings.InventorySettings Inventory { get; private set; }

        public GameSettings.SoundSettings soundSettings { get; private set; }

        public GameSettings.JacketSettings jacketSettings { get; private set; }

        /// <summary>
        /// Two float z offsets, one for the initial wall and one for walls in general. Both default
        /// to 0.
        /// </summary>
        [Serializable]
        public class IsomestricSettings
        {
            public float initWallZOffset;

            public float wallZOffset;
        }

        /// <summary>
        /// Multiplayer synchronization, reconnection and failure-handling options. Most flags
        /// default to true, and time values mix float and double fields, so callers must match each
        /// field's type.
        /// </summary>
        [Serializable]
        public class NetworkSettings
        {
            public bool enableMultiplayerTimeSync;

            public bool enabledMultiplayerRegimeRandom;

            public bool checkFailedConnections;

            public bool forceReloadWhenReconnect;

            /// <summary>
            /// States listed here are compared by the CharacterState.StateType enum value; an empty
            /// or null list holds no states.
            /// </summary>
            public List<CharacterState.StateType> ingoreCharacterStateForSync;

            public bool skipSyncEffectInAnabiosys;

            public bool skipSyncItemsInAnabiosys;

            public float lerpSetPosAnomaly = 0.1f;

            public double maxUnsyncTaskTime = 1.0;

            public float syncCharacterState = 1f;

            public float updateCharacterStatsSpeedTime = 0.2f;

            public double stateMaxChangeInSec = 1.0;

            public double clientServerTimeDiffThreshold = 0.01;

            public int clientServerTickUnsyncThreshold = 2;

            public bool enableWaitingRemoteTaskFinish = true;

            public float taskCancelRemainTime = 0.5f;

            public double taksStartDelay = 0.5;

            public double multiplayerRegimeRandomSyncInterval = 10.0;
            
            public double maxDeltaTimeForMultiplyer = 0.5;

            public bool logErrorIfOverflowMaxDeltaTime = true;

            public bool clampMaxDeltaTime = true;

            public int maxFailedConnections = 5;

            public float waitReconnectingPlayerTime = 300f;

            public bool disconectIfExceptionOccurs = true;

            public bool closeRoomIfNotCancelableTask = true;

            public bool reloadGameIfNotCacelableTaskWhenReconnect = true;

            public bool forceReloadWhenReconnectInFinalZone = true;

            // Additional checks when we try to determine whether we are reached our task position
            public bool additionalCheckOnReachTask = true;

            // Distance from NavMeshAgent position to surface
            public float agentDistanceErrorForStartTask = 0.05f;

            public bool pauseAllRPCWhenReconecting = true;

            // Do we disconnect all players whern someone disconnected?
            public bool disconnectAllifSomeoneDisconnected = true;
        }

        /// <summary>
        /// Three ints that code outside this class can read but cannot assign.
        /// </summary>
        [Serializable]
        public class DayDuration
        {
            public int startAt { get; private set; }

            public int sleepTime { get; private set; }

            public int endsAt { get; private set; }
        }

        /// <summary>
        /// Limits for the stored log and the in-game log, plus a fade time; all are read-only
        /// outside this class.
        /// </summary>
        [Serializable]
        public class GameLogSettings
        {
            public int MaxLogMessagesCount { get; private set; }

            public int InGameLogMaxMessagesCount { get; private set; }

            public float LogMessageFadeTime { get; private set; }
        }

        /// <summary>
        /// Stack size, the time used for the remove-item confirmation, and the pouch properties;
        /// all are read-only from outside.
        /// </summary>
        [Serializable]
        public class InventorySettings
        {
            public int StackCount { get; private set; }

            public float RemoveItemConfirmationTime { get; private set; }

            public CommonProps Pouch { get; private set; }
        }

        /// <summary>
        /// Music clips plus SoundConfig entries, mostly in appear/close pairs for each window and
        /// male/female pairs for character sounds. Both amplifiers default to 1, and
        /// FinalZoneMaxDistance defaults to 150.
        /// </summary>
        [Serializable]
        public class SoundSettings
        {
            public AudioClip idleMusic;

            public AudioClip actionMusic;

            public SoundConfig mensBreathSounds;
            public SoundConfig womensBreathSounds;
            public SoundConfig mensSnoreSounds;
            public SoundConfig womensSnoreSounds;

            public SoundConfig manDamageSound;
            public SoundConfig womanDamageSound;

            public SoundConfig inventoryAppearsSound;
            public SoundConfig inventoryCloseSound;

            public SoundConfig exchangedWindowAppearsSound;
            public SoundConfig exchangedWindowCloseSound;

            public SoundConfig newItemSound;

            public SoundConfig brokenToolSound;

            public SoundConfig wearJacketSound;

            public SoundConfig buttonClickSound;

            public SoundConfig characterSelect;

            public SoundConfig cantMoveToTargetClick;
            public SoundConfig moveToTargetClick;

            public SoundConfig cantDoTaskClick;
            public SoundConfig doTaskClick;

            public SoundConfig inGameMenuAppears;
            public SoundConfig inGameMenuClose;
            
            public SoundConfig toolsWindowAppears;
            public SoundConfig toolsWindowClose;

            public SoundConfig mapAppears;
            public SoundConfig mapClose;

            public SoundConfig bioAppears;
            public SoundConfig bioClose;

            public SoundConfig logPanelAppears;
            public SoundConfig logPanelClose;

            public SoundConfig mapClick;

            public SoundConfig freezingSound;

            public SoundConfig loreWindowAppears;
            public SoundConfig loreWindowClose;

            public SoundConfig recipeWindowAppears;
            public SoundConfig recipeWindowClose;

            public SoundConfig repairSound;
            public SoundConfig cultistSound;
            public SoundConfig toolBrokenSound;

            public SoundConfig dialogAppearSound;

            public SoundConfig blizzardSnowStorm;
            public SoundConfig StreetSnowStorm;
            /// <summary>
            /// This field has no initializer, so it is 0 unless set in the asset.
            /// </summary>
            public float SnowStormFadeDuration;

            public float musicAmplifier = 1f;

            public float soundAmplifier = 1f;

            public float FinalZoneMaxDistance = 150f;
        }

        /// <summary>
        /// Three float timings for the jacket, each defaulting to 0 unless set in the asset.
        /// </summary>
        [Serializable]
        public class JacketSettings
        {
            // Temperature value when player became defrozen
            public float defrostTemperature;

            // Time to wait before snow appears after jacket was put on
            public float appearSnowTime;

            // Time to wait before snow disappears after jacket was put off
            public float disappearSnowTime;
        }
    }
}
