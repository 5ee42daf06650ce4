/*
 * Keeps a bounded, newest-first history of game log messages in a singleton and broadcasts each
 * new message to subscribers. Every static Print overload funnels into DoPrint on the instance and
 * can also show the text in the global tooltip. The Local variants print only when the caller
 * passes true for ownership, and the Localized ones run the key through LC.T before printing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class GamePanelLog : Singleton<GamePanelLog> {

    /// <summary>
    /// Adding and removing handlers are synchronized, so subscriptions made from more than one
    /// thread don't overwrite each other's change to the delegate.
    /// </summary>
    public event Action<GameLogMessage> OnPrintMessage {
        [MethodImpl (MethodImplOptions.Synchronized)]
        add {
            onPrintMessage += value;
        }
        [MethodImpl (MethodImplOptions.Synchronized)]
        remove {
            onPrintMessage -= value;
        }
    }

    Action<GameLogMessage> onPrintMessage;

    LinkedList<GameLogMessage> allMessages = new LinkedList<GameLogMessage>();

    void DoPrint(GameLogMessage message) {
        // New messages go to the front, so the list reads newest first; with a maximum of 50, the
        // 51st message evicts the oldest one from the back.
        allMessages.AddFirst(message);
        if (allMessages.Count > B.gameSettings.gameLogSettings.MaxLogMessagesCount) {
            allMessages.RemoveLast();
        }
        if (onPrintMessage != null) {
            onPrintMessage(message);
        }
    }

    public static void Print(GameLogMessage message, bool showGlobalTooltip = false) {
        Instance.DoPrint(message);
        if (showGlobalTooltip) {
            GlobalTextTooltip.Show(message.Text);
        }
    }

    /// <summary>
    /// The message is printed without a tooltip, and the tooltip is shown here instead, so it
    /// appears at most once.
    /// </summary>
    public static void Print(string text, bool showGlobalTooltip = false, Action callback = null) {
        Print(new GameLogMessage(text, callback));
        if (showGlobalTooltip) {
            GlobalTextTooltip.Show(text);
        }
    }

    public static void PrintLocalized(string key, bool showGlobalTooltip = false, Action callback = null) {
        // When a tooltip is requested, LC.T is called a second time for the tooltip text.
        Print(new GameLogMessage(LC.T(key), callback));
        if (showGlobalTooltip) {
            GlobalTextTooltip.Show(LC.T(key));
        }
    }

    public static void PrintLocalizedLocal(bool isLocalOwning, string key,
        bool showGlobalTooltip = false, Action callback = null) {
        if (isLocalOwning) {
            PrintLocalized(key, showGlobalTooltip, callback);
        }
    }

    public static void PrintLocal(bool isLocalOwning, string text,
        bool showGlobalTooltip = false, Action callback = null) {
        if (isLocalOwning) {
            Print(text, showGlobalTooltip, callback);
        }
    }
}
