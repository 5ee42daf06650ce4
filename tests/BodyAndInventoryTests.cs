/*
 * Exercises the heroes' stats and the squad's items in a single-player world by setting values
 * directly, then running until the game reacts. StartWithTheClockRunning starts the world,
 * dismisses the loading screen and discards startup exceptions. Each test's closing Assert.Empty
 * therefore sees only what the test itself caused. Press feeds a key through down and up frames,
 * and Drag replays the begin-drag, drop, end-drag sequence a real drag would produce. Count totals
 * the squad's items by name, so tests compare stock before and after an action.
 */
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The heroes' bodies (warmth, health, anabiosis, death) and the squad's inventory, in a new game's world with the clock running.</summary>
public class BodyAndInventoryTests
{
    static CharacterEntity[] StartWithTheClockRunning()
    {
        // Shares the new-game setup, so these tests start from the same world as the new-game
        // tests.
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        // The condition is never true; the call only lets the game run for its limit after the
        // loading screen goes.
        Headless.RunUntil(() => false, 10);
        Headless.Exceptions.Clear();
        // ToArray copies the heroes, so the array keeps its order and members even if the squad
        // changes later.
        return R.game.world.squad.Heroes.ToArray();
    }

    static void Press(KeyCode key)
    {
        // The step between press and release gives the game one frame with the key held, and the
        // step after gives one with it up.
        Input.Press(key);
        Headless.Step();
        Input.Release(key);
        Headless.Step();
    }

    static int Canned()
    {
        return Count("Canned");
    }

    static int Count(string item)
    {
        // Sums every stack of the named item, so an item split over several stacks counts in full,
        // and an absent item gives 0.
        return R.game.world.squad.Items.ReadableItems.Where(i => i.item.name == item).Sum(i => i.Amount);
    }

    [Fact]
    public void WarmthMovesTowardsTheRoomsHeatAndAHeroAtZeroHealthFallsIntoAnabiosisThenDiesWhenItsCriticalHealthRunsOut()
    {
        var heroes = StartWithTheClockRunning();

        // The heroes warm their rooms with their own heat: a warm hero cools towards its room, a chilled one warms.
        var chilled = heroes[0];
        // Warmth 0 against a room above zero means warmth can only rise if it moves towards the
        // room's heat.
        chilled.stats[StatType.Warmth].value = 0;
        Assert.True(chilled.EnvironmentTemperature > 0);
        Headless.RunUntil(() => false, 60);
        Assert.True(chilled.stats[StatType.Warmth].value > 0);
        // Every other hero must have cooled below 100 yet still stand above the room's temperature
        // after the same 60.
        Assert.All(heroes.Skip(1), h => Assert.True(h.stats[StatType.Warmth].value < 100 && h.stats[StatType.Warmth].value > h.EnvironmentTemperature));

        // Health at zero: anabiosis with its countdown of critical health, then the "death" trigger and the Dead state.
        var hero = heroes[0].Instance;
        // Setting health directly skips damage; the limits below bound how long each state change
        // may take.
        heroes[0].stats[StatType.Health].value = 0;
        Assert.True(Headless.RunUntil(() => hero.CurrentState == CharacterState.StateType.Anabiosis, 30));
        Assert.NotNull(heroes[0].AnabiosisEntity);
        Assert.True(Headless.RunUntil(() => hero.CurrentState == CharacterState.StateType.Dead, 300));
        Assert.True(hero.IsDead);
        // Fuel at 0 shows the anabiosis countdown was used up before death.
        Assert.Equal(0, heroes[0].AnabiosisEntity.Fuel);

        // The cold brings Freezing, which costs health while it lasts; a madness comes through the madness config.
        var cold = heroes[1];
        cold.stats[StatType.Warmth].value = 0;
        Assert.True(Headless.RunUntil(() => cold.Effects.Any(e => e.effect.name == "Freezing"), 60));
        // Freezing may appear before any health is lost, so the loss is awaited separately with a
        // longer limit.
        Assert.True(Headless.RunUntil(() => cold.stats[StatType.Health].value < 100, 200));
        cold.HandleAction(new AddMadness());
        // No step is run between the action and the check, so the madness must be applied at once.
        Assert.Contains(cold.Effects, e => e.effect is Madness);

        // The rest of the squad stands, so the game goes on.
        Assert.All(heroes.Skip(1), h => Assert.False(h.Instance.IsFallen));
        // With only one hero dead, no game-over screen may exist.
        Assert.Null(Object.FindObjectOfType<GameOverUI>());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void CannedFoodDroppedOnAHerosPortraitInTheInventoryIsEatenWhenTheWindowClosesRaisingItsFoodAndTakingOneFromTheStack()
    {
        var hero = (Hero)StartWithTheClockRunning()[0].Instance;
        InputController.CharacterSelected(hero);
        Headless.Step();
        // Food and health start at 50, so the rise from eating or bandaging is measured from a
        // known value.
        hero.Entity.stats[StatType.Food].value = 50;
        hero.Entity.stats[StatType.Health].value = 50;
        int canned = Canned();
        int bandages = Count("Bandage");

        Press(KeyCode.I);
        var inventory = GamePanel.SceneInstance.inventoryWindow;
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.CurrentWindow == inventory, 60));
        // First throws if the inventory shows no canned food, so the starting inventory must
        // include some.
        var food = inventory.GetComponentsInChildren<ItemImage>().First(i => i.Item.item.name == "Canned");
        var portrait = inventory.GetComponentsInChildren<CharacterIconInventory>().First(i => i.CurrentCharacter == hero);
        // pointerDrag names the dragged object; the item image is the source and the portrait's
        // OnDrop is the target.
        var drag = new PointerEventData(EventSystem.current) { pointerDrag = food.gameObject };
        food.OnBeginDrag(drag);
        portrait.OnDrop(drag);
        food.OnEndDrag(drag);
        // One can leaves the stock at the drop itself, before anything is eaten.
        Assert.Equal(canned - 1, Canned());

