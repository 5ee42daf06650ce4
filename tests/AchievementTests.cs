/*
 * Tests of player stats and achievements in the headless game. StartPlayer writes and installs a
 * fresh balance folder holding game settings that name two player stats, the given assets and an
 * Achievements list. MenuRoots then builds the menu's balance and SDK objects inactive, and Wake
 * activates them and returns the SDK each test drives. The persistent folder stays fixed for one
 * test's instance, so a later StartPlayer acts as the same player's next run. Dispose restores the
 * Headless hooks and the static flags that tests change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Balance;
using FullInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

public class AchievementTests : IDisposable
{
    /// <summary>
    /// An achievement with no actions and one condition, zones_passed at least 3; a const may use a
    /// const declared below it.
    /// </summary>
    const string ZoneMaster = "{\"$type\": \"Achievement\", \"Actions\": [], \"Conditions\": [" + ZonesAtLeast3 + "]}";
    const string ZonesAtLeast3 = "{\"$type\": \"Achievement+StatCondition\", \"stat\": {\"name\": \"zones_passed\"}, \"comparator\": {\"operation\": \"GreaterOrEqual\", \"value\": 3}}";
    /// <summary>
    /// Met only while heroes_lost is exactly 0, as the flawless achievement of the last test needs.
    /// </summary>
    const string NoHeroLost = "{\"$type\": \"Achievement+StatCondition\", \"stat\": {\"name\": \"heroes_lost\"}, \"comparator\": {\"operation\": \"Equal\", \"value\": 0}}";

    static readonly PlayerStatTag Zones = new PlayerStatTag { name = "zones_passed" };
    static readonly PlayerStatTag HeroesLost = new PlayerStatTag { name = "heroes_lost" };

    /// <summary>
    /// Captured when xUnit constructs the class for a test, so Dispose can put these hooks back.
    /// </summary>
    readonly Func<Type, ScriptableObject> assetOfType = Headless.AssetOfType;
    readonly Func<string, Type, Object> assetLoader = Headless.AssetLoader;
    /// <summary>
    /// Every StartPlayer in one test shares this folder while each call gets a new data folder, so
    /// a later StartPlayer acts as the same player's next run.
    /// </summary>
    readonly string persistent = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());

    public void Dispose()
    {
        Headless.Reset();
        Headless.AssetOfType = assetOfType;
        Headless.AssetLoader = assetLoader;
        MainMenuScene.MultiplayerSelected = false;
        // The localization table read on this run's own data is dropped, so the next run reads the game's.
        typeof(LC).GetField("table", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>A new run of the player on balance data holding the given assets (file name, JSON), the achievements
    /// named in an Achievements asset and the two player stats in the game settings.</summary>
    void StartPlayer(params string[] assets)
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
        var data = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(data);
        File.WriteAllText(Path.Combine(data, "GameSettings.json"), "{\"$type\": \"Balance.GameSettings\", \"tagSettings\": {\"tags\": "
            + "[{\"kind\": \"PlayerStatTag\", \"names\": [\"zones_passed\", \"heroes_lost\"]}]}}");
        var names = new List<string>();
        // Assets come in name and JSON pairs, so an odd count throws on assets[i + 1]; for two
        // pairs i takes 0 and 2.
        for (int i = 0; i < assets.Length; i += 2)
        {
            File.WriteAllText(Path.Combine(data, assets[i] + ".json"), assets[i + 1]);
            // Only JSON that starts exactly with the Achievement type is listed, so the first
            // test's CharacterDescription is written but not listed.
            if (assets[i + 1].StartsWith("{\"$type\": \"Achievement\""))
                names.Add("{\"bName\": \"" + assets[i] + "\", \"bType\": \"Achievement\"}");
        }
        File.WriteAllText(Path.Combine(data, "Achievements.json"), "{\"$type\": \"Achievements\", \"Achs\": [" + string.Join(", ", names) + "]}");
        Headless.SetFolders(data, persistent);
        DataAssets.Install();
    }

    static T Asset<T>(string name) where T : BalanceObject
    {
        BalanceObject asset;
        // Looked up by type and file name; an object of another type fails the cast.
        BalanceObjectsRuntimeCache.Instance.GetBalanceObject(typeof(T), name, out asset);
        return (T)asset;
    }

    /// <summary>The menu scene's balance and SDK roots as a scene holds them: the SDK's implementation (null when none
    /// was chosen) and its achievements in its FullInspector state. Returns the roots, inactive.</summary>
    static List<GameObject> MenuRoots(string implementation)
    {
        return MenuRoots(implementation, Asset<Achievements>("Achievements"));
    }

    static List<GameObject> MenuRoots(string implementation, Achievements achievements)
    {
        var balance = new GameObject("GameBalanceSingletones");
        // Both roots start inactive so nothing wakes before Wake, which activates them in list
        // order: the balance singletons before the SDK.
        balance.SetActive(false);
        balance.AddComponent<GameBalanceSingletones>();
        var go = new GameObject("SDK");
        go.SetActive(false);
        ISerializedObject sdk = go.AddComponent<SDK>();
        // The Achievements value "0" refers to the first object reference, which is the
        // achievements passed in.
        sdk.SerializedObjectReferences = new List<Object> { achievements };
        sdk.SerializedStateKeys = new List<string> { "Achievements" };
        sdk.SerializedStateValues = new List<string> { "0" };
        // Without an implementation no impl key is written; otherwise a nested type such as
        // SDK+SteamSDK is named.
        if (implementation != null)
        {
            sdk.SerializedStateKeys.Add("impl");
            sdk.SerializedStateValues.Add("{\"$type\": \"SDK+" + implementation + "\"}");
        }
        return new List<GameObject> { balance, go };
    }

    static SDK Wake(List<GameObject> roots)
    {
        foreach (var go in roots)
            go.SetActive(true);
        return SDK.Instance;
    }

    [Fact]
    public void WithoutSteamStatsStillUnlockTheHeroOfAnAchievement()
    {
        StartPlayer("zone_master", ZoneMaster,
            "Liza", "{\"$type\": \"Balance.CharacterDescription\", \"UnlockAchievement\": {\"bName\": \"zone_master\", \"bType\": \"Achievement\"}}");
        var sdk = Wake(MenuRoots("SteamSDK"));
        var roster = new GameObject("Liza");
        roster.AddComponent<UniversalTooltip>();
        var icon = roster.AddComponent<CharactersSelectionPersonageIcon>();
        icon.Init(Asset<CharacterDescription>("Liza"), () => { });
        var button = roster.GetComponentInChildren<UnityEngine.UI.Button>(true);

        // 2 is below zone_master's GreaterOrEqual 3, so after a frame the hero and its button stay
        // locked.
        sdk.SetStat(Zones, 2);
        Headless.Step();
        Assert.False(icon.IsAvailable);
        Assert.False(button.interactable);

        // 3 meets the condition: the achievement is granted, and a frame later the icon and its
        // button unlock.
        sdk.SetStat(Zones, 3);
        Headless.Step();
        Assert.Equal(3, sdk.GetStat(Zones));
        Assert.True(sdk.GetAchievement(Asset<Achievement>("zone_master")));
        Assert.True(icon.IsAvailable);
        Assert.True(button.interactable);
        Assert.Empty(Headless.Exceptions);
    }

    [Theory]
    [InlineData("SteamSDK")]
    [InlineData("OriginSDK")]
    [InlineData(null)]
    public void AbsentSteamOriginOrNoChoiceFallBackToTheSdkKeptInMemory(string implementation)
    {
        StartPlayer("zone_master", ZoneMaster);
        var sdk = Wake(MenuRoots(implementation));

        // Steam, Origin and no choice all end on the in-memory SDK, whose ID is the user name.
        sdk.SetStat(Zones, 3);
        Assert.Equal(Environment.UserName, sdk.ID());
        Assert.Equal(3, sdk.GetStat(Zones));
        Assert.True(sdk.GetAchievement(Asset<Achievement>("zone_master")));

        // A second run in the same test starts at 0, so this SDK keeps nothing past its run.
        StartPlayer("zone_master", ZoneMaster);
        sdk = Wake(MenuRoots(implementation));
        Assert.Equal(0, sdk.GetStat(Zones));
        Assert.Empty(Headless.Exceptions);
    }

    [Fact]
    public void TheLocalSdkKeepsStatsAndAchievementsForTheNextRunUntilReset()
    {
        StartPlayer("zone_master", ZoneMaster);
        var sdk = Wake(MenuRoots("LocalSDK"));
        sdk.SetStat(Zones, 3);

        StartPlayer("zone_master", ZoneMaster);
        sdk = Wake(MenuRoots("LocalSDK"));
        // LocalSDK's ID is "0", and the stat and achievement from the first run are still there.
        Assert.Equal("0", sdk.ID());
        Assert.Equal(3, sdk.GetStat(Zones));
        Assert.True(sdk.GetAchievement(Asset<Achievement>("zone_master")));
        // ResetStats zeroes the stat at once and, as the third run shows, also drops the
        // achievement for later runs.
        sdk.ResetStats();
        Assert.Equal(0, sdk.GetStat(Zones));

        StartPlayer("zone_master", ZoneMaster);
        sdk = Wake(MenuRoots("LocalSDK"));
        Assert.Equal(0, sdk.GetStat(Zones));
        Assert.False(sdk.GetAchievement(Asset<Achievement>("zone_master")));
    }

    [Fact]
    public void TheMenuSceneLoadedAgainKeepsTheFirstSdkAndItsStats()
    {
        StartPlayer("zone_master", ZoneMaster);
        Headless.RegisterScene("MainMenuScene", () => Wake(MenuRoots("SteamSDK")));
        SceneManager.LoadScene("MainMenuScene");
        Headless.Step();
        var sdk = SDK.Instance;
        sdk.SetStat(Zones, 2);

        // The second load builds fresh roots, yet after two frames the first SDK is still the
        // instance and the only one, and its stat is still 2.
        SceneManager.LoadScene("MainMenuScene");
        Headless.Step();
        Headless.Step();
        Assert.Same(sdk, SDK.Instance);
        Assert.Single(Object.FindObjectsOfType<SDK>());
        Assert.Equal(2, SDK.Instance.GetStat(Zones));
    }

    [Fact]
    public void ChangePlayerStatInAGameChangesTheStatOnlyInItsOwnDifficulty()
    {
        Headless.Reset();
        MainMenuScene.MultiplayerSelected = false;
        MainMenuScene.isEasyMode = false;
        typeof(MainMenuScene).GetProperty("TutorialSelected").SetValue(null, false);
        // Uses the game's real data folder beside the test binaries, not a set written by
        // StartPlayer.
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), persistent);
        // A new game in this player's folder: no save another test left is continued.
        typeof(Paths).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        DataAssets.Install();
        ((GameSettings)Headless.AssetOfType(typeof(GameSettings))).tagSettings.tags.Add(
            new TagSettings.TagNames { kind = "PlayerStatTag", names = new[] { "zones_passed" } });
        // An empty achievements list restored from FullInspector state, so once zones_passed is
        // added to the real tags no achievement reacts to it.
        var achievements = ScriptableObject.CreateInstance<Achievements>();
        ((ISerializedObject)achievements).SerializedStateKeys = new List<string> { "Achs" };
        ((ISerializedObject)achievements).SerializedStateValues = new List<string> { "[]" };
        ((ISerializedObject)achievements).RestoreState();
        Wake(MenuRoots("SteamSDK", achievements));
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.World);
        Assert.True(Headless.RunUntil(() => R.game != null && R.game.world != null, 2000));
        Func<bool, string, ICharacterModifyAction> action = (easy, operation) =>
        {
            ICharacterModifyAction result;
            FullSerializer.fsJsonSerializer.TryDeserialize("{\"$type\": \"Balance.ChangePlayerStat\", \"changeIfEasyMode\": " + (easy ? "true" : "false")
                + ", \"operation\": \"" + operation + "\", \"stat\": {\"name\": \"zones_passed\"}, \"value\": 2}", out result).AssertSuccess();
            return result;
        };

        // ChangePlayerStat reads no hero: the stat belongs to the player.
        action(false, "Plus").Handle(null).ToList();
        // In normal mode only the actions with changeIfEasyMode false apply: 0 plus 2 is 2, and 2
        // times 2 is 4; ToList runs each sequence that Handle returns.
        action(false, "Multiple").Handle(null).ToList();
        // The easy-mode action is skipped in normal mode, leaving the stat at 4.
        action(true, "Plus").Handle(null).ToList();
        Assert.Equal(4, SDK.Instance.GetStat(Zones));
    }

    [Fact]
    public void ReachingTheNextZoneRaisesZonesPassed()
    {
        StoryAndZoneTests.IntoTheNextZone();
        // One zone entered gives zones_passed 1.
        Assert.Equal(1, SDK.Instance.GetStat(Zones));
    }

    [Fact]
    public void AchievementsNeedEveryConditionAndCountNothingInMultiplayer()
    {
        StartPlayer("flawless", "{\"$type\": \"Achievement\", \"Actions\": [], \"Conditions\": [" + ZonesAtLeast3 + ", " + NoHeroLost + "]}",
            "welcome", "{\"$type\": \"Achievement\", \"Actions\": [], \"Conditions\": []}");
        var sdk = Wake(MenuRoots("SteamSDK"));
        var flawless = Asset<Achievement>("flawless");
        ITriggerCondition taskCondition;
        Assert.True(FullSerializer.fsJsonSerializer.TryDeserialize("{\"$type\": \"AchCondition\", \"condition\": " + ZonesAtLeast3 + "}", out taskCondition).Succeeded);

        // In multiplayer SetStat changes nothing: the stat stays 0, and even welcome, which has no
        // conditions, is not granted.
        MainMenuScene.MultiplayerSelected = true;
        sdk.SetStat(Zones, 3);
        Assert.Equal(0, sdk.GetStat(Zones));
        Assert.False(sdk.GetAchievement(Asset<Achievement>("welcome")));

        MainMenuScene.MultiplayerSelected = false;
        // In single player any stat change grants welcome, whose empty condition list is met at
        // once.
        sdk.SetStat(HeroesLost, 1);
        Assert.True(sdk.GetAchievement(Asset<Achievement>("welcome")));
        sdk.SetStat(Zones, 3);
        // The task condition wrapping ZonesAtLeast3 alone holds, but flawless also needs
        // heroes_lost 0, and the 1 blocks it.
        Assert.True(taskCondition.CanTrigger(null));
        Assert.False(sdk.GetAchievement(flawless));
        // Setting heroes_lost back to 0 meets both conditions and grants flawless.
        sdk.SetStat(HeroesLost, 0);
        Assert.True(sdk.GetAchievement(flawless));
    }
}
