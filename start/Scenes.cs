// The scenes of the game, as the root objects and components the code shows belong to each. As the engine does
// when it loads a scene, each root is built inactive, its scene references are set, then all roots wake in order.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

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
            // The release log lives on the SDK's object, which is kept across scene loads, so it covers the game.
            Root<SDK>(roots).gameObject.AddComponent<DistrustReleaseLog>();
            Root<PhotonConnection>(roots);
            Root<NetworkSessions>(roots);
            Root<PhotonChat>(roots);
            Root<SoundManager>(roots);
            Root<MusicManager>(roots);
            var menu = Root<MainMenuScene>(roots);
            var selection = new GameObject("CharacterSelectionUI").AddComponent<SceneCharactersSelection>();
            selection.transform.SetParent(menu.transform, false);
            Set(selection, "mainMenu", menu);
            Set(menu, "interfaceInTeamSelectionScene", selection);
            Set(menu, "CharacterSelectionUI", selection.gameObject);
            Set(Root<LogoProxy>(roots), "nextScene", menu.gameObject);
            Wake(roots);
        });
        Headless.RegisterScene(World, () =>
        {
            var roots = new List<GameObject>();
            Root<GameBalanceSingletones>(roots);
            Root<LogRenamer>(roots);
            Root<GameLoadingScreen>(roots);
            Root<UniqueCamera>(roots).gameObject.AddComponent<Camera>().tag = "MainCamera";
            Root<GamePanel>(roots);
            Root<InputController>(roots);
            Root<StartWindowsController>(roots);
            Root<TutorialController>(roots);
            Root<GameSessionControllersAggregator>(roots);
            Wake(roots);
        });
    }

    static T Root<T>(List<GameObject> roots) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        roots.Add(go);
        return go.AddComponent<T>();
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
        foreach (var go in roots)
            go.SetActive(true);
    }
}
