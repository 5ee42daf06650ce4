using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>A new game from the first scene, behind the licence check, driven as a player drives it.</summary>
public class NewGameTests
{
    /// <summary>The heroes a new player can pick: the radio operator is locked until the squad has passed into a next zone.</summary>
    static readonly string[] Heroes = { "Engineer", "Doctor" };

    /// <summary>A new run of the player on the game's data: the logo, the brightness asked on first launch, the menu.</summary>
    internal static MainMenuScene StartToTheMenu()
    {
        Headless.Reset();
        typeof(LogoScene).GetProperty("Shown").SetValue(null, false);
        MainMenuScene.MultiplayerSelected = false;
        MainMenuScene.isEasyMode = false;
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName()));
        typeof(Paths).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        DataAssets.Install();
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.First);
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<BrightnessMenu>() != null, 200));
        Headless.Step();
        Object.FindObjectOfType<BrightnessMenu>().BrightnessApply();
        Headless.Step();
        return Object.FindObjectOfType<MainMenuScene>();
    }

    internal static T Named<T>(Component root, string name) where T : Component
    {
        return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    static void Press(KeyCode key)
    {
        Input.Press(key);
        Headless.Step();
        Input.Release(key);
        Headless.Step();
    }

    /// <summary>New Game, no to the tutorial offered to a new player (Escape), then the Adventure difficulty.</summary>
    internal static SceneCharactersSelection NewGame(MainMenuScene menu)
    {
        Named<ButtonWithBrackets>(menu, "newGameButton").OnPointerClick(null);
        Headless.Step();
        Assert.NotNull(Object.FindObjectOfType<YesNoMessageBox>());
        Press(KeyCode.Escape);
        Assert.True(Named<Transform>(menu, "difficulty").gameObject.activeSelf);
        Named<ButtonChangeDifficulty>(menu, "startGameAdventureButton").OnPointerClick(null);
        Headless.Step();
        return Object.FindObjectOfType<SceneCharactersSelection>();
    }

    /// <summary>Clicks each hero of the roster a player can click twice (select, then into the first free slot) and Start; runs until the world stands.</summary>
    static void PickTheTeamAndStart(SceneCharactersSelection selection)
    {
        Headless.Step();
        foreach (var icon in selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>())
        {
            var button = icon.GetComponentInChildren<Button>(true);
            if (!button.interactable)
                continue;
            if (!icon.IsSelected)
                button.onClick.Invoke();
            button.onClick.Invoke();
            Headless.Step();
        }
        var start = Named<CustomButton>(selection, "startButtonSingle");
        Assert.True(start.interactable);
        start.onClick.Invoke();
    }

    /// <summary>A new game's world; a returning player who has already passed into a next zone starts it with the third hero.</summary>
    internal static void StartTheWorld(bool zonePassedBefore = false)
    {
        var menu = StartToTheMenu();
        if (zonePassedBefore)
            SDK.Instance.SetStat(new PlayerStatTag { name = "zones_passed" }, 1);
        PickTheTeamAndStart(NewGame(menu));
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null
            && R.game.world.squad.Heroes.Count == Heroes.Length + (zonePassedBefore ? 1 : 0) && GamePanel.SceneInstance.toolsWindow != null, 2000));
    }

    [Fact]
    public void NewGameOffersTheTutorialThenTheDifficultyThenTheTeamSelection()
    {
        var menu = StartToTheMenu();

        // The keyboard: down to Credits, whose text scrolls until Escape closes it.
        for (int i = 0; i < 4; i++)
            Press(KeyCode.DownArrow);
        Assert.True(Named<ButtonWithBrackets>(menu, "creditsButton").IsSelect);
        Press(KeyCode.Return);
        var credits = Object.FindObjectOfType<CreditsUI>();
        Assert.NotNull(credits);
        var text = credits.GetComponentInChildren<Text>();
        var y = text.transform.localPosition.y;
        Headless.RunUntil(() => false, 10);
        Assert.True(text.transform.localPosition.y > y);
        Assert.Equal(LC.T("CREDITS_NAMES"), text.text);
        Assert.NotEqual("CREDITS_NAMES", text.text);
        Press(KeyCode.Escape);
        Assert.Null(Object.FindObjectOfType<CreditsUI>());

        // Down past Quit wraps to New Game; Return offers the tutorial, Escape declines it; Right moves from Challenge to Adventure, Return picks it.
        Press(KeyCode.DownArrow);
        Press(KeyCode.DownArrow);
        Assert.True(Named<ButtonWithBrackets>(menu, "newGameButton").IsSelect);
        Press(KeyCode.Return);
        Assert.NotNull(Object.FindObjectOfType<YesNoMessageBox>());
        Press(KeyCode.Escape);
        Assert.True(Named<Transform>(menu, "difficulty").gameObject.activeSelf);
        Press(KeyCode.RightArrow);
        Assert.False(Named<ButtonChangeDifficulty>(menu, "startGameChallengeButton").IsSelect);
        Press(KeyCode.Return);
        var selection = Object.FindObjectOfType<SceneCharactersSelection>();

        Assert.NotNull(selection);
        Assert.True(MainMenuScene.isEasyMode);
        Assert.False(MainMenuScene.TutorialSelected);
        Assert.False(menu.isActiveAndEnabled);
        Assert.Equal(1, PlayerProfile.GamesStarted);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ANewPlayersRosterLocksTheRadioOperatorAndTheThirdSlotUntilTheSquadPassesIntoTheNextZone()
    {
        var selection = NewGame(StartToTheMenu());
        Headless.Step();
        var icons = selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
        Assert.Equal(3, icons.Length);
        // The radio operator shows its padlock and what unlocks it; the third slot is locked and says why.
        var radioman = icons.Single(i => i.currentCharacter.name == "Radioman");
        Assert.False(radioman.IsAvailable);
        Assert.False(radioman.GetComponentInChildren<Button>(true).interactable);
        Assert.Equal(string.Format(LC.T("ZonePassed"), 0, 1), radioman.GetComponent<UniversalTooltip>().textKey);
        Assert.Equal(new[] { false, false, true }, selection.SlotInstances.Select(s => s.locked));
        Assert.Equal(LC.T("OverloadedReflector"), selection.SlotInstances[2].Tooltip.textKey);
        // No raw key on the screen: each text shown has its line in the table, the slots' captions too.
        Assert.All(selection.GetComponentsInChildren<TranslateText>(), t => Assert.True(string.IsNullOrEmpty(t.LocalizationKey) || LC.HasKey(t.LocalizationKey), t.LocalizationKey));
        Assert.Equal(LC.T("Locked_Slot_caption"), selection.SlotInstances[2].characterName.TargetText.text);
        Assert.All(selection.GetComponentsInChildren<UniversalTooltip>(true), t => Assert.DoesNotContain("_", t.textKey ?? ""));
        PickTheTeamAndStart(selection);

        Assert.Equal(Heroes, SceneCharactersSelection.electedCharacters.Select(c => c.name));
        Assert.Empty(Headless.Exceptions);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        Assert.Null(Object.FindObjectOfType<MainMenuScene>());

        // In play: one hero performs the ritual at the snow drift, the other sacrifices it, and the squad passes into the next zone.
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.squad.Heroes.Count == Heroes.Length && LoadingScreen.IsLoading, 2000));
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        var drift = R.game.world.CurrentZone.Blockers.Single();
        var heroes = R.game.world.squad.Heroes.Select(h => (Hero)h.Instance).ToList();
        InputController.CharacterSelected(heroes[0]);
        Headless.Step();
        drift.Locator.StartTask(drift.Tasks.First(t => t.task.name == "Ritual"), heroes[0]);
        Assert.True(Headless.RunUntil(() => heroes[0].Entity.Tasks.Any(t => t.task.name == "Sacrifice"), 600));
        InputController.CharacterSelected(heroes[1]);
        Headless.Step();
        heroes[0].Locator.StartTask(heroes[0].Entity.Tasks.First(t => t.task.name == "Sacrifice"), heroes[1]);
        // On the way the unlocked hero is announced.
        var announced = false;
        Assert.True(Headless.RunUntil(() => (announced |= Object.FindObjectsOfType<DialogTooltipIcon>().Any(d => d.Message == LC.T("Radioman_unlocked"))) && R.game.world.CurrentZone == R.game.world.ZoneEntities[1], 2000));
        Assert.True(SDK.Instance.GetAchievement(radioman.currentCharacter.UnlockAchievement));

        // Back in the menu (the way a lost game goes, GameOverTests; here the next zone's loading stays with time stopped,
        // which holds the game over back), the menu tells of the third hero and the next roster has it and three slots.
        Headless.Exceptions.Clear();
        SceneManager.LoadScene(Scenes.First);
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<MainMenuScene>() != null, 600));
        var menu = Object.FindObjectOfType<MainMenuScene>();
        Assert.True(Named<Transform>(menu, "messageUnlocked3rdPersonage").gameObject.activeSelf);
        Named<ButtonWithBrackets>(menu, "newGameButton").OnPointerClick(null);
        Headless.Step();
        Named<ButtonChangeDifficulty>(menu, "startGameAdventureButton").OnPointerClick(null);
        Headless.Step();
        selection = Object.FindObjectOfType<SceneCharactersSelection>();
        Assert.All(selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>(), icon => Assert.True(icon.GetComponentInChildren<Button>(true).interactable));
        Assert.All(selection.SlotInstances, slot => Assert.False(slot.locked));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheWorldOfANewGameHasItsBaseTheChosenSquadAndItsWindowsAndTheClockRunsOnceTheLoadingScreenIsClicked()
    {
        StartTheWorld();

        var world = R.game.world;
        Assert.Equal(2, world.ZoneEntities.Count);
        Assert.Same(world.ZoneEntities[0], world.CurrentZone);
        Assert.Equal(Heroes, world.squad.Heroes.Select(h => h.Description.name));
        Assert.All(world.squad.Heroes, hero => Assert.True(hero.Instance is Hero && hero.IsInSquad));
        Assert.All(world.squad.Heroes, hero => Assert.Contains(hero.Instance, InputController.CharacterButtons));
        var panel = GamePanel.SceneInstance;
        Assert.NotNull(panel.inventoryWindow);
        Assert.NotNull(panel.mapWindow);
        Assert.NotNull(panel.bioWindow);
        Assert.All(world.CurrentZone.AllProps.Where(p => p.Tasks.Any()), props => Assert.NotNull(props.Locator));

        // The game waits on the loading screen until the player clicks it; then the clock runs.
        var clock = R.game.GetComponent<TimeController>();
        Assert.True(LoadingScreen.IsLoading);
        var time = clock.InGameTime;
        Headless.RunUntil(() => false, 10);
        Assert.Equal(time, clock.InGameTime);
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 60);
        Assert.False(LoadingScreen.IsLoading);
        Assert.True(clock.InGameTime > time + TimeSpan.FromMinutes(1));
    }
}
