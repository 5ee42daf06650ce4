// The scenes of the game, as the root objects and components the code shows belong to each. As the engine does
// when it loads a scene, the roots are built asleep (under an inactive holder), their scene references are set, then
// they wake in order, each as it was saved: a root an earlier one's Awake turned off stays asleep.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public const string First = "MainMenuScene";
    public const string World = "world";

    /// <summary>Registers the scenes; the start always keeps the licence check, tests begin behind it.</summary>
    public static void Register(bool licenceCheck)
    {
        Headless.RegisterScene(First, () =>
        {
            var roots = new List<GameObject>();
            if (licenceCheck)
                Root<SteamRestarter>(roots);
            Root<GameBalanceSingletones>(roots);
            Root<GameApp>(roots);
            // The SDK chooses Steam and names the game's achievements in its FullInspector state, as the scene saved it.
            var sdk = Root<SDK>(roots);
            var achievements = Headless.AssetOfType?.Invoke(typeof(Achievements));
            ISerializedObject state = sdk;
            state.SerializedObjectReferences = new List<Object>();
            state.SerializedStateKeys = new List<string> { "impl" };
            state.SerializedStateValues = new List<string> { "{\"$type\": \"SDK+SteamSDK\"}" };
            if (achievements != null)
            {
                state.SerializedObjectReferences.Add(achievements);
                state.SerializedStateKeys.Add("Achievements");
                state.SerializedStateValues.Add("0");
            }
            // The release log lives on the SDK's object, which is kept across scene loads, so it covers the game.
            sdk.gameObject.AddComponent<DistrustReleaseLog>();
            // The chat lives on the connection's object, which is kept across scene loads, so it reaches the world.
            var connection = Root<PhotonConnection>(roots).gameObject;
            // The connection joins the lobby on connecting, so the saved sessions' rooms are listed.
            connection.GetComponent<PhotonConnection>().autoJoinLobby = true;
            connection.AddComponent<PhotonChat>();
            // The connection sends its RPCs (a new co-op session, the room save) through the scene view on its object.
            connection.AddComponent<PhotonView>();
            // The saved co-op sessions live there too: the connection records a new session from the world.
            connection.AddComponent<NetworkSessions>();
            Root<SoundManager>(roots);
            Root<MusicManager>(roots);
            var logo = Root<LogoProxy>(roots);
            Set(logo, "logoScenePrefab", Resources.Load<LogoScene>("UI/LogoScene"));
            // The menu root holds the main menu and the team selection side by side: the menu shows one or the other.
            var menuRoot = Root<Transform>(roots, "MainMenu").gameObject;
            var menu = Child<MainMenuScene>(menuRoot, "MainMenuUI");
            var selection = Child<SceneCharactersSelection>(menuRoot, "CharacterSelectionUI");
            Set(selection, "mainMenu", menu);
            Set(menu, "interfaceInTeamSelectionScene", selection);
            Set(menu, "CharacterSelectionUI", selection.gameObject);
            // The co-op menu and the saved sessions list (its own panel) start hidden.
            ((GameObject)Get(menu, "coopMenu")).SetActive(false);
            Set(menu.continueSessionsUI, "continueSessionsPanel", menu.continueSessionsUI.gameObject);
            menu.continueSessionsUI.gameObject.SetActive(false);
            // Each difficulty button knows the other, so hovering one resets the other's highlight.
            var challenge = (ButtonChangeDifficulty)Get(menu, "startGameChallengeButton");
            var adventure = (ButtonChangeDifficulty)Get(menu, "startGameAdventureButton");
            challenge.otherButtons = new[] { adventure };
            adventure.otherButtons = new[] { challenge };
            Set(menu, "creditsPrefab", Resources.Load<GameObject>("UI/Credits"));
            Set(selection, "IconPlacePrefab", Resources.Load<GameObject>("Menu/IconPlace"));
            Set(selection, "FullLengthIconPlacePrefab", Resources.Load<GameObject>("Menu/FullLengthIconPlace"));
            // The third hero's slot opens with the achievement that unlocks the third hero.
            Set(selection, "UnlockAchievement3rdCharacter", selection.charactersPreset.AllCharacters.Select(c => c.UnlockAchievement).FirstOrDefault(a => a != null));
            var chat = Child<SceneCharacterChat>(selection.gameObject, "Chat");
            // Each slot's player writes in its own colour, in the lobby and in the world.
            chat.nicknameColors = new[] { new Color(1f, 0.8f, 0.2f), new Color(0.4f, 0.8f, 1f), new Color(0.6f, 1f, 0.4f) };
            Set(selection, "sceneChat", chat);
            // The intro movie plays on a quad of the selection screen.
            var movie = Child<MeshRenderer>(selection.gameObject, "Movie");
            movie.gameObject.AddComponent<AudioSource>();
            movie.material = new Material(Shader.Find("Unlit/Texture")) { mainTexture = new MovieTexture { name = "Intro" } };
            Set(selection, "Movie", movie);
            var start = (CustomButton)Get(selection, "startButtonSingle");
            start.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { name = "StartButton", animationClips = new[] { new AnimationClip { name = "Clicked", length = 0.5f } } };
            start.onClick.AddListener(selection.StartButtonClick);
            // The co-op start button plays the same click.
            ((CustomButton)Get(selection, "startButtonMulti")).gameObject.AddComponent<Animator>().runtimeAnimatorController = start.GetComponent<Animator>().runtimeAnimatorController;
            Set(menu.continueSessionsUI, "sessionPrefab", Resources.Load<GameObject>("Menu/NetworkSession"));
            Set(logo, "nextScene", menuRoot);
            Wake(roots);
        });
        Headless.RegisterScene(World, () =>
        {
            var roots = new List<GameObject>();
            Root<GameBalanceSingletones>(roots);
            Root<LogRenamer>(roots);
            Root<SoundManager>(roots);
            Root<GameLoadingScreen>(roots);
            var camera = Root<UniqueCamera>(roots).gameObject.AddComponent<Camera>();
            camera.tag = "MainCamera";
            // The isometric view: an orthographic camera looking down on the ground at 30 degrees, with the pause's grayscale effect.
            camera.orthographic = true;
            camera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
            camera.transform.position = camera.transform.rotation * Vector3.back * 100f;
            camera.gameObject.AddComponent<UnityStandardAssets.ImageEffects.Grayscale>().enabled = false;
            Child<AudioListener>(camera.gameObject, "Listener");
            var panel = Root<GamePanel>(roots, ui: true);
            // The HUD canvas, scaled from the reference resolution the interface was drawn for.
            panel.gameObject.AddComponent<Canvas>();
            panel.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
            Set(panel, "gamesOverUI", Resources.Load<GameOverUI>("UI/GameOverUI"));
            Set((Component)Get(panel, "drum"), "buttonPrefab", Resources.Load<CharacterIconControlUI>("UI/CharacterIcon"));
            // The panel waiting for a reconnecting partner is hidden until one is awaited.
            panel.connectingPlayerParent.SetActive(false);
            // The world chat colours each slot's player as the lobby chat does.
            panel.chatPanel.nicknameColors = new[] { new Color(1f, 0.8f, 0.2f), new Color(0.4f, 0.8f, 1f), new Color(0.6f, 1f, 0.4f) };
            // The clock on the HUD: day, hours and minutes.
            Set(Child<GameTimeUI>(panel.gameObject, "GameTime"), "withMinutes", true);
            // The game log the L key opens: a log scrolled to its newest message.
            var log = Child<ScrolledGameLog>(panel.gameObject, "GameLog");
            Child<ScrollRect>(log.gameObject, "Scroll");
            Set(panel, "gameLogOpened", log);
            // The zone's anomaly scale on the HUD.
            Child<Text>(panel.gameObject, "AnomalyScale").gameObject.AddComponent<AnomalyScaleUI>();
            // The arrow that stands in for the cursor while it scrolls the camera at a screen edge.
            Child<ArrowEdge>(panel.gameObject, "ArrowEdge");
            // The panel's windows are made from their prefabs when the game has loaded.
            foreach (var window in new[] { "inventoryWindow", "toolsWindow", "mapWindow", "bioWindow", "loreWindow" })
                Set(panel, window, null);
            // Development builds: the developer panel, opened from a HUD button, holds the cheats' buttons and the stats readout.
            if (CheatManager.Enabled)
            {
                var cheats = Child<CheatPanelUI>(panel.gameObject, "DevPanel");
                Set(panel, "devPanel", cheats.gameObject);
                Set(cheats, "cheatPanel", cheats.gameObject);
                Child<Button>(cheats.gameObject, "AddEffect").onClick.AddListener(cheats.AddEffectClick);
                Child<Button>(cheats.gameObject, "AddItem").onClick.AddListener(cheats.AddItemClick);
                Child<Button>(cheats.gameObject, "AddMadness").onClick.AddListener(cheats.AddMadnessClick);
                Child<Button>(cheats.gameObject, "AddPlayerStats").onClick.AddListener(cheats.AddPlayerStatsClick);
                Child<Button>(cheats.gameObject, "Anabiosis").onClick.AddListener(cheats.Anabiosis);
                Child<Button>(cheats.gameObject, "Die").onClick.AddListener(cheats.Die);
                Child<Button>(cheats.gameObject, "Close").onClick.AddListener(cheats.Close);
                Child<CharacterStatsUI>(cheats.gameObject, "Stats");
                Child<Button>(panel.gameObject, "DevPanelButton").onClick.AddListener(panel.ShowDevPanel);
            }
            // A click moves the hero when the mouse moved less than 5 px (25 squared) since the press.
            var input = Root<InputController>(roots);
            Set(input, "isClickedOnSamePosDistance", 25f);
            // The camera scrolls while the cursor is within 1% of the screen's edge; the corners turn it from 3% in.
            Set(input, "distFromEdgeOfScreen", 0.01f);
            Set(input, "distFromPointToTurnArrow", 0.03f);
            // The window around the current hero within which the camera pans freely, in viewport units from the centre.
            input.cameraWindowMin = new Vector2(-0.2f, -0.2f);
            input.cameraWindowMax = new Vector2(0.2f, 0.2f);
            Root<TutorialController>(roots);
            Root<GameSessionControllersAggregator>(roots);
            Wake(roots);
        });
    }

    static T Root<T>(List<GameObject> roots, string name = null, bool ui = false) where T : Component
    {
        if (roots.Count == 0)
        {
            var holder = new GameObject("Loading");
            holder.SetActive(false);
            roots.Add(holder);
        }
        var go = new GameObject(name ?? typeof(T).Name);
        if (ui)
            go.AddComponent<RectTransform>();
        go.transform.SetParent(roots[0].transform, false);
        roots.Add(go);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        if (parent.transform is RectTransform)
            go.AddComponent<RectTransform>();
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static object Get(Component component, string field)
    {
        return component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(component);
    }

    /// <summary>Sets a scene reference; the blank object standing in for it until then goes.</summary>
    static void Set(Component component, string field, object value)
    {
        var info = component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var blank = info.GetValue(component) as Object;
        info.SetValue(component, value);
        var blankObject = blank as GameObject ?? (blank as Component)?.gameObject;
        if (blankObject != null && blankObject.transform.parent == component.transform)
            Object.DestroyImmediate(blankObject);
    }

    static void Wake(List<GameObject> roots)
    {
        foreach (var go in roots.Skip(1))
            go.transform.SetParent(null, false);
        Object.DestroyImmediate(roots[0]);
    }
}
