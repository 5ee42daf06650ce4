using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Finds a UI button for tutorials: the first Button in or under the active object that
/// objectLocator finds.
/// </summary>
[Serializable]
public class UIButtonLocator
{
    public class LocatedButton
    {
        public GameObject gameObject;
        public Button button;
    }

    public GameObjectLocator objectLocator;

    /// <summary>
    /// Null when the object is missing or inactive, or holds no button.
    /// </summary>
    public LocatedButton Locate()
    {
        GameObject located = this.objectLocator.Locate();
        if (located == null)
        {
            return null;
        }
        Button button = located.GetComponentInChildren<Button>();
        if (button == null)
        {
            return null;
        }
        return new LocatedButton { gameObject = located, button = button };
    }
}
