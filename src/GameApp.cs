/*
 * The application singleton: Instance casts the shared GameApplication singleton to GameApp. On
 * awake it keeps the screen from sleeping and turns off multi-touch. Initialize marks the app
 * initialized at once, and Restart clears that flag and logs an error entry.
 */
using System;
using System.Collections;
using Balance;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;
using Screen = UnityEngine.Screen;

public class GameApp : GameApplication
{
    public static GameApp Instance
    {
        get
        {
            // The cast throws InvalidCastException if the registered GameApplication is not a
            // GameApp.
            return (GameApp)SingletonPrefabObj<GameApplication>.Instance;
        }
    }

    protected override void AwakeSingleton()
    {
        base.AwakeSingleton();
        // -1 equals Unity's SleepTimeout.NeverSleep.
        Screen.sleepTimeout = -1;
        Input.multiTouchEnabled = false;
    }

    public override IEnumerator Initialize()
    {
        IsInitialized = true;
        yield break;
    }

    public void Restart()
    {
        IsInitialized = false;
        LogModule<LogModuleConfigs.Application>.e("TODO");
    }
}
