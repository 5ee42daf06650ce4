/*
 * Starts from the main menu, presses New Game and answers Yes in the message box that follows. The
 * tutorial zone must then load with the engineer and the doctor. The loading screen is clicked
 * away and a hero selected, and quitting must then leave no save behind.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The tutorial offered to a new player on New Game.</summary>
public class TutorialTests
{
    [Fact]
    public void ANewPlayerWhoTakesTheTutorialPlaysTheTutorialZoneWithItsHeroesAndNothingIsSaved()
    {
        var menu = NewGameTests.StartToTheMenu();
        NewGameTests.Named<ButtonWithBrackets>(menu, "newGameButton").OnPointerClick(null);
        Headless.Step();
        // Yes is the answer that selects the tutorial, as TutorialSelected shows next.
        Object.FindObjectOfType<YesNoMessageBox>().YesClick();

        Assert.True(MainMenuScene.TutorialSelected);
        // The world, its zone and its squad appear over many frames, so the test polls for all of
        // them.
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null && R.game.world.squad.Heroes.Any(), 2300));
        Assert.Equal("TutorialCamp", R.game.world.CurrentZone.Shape.config.name);
        Assert.Equal(new[] { "Engineer", "Doctor" }, R.game.world.squad.Heroes.Select(h => h.Description.name));

        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 10);
        InputController.CharacterSelected((Hero)R.game.world.squad.Heroes[0].Instance);
        Application.Quit();
        Headless.Run();
        Assert.False(GameSessionControllersAggregator.SaveExist);
    }
}
