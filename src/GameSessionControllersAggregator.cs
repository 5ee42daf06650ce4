/*
 * Runs one game session as a scene singleton: it creates the time controller, environment, regime
 * and story controllers, loads the save, builds the dungeon, and saves the world back to JSON.
 * AwakeSingleton does the synchronous setup. The FinishAwakeSingleton coroutine then waits for the
 * dungeon to sync, starts the timer and stories, waits for other players and opens the UI windows.
 * Saving goes through the static Save, which applies its skip rules, raises the save events and
 * calls SaveWorld. SaveWorld, CheckSaveFile and LoadSave each change global FullSerializer
 * settings for one pass and restore them in a finally block, so other serializer users see the
 * settings unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Balance;
using Balance.NPC;
using FullInspector;
using FullSerializer;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = System.Random;
using TileMap = Balance.TileMap;

public class GameSessionControllersAggregator : SingletonComponent<GameSessionControllersAggregator> {

    public const string worldSceneName = "world";
    public const string mainMenuSceneName = "MainMenuScene";

    private StoryController storyController;
    /// <summary>
    /// A second story controller on the same environment. It is initialised with the migration
    /// story and no saved quests, and it is not written to the save, unlike storyController.
    /// </summary>
    private StoryController migrationController;
    private TimeController timeController;
    private GameMetaController metaController;

    public IGameSessionEnvironment env;

    [SerializeField]
    ArcticBaseDungeon arcticBasePrefab;
    ArcticBaseDungeon arcticBase;

    [SerializeField]
    bool forceLoadFinalScene;

    public event Action OnSaveGame;
    public event Action OnBeforeSaveGame;

    public IGameRegime regime { get; private set; }
    public IGameTimeScheduler scheduler { get { return timeController; } }
    public IProgressActions progress { get { return env.ProgressActions; } }
    public ArcticBaseEntity world { get { return env.world; } }
    public IStory story { get { return storyController; } }
    /// <summary>
    /// Always true in single player. In multiplayer only the Photon master client counts as host.
    /// </summary>
    public bool IsHost { get { return !MainMenuScene.MultiplayerSelected || PhotonNetwork.isMasterClient; } }
    public bool IsMultiPlayer { get { return MainMenuScene.MultiplayerSelected; } }
    public MultiPlayer coop { get { return regime as MultiPlayer; } }
    /// <summary>
    /// Reads through env.world, so it is usable only after BuildOrLoad has produced the world.
    /// </summary>
    public Random random { get { return env.world.Random; } }

    /// <summary>
    /// Taken from the save in LoadSave and advanced by SetNextFinalZone. SaveWorld writes it back,
    /// and Save and IsFinalZone read its type.
    /// </summary>
    Balance.ArcticBaseConfig.ZoneIndex selectedZone = new Balance.ArcticBaseConfig.ZoneIndex();
    public bool IsFinalZone { get { return selectedZone.type == Balance.ZoneListType.Final; } }
    public ArcticBaseDungeon Dungeon { get { return arcticBase; } }

    public static string GetFullSavePath(string file) {
        return Path.Combine(Paths.privateDataPath, file);
    }

    /// <summary>
    /// Earlier save names. OldSaveExist tests them, and single-player ClearWorld deletes any that
    /// exist.
    /// </summary>
    static string[] oldSaveFileNames = {"save.json", "save1.json", "save2.json", "save_0_1.json"};
    public static string saveFileName = "save_1_0.json";
    public static bool OldSaveExist { get { return oldSaveFileNames.Any(f => File.Exists(GetFullSavePath(f))); } }
    public static bool SingleSaveExist { get { return File.Exists(GetFullSavePath(saveFileName)); } }
    public static bool SaveExist { get { return File.Exists(SavePath); } }
    /// <summary>
    /// In multiplayer the file name comes from NetworkSessions for the current Photon room, so
    /// PhotonNetwork.room must be set whenever multiplayer is selected.
    /// </summary>
    public static string SavePath {
        get {
            if (MainMenuScene.MultiplayerSelected) {
                return GetFullSavePath(NetworkSessions.GetSaveForRoom(PhotonNetwork.room.Name)); 
            } else {
                return GetFullSavePath(saveFileName); 
            }
        }
    }

    /// <summary>
    /// While true, static Save still runs its early steps but raises no save events and writes
    /// nothing. AwakeSingleton and ClearWorld reset it to false.
    /// </summary>
    public static bool supressSaving = false;

    /// <summary>
    /// The order matters. The regime is built with the time controller, gameEnv.story is set before
    /// the world is built, and LoadSave runs before BuildOrLoad because it sets selectedZone and
    /// R.Seed and returns the data the build consumes.
    /// </summary>
    protected override void AwakeSingleton() {
        NetworkLog.Enabled = false;
        // Static fields survive Unity scene reloads, so the item budgets are reset at the start of
        // every session.
        ResetStatics();

        gameObject.AddComponent<CharacterMoveController>();
        timeController = gameObject.AddComponent<TimeController>();
        var gameEnv = new GameSessionEnvironment();
        gameEnv.IsMultiplayer = IsMultiPlayer;
        env = gameEnv;

        PhotonNetwork.BackgroundTimeout = float.MaxValue;

        if (!MainMenuScene.MultiplayerSelected) {
            regime = new SinglePlayer(timeController);
        } else {
            regime = new MultiPlayer(timeController);
        }

        migrationController = new StoryController(gameEnv);
        storyController = new StoryController(gameEnv);
        gameEnv.story = storyController;

        arcticBase = Scene.Instantiate(arcticBasePrefab);
        supressSaving = false;
        var save = LoadSave();
        // The tutorial zone is forced even on a save that was loaded. In single player, LoadSave
        // already returns a fresh save when the tutorial is selected.
        if (MainMenuScene.TutorialSelected) {
            save.selectedZone.type = Balance.ZoneListType.Tutorial;
        }

        if (forceLoadFinalScene) {
            log.e("Force load final scene [unckeck in Controllers]");
            save.selectedZone.type = Balance.ZoneListType.Final;
        }

        // The world is built from the save, or generated when the save is fresh. The dungeon then
        // exposes syncCoroutine, which the rest of startup waits on.
        arcticBase.BuildOrLoad(gameEnv, save, B.worldGeneration.ArcticBaseConfig, MainMenuScene.isEasyMode);
        log.i("Is Easy Mode: {0}", R.game.world.isEasyMode.ToString());

        StartCoroutine(FinishAwakeSingleton(gameEnv, save));
    }
    IEnumerator FinishAwakeSingleton(GameSessionEnvironment gameEnv, GameSessionSave save) {

        // Nothing below runs until the dungeon finishes syncing, so the timer and stories never
        // see a half-built world.
        yield return arcticBase.syncCoroutine;

        LoadingScreen.UpdateProgress(0f);
        yield return null;

        // For generation testing, the world report is placed on the system clipboard through a
        // TextEditor select-and-copy and also shown in a message box.
        if (B.worldGeneration.Editor.testGeneration) {
            var fullInfo = gameEnv.world.PrintInfo();
            var te = new TextEditor();
            te.text = fullInfo;
            te.SelectAll();
            te.Copy();
            MessageBox.ShowConfirmMessage(fullInfo, Restart);
        }

        NavMesh.pathfindingIterationsPerFrame = B.gameSettings.pathfindingIterationsPerFrame;
        // The timer resumes from the saved elapsed seconds. A fresh save carries the default of 0.
        timeController.Init(gameEnv, save.timeSinceStart);

        LoadingScreen.UpdateProgress(0f);
        yield return null;
        // Started as a separate coroutine and not awaited, so the stop-until-loaded logic runs
        // alongside the story setup and the wait for other players.
        StartCoroutine(WaitForLoading());
        // Saved quests feed the main story, and the list is null on a fresh save. The migration
        // story always starts without saved quests.
        storyController.InitStory(B.worldGeneration.story, save.quests, true);
        migrationController.InitStory(B.worldGeneration.migrationStory, null, false);

        if (IsMultiPlayer) {
            // Polled once per frame, with the loading screen kept in its waiting state until the
            // regime reports that every player is ready.
            while (R.game.regime.IsWatingOtherPlayersForStartGame) {
                LoadingScreen.WaitingOtherPlayers();
                yield return null;
            }
        }

        timeController.StartTimer();
        LoadingScreen.LoadComplete();

        var panel = SceneObj<GamePanel>.SceneInstance;
        panel.ShowToolsWindow(false);
        // The flag is raised only while the four windows are instantiated and is cleared straight
        // after.
        panel.avoidDialogEvents = true;
        panel.InstantiateInventory();
        panel.InstantiateMapWindow();
        panel.InstantiateBioWindow();
        panel.InstantiateToolsWindow();
        panel.avoidDialogEvents = false;


        // The regime is told last, after the timer is running and the UI exists.
        regime.FinishGameLoading();
    }
    IEnumerator WaitForLoading() {

        // Stops time for the whole loading screen. The loop below calls Continue repeatedly until
        // IsStopped turns false, rather than once.
        if (!timeController.IsStopped()) {
            timeController.Stop();
        }

        yield return new WaitWhile(() => LoadingScreen.IsLoading);

        while (timeController.IsStopped()) {
            timeController.Continue();
        }

    }


    void ResetStatics() {
        Balance.ItemProbabilityTable.ResetBudgets();
    }

    /// <summary>
    /// Keeps scene objects out of saves. Any GameObject or MonoBehaviour member logs an error and
    /// is written as JSON null, and on reading it becomes null with a logged error. CreateInstance
    /// returns null because no instance is ever rebuilt.
    /// </summary>
    class GameObjectAndMonoBehaviourValidator : fsConverter
    {
        public override bool CanProcess(Type type) {
            if (type == typeof(GameObject)) {
                return true;
            } else {
                return typeof(MonoBehaviour).IsAssignableFrom(type);
            }
        }

        public override bool RequestCycleSupport(Type storageType) {
            return false;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) {
            if (storageType == typeof(GameObject)) {
                GameObject go = (GameObject) instance;
                log.e("Try serialize " + (go != null ? go.name : "null object"));
            } else {
                MonoBehaviour monoBehaviour = (MonoBehaviour) instance;
                log.e("Try serialize " + (monoBehaviour != null ? monoBehaviour.name : "null object"));
            }


            serialized = fsData.Null;
            return fsResult.Success;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            log.e("Try deserialize GameObject or Monobehavour: \n" + fsJsonPrinter.PrettyJson(data) + " \ntype " + storageType);
            instance = null;
            return fsResult.Success;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return null;
        }
    }

    /// <summary>
    /// Saves a BalanceObject as a reference rather than its contents, as a dictionary with keys
    /// "bName" and "bType". Reading looks the pair up in the runtime cache.
    /// </summary>
    class BalanceObjectSerializer : fsConverter
    {
        public override bool CanProcess(Type type) {
            return typeof(BalanceObject).IsAssignableFrom(type);
        }

        public override bool RequestCycleSupport(Type storageType) {
            return false;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) {

            if (instance == null) {
                serialized = fsData.Null;
                return fsResult.Success;
            }

            var balance = (BalanceObject)instance;
            var result = fsResult.Success;

            serialized = fsData.CreateDictionary();
            var dict = serialized.AsDictionary;

            result += SerializeMember(dict, "bName", balance.AccessName);
            result += SerializeMember(dict, "bType", balance.AccessType);

            return result;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType) {
            // A null entry succeeds and leaves the instance as it was.
            if (data.IsNull) {
                return fsResult.Success;
            }

            var result = fsResult.Success;

            Type type;
            string name;

            var dict = data.AsDictionary;

            result += DeserializeMember(dict, "bName", out name);
            result += DeserializeMember(dict, "bType", out type);

            BalanceObject bo;
            // A failed lookup adds a failure to the result, but instance is still assigned
            // whatever the lookup produced.
            if (!SingletonBalanceObject<BalanceObjectsRuntimeCache>.Instance.GetBalanceObject(type, name, out bo)) {
                result += fsResult.Fail("Can't find balance object " + fsJsonPrinter.PrettyJson(data));
            }

            instance = bo;
            return result;
        }

        public override object CreateInstance(fsData data, Type storageType) {
            return null;
        }
    }

    /// <summary>
    /// Round-trips a SerializableTexture2D as name, width, height, format and raw pixel bytes.
    /// CreateInstance first builds an empty texture without mipmaps from the first four fields,
    /// then TryDeserialize loads the bytes into it and applies them.
    /// </summary>
    class Texture2DConverter : fsConverter
    {
        public override bool CanProcess(Type type) {
            return (type == typeof(SerializableTexture2D));
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType) {
            // Depends on CreateInstance having made the texture. A null Texture fails instead of
            // loading.
            var texture = (SerializableTexture2D)instance;

            if (texture.Texture == null) {
                return fsResult.Fail("texture.Texture == null");
            }

            byte[] data2;
            var result = DeserializeMember(data.AsDictionary, "bytes", out data2).AssertSuccess();
            texture.Texture.LoadRawTextureData(data2);
            texture.Texture.Apply();
            return result;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) {
            var texture = (SerializableTexture2D)instance;

            // A missing texture is written as null but still reported as a failure.
            if (texture.Texture == null) {
                serialized = fsData.Null;
                return fsResult.Fail("texture.Texture == null");
            }

            serialized = fsData.CreateDictionary();

            var bytes = texture.Texture.GetRawTextureData();

            var result = fsResult.Success;

            result += SerializeMember(serialized.AsDictionary, "name", texture.Texture.name);
            result += SerializeMember(serialized.AsDictionary, "width", texture.Texture.width);
            result += SerializeMember(serialized.AsDictionary, "height", texture.Texture.height);
            result += SerializeMember(serialized.AsDictionary, "format", texture.Texture.format);
            result += SerializeMember(serialized.AsDictionary, "bytes", bytes);

            return result.AssertSuccess();
        }

        public override object CreateInstance(fsData data, Type storageType) {
            string name;
            int width, height;
            TextureFormat format;
            fsResult r;
            r = DeserializeMember(data.AsDictionary, "name", out name); r.AssertSuccess();
            r = DeserializeMember(data.AsDictionary, "width", out width); r.AssertSuccess();
            r = DeserializeMember(data.AsDictionary, "height", out height); r.AssertSuccess();
            r = DeserializeMember(data.AsDictionary, "format", out format); r.AssertSuccess();

            var texture = new SerializableTexture2D();
            texture.Texture = new Texture2D(width, height, format, false);
            texture.Texture.name = name;
            texture.Texture.Apply();

            return texture;
        }
    }

    /// <summary>
    /// Turns off the soft god mode cheat first, even when the save is then skipped. Final zones and
    /// non-master multiplayer clients never save through here.
    /// </summary>
    public static void Save() {

        B.gameSettings.cheats.softGodMode = false;

        if (SingletonComponent<GameSessionControllersAggregator>.Instance.selectedZone.type == ZoneListType.Final) {
            log.w("Skip save in final location");
            return;
        }

        if (MainMenuScene.MultiplayerSelected && !PhotonNetwork.isMasterClient) {
            log.w("Skip save for non-master client");
            return;
        }

        // Runs before the supressSaving check, so prop touch effects are removed even when nothing
        // is then written.
        var touchEventTriggers = FindObjectsOfType<PropsTouchEventTrigger>();
        foreach (var t in touchEventTriggers) {
            t.RemoveAllEffects();
        }

        // A write needs four things: saving is not suppressed, the game was entered from the main
        // menu, it is not the tutorial, and the instance exists. OnBeforeSaveGame fires, then
        // OnSaveGame, then SaveWorld.
        if (!supressSaving && MainMenuScene.FromMainMenuScene && !MainMenuScene.TutorialSelected && SingletonComponent<GameSessionControllersAggregator>.Instance != null) {
            if (SingletonComponent<GameSessionControllersAggregator>.Instance.OnBeforeSaveGame != null) {
                SingletonComponent<GameSessionControllersAggregator>.Instance.OnBeforeSaveGame();
            }

            if (SingletonComponent<GameSessionControllersAggregator>.Instance.OnSaveGame != null) {
                SingletonComponent<GameSessionControllersAggregator>.Instance.OnSaveGame();
            }

            SingletonComponent<GameSessionControllersAggregator>.Instance.SaveWorld();
        }
    }


    /// <summary>
    /// Moves to the next final zone and saves. From Common at any index it goes to Final index 0,
    /// and from Final index 1 it goes to Final index 2. Other types keep their index and become
    /// Final.
    /// </summary>
    public bool SetNextFinalZone() {

        if (selectedZone.type == ZoneListType.Common) {
            selectedZone.index = 0;
        } else if (selectedZone.type == ZoneListType.Final) {
            ++ selectedZone.index;
        }
        selectedZone.type = ZoneListType.Final;

        if (OnSaveGame != null) {
            OnSaveGame();
        }

        // Effects on non-hero characters are stopped and anomalies removed before the squad is
        // serialized.
        var sq = R.game.world.squad;

        var squad = sq.CharactersExceptHeroes;
        squad.ForEach(c => {
            c.Instance.EffectsApplier.Stop();
        });

        sq.RemoveAnomaliesAnyway();

        // Calls SaveWorld directly, which bypasses the Final-zone skip in static Save. Because the
        // zone is now Final, the world is written as null.
        SaveWorld();
        // The written file is read back. If it does not deserialize, a dialog returns the player
        // to the main menu, the file is kept with a corrupted suffix and deleted, and false is
        // returned.
        if (!CheckSaveFile() ) {
            YesNoMessageBox.Show("Save_Corrupted_Message", "save_expired_ok", string.Empty, null, _ => {
                SceneManager.LoadSceneAsync(mainMenuSceneName);
            }, true, true);
            ClearWorld(true);
            return false;
        }

        // Only a save that passed the read-back is sent through the regime.
        R.game.regime.SendSaveFile();

        return true;
    }

    void OnApplicationQuit() {
        // Saves on quit only outside tests, while a character is controlled and the game-over UI
        // is not shown.
        if (!GameTest.IsTest && InputController.CurrentCharacter != null && !GameOverUI.active) {
            Save();
        }
    }

    /// <summary>
    /// In multiplayer this removes the current Photon session. In single player it deletes the
    /// current save and all old-named saves. If copySaveAsCorrupted is set, the current save is
    /// first copied to its path plus ".corrupted_" and the log timestamp.
    /// </summary>
    public static void ClearWorld(bool copySaveAsCorrupted = false) {

        supressSaving = false;

        if (MainMenuScene.MultiplayerSelected) {
            PhotonConnection.instance.RemoveCurrentSession();
        } else {

            if (SaveExist) {
                if (copySaveAsCorrupted) {
                    File.Copy(SavePath, SavePath + ".corrupted_" + SingletonComponent<DistrustReleaseLog>.Instance.Timestamp);
                }
                File.Delete(SavePath);
            }

            foreach (var save in oldSaveFileNames) {
                var path = GetFullSavePath(save);
                if (File.Exists(path)) {
                    File.Delete(path);
                }
            }

        }
    }

    /// <summary>
    /// Serializes a GameSessionSave with default member rules, NotSerializedAttribute added to the
    /// ignore list and enums written as integers. The original global settings are restored in
    /// finally, even if serialization throws.
    /// </summary>
    void SaveWorld() {

        var origMemberSerialization = fsConfig.DefaultMemberSerialization;
        var origIgnoreAttr = fsConfig.IgnoreSerializeAttributes;
        var origEnumsAsInteger = fsConfig.SerializeEnumsAsInteger;

        try {
            var serializerOld = new fsSerializer();

            fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            fsConfig.IgnoreSerializeAttributes = fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof(NotSerializedAttribute));
            fsConfig.SerializeEnumsAsInteger = true;

            // Balance objects become name and type references, textures become raw bytes, and
            // asset references go through the runtime serializer.
            serializerOld.AddConverter(new BalanceObjectSerializer());
            serializerOld.AddConverter(new Texture2DConverter());
            serializerOld.AddConverter(new BalanceAssetRefSerializerRuntime());

            var save = new GameSessionSave {
                world = selectedZone.type == ZoneListType.Final ? null : SingletonComponent<GameSessionControllersAggregator>.Instance.world,
                version = Application.version,
                versionMajor = B.worldGeneration.Editor.versionMajor,
                versionFeature = B.worldGeneration.Editor.versionFeature,
                versionBugfix = B.worldGeneration.Editor.versionBugfix,
                selectedZone = selectedZone,
                squad = this.world.squad,
                seed = R.Seed,
                isEasyMode = this.world.isEasyMode,
                quests = this.storyController.Quests.ToList(),
                timeSinceStart = SingletonComponent<GameSessionControllersAggregator>.Instance.timeController.TimeSinceStartInSec
            };

            fsData data;
            // A failed serialization goes to AssertSuccess before anything is written. The file is
            // then replaced as compressed JSON.
            serializerOld.TrySerialize(save, out data).AssertSuccess();

            var fullSavePath = !MainMenuScene.MultiplayerSelected ? SavePath : GetFullSavePath(NetworkSessions.GetSaveForRoom(PhotonNetwork.room.Name));
            using (var writer = File.CreateText(fullSavePath)) {
                fsJsonPrinter.CompressedJson(data, writer);
            }
        } finally {
            fsConfig.DefaultMemberSerialization = origMemberSerialization;
            fsConfig.IgnoreSerializeAttributes = origIgnoreAttr;
            fsConfig.SerializeEnumsAsInteger = origEnumsAsInteger;
        }

        log.i("GAME SAVED TO " + SavePath);
    }

    /// <summary>
    /// Checks that the current save can be read back with the same settings and converters as
    /// LoadSave. It returns false for a missing file, a failed result or a null save.
    /// </summary>
    public static bool CheckSaveFile() {
        if (!SaveExist) {
            return false;
        }

        var start = Time.realtimeSinceStartup;

        var origMemberSerialization = fsConfig.DefaultMemberSerialization;
        var origIgnoreAttr = fsConfig.IgnoreSerializeAttributes;
        var origEnumsAsInteger = fsConfig.SerializeEnumsAsInteger;

        // The result starts as a failure, so an OutOfMemoryException that skips deserialization
        // still ends in false, after the timing log. Any other exception returns false at once.
        var resultDesiarizeOld = fsResult.Fail("Exception");
        GameSessionSave saveOld = null;
        try {
            fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            fsConfig.IgnoreSerializeAttributes = fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof(NotSerializedAttribute));
            fsConfig.SerializeEnumsAsInteger = true;

            fsData dataOld;
            var savePath = !MainMenuScene.MultiplayerSelected ? SavePath : GetFullSavePath(NetworkSessions.GetSaveForRoom(PhotonNetwork.room.Name));
            using (var saveFile = File.OpenText(savePath)) {
                dataOld = fsJsonParser.Parse(saveFile.ReadToEnd());
            }
            {
                var serializerOld = new fsSerializer();
                serializerOld.AddConverter(new BalanceObjectSerializer());
                serializerOld.AddConverter(new Texture2DConverter());
                serializerOld.AddConverter(new BalanceAssetRefDeserializer());
                saveOld = new GameSessionSave();
                resultDesiarizeOld = serializerOld.TryDeserialize(dataOld, ref saveOld);
            }
        } catch (Exception e) {
            if (!(e is OutOfMemoryException)) {
                return false;
            }
        } finally {
            fsConfig.DefaultMemberSerialization = origMemberSerialization;
            fsConfig.IgnoreSerializeAttributes = origIgnoreAttr;
            fsConfig.SerializeEnumsAsInteger = origEnumsAsInteger;
        }
        log.w("Check save time: {0}", Time.realtimeSinceStartup - start);

        if (!resultDesiarizeOld.Succeeded || saveOld == null) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Single player, or multiplayer without the continue option, gets a fresh empty save when
    /// there is no file, the game was not entered from the main menu, the tutorial is selected, or
    /// a test is running. Multiplayer continue always reads, from PhotonConnection rather than from
    /// a file.
    /// </summary>
    GameSessionSave LoadSave() {
        if (!MainMenuScene.MultiplayerSelected || !PhotonConnection.instance.IsContinueRegimeSelected) {
            if (!SaveExist || !MainMenuScene.FromMainMenuScene || MainMenuScene.TutorialSelected || GameTest.IsTest) {
                return new GameSessionSave();
            }
        }

        var origMemberSerialization = fsConfig.DefaultMemberSerialization;
        var origIgnoreAttr = fsConfig.IgnoreSerializeAttributes;
        var origEnumsAsInteger = fsConfig.SerializeEnumsAsInteger;
        var resultDesiarizeOld = fsResult.Fail("Exception");
        GameSessionSave saveOld = null;
        try {
            fsConfig.DefaultMemberSerialization = fsMemberSerialization.Default;
            fsConfig.IgnoreSerializeAttributes = fsConfig.IgnoreSerializeAttributes.AddElementToTail(typeof(NotSerializedAttribute));
            fsConfig.SerializeEnumsAsInteger = true;

            fsData dataOld;
            if (MainMenuScene.MultiplayerSelected) {
                dataOld = fsJsonParser.Parse(PhotonConnection.GetSaveData());
            } else {
                using (var saveFile = File.OpenText(SavePath)) {
                    dataOld = fsJsonParser.Parse(saveFile.ReadToEnd());
                }
            }
            {
                var serializerOld = new fsSerializer();
                serializerOld.AddConverter(new BalanceObjectSerializer());
                serializerOld.AddConverter(new Texture2DConverter());
                serializerOld.AddConverter(new BalanceAssetRefDeserializer());
                saveOld = new GameSessionSave();
                // Exceptions are not caught here and propagate after the settings are restored. A
                // failed result or a null save is replaced by a fresh save below.
                resultDesiarizeOld = serializerOld.TryDeserialize(dataOld, ref saveOld);
                log.i(string.Format("Loading world {0}", resultDesiarizeOld.Succeeded ? "completed" : "failed"));
            }
        } finally {
            fsConfig.DefaultMemberSerialization = origMemberSerialization;
            fsConfig.IgnoreSerializeAttributes = origIgnoreAttr;
            fsConfig.SerializeEnumsAsInteger = origEnumsAsInteger;
        }

        if (!resultDesiarizeOld.Succeeded || saveOld == null) {
            saveOld = new GameSessionSave();
        }

        // The zone and seed are adopted from the save, or from the fresh default after a failure,
        // before the world is built from it.
        selectedZone = saveOld.selectedZone;
        R.Seed = saveOld.seed;

        log.i("GAME LOADED FROM " + SavePath);

        return saveOld;
    }

    public GameMetaController MetaController {
        get {
            return metaController;
        }
    }

    public void Restart() {
        log.e("TODO");
    }

    /// <summary>
    /// The data written to and read from the save. SaveWorld fills every field, and a fresh
    /// instance starts with an empty zone index and squad.
    /// </summary>
    public class GameSessionSave {
        public ArcticBaseEntity world;
        public string version;
        public int versionMajor;
        public int versionFeature;
        public int versionBugfix;
        public uint seed;
        public bool isEasyMode;
        public List<StoryQuestInstance> quests;
        public double timeSinceStart;
        public Balance.ArcticBaseConfig.ZoneIndex selectedZone = new Balance.ArcticBaseConfig.ZoneIndex();
        public Squad squad = new Squad();
    }
}
