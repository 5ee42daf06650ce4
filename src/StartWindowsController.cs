/*
 * Singleton that shows start windows one at a time. Start instantiates the provider prefab as a
 * child and collects its IStartWindowProvider components. Once GameApp is initialized, Update
 * waits while the current window reports active, then asks the providers in order to show a window
 * for the current scene and keeps the first non-null handle.
 */
using StartWindows;
using UnityEngine;

public class StartWindowsController : SingletonComponent<StartWindowsController>
{
	[SerializeField]
    protected StartWindowProviders startWindowProvidersPrefab;

    IStartWindowProvider[] windowProviders = null;
    IStartWindowHandle activeStartWindow = null;


	protected override void AwakeSingleton()
    {
    }

    void Start()
    {
        var providers = (StartWindowProviders)Scene.Instantiate(startWindowProvidersPrefab);
        providers.gameObject.SetParent(gameObject);

        windowProviders = providers.GetComponents<IStartWindowProvider>();
    }

    void Update()
    {
        if (!GameApp.Instance.IsInitialized)
            return;

        if (activeStartWindow != null && activeStartWindow.IsActive())
            return;

        // With no active window, the providers are queried again every frame until one returns a
        // handle.
        var location = GetLocation();

        // Earlier providers in the array take precedence, because the loop stops at the first
        // handle.
        foreach (var windowProvider in windowProviders)
        {
            activeStartWindow = windowProvider.ShowStartWindow(location);
            if (activeStartWindow != null)
                break;
        }
    }
    
    StartWindowLocation GetLocation()
    {
        // "battle" and "battleDevelopment" both map to Battle; any other unlisted name logs an
        // error and gives Unknown.
        if (Scene.ActiveSceneName == "mainMenu")
        {
            return StartWindowLocation.MainMenu;
        }

        if (Scene.ActiveSceneName == "map")
        {
            return StartWindowLocation.Map;
        }

        if (Scene.ActiveSceneName == "battle" ||
            Scene.ActiveSceneName == "battleDevelopment")
        {
            return StartWindowLocation.Battle;
        }

        if (Scene.ActiveSceneName == "crusade")
        {
            return StartWindowLocation.Crusade;
        }

        Log.e("Unable to recognize the scene: {0}", Scene.ActiveSceneName);
        return StartWindowLocation.Unknown;
    }

    class Log : LogModule<LogModuleConfigs.UISystem>
    {
    }
}
