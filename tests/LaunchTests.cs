using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    static void StartPlayer(bool licenceCheck)
    {
        Headless.Reset();
        // A new run of the player starts with the game's statics unset.
        typeof(LogoScene).GetProperty("Shown").SetValue(null, false);
        var persistent = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        Headless.SetFolders(Path.Combine(Path.GetTempPath(), "arctic-data"), persistent);
        Scenes.Register(licenceCheck);
        SceneManager.LoadScene(Scenes.First);
    }

    [Fact]
    public void WithoutSteamTheLicenceCheckQuitsAtOnce()
    {
        StartPlayer(true);
        Assert.Equal(1, Headless.Run(100));
        Assert.True(Headless.QuitRequested);
    }

    [Fact]
    public void FirstLaunchShowsTheLogoThenBrightnessThenTheMenu()
    {
        StartPlayer(false);
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<BrightnessMenu>() != null, 100));
        var menu = Object.FindObjectsOfType<Transform>().Select(t => t.root.gameObject).FirstOrDefault(g => g.name == "Menu");
        Assert.Null(menu);
        Assert.True(LogoScene.Shown);

        var brightness = Object.FindObjectOfType<BrightnessMenu>();
        brightness.brightness.value = brightness.brightness.maxValue;
        brightness.BrightnessApply();
        Headless.Step();

        Assert.Equal(1f, PlayerProfile.Brightness);
        Assert.NotNull(GameObject.Find("Menu"));
        Assert.Null(Object.FindObjectOfType<LogoScene>());
        Assert.False(Headless.QuitRequested);
        Assert.Empty(Headless.Exceptions);
    }
}
