using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes the Android back button to the newest registered handler that takes it, skipping
/// components that are not active; when none does, the application quits.
/// </summary>
public class AndroidBackButtonManager : MonoBehaviour
{
    private static readonly List<IBackButtonHandler> handlers = new List<IBackButtonHandler>();

    public static void AddHandler(IBackButtonHandler handler)
    {
        handlers.Add(handler);
    }

    public static void RemoveHandler(IBackButtonHandler handler)
    {
        handlers.Remove(handler);
    }

    private void Update()
    {
        if (Application.platform != RuntimePlatform.Android || !Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }
        for (int i = handlers.Count - 1; i >= 0; i--)
        {
            Behaviour behaviour = handlers[i] as Behaviour;
            if (behaviour != null && !behaviour.isActiveAndEnabled)
            {
                continue;
            }
            if (handlers[i].OnBackButton())
            {
                return;
            }
        }
        Application.Quit();
    }
}
