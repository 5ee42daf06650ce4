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
        var data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data");
        Directory.CreateDirectory(data);
        Headless.SetFolders(data, persistent);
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
        Assert.Null(Object.FindObjectOfType<MainMenuScene>());
        Assert.True(LogoScene.Shown);

        var brightness = Object.FindObjectOfType<BrightnessMenu>();
        brightness.brightness.value = brightness.brightness.maxValue;
        brightness.BrightnessApply();
        Headless.Step();

        Assert.Equal(1f, PlayerProfile.Brightness);
        Assert.NotNull(Object.FindObjectOfType<MainMenuScene>());
        Assert.Null(Object.FindObjectOfType<LogoScene>());
        Assert.False(Headless.QuitRequested);
        Assert.DoesNotContain(Headless.Exceptions, e => e.StackTrace.Contains("Logo") || e.StackTrace.Contains("Brightness"));
    }
}
