/*
 * Tests chat in the co-op lobby and in the world. The host sends its messages through the game's
 * own UI, while the guest's come from a second Photon ChatClient built by RemoteChat on a channel
 * named after the room. After a couple of steps, the message box is split into lines and each line
 * is compared with its exact rich-text colour markup. The host's line carries the host label and
 * the slot 0 colour, and the guest's line carries the slot 1 colour. xUnit makes a new instance
 * per test and calls Dispose after it, so each test ends with the runtime reset and multiplayer
 * off.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class ChatTests : IDisposable
{
    /// <summary>Another player's chat client, on its own machine.</summary>
    internal class RemoteChat : IChatClientListener
    {
        public readonly ChatClient Client;

        /// <summary>
        /// The eight Service calls pump the connection before subscribing, and one more sends the
        /// subscription. The 0 passed to Subscribe asks for no earlier messages from the channel's
        /// history.
        /// </summary>
        public RemoteChat(string userId, string channel)
        {
            Client = new ChatClient(this);
            Client.Connect("", "1.0", new AuthenticationValues(userId));
            for (int i = 0; i < 8; i++)
                Client.Service();
            Client.Subscribe(new[] { channel }, 0);
            Client.Service();
        }

        /// <summary>
        /// Every callback is empty: the remote client only publishes and ignores what the server
        /// sends back.
        /// </summary>
        public void DebugReturn(DebugLevel level, string message) { }
        public void OnChatStateChange(ChatState state) { }
        public void OnConnected() { }
        public void OnDisconnected() { }
        public void OnGetMessages(string channelName, string[] senders, object[] messages) { }
        public void OnPrivateMessage(string sender, object message, string channelName) { }
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
        public void OnSubscribed(string[] channels, bool[] results) { }
        public void OnUnsubscribed(string[] channels) { }
    }

    public void Dispose()
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
    }

    [Fact]
    public void InTheLobbyTheHostAndAGuestReadEachOthersMessagesWithTheHostMarkedAndEachNameInItsSlotColour()
    {
        CoopMenu.HostPublicLobby();
        CoopMenu.Join("Bob", "bob");
        var chat = (SceneCharacterChat)CoopMenu.Field<SceneChatListener>(CoopMenu.Lobby, "sceneChat");
        // The lobby's chat panel must already be shown, before any step runs.
        Assert.True(chat.chatPanel.activeInHierarchy);
        for (int i = 0; i < 10; i++)
            Headless.Step();

        chat.inputline.text = "hello";
        chat.sendMessageButton.onClick.Invoke();
        // Sending clears the input line at once.
        Assert.Equal("", chat.inputline.text);
        // Published on the channel named after the room; the two steps let the host's chat receive
        // it.
        new RemoteChat("bob", PhotonNetwork.room.Name).Client.PublishMessage(PhotonNetwork.room.Name, "hi");
        Headless.Step();
        Headless.Step();

        var lines = chat.messageBox.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        // Exactly two lines: the host's message first, then the guest's.
        Assert.Equal(2, lines.Length);
        Assert.Equal("<color=" + chat.hostColor.ToRGBHex() + ">" + LC.T("Coop_HostLabel") + "</color> <color=" + chat.nicknameColors[0].ToRGBHex() + ">"
            + PhotonNetwork.player.NickName + ":</color> <color=" + chat.regularTextColor.ToRGBHex() + ">hello</color>", lines[0]);
        Assert.Equal("<color=" + chat.nicknameColors[1].ToRGBHex() + ">Bob:</color> <color=" + chat.regularTextColor.ToRGBHex() + ">hi</color>", lines[1]);
        Assert.Empty(Headless.Exceptions);
    }

    static void Press(KeyCode key)
    {
        Input.Press(key);
        Headless.Step();
        Input.Release(key);
        Headless.Step();
    }

    [Fact]
    public void InTheWorldTheHostTypesALineAfterTheChatKeyAndBothPlayersLinesShowInTheirSlotColours()
    {
        CoopGameTests.StartTheCoopWorld();
        var chat = GamePanel.SceneInstance.chatPanel;
        Headless.Exceptions.Clear();

        // The first Return only opens the input panel; the second, with text in the line, sends
        // it.
        Press(KeyCode.Return);
        Assert.True(chat.inputPanel.activeInHierarchy);
        chat.inputline.text = "hello";
        Press(KeyCode.Return);
        new RemoteChat("bob", PhotonNetwork.room.Name).Client.PublishMessage(PhotonNetwork.room.Name, "hi");
        Headless.Step();
        Headless.Step();

        var lines = chat.messageBox.text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        Assert.Equal("<color=" + chat.hostColor.ToRGBHex() + ">" + LC.T("Coop_HostLabel") + "</color> <color=" + chat.nicknameColors[0].ToRGBHex() + ">"
            + PhotonNetwork.player.NickName + ":</color> <color=" + chat.regularTextColor.ToRGBHex() + ">hello</color>", lines[0]);
        Assert.Equal("<color=" + chat.nicknameColors[1].ToRGBHex() + ">Bob:</color> <color=" + chat.regularTextColor.ToRGBHex() + ">hi</color>", lines[1]);
        // Both presses of Return must leave the world scene active.
        Assert.Equal(Scenes.World, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Empty(Headless.Exceptions);
    }
}
