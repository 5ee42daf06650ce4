using System;

namespace Balance
{
    /// <summary>
    /// Settings of the world: the base config, the stories, the game modes, the version and the
    /// developer flags.
    /// </summary>
    public class WorldGenerationSettings : BalanceObject<WorldGenerationSettings>
    {
        public ArcticBaseConfig ArcticBaseConfig;

        public StoryList story;

        /// <summary>
        /// The story that carries a game over from older saves.
        /// </summary>
        public StoryList migrationStory;

        public RegimeConfig SinglePlayer;

        public RegimeConfig MultiPlayer;

        /// <summary>
        /// What a hero wears when no outerwear is put on.
        /// </summary>
        public Outerwear DefaultOuterwear;

        public AssetRef<AnomalyLights> AnomalyLightsPrefab;

        /// <summary>
        /// Marker shown where a hero is sent.
        /// </summary>
        public AssetRef<HeroDestinationMarker> CharacterTarget;

        /// <summary>
        /// How far around a hero tasks are lit, in world units.
        /// </summary>
        public float aroundVisibleDistance = 3f;

        public DoorSettings Door;

        public WallSettings Wall;

        public EditorSettings Editor;

        [Serializable]
        public class DoorSettings
        {
            public float HintTime = 2f;
        }

        [Serializable]
        public class WallSettings
        {
            /// <summary>
            /// Outside walls facing this way get snow on the roof.
            /// </summary>
            public GridAnchor roofShowAnchor;
        }

        /// <summary>
        /// The game version and developer switches.
        /// </summary>
        [Serializable]
        public class EditorSettings
        {
            public int versionMajor = 1;

            public int versionFeature;

            public int versionBugfix;

            /// <summary>
            /// Game version given to the co-op service; only equal versions meet.
            /// </summary>
            public string versionCoop = "1.0";

            public string versionCoopChat = "1.0";

            public bool testGeneration;

            public bool dxDiagOff = true;

            public bool hideInteractionPoints = true;

            public bool tryPathsFallback = true;

            public bool logCharacterAgent;

            public bool logCharacterMoving;

            public bool logHeroCoolPosToDie;

            public bool logMuteSounds;
        }
    }
}