        Press(KeyCode.Escape);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.CurrentWindow == null, 60));
        // Eating begins only after the window closes: the test waits for the task to start and
        // then to finish.
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null, 60));
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 300));
        // 50 + 30 = 80, compared to three decimal places.
        Assert.Equal(80, hero.Entity.stats[StatType.Food].value, 3);
        // Still one fewer than at the start, so finishing the meal takes no second can.
        Assert.Equal(canned - 1, Canned());

        // A bandage dropped the same way heals.
        Press(KeyCode.I);
        Assert.True(Headless.RunUntil(() => GamePanel.SceneInstance.CurrentWindow == inventory, 60));
        var bandage = inventory.GetComponentsInChildren<ItemImage>().First(i => i.Item.item.name == "Bandage");
        drag = new PointerEventData(EventSystem.current) { pointerDrag = bandage.gameObject };
        bandage.OnBeginDrag(drag);
        // The portrait is looked up again in the reopened window rather than reused from the first
        // drag.
        inventory.GetComponentsInChildren<CharacterIconInventory>().First(i => i.CurrentCharacter == hero).OnDrop(drag);
        bandage.OnEndDrag(drag);
        Press(KeyCode.Escape);
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask != null, 60));
        Assert.True(Headless.RunUntil(() => hero.Entity.ActiveTask == null, 300));
        // From 50, the bandage must lift health above 70.
        Assert.True(hero.Entity.stats[StatType.Health].value > 70);
        Assert.Equal(bandages - 1, Count("Bandage"));
        Assert.Empty(Headless.Exceptions);
    }

    /// <summary>
    /// Works with any drop target: a portrait, an equipment window or an item pool.
    /// </summary>
    static void Drag(ItemImage image, IDropHandler target)
    {
        var drag = new PointerEventData(EventSystem.current) { pointerDrag = image.gameObject };
        image.OnBeginDrag(drag);
        target.OnDrop(drag);
        image.OnEndDrag(drag);
    }

    [Fact]
    public void TheExchangeButtonOfANearbyHeroOpensTheExchangeWhereParkasAreTakenOffSwappedBetweenTheHeroesAndPutOn()
    {
        var heroes = StartWithTheClockRunning();
        var engineer = (Hero)heroes[0].Instance;
        var doctor = (Hero)heroes[1].Instance;
        InputController.CharacterSelected(engineer);
        Headless.RunUntil(() => false, 5);
        var panel = GamePanel.SceneInstance;
        // Among the buttons under the inventory button, hidden ones included, exactly one must be
        // a button other than the inventory button itself; Single throws otherwise.
        panel.InventoryButton.GetComponentsInChildren<Button>(true).Single(b => b != panel.InventoryButton).onClick.Invoke();
        Assert.True(Headless.RunUntil(() => panel.CurrentWindow is ExchangeUI, 30));
        var exchange = (ExchangeUI)panel.CurrentWindow;
        // Both lists follow hierarchy order; the test takes windows[0] as the engineer's and
        // windows[1] as the doctor's equipment, and pools[1] as the side that feeds LeftPool.
        var windows = exchange.GetComponentsInChildren<EquipmentWindow>(true);
        var pools = exchange.GetComponentsInChildren<ItemsPoolUI>(true);

        // The engineer's parka taken off into the doctor's side.
        Drag(windows[0].GetComponentInChildren<ItemImage>(true), pools[1]);
        Assert.True(Headless.RunUntil(() => engineer.Ammo.CurrentOuterwear == null, 60));
        // The parka dropped on pools[1] must show up in LeftPool with a positive amount.
        Assert.Contains(exchange.LeftPool.ReadableItems, i => i.item.name == "Parka" && i.Amount > 0);

        // The doctor's parka goes to the engineer, then the one in the pool is put on the doctor.
        Drag(windows[1].GetComponentInChildren<ItemImage>(true), windows[0]);
        // The doctor's parka moves straight from one equipment window to the other, without
        // passing through a pool.
        Assert.True(Headless.RunUntil(() => engineer.Ammo.CurrentOuterwear != null && doctor.Ammo.CurrentOuterwear == null, 60));
        Drag(pools[1].GetComponentsInChildren<ItemImage>(true).First(i => i.Item.item.name == "Parka"), windows[1]);
        Assert.True(Headless.RunUntil(() => doctor.Ammo.CurrentOuterwear != null, 120));
        // Once the pooled parka is worn, no parka stack with an amount above 0 may remain in
        // LeftPool.
        Assert.DoesNotContain(exchange.LeftPool.ReadableItems, i => i.item.name == "Parka" && i.Amount > 0);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AParanoidHeroDropsAnItemInAPouchAtHisFeetWhosePickUpByAnotherHeroGivesItBackAndTakesThePouchAway()
    {
        TaskTests.StartWithTheFirstHeroSelected();
        var hero = TaskTests.hero;
        // The developer panel gives the hero paranoia, and takes it off again.
        var cheats = GamePanel.SceneInstance.GetComponentInChildren<CheatPanelUI>(true);
        // The same four clicks turn paranoia on and, on the second call, off; Click needs the
        // panel open, so each call opens it first.
        System.Action paranoia = () =>
        {
            CheatPanelTests.Click(GamePanel.SceneInstance, "DevPanelButton");
            CheatPanelTests.Click(cheats, "AddMadness");
            CheatPanelTests.Click(cheats, "Paranoia");
            CheatPanelTests.Click(cheats, "Close");
        };
        paranoia();

        // The madness drops one of the squad's items in a pouch where the hero stands.
        var zone = R.game.world.CurrentZone;
        // Up to 700 for the madness to act; a pouch in the current zone shows it did.
        Assert.True(Headless.RunUntil(() => zone.AllProps.Any(p => p.Props.name == "Pouch"), 700));
        paranoia();
        Assert.DoesNotContain(hero.Entity.Effects, e => e.effect.name == "Paranoia");
        var pouch = zone.AllProps.Single(p => p.Props.name == "Pouch");
        // The pouch lies in the room where the paranoid hero stands.
        Assert.Equal(hero.Entity.room, pouch.room);
        var dropped = pouch.Instance.GetComponent<ItemsPoolComponent>().Pool.ReadableItems.Single();
        int amount = dropped.Amount;
        // The squad has none of the dropped item left, so the whole stack went into the pouch.
        Assert.Equal(0, Count(dropped.item.name));

        // Another hero, picked by her portrait, walks up to the pouch and picks it up.
        var other = R.game.world.squad.Heroes.Select(h => (Hero)h.Instance).First(h => h != hero);
        Object.FindObjectsOfType<CharacterIconControlUI>().First(icon => icon.CurrentCharacter == other)
            .GetComponentsInChildren<Button>(true).First(b => b.name == "characterButton").onClick.Invoke();
        Headless.Step();
        // The portrait button must have made her the selected character after one step.
        Assert.Same(other, InputController.CurrentCharacter);
        // TaskTests keeps its hero in a static field; it now holds the second hero and keeps it
        // after this test.
        TaskTests.hero = other;
        TaskTests.WalkUpAndClickTheTaskButton(pouch, pouch.Tasks.Single());
        Assert.True(Headless.RunUntil(() => other.Entity.ActiveTask != null, 300));
        Assert.True(Headless.RunUntil(() => other.Entity.ActiveTask == null, 300));
        // Picking up the pouch restores the full dropped amount to the squad.
        Assert.Equal(amount, Count(dropped.item.name));
        Assert.Null(pouch.Instance);
        // The pouch must be gone both as a scene object and from the zone's props.
        Assert.DoesNotContain(pouch, zone.AllProps);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void AHeroCoolsSlowerInAParkaThanWithoutIt()
    {
        // The second hero starts in a parka.
        var hero = StartWithTheClockRunning()[1];
        Assert.Equal("Parka", hero.Ammo.CurrentOuterwear.name);
        var start = hero.stats[StatType.Warmth].value;
        Headless.RunUntil(() => false, 60);
        var inParka = start - hero.stats[StatType.Warmth].value;

        hero.Ammo.DetachOuterwear();
        // A short run after taking the parka off, so the warmth at the start of the second
        // measurement already follows the change.
        Headless.RunUntil(() => false, 5);
        start = hero.stats[StatType.Warmth].value;
        Headless.RunUntil(() => false, 60);
        var without = start - hero.stats[StatType.Warmth].value;
        // Over equal spans, the loss in the parka must be positive and under three quarters of the
        // loss without it: if the unprotected hero loses 20, the one in a parka must lose less
        // than 15.
        Assert.True(inParka > 0 && inParka < without * 0.75);
        Assert.Empty(Headless.Exceptions);
    }
}
