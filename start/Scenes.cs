// The scenes of the game, as the root objects and components the code shows belong to each.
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
            if (licenceCheck)
                Root<SteamRestarter>();
        });
        Headless.RegisterScene(World, () =>
        {
        });
    }

    static T Root<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }
}
