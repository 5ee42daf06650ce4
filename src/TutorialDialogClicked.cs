using System;

/// <summary>
/// Tells the waiting tutorial steps which tutorial dialog the player has clicked, by its text key.
/// </summary>
public static class TutorialDialogClicked
{
    public static event Action<string> OnDialogClicked;

    public static void DialogClicked(string key)
    {
        if (OnDialogClicked != null)
        {
            OnDialogClicked(key);
        }
    }
}
