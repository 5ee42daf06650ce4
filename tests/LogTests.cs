using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class LogTests : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put back the asset hooks whatever a test sets them to.
    /// </summary>
    readonly Func<Type, ScriptableObject> assetOfType = Headless.AssetOfType;
    readonly Func<string, Type, Object> assetLoader = Headless.AssetLoader;
    readonly List<string> written = new List<string>();

    public LogTests()
    {
        // Each test gets a new instance, so "written" holds only its own lines; Dispose
        // unsubscribes so earlier instances stop collecting.
        Logger.OnLogEvent += this.Written;
    }

    public void Dispose()
    {
        Logger.OnLogEvent -= this.Written;
        Headless.Reset();
        Headless.AssetOfType = assetOfType;
        Headless.AssetLoader = assetLoader;
        NetworkLog.Enabled = false;
        // The localization table read on this run's own data is dropped, so the next run reads the game's.
        typeof(LC).GetField("table", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    void Written(ref LogEvent logEvent)
    {
        this.written.Add(logEvent.message);
    }

    [Fact]
    public void TheReleaseLogHoldsTheDrawsOfLoggedRandomStreamsAndTheEngineLogIsKeptAtQuit()
    {
        Headless.Reset();
        // A new run of the player starts with the game's statics unset.
        typeof(LogSettings).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        var data = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(data);
        // Only "ArcticBaseEntity.Random" is switched on; "BuildLanes" is listed but off.
        File.WriteAllText(Path.Combine(data, "LogSettings.json"), "{\"$type\": \"LogSettings\", \"StateRandomSettings\": ["
            + "{\"Name\": \"ArcticBaseEntity.Random\", \"LogEnabled\": true}, {\"Name\": \"BuildLanes\", \"LogEnabled\": false}]}");
        // Checked at the end to be kept under the same stamp as the release log.
        File.WriteAllText(Path.Combine(data, "output_log.txt"), "engine log");
        Headless.SetFolders(data, Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName()));
        DataAssets.Install();
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.First);
        Assert.True(Headless.RunUntil(() => DistrustReleaseLog.Instance != null, 10));
        new GameObject("LogRenamer").AddComponent<LogRenamer>();

        // One draw, so the logged line shows numberOfInvokes 1; the drawn value is not checked.
        new StateRandom(5, "ArcticBaseEntity.Random").Next(10);
        new StateRandom(5, "BuildLanes").Next(10);
        Application.Quit();
        Headless.Run();
        // The stamp names both files kept at quit.
        var stamp = DistrustReleaseLog.Instance.Timestamp;
        Headless.Reset();

        var log = File.ReadAllText(Path.Combine(data, "ReleaseLog_" + stamp + ".txt"));
        Assert.Contains("MESSAGE: [StateRandom] StateRandom ArcticBaseEntity.Random debug (Int32): numberOfInvokes: 1, value: ", log);
        Assert.DoesNotContain("StateRandom BuildLanes", log);
        Assert.Equal("engine log", File.ReadAllText(Path.Combine(data, "output_log_" + stamp + ".txt")));
    }

    [Fact]
    public void TheShippedLogSettingsKeepTheGamesRandomStreamsUnloggedUntilOneIsSwitchedOn()
    {
        Headless.Reset();
        var instance = typeof(LogSettings).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
        instance.SetValue(null, null);
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName()));
        DataAssets.Install();
        try
        {
            var settings = LogSettings.Instance;
            Assert.False(settings.EnableUnityRandomLog);
            foreach (var stream in settings.StateRandomSettings)
                new StateRandom(5, stream.Name).Next(10);
            Assert.DoesNotContain(this.written, line => line.Contains("StateRandom"));

            // This change stays on the shared instance, so the finally below unsets it for later
            // tests.
            settings.StateRandomSettings.Single(stream => stream.Name == "BuildLanes").LogEnabled = true;
            new StateRandom(5, "BuildLanes").Next(10);
            Assert.Contains(this.written, line => line.Contains("StateRandom BuildLanes debug"));
        }
        finally
        {
            instance.SetValue(null, null);
        }
    }

    [Fact]
    public void ChannelsWriteTheirEnabledLevelsAndFormatOnlyWhenGivenArguments()
    {
        var config = LogModuleConfig<LogModuleConfigs.UISystem>.Instance;
        var levels = config.LogLevels;
        try
        {
            // Error only: the "i" line is dropped, the "e" line is written.
            config.LogLevels = LogLevel.Error;
            LogModule<LogModuleConfigs.UISystem>.i("hidden {0}", 1);
            LogModule<LogModuleConfigs.UISystem>.e("shown {0}", 1);
            // With no arguments the text is not formatted, so its braces reach the log as they are
            // instead of failing string.Format.
            LogModule<LogModuleConfigs.Tutorial>.i("{\"zone\": 2}");
        }
        finally
        {
            // Restored in finally because the config instance outlives this test.
            config.LogLevels = levels;
        }
        Assert.Equal(new[] { "[UISystem] shown 1", "[Tutorial] {\"zone\": 2}" }, this.written);
    }

    [Fact]
    public void NetworkLinesCarryPhotonTimeAndNoGameTimeOutsideAGame()
    {
        Headless.Reset();
        this.written.Clear();
        NetworkLog.Enabled = true;
        NetworkLog.NetLog("{0} initialize", "Doctor");
        Assert.Single(this.written);
        Assert.StartsWith("[Global] Doctor initialize photonTime ", this.written[0]);
        // Outside a game the time since start is 0.
        Assert.EndsWith(", timeSinceStart 0", this.written[0]);
    }

    [Fact]
    public void ARandomStreamResumedForwardContinuesWhereItLeftOff()
    {
        var first = new StateRandom(42, "RandomController.loot");
        first.Next(100);
        first.Next(5, 10);
        first.NextDouble();
        // Each of Next, Next(5, 10) and NextDouble counts as one invoke, so the resumed stream
        // starts at 3 and draws what the first draws next.
        var resumed = new StateRandom(42, "RandomController.loot", first.NumberOfInvokes);
        Assert.Equal(3, resumed.NumberOfInvokes);
        Assert.Equal(first.Next(1000), resumed.Next(1000));
        Assert.Equal(first.NextDouble(), resumed.NextDouble());
    }
}
