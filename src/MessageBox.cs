using System;

/// <summary>
/// A plain message with a single confirming button, shown over everything on its own canvas.
/// </summary>
public static class MessageBox
{
    public static YesNoMessageBox ShowConfirmMessage(string message, Action onConfirm)
    {
        // The message is passed as its own key: a text with no localization entry shows as is.
        return YesNoMessageBox.Show(message, "steam_failed_msg_ok", string.Empty, null, onConfirm, null, true, true);
    }
}
