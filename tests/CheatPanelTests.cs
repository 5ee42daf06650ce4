/*
 * Drives the developer panel from the HUD. Click presses the first active button found by object
 * name or by its label text, then runs one step. The panel starts hidden, and each cheat is
 * checked against its result: a bandage in the hero's items, paranoia among the hero's effects,
 * and a player stat raised both in the SDK and on the panel's label.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The developer panel of a development build, opened from the HUD.</summary>
public class CheatPanelTests
{
    internal static void Click(Component root, string name)
    {
        // GetComponentsInChildren without true skips inactive buttons, so a panel must be open
        // before its buttons can be clicked. First throws if no active button matches.
        root.GetComponentsInChildren<Button>().First(b => b.name == name || b.GetComponent<Text>()?.text == name).onClick.Invoke();
        Headless.Step();
    }

    [Fact]
    public void TheHudButtonOpensTheDeveloperPanelWhoseButtonsAddAnItemAndAMadnessToTheHeroAndRaiseAPlayerStat()
    {
        TaskTests.StartWithTheFirstHeroSelected();
        var hero = TaskTests.hero;
        var panel = GamePanel.SceneInstance;
        var cheats = panel.GetComponentInChildren<CheatPanelUI>(true);
        Assert.False(cheats.gameObject.activeSelf);

        Click(panel, "DevPanelButton");
        Assert.True(cheats.gameObject.activeInHierarchy);

        int bandages = hero.Entity.Items.InventoryItems.Where(i => i.item.name == "Bandage").Sum(i => i.Amount);
        Click(cheats, "AddItem");
        Click(cheats, "Bandage");
        Assert.Equal(bandages + 1, hero.Entity.Items.InventoryItems.Where(i => i.item.name == "Bandage").Sum(i => i.Amount));

        Click(cheats, "AddMadness");
        Click(cheats, "Paranoia");
        Assert.Contains(hero.Entity.Effects, e => e.effect.name == "Paranoia");

        Click(cheats, "AddPlayerStats");
        // Matched by label: clicking the button reading "zones_passed: 0" raises the stat, and its
        // label then reads "zones_passed: 1".
        Click(cheats, "zones_passed: 0");
        Assert.Equal(1, SDK.Instance.GetStat(new PlayerStatTag { name = "zones_passed" }));
        Assert.Contains(cheats.GetComponentsInChildren<Text>(), t => t.text == "zones_passed: 1");

        var stats = cheats.GetComponentInChildren<CharacterStatsUI>();
        // The stats view lists the hero's name along with the paranoia just added.
        Assert.Contains(stats.GetComponentsInChildren<Text>(), t => t.text.StartsWith(hero.Entity.Description.name) && t.text.Contains("Paranoia"));

        Click(cheats, "Close");
        Assert.False(cheats.gameObject.activeSelf);
        Assert.Empty(Headless.Exceptions);
    }
}
