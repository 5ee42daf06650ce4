using System;

/// <summary>
/// One line of the in-game log; Callback, when given, runs when the player clicks the line.
/// </summary>
public class GameLogMessage
{
    public GameLogMessage(string text, Action callback = null)
    {
        this.Text = text;
        this.Callback = callback;
    }

    public string Text { get; private set; }

    public Action Callback { get; private set; }
}
