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
    static readonly string[] Heroes = { "Engineer", "Doctor", "Radioman" };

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
    static SceneCharactersSelection NewGame(MainMenuScene menu)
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

    /// <summary>Clicks each hero of the roster twice (select, then into the first free slot) and Start; runs until the world stands.</summary>
    static void PickTheTeamAndStart(SceneCharactersSelection selection)
    {
        foreach (var icon in selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>())
        {
            var button = icon.GetComponentInChildren<Button>(true);
            if (!icon.IsSelected)
                button.onClick.Invoke();
            button.onClick.Invoke();
            Headless.Step();
        }
        var start = Named<CustomButton>(selection, "startButtonSingle");
        Assert.True(start.interactable);
        start.onClick.Invoke();
    }

    internal static void StartTheWorld()
    {
        PickTheTeamAndStart(NewGame(StartToTheMenu()));
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null
            && R.game.world.squad.Heroes.Count == Heroes.Length && GamePanel.SceneInstance.toolsWindow != null, 2000));
    }

    [Fact]
    public void NewGameOffersTheTutorialThenTheDifficultyThenTheTeamSelection()
    {
        var menu = StartToTheMenu();
        var selection = NewGame(menu);

        Assert.NotNull(selection);
        Assert.True(MainMenuScene.isEasyMode);
        Assert.False(MainMenuScene.TutorialSelected);
        Assert.False(menu.isActiveAndEnabled);
        Assert.Equal(1, PlayerProfile.GamesStarted);
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ThreeHeroesPickedInTheTeamSelectionStartTheWorld()
    {
        var selection = NewGame(StartToTheMenu());
        Assert.Equal(Heroes.Length, selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>().Length);
        PickTheTeamAndStart(selection);

        Assert.Equal(Heroes, SceneCharactersSelection.electedCharacters.Select(c => c.name));
        Assert.Empty(Headless.Exceptions);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        Assert.Null(Object.FindObjectOfType<MainMenuScene>());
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
