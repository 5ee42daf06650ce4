using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share the headless player's static state, which is why the assembly runs them one at a
/// time.
/// </summary>
public class LaunchTests
{
    /// <summary>A run of the player on the player folder given, else a new one; returns the folder.</summary>
    static string StartPlayer(bool licenceCheck, string persistent = null)
    {
        Headless.Reset();
        // A new run of the player starts with the game's statics unset.
        typeof(LogoScene).GetProperty("Shown").SetValue(null, false);
        typeof(PlayerProfile).GetField("firstLaunch", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // A fresh random folder has no profile, so the run counts as a first launch; passing the
        // folder back makes it a later launch.
        persistent = persistent ?? Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        var data = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data");
        Directory.CreateDirectory(data);
        Headless.SetFolders(data, persistent);
        DataAssets.Install();
        Scenes.Register(licenceCheck);
        SceneManager.LoadScene(Scenes.First);
        return persistent;
    }

    [Fact]
    public void WithoutSteamTheLicenceCheckQuitsAtOnce()
    {
        StartPlayer(true);
        Assert.Equal(1, Headless.Run(100));
        Assert.True(Headless.QuitRequested);
    }

    [Fact]
    public void FirstLaunchShowsTheLogoThenBrightnessThenTheMenuAndTheNextLaunchTheLogoThenTheMenu()
    {
        var folder = StartPlayer(false);
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<BrightnessMenu>() != null, 100));
        Assert.Single(Object.FindObjectsOfType<BrightnessMenu>());
        Assert.Null(Object.FindObjectOfType<MainMenuScene>());
        Assert.True(LogoScene.Shown);

        var brightness = Object.FindObjectOfType<BrightnessMenu>();
        // The slider's maximum is what gives a brightness of 1 below.
        brightness.brightness.value = brightness.brightness.maxValue;
        brightness.BrightnessApply();
        Headless.Step();

        Assert.Equal(1f, PlayerProfile.Brightness);
        Assert.NotNull(Object.FindObjectOfType<MainMenuScene>());
        Assert.Null(Object.FindObjectOfType<LogoScene>());
        Assert.False(Headless.QuitRequested);
        Assert.DoesNotContain(Headless.Exceptions, e => e.StackTrace.Contains("Logo") || e.StackTrace.Contains("Brightness"));

        // The player starts again on the same folder: the logo's splash, then the menu, no brightness asked.
        StartPlayer(false, folder);
        Headless.Step();
        Assert.NotNull(Object.FindObjectOfType<LogoScene>());
        Assert.True(Headless.RunUntil(() => Object.FindObjectOfType<MainMenuScene>() != null, 200));
        Assert.Null(Object.FindObjectOfType<BrightnessMenu>());
        Assert.Null(Object.FindObjectOfType<LogoScene>());
        Assert.Equal(1f, PlayerProfile.Brightness);
        Assert.Empty(Headless.Exceptions);
    }
}
