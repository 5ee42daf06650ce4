// The scenes of the game, as the root objects and components the code shows belong to each. As the engine does
// when it loads a scene, each root is built inactive, its scene references are set, then all roots wake together.
using System;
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
            Root<GameApp>(roots);
            Root<SoundManager>(roots);
            Root<MusicManager>(roots);
            var menu = new GameObject("Menu");
            menu.SetActive(false);
            roots.Add(menu);
            Set(Root<LogoProxy>(roots), "nextScene", menu);
            Wake(roots);
        });
        Headless.RegisterScene(World, () =>
        {
        });
    }

    static T Root<T>(List<GameObject> roots) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        roots.Add(go);
        return go.AddComponent<T>();
    }

    static void Set(Component component, string field, object value)
    {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    static void Wake(List<GameObject> roots)
    {
        foreach (var go in roots)
            go.SetActive(true);
    }
}
