/*
 * Starts a new game, gives the squad a crowbar worn to 40 and a chosen amount of tape, and sends
 * the first hero to the nearest workbench. Once the tools window opens, the crowbar's tile is
 * clicked. The two tests then check whether the repair window's craft button can run. The crowbar,
 * panel and repair window are kept in static fields between the setup and each test's assertions.
 */
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Repairing a worn tool at a workbench through the tools window and its repair window.</summary>
public class RepairTests
{
    static GamePanel panel;
    static ItemInstance crowbar;
    static RepairWindow repair;

    static T Asset<T>(string name) where T : BalanceObject
    {
        BalanceObject asset;
        Assert.True(BalanceObjectsRuntimeCache.Instance.GetBalanceObject(typeof(T), name, out asset));
        return (T)asset;
    }

    static int Tape()
    {
        return R.game.world.squad.Items.ReadableItems.Where(i => i.item.name == "Tape").Sum(i => i.Amount);
    }

    /// <summary>A new game whose squad holds a worn crowbar (40 of 100) and the given tape; the first hero uses the
    /// workbench of its room until the tools window opens on it; then the crowbar's tile is clicked.</summary>
    static void ChooseTheWornCrowbarAtTheWorkbench(int tape)
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        var hero = (Hero)R.game.world.squad.Heroes[0].Instance;
        var workbench = R.game.world.CurrentZone.AllProps.Where(p => p.Props.name == "Workbench").OrderBy(p => (p.InstancePos - hero.transform.position).sqrMagnitude).First();
        // AddItems returns the stored instance; it is kept so that the tile showing this exact
        // crowbar can be found later.
        crowbar = R.game.world.squad.Items.AddItems(new ItemInstance(Asset<Item>("Crowbar"), 1) { Durability = 40 });
        if (tape > 0)
            R.game.world.squad.Items.AddItems(new ItemInstance(Asset<Item>("Tape"), tape));
        InputController.CharacterSelected(hero);
        Headless.Step();
        // Clears exceptions raised during setup so that the tests' final Assert.Empty checks only
        // what follows.
        Headless.Exceptions.Clear();

        panel = SceneObj<GamePanel>.SceneInstance;
        workbench.Locator.StartTask(workbench.Tasks.Single(), hero);
        // Waits up to 800 frames for the hero to reach the workbench and for its task to open the
        // tools window as the current window.
        Assert.True(Headless.RunUntil(() => panel.CurrentWindow == panel.toolsWindow && panel.toolsWindow.gameObject.activeSelf, 800));
        repair = panel.toolsWindow.GetComponentInChildren<RepairWindow>(true);
        Assert.Same(workbench, repair.TaskHolder);
        // Single fails if no tile, or more than one tile, shows this crowbar; clicking the tile
        // selects it for repair.
        panel.toolsWindow.GetComponentsInChildren<ToolItemImage>(true).Single(tile => tile.Item == crowbar).OnItemClick();
    }

    static Button RepairButton()
    {
        // The repair window's CraftButtonUI holds the Button that is clicked and checked.
        return repair.GetComponentInChildren<CraftButtonUI>(true).GetComponentInChildren<Button>(true);
    }

    [Fact]
    public void AWornToolIsRepairedAtTheWorkbenchThroughTheRepairWindowSpendingItsTape()
    {
        ChooseTheWornCrowbarAtTheWorkbench(1);
        Assert.True(RepairButton().interactable);
        Assert.Equal(40, crowbar.Durability);
        Assert.Equal(1, Tape());

        RepairButton().onClick.Invoke();
        Assert.True(RepairWindow.isRepairing);
        // isRepairing is static and set as soon as the click happens; the repair then finishes
        // over later frames.
        Assert.True(Headless.RunUntil(() => !RepairWindow.isRepairing, 200));
        Assert.Equal(crowbar.item.maxDurability, crowbar.Durability);
        Assert.False(crowbar.NeedRepair);
        // The single tape is used up by the repair.
        Assert.Equal(0, Tape());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void WithoutTheTapeItsRecipeNeedsTheRepairWindowOffersNoRepair()
    {
        ChooseTheWornCrowbarAtTheWorkbench(0);
        // With no tape the button stays disabled, and durability stays at 40.
        Assert.False(RepairButton().interactable);
        Assert.Equal(40, crowbar.Durability);
        Assert.Empty(Headless.Exceptions);
    }
}
