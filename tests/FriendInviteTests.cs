using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FriendInviteTests : IDisposable
{
    /// <summary>
    /// xUnit disposes the instance after each test, so resetting the headless player and the
    /// multiplayer flag keeps one test's lobby out of the next.
    /// </summary>
    public void Dispose()
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
    }

    static InvitePanelGUI Panel
    {
        // Read through the field name "invitePanel", so renaming that field breaks every test
        // here.
        get { return CoopMenu.Field<InvitePanelGUI>(CoopMenu.Lobby, "invitePanel"); }
    }

    [Fact]
    public void WithoutSteamTheHostsInviteButtonOpensAnEmptyFriendList()
    {
        CoopMenu.HostPrivateLobby();
        Assert.False(Panel.gameObject.activeSelf);

        CoopMenu.Slot(1).inviteButton.onClick.Invoke();
        // With no Steam friends the panel still opens, just with no entries, and throws nothing.
        Assert.True(Panel.gameObject.activeSelf);
        Assert.Empty(Panel.GetComponentsInChildren<FriendGUI>());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AFriendInvitedFromTheListHasTheSlotKeptForHimAndTakesItOnJoining()
    {
        CoopMenu.HostPrivateLobby();
        // The friend list as Steam gives it, which the SDK has not here.
        var bob = new FriendGUIDetails { friendID = "bob", name = "Bob", status = FriendStatus.ONLINE };
        var ann = new FriendGUIDetails { friendID = "ann", name = "Ann", status = FriendStatus.OFFLINE };
        // Slot 1 is the slot the invite is for.
        Panel.Open(new InvitePanelDetails { friends = new[] { ann, bob } }, 1);
        var entries = Panel.GetComponentsInChildren<FriendGUI>();
        Assert.Equal(2, entries.Length);

        CoopMenu.Field<UnityEngine.UI.Button>(entries.Single(e => CoopMenu.Field<string>(e, "friendID") == "bob"), "inviteButton").onClick.Invoke();
        Headless.Step();
        Assert.False(Panel.gameObject.activeSelf);
        Assert.Equal("bob", CoopMenu.Property("RPSI 1"));
        // Only the invited slot changes: slot 0 stays "COPL", slot 1 becomes "WI" and slot 2 stays
        // "CBI".
        Assert.Equal(new[] { "COPL", "WI", "CBI" }, Enumerable.Range(0, 3).Select(i => CoopMenu.Property("RPSS " + i)));
        Assert.True(CoopMenu.Slot(1).kickButton.gameObject.activeSelf);
        Assert.False(CoopMenu.Slot(1).inviteButton.gameObject.activeSelf);

        var joined = CoopMenu.Join("Bob", "bob");
        // On joining, the kept slot turns "COPL" and holds the joined player.
        Assert.Equal("COPL", CoopMenu.Property("RPSS 1"));
        Assert.Same(joined, CoopMenu.Slot(1).player);

        // Bob leaves the lobby: his slot opens to invites again.
        PhotonNetwork.RemoveRemotePlayer(joined);
        // The leave is given two steps before the slot's state is read.
        Headless.Step();
        Headless.Step();
        Assert.Equal("CBI", CoopMenu.Property("RPSS 1"));
        Assert.True(CoopMenu.Slot(1).inviteButton.gameObject.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void KickingAnInvitedFriendWhoHasNotJoinedOpensTheSlotToInvitesAgain()
    {
        CoopMenu.HostPrivateLobby();
        Panel.Open(new InvitePanelDetails { friends = new[] { new FriendGUIDetails { friendID = "bob", name = "Bob", status = FriendStatus.ONLINE } } }, 1);
        CoopMenu.Field<UnityEngine.UI.Button>(Panel.GetComponentInChildren<FriendGUI>(), "inviteButton").onClick.Invoke();
        Headless.Step();

        CoopMenu.Slot(1).kickButton.onClick.Invoke();
        Headless.Step();
        // The kicked invitee's id goes back to "0" and the slot to "CBI", the state the invite
        // button shows in.
        Assert.Equal("0", CoopMenu.Property("RPSI 1"));
        Assert.Equal("CBI", CoopMenu.Property("RPSS 1"));
        Assert.True(CoopMenu.Slot(1).inviteButton.gameObject.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }
}
