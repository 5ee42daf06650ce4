/*
 * Tests the co-op lobby through the CoopMenu helpers. The host opens a public lobby, simulated
 * guests join, and hero icons are clicked for the host. The guest's claims go through
 * SceneCharactersSelection.NewCharacter for slot 1. After a step or two, each test reads the
 * room's custom properties and the slot views. A hero's property holds the index of its slot as
 * text, and "-1" once it is released. Dispose resets the runtime and turns multiplayer off after
 * each test.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class CoopLobbyTests : IDisposable
{
    public void Dispose()
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
    }

    static void ClickHero(string name)
    {
        var icon = CoopMenu.Lobby.PersonageIcon(CoopMenu.Hero(name));
        // Presses the button held in the icon's "button" field, as a click on the hero's portrait
        // would.
        CoopMenu.Field<UnityEngine.UI.Button>(icon, "button").onClick.Invoke();
    }

    static string[] States
    {
        // One state per slot, 0 to 2; right after one guest joins, they read COPL, COPL, EMT.
        get { return Enumerable.Range(0, 3).Select(i => CoopMenu.Property("RPSS " + i)).ToArray(); }
    }

    [Fact]
    public void AGuestTakesAFreeSlotBothClaimAHeroAndGetReadyAndTheHostStartsEveryoneIntoTheWorld()
    {
        CoopMenu.HostPublicLobby();
        var bob = CoopMenu.Join("Bob", "bob");
        Assert.Equal(new[] { "COPL", "COPL", "EMT" }, States);
        // The first guest takes slot 1, and the host is offered a kick button for him.
        Assert.Same(bob, CoopMenu.Slot(1).player);
        Assert.True(CoopMenu.Slot(1).kickButton.gameObject.activeSelf);

        ClickHero("Doctor");
        ClickHero("Doctor");
        SceneCharactersSelection.NewCharacter(CoopMenu.Hero("Engineer"), 1);
        Headless.Step();
        Headless.Step();
        Assert.Equal("0", CoopMenu.Property("Doctor"));
        Assert.Equal("1", CoopMenu.Property("Engineer"));
        Assert.Equal(new[] { "SLPL", "SLPL", "EMT" }, States);
        Assert.Equal(CoopMenu.Hero("Doctor"), CoopMenu.Lobby.SlotInstances[0].currentCharacter);
        Assert.Equal(CoopMenu.Hero("Engineer"), CoopMenu.Lobby.SlotInstances[1].currentCharacter);
        Assert.True(CoopMenu.Lobby.PersonageIcon(CoopMenu.Hero("Engineer")).SelectedByOther);
        Assert.True(CoopMenu.Slot(0).readyButton.gameObject.activeSelf);

        var start = CoopMenu.Field<CustomButton>(CoopMenu.Lobby, "startButtonMulti");
        CoopMenu.Slot(0).readyButton.onClick.Invoke();
        Headless.Step();
        Assert.Equal(new[] { "RDY", "SLPL", "EMT" }, States);
        // Only the host is ready, so the start button stays disabled.
        Assert.False(start.interactable);

        PhotonNetwork.room.SetCustomProperties(CoopMenu.Props("RPSS 1", "RDY"));
        Headless.Step();
        Assert.True(start.interactable);
        Assert.Empty(Headless.Exceptions);

        CoopMenu.Lobby.SkipIntroMovie = true;
        start.onClick.Invoke();
        Headless.Step();
        Headless.Step();
        Assert.False(PhotonNetwork.room.IsOpen);
        Assert.Equal("2", CoopMenu.Property("PC"));
        Assert.True(CoopMenu.Lobby.startGameClicked);
        // The chosen heroes are listed in slot order.
        Assert.Equal(new[] { CoopMenu.Hero("Doctor"), CoopMenu.Hero("Engineer") }, SceneCharactersSelection.electedCharacters);
        Assert.Empty(Headless.Exceptions);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
    }

    [Fact]
    public void OfTwoClaimsOfOneHeroSentAtOnceOnlyTheFirstHoldsAndTheOtherSlotStaysWithoutAHero()
    {
        CoopMenu.HostPublicLobby();
        CoopMenu.Join("Bob", "bob");
        ClickHero("Doctor");

        ClickHero("Doctor");
        // Bob's client claims the hero too before the host's claim has come back from the server.
        SceneCharactersSelection.NewCharacter(CoopMenu.Hero("Doctor"), 1);
        Headless.Step();
        Headless.Step();
        // Only the host's claim holds: the Doctor stays with slot 0, and slot 1 keeps COPL with no
        // hero.
        Assert.Equal("0", CoopMenu.Property("Doctor"));
        Assert.Equal(new[] { "SLPL", "COPL", "EMT" }, States);
        Assert.Equal(CoopMenu.Hero("Doctor"), CoopMenu.Lobby.SlotInstances[0].currentCharacter);
        Assert.Null(CoopMenu.Lobby.SlotInstances[1].currentCharacter);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AKickedGuestFreesHisSlotAndHisHeroForTheNextPlayer()
    {
        CoopMenu.HostPublicLobby();
        var bob = CoopMenu.Join("Bob", "bob");
        SceneCharactersSelection.NewCharacter(CoopMenu.Hero("Engineer"), 1);
        Headless.Step();

        CoopMenu.Slot(1).kickButton.onClick.Invoke();
        // Three steps let the kick leave the player list and the room properties.
        Headless.Step();
        Headless.Step();
        Headless.Step();
        Assert.DoesNotContain(bob, PhotonNetwork.playerList);
        Assert.Equal(new[] { "COPL", "EMT", "EMT" }, States);
        Assert.Equal("0", CoopMenu.Property("RPSI 1"));
        // The kicked guest's Engineer is released, so no icon shows it as taken by another player.
        Assert.Equal("-1", CoopMenu.Property("Engineer"));
        Assert.False(CoopMenu.Lobby.PersonageIcon(CoopMenu.Hero("Engineer")).SelectedByOther);

        var carl = CoopMenu.Join("Carl", "carl");
        Assert.Same(carl, CoopMenu.Slot(1).player);
        // The new guest takes the freed slot 1, and RPSI 1 now holds his user id.
        Assert.Equal("carl", CoopMenu.Property("RPSI 1"));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TakingBackAClaimedHeroClearsReadyAndReleasesTheHero()
    {
        CoopMenu.HostPublicLobby();
        CoopMenu.Join("Bob", "bob");
        ClickHero("Doctor");
        ClickHero("Doctor");
        Headless.Step();
        CoopMenu.Slot(0).readyButton.onClick.Invoke();
        Headless.Step();

        // Removing the hero after getting ready sets slot 0 back to COPL, not RDY, and empties the
        // chosen heroes.
        CoopMenu.Slot(0).removeButton.onClick.Invoke();
        Headless.Step();
        Headless.Step();
        Assert.Equal("COPL", CoopMenu.Property("RPSS 0"));
        Assert.Equal("-1", CoopMenu.Property("Doctor"));
        Assert.Null(CoopMenu.Lobby.SlotInstances[0].currentCharacter);
        Assert.Empty(SceneCharactersSelection.electedCharacters);
        Assert.Empty(Headless.Exceptions);
    }
}
