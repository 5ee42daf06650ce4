/*
 * Drives two ends of a game headlessly: setting every hero's health to zero until the game over
 * screen appears and its quit button returns to the first scene's menu, and a returning player's
 * final ritual and sacrifice until the end logo and credits appear and Escape brings the menu
 * back. Each test clears Headless.Exceptions after setup, so its closing Assert.Empty covers only
 * the ending itself.
 */
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The end of a game: the whole squad fallen, the game over screen, back to the main menu; or the final zone's end logo and credits.</summary>
public class GameOverTests
{
    [Fact]
    public void WhenTheWholeSquadHasFallenTheGameOverScreenShowsAndItsMainMenuChoiceLeadsBackToTheMenu()
    {
        NewGameTests.StartTheWorld();
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        // The condition never holds, so this only advances 10 steps once the loading screen is
        // clicked.
        Headless.RunUntil(() => false, 10);
        Headless.Exceptions.Clear();

        // Health goes straight to zero with no combat, and that alone must bring up the game over
        // screen within 600 steps.
        foreach (var hero in R.game.world.squad.Heroes)
            hero.stats[StatType.Health].value = 0;
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<GameOverUI>() != null, 600));
        Assert.True(GameOverUI.active);
        Assert.All(R.game.world.squad.Heroes, hero => Assert.True(hero.Instance.IsFallen));

        Headless.Step();
        NewGameTests.Named<ButtonWithBrackets>(Object.FindObjectOfType<GameOverUI>(), "quitButton").OnPointerClick(null);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.First && Object.FindObjectOfType<MainMenuScene>() != null, 600));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheLastRitualAndSacrificeTakeTheSquadToTheFinalZoneWhoseEndLogoAndCreditsLeadBackToTheMenu()
    {
        // The last sacrifice takes two heroes more: a returning player's squad of three.
        StoryAndZoneTests.IntoTheNextZone(zonePassedBefore: true);
        StoryAndZoneTests.Sacrifice(R.game.world.CurrentZone.Entrances.Single(), "FinalRitual", "FinalSacrifice");

        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<EndGameLogo>() != null, 3000));
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<CreditsUI>() != null, 1000));
        Assert.True(SingletonComponent<GameSessionControllersAggregator>.Instance.IsFinalZone);
        Assert.False(GameSessionControllersAggregator.SaveExist);

        // Escape skips the credits.
        Input.Press(KeyCode.Escape);
        // Escape is held across one step so that step's update sees it pressed.
        Headless.Step();
        Input.Release(KeyCode.Escape);
        Assert.True(Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.First && Object.FindObjectOfType<MainMenuScene>() != null, 600));
        Assert.Empty(Headless.Exceptions);
    }
}
