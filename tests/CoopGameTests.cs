using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A co-op game started from the lobby, this machine the host, with Bob as the guest.</summary>
public class CoopGameTests : IDisposable
{
    public void Dispose()
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
    }

    /// <summary>The host claims the Doctor, Bob the Engineer, both ready, the host starts; Bob's client reports each
    /// step of the start as it would, and the host clicks the loading screen.</summary>
    static PhotonPlayer StartTheCoopWorld()
    {
        CoopMenu.HostPublicLobby();
        var bob = CoopMenu.Join("Bob", "bob");
        var doctor = CoopMenu.Field<UnityEngine.UI.Button>(CoopMenu.Lobby.PersonageIcon(CoopMenu.Hero("Doctor")), "button");
        doctor.onClick.Invoke();
        doctor.onClick.Invoke();
        SceneCharactersSelection.NewCharacter(CoopMenu.Hero("Engineer"), 1);
        Headless.Step();
        Headless.Step();
        CoopMenu.Slot(0).readyButton.onClick.Invoke();
        Headless.Step();
        PhotonNetwork.room.SetCustomProperties(CoopMenu.Props("RPSS 1", "RDY"));
        Headless.Step();
        CoopMenu.Lobby.SkipIntroMovie = true;
        CoopMenu.Field<CustomButton>(CoopMenu.Lobby, "startButtonMulti").onClick.Invoke();
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        bob.SetCustomProperties(CoopMenu.Props("CSYNC", true, "CSCRD", true, "CRFG", true, "RTSG", true));
        Assert.True(Headless.RunUntil(() => HeroNetworkController.MyCharacter != null && LoadingScreen.Instance != null, 100));
        Headless.RunUntil(() => false, 15);
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        return bob;
    }

    [Fact]
    public void TheHostsHeroStartsItsTaskThroughItsNetworkControllerAndTheHostsPauseReachesTheRoom()
    {
        StartTheCoopWorld();
        var hero = HeroNetworkController.MyCharacter;
        Assert.Equal("Doctor", hero.Entity.Description.name);
        Headless.Exceptions.Clear();

        var position = hero.transform.position;
        var locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "Search")).OrderBy(p => (p.InstancePos - position).sqrMagnitude).First();
        var search = locker.Tasks.First(t => t.task.name == "Search");
        InputController.CharacterSelected(hero);
        Headless.Step();
        locker.Locator.StartTask(search, hero);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == search, 600));
        Assert.True(search.IsInProgress);
        GamePanel.SceneInstance.SwitchActivePauseButton();
        Assert.True(Headless.RunUntil(() => R.game.scheduler.IsStopped(), 100));
        Assert.True(GamePanel.ActivePause);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AGuestWhoDropsOutDuringTheGameFreesHisSlotAndTheHostPlaysOn()
    {
        var bob = StartTheCoopWorld();
        Headless.Exceptions.Clear();

        PhotonNetwork.RemoveRemotePlayer(bob);
        Headless.Step();
        Headless.Step();
        Assert.Equal("EMT", CoopMenu.Property("RPSS 1"));
        Assert.Equal("0", CoopMenu.Property("RPSI 1"));
        Assert.Equal("-1", CoopMenu.Property("RPSPI 1"));
        Headless.RunUntil(() => false, 10);
        Assert.NotNull(R.game);
        Assert.Equal(Scenes.World, SceneManager.GetActiveScene().name);
        Assert.Empty(Headless.Exceptions);
    }
}
