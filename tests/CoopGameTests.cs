/*
 * Tests a co-op game where this machine hosts and the guest is simulated through Photon helpers.
 * The helpers set the guest's player properties, instantiate objects as the guest and send RPCs on
 * his behalf. StartTheCoopWorld walks the lobby, the start and the guest's loading reports in
 * order, and returns the guest's player for later calls. The tests then check the host hero's task
 * and pause, the guest's move, task and state RPCs, the session time read under another culture,
 * and the guest leaving mid-game. Dispose restores the culture saved when the instance was made
 * and resets the runtime.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A co-op game started from the lobby, this machine the host, with Bob as the guest.</summary>
public class CoopGameTests : IDisposable
{
    /// <summary>
    /// xUnit makes one instance per test, so this holds the culture the test started with, even if
    /// the test changes it.
    /// </summary>
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    public void Dispose()
    {
        CultureInfo.CurrentCulture = culture;
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
    }

    /// <summary>The host claims the Doctor, Bob the Engineer, both ready, the host starts; Bob's client reports each
    /// step of the start as it would, creating his hero after the host's unless told not to, and the host clicks the loading screen.
    /// Given a culture, what the room holds is read under it once the world has loaded.</summary>
    internal static PhotonPlayer StartTheCoopWorld(bool partnersHero = true, CultureInfo readersCulture = null)
    {
        CoopMenu.HostPublicLobby();
        var bob = CoopMenu.Join("Bob", "bob");
        var doctor = CoopMenu.Field<UnityEngine.UI.Button>(CoopMenu.Lobby.PersonageIcon(CoopMenu.Hero("Doctor")), "button");
        // Two clicks leave the Doctor claimed by slot 0, as the lobby tests check.
        doctor.onClick.Invoke();
        doctor.onClick.Invoke();
        // Claims the Engineer for slot 1 in the guest's place.
        SceneCharactersSelection.NewCharacter(CoopMenu.Hero("Engineer"), 1);
        Headless.Step();
        Headless.Step();
        CoopMenu.Slot(0).readyButton.onClick.Invoke();
        Headless.Step();
        // The guest's slot state is written straight into the room properties; the start button
        // works only once both slots hold RDY.
        PhotonNetwork.room.SetCustomProperties(CoopMenu.Props("RPSS 1", "RDY"));
        Headless.Step();
        CoopMenu.Lobby.SkipIntroMovie = true;
        CoopMenu.Field<CustomButton>(CoopMenu.Lobby, "startButtonMulti").onClick.Invoke();
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        // Switched only after the world scene has loaded, so the room's values are read under this
        // culture and were written under the one before.
        if (readersCulture != null)
            CultureInfo.CurrentCulture = readersCulture;
        // The guest's properties come in stages. The host must first set CSCRD on its own player,
        // then the guest's hero may appear, then the last three flags follow.
        bob.SetCustomProperties(CoopMenu.Props("CSYNC", true));
        Assert.True(Headless.RunUntil(() => PhotonNetwork.player.GetProperty<bool>("CSCRD"), 100));
        if (partnersHero)
            PhotonNetwork.InstantiateAsRemote(bob, "Hero", Vector3.zero, Quaternion.identity, new object[] { "Engineer" });
        bob.SetCustomProperties(CoopMenu.Props("CSCRD", true, "CRFG", true, "RTSG", true));
        Assert.True(Headless.RunUntil(() => HeroNetworkController.MyCharacter != null && LoadingScreen.Instance != null, 100));
        // The condition is never true: the call only lets time pass before the loading screen is
        // dismissed.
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
        // The Search prop nearest the host's hero; squared distances keep the same order as
        // distances.
        var locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "Search")).OrderBy(p => (p.InstancePos - position).sqrMagnitude).First();
        var search = locker.Tasks.First(t => t.task.name == "Search");
        InputController.CharacterSelected(hero);
        Headless.Step();
        locker.Locator.StartTask(search, hero);
        // The limit of 600 leaves room for the walk to the locker before the task starts.
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == search, 600));
        Assert.True(search.IsInProgress);
        GamePanel.SceneInstance.SwitchActivePauseButton();
        // The pause must reach the scheduler, not only the button's state.
        Assert.True(Headless.RunUntil(() => R.game.scheduler.IsStopped(), 100));
        Assert.True(GamePanel.ActivePause);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ThePartnersHeroStandsInTheHostsWorldAndHisMoveTaskAndStateReachIt()
    {
        var bob = StartTheCoopWorld();
        Assert.Equal(new[] { "Doctor", "Engineer" }, R.game.world.squad.Heroes.Select(h => h.Description.name).OrderBy(n => n));
        var engineer = (Hero)R.game.world.squad.Heroes.Single(h => h.Description.name == "Engineer").Instance;
        Assert.NotNull(engineer);
        // The engineer's view isn't owned here, so his actions arrive only through the RPCs below.
        Assert.False(engineer.NetCtrl.photonView.isMine);
        Assert.Equal("Bob", engineer.NetCtrl.NickName);
        Headless.Exceptions.Clear();

        // Bob clicks the floor next to his hero: his client sends the move.
        var start = engineer.transform.position;
        // 1.5 units along negative z from where the engineer stands.
        var target = start + new Vector3(0f, 0f, -1.5f);
        // The ray is cast from the main camera through the target's screen point, as a click on
        // that spot would be.
        var move = new MoveData { sourcePos = start, mousePos = target, ray = Camera.main.ScreenPointToRay(Camera.main.WorldToScreenPoint(target)) };
        PhotonNetwork.RpcAsRemote(bob, engineer.NetCtrl.photonView, "RPCSetTargetPoint", PhotonTargets.AllViaServer, move);
        Assert.True(Headless.RunUntil(() => (engineer.transform.position - target).magnitude < 0.1f, 300));

        // Bob starts searching the nearest locker.
        var locker = R.game.world.CurrentZone.AllProps.Where(p => p.Tasks.Any(t => t.task.name == "Search")).OrderBy(p => (p.InstancePos - target).sqrMagnitude).First();
        var search = locker.Tasks.First(t => t.task.name == "Search");
        // The task is named by its task name, the prop's name and the grid position, not by object
        // reference.
        var task = new TaskData(search.task.name, locker.name, locker.GridPosition);
        PhotonNetwork.RpcAsRemote(bob, engineer.NetCtrl.photonView, "RPCStartTask", PhotonTargets.AllViaServer, task);
        Assert.True(Headless.RunUntil(() => engineer.Entity.ActiveTask == search, 600));

        // Bob's client reports his hero's state.
        var state = new SyncState { items = new System.Collections.Generic.List<ItemSync>(), effects = new System.Collections.Generic.List<int>(), ignoreEffects = new System.Collections.Generic.List<int>() };
        state.stats.currentTime = R.game.env.TimeSinceStartInSec;
        state.stats.health = 42;
        // Food, stamina and warmth are copied from the host's current values, so health is the
        // only stat the sync changes.
        state.stats.food = engineer.Entity.stats[Balance.StatType.Food].value;
        state.stats.stamina = engineer.Entity.stats[Balance.StatType.Stamina].value;
        state.stats.warmth = engineer.Entity.stats[Balance.StatType.Warmth].value;
        // The state goes over the wire as a byte array made by PhotonConnection, sent to the other
        // players only.
        PhotonNetwork.RpcAsRemote(bob, engineer.NetCtrl.photonView, "RPCSyncState", PhotonTargets.Others, (object)PhotonConnection.ObjectToByteArray(state));
        Headless.Step();
        Headless.Step();
        // Health must read 42, the value the guest reported.
        Assert.Equal(42, engineer.Entity.stats[Balance.StatType.Health].value, 0);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheNewSessionKeepsTheTimeTheRoomClosedAlsoWhenThatIsReadUnderAnotherDateFormat()
    {
        // th-TH uses the Buddhist calendar, whose year is 543 above the Gregorian year, so a time
        // misread across the two cultures would be off by centuries, not minutes.
        CultureInfo.CurrentCulture = new CultureInfo("th-TH");
        StartTheCoopWorld(true, new CultureInfo("en-US"));
        var session = NetworkSessions.Instance.FindSession(PhotonNetwork.room.Name);
        Assert.NotNull(session);
        // The session must date from within ten minutes of now.
        Assert.True(Math.Abs((session.timeCreated - DateTime.Now).TotalMinutes) < 10);
    }

    [Fact]
    public void AGuestWhoDropsOutDuringTheGameFreesHisSlotAndTheHostPlaysOn()
    {
        // Bob's hero has not reached the host: the notice of a hero's player leaving is a speech bubble, which data/ lacks yet.
        var bob = StartTheCoopWorld(false);
        Headless.Exceptions.Clear();

        // Removing the guest and stepping twice must clear slot 1's values in the room properties.
        PhotonNetwork.RemoveRemotePlayer(bob);
        Headless.Step();
        Headless.Step();
        Assert.Equal("EMT", CoopMenu.Property("RPSS 1"));
        Assert.Equal("0", CoopMenu.Property("RPSI 1"));
        Assert.Equal("-1", CoopMenu.Property("RPSPI 1"));
        // The host runs on after the guest leaves, with the game and the world scene still there.
        Headless.RunUntil(() => false, 10);
        Assert.NotNull(R.game);
        Assert.Equal(Scenes.World, SceneManager.GetActiveScene().name);
        Assert.Empty(Headless.Exceptions);
    }
}
