/*
 * Checks that a game survives quitting and relaunching with the same persistent folder. The seed,
 * buildings, squad and props are compared through string fingerprints taken before the quit and
 * after continuing. LaunchToTheMenu repeats the new-run setup but keeps the given folder, so saves
 * written by one run are found by the next. Other tests write a save file by hand into a fresh
 * folder to test the corrupted-save handling and the overwrite question on New Game.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Saving a game, continuing it from the menu of a later run, a corrupted save, a new game over a save.</summary>
public class SaveTests
{
    /// <summary>A new run of the player keeping the player's folder (saves, preferences): brightness on a first launch only, then the menu.</summary>
    static MainMenuScene LaunchToTheMenu(string persistent)
    {
        // Same reset as NewGameTests.StartToTheMenu, except that the persistent folder is passed
        // in rather than being a new random path.
        Headless.Reset();
        typeof(LogoScene).GetProperty("Shown").SetValue(null, false);
        MainMenuScene.MultiplayerSelected = false;
        MainMenuScene.isEasyMode = false;
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), persistent);
        typeof(Paths).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        DataAssets.Install();
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.First);
        // Waits for either screen: when brightness has already been chosen in this folder, the
        // menu comes without the brightness screen.
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<BrightnessMenu>() != null || Object.FindObjectOfType<MainMenuScene>() != null, 200));
        Headless.Step();
        if (Object.FindObjectOfType<BrightnessMenu>() != null)
            Object.FindObjectOfType<BrightnessMenu>().BrightnessApply();
        Headless.Step();
        return Object.FindObjectOfType<MainMenuScene>();
    }

    static string NewFolder()
    {
        // A unique folder in the temp path is created up front, because the tests write a save
        // into it before the game runs.
        var folder = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        return folder;
    }

    static string Squad()
    {
        // Fingerprint of the squad: each hero as name@position:itemxamount,..., with heroes joined
        // by ';'. Any change in order, position or inventory changes the string.
        return string.Join(";", R.game.world.squad.Heroes.Select(h => h.Description.name + "@" + h.Instance.transform.position + ":"
            + string.Join(",", h.Items.InventoryItems.Select(i => i.item.name + "x" + i.Amount))));
    }

    static string Base()
    {
        // Fingerprint of every zone's buildings: each border's bounds and its room count.
        return string.Join(";", R.game.world.ZoneEntities.SelectMany(z => z.Buildings).Select(b => b.Shape.border.GetBounds() + "/" + b.Rooms.Count));
    }

    /// <summary>Each zone's props and lanterns where their scene objects stand.</summary>
    static string Props()
    {
        // Gives "none" for a prop without a scene object, so props that are not spawned still
        // compare equal.
        return string.Join(";", R.game.world.ZoneEntities.Select(z => z.Lanterns.Count + ":" + string.Join(",", z.AllProps.Select(p =>
            p.Props.name + "@" + (p.InstanceGameObject != null ? p.InstancePos.ToString() : "none")))));
    }

    [Fact]
    public void AGameSavedOnQuitIsContinuedFromTheMenuOfTheNextRunWithItsSeedBaseSquadAndProps()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        InputController.CharacterSelected((Hero)R.game.world.squad.Heroes[0].Instance);
        Headless.Step();
        var seed = R.Seed;
        var squad = Squad();
        var world = Base();
        var props = Props();
        // The folder path is taken before quitting so that the next run can reuse it.
        var persistent = Application.persistentDataPath;
        // Quitting saves the game; Headless.Run then processes the quit before the save file is
        // checked.
        Application.Quit();
        Headless.Run();
        Assert.True(File.Exists(GameSessionControllersAggregator.SavePath));

        var menu = LaunchToTheMenu(persistent);
        var continueButton = NewGameTests.Named<ButtonWithBrackets>(menu, "continueButton");
        Assert.True(continueButton.IsActive);
        continueButton.OnPointerClick(null);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300));
        // Two heroes matches the new game's squad; the world must also have a current zone and its
        // tools window.
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null
            && R.game.world.squad.Heroes.Count == 2 && GamePanel.SceneInstance.toolsWindow != null, 2000));

        // wasLoaded distinguishes a game read from the save from a newly generated one.
        Assert.True(R.game.Dungeon.wasLoaded);
        Assert.Equal(seed, R.Seed);
        Assert.Equal(world, Base());
        Assert.Equal(squad, Squad());
        Assert.Equal(props, Props());
        // Loaded heroes get character buttons again, like those of a new game.
        Assert.All(R.game.world.squad.Heroes, hero => Assert.Contains(hero.Instance, InputController.CharacterButtons));
    }

    [Fact]
    public void AnUnreadableSaveIsKeptAsideAsCorruptedOnContinueAndTheMenuStaysWithoutContinue()
    {
        var persistent = NewFolder();
        // A save that is not valid JSON, written before the game starts.
        File.WriteAllText(Path.Combine(persistent, GameSessionControllersAggregator.saveFileName), "{\"world\": [garbage");
        var menu = LaunchToTheMenu(persistent);
        var continueButton = NewGameTests.Named<ButtonWithBrackets>(menu, "continueButton");
        // The continue button appears because a save file exists, even though it cannot be read.
        Assert.True(continueButton.IsActive);

        continueButton.OnPointerClick(null);
        // A few frames let the failed load and its message box settle.
        Headless.RunUntil(() => false, 5);

        Assert.False(GameSessionControllersAggregator.SaveExist);
        // The unreadable file is renamed with a ".corrupted_" suffix; there is exactly one such
        // file, and its content is kept byte for byte.
        var corrupted = Directory.GetFiles(persistent, GameSessionControllersAggregator.saveFileName + ".corrupted_*");
        Assert.Single(corrupted);
        Assert.Equal("{\"world\": [garbage", File.ReadAllText(corrupted[0]));
        Assert.False(continueButton.IsActive);
        // The game stays in the first scene and does not enter the world.
        Assert.Equal(Scenes.First, SceneManager.GetActiveScene().name);
        // The player is told, with only an OK to answer.
        var message = Object.FindObjectOfType<YesNoMessageBox>();
        Assert.Equal("Save_Corrupted_Message", message.GetComponentsInChildren<TranslateText>().Single(t => t.name == "messageText").LocalizationKey);
        // The no button is hidden, so the message box offers only a confirmation.
        Assert.False(message.GetComponentsInChildren<Transform>(true).Single(t => t.name == "noButton").gameObject.activeSelf);
        message.YesClick();
        Headless.Step();
        Assert.Null(Object.FindObjectOfType<YesNoMessageBox>());
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void ANewGameOverASaveAsksBeforeOverwritingAndYesDeletesTheSave()
    {
        var persistent = NewFolder();
        var save = Path.Combine(persistent, GameSessionControllersAggregator.saveFileName);
        File.WriteAllText(save, "{}");
        var menu = LaunchToTheMenu(persistent);
        // Marks the profile as having started one game before the New Game clicks below.
        PlayerProfile.GamesStarted = 1;
        var newGame = NewGameTests.Named<ButtonWithBrackets>(menu, "newGameButton");
        var difficulty = NewGameTests.Named<Transform>(menu, "difficulty").gameObject;

        // No keeps the save and the menu.
        newGame.OnPointerClick(null);
        Headless.Step();
        Object.FindObjectOfType<YesNoMessageBox>().NoClick();
        Headless.Step();
        // No leaves the difficulty panel hidden and the save untouched.
        Assert.False(difficulty.activeSelf);
        Assert.True(File.Exists(save));

        // Yes opens the difficulty; the chosen difficulty starts the game without the old save.
        newGame.OnPointerClick(null);
        Headless.Step();
        Object.FindObjectOfType<YesNoMessageBox>().YesClick();
        Headless.Step();
        Assert.True(difficulty.activeSelf);
        // Yes alone does not delete the save; only choosing a difficulty deletes it.
        Assert.True(File.Exists(save));
        NewGameTests.Named<ButtonChangeDifficulty>(menu, "startGameAdventureButton").OnPointerClick(null);
        Headless.Step();
        Assert.False(File.Exists(save));
        Assert.NotNull(Object.FindObjectOfType<SceneCharactersSelection>());
        Assert.Empty(Headless.Exceptions);
    }
}
