using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
using Object = UnityEngine.Object;

public class NewGameTests
{
    readonly ITestOutputHelper output;
    public NewGameTests(ITestOutputHelper output) { this.output = output; }

    void Dump(string label)
    {
        output.WriteLine("== " + label);
        foreach (var e in Headless.Exceptions.Select(e => string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains("wrapper") && !l.Contains("System.Reflection")).Take(7))).Distinct().Take(12))
            output.WriteLine(e);
        Headless.Exceptions.Clear();
    }

    static T Find<T>(Component root, string name) where T : Component
    {
        return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    static string PathOf(Transform t) { return t == null ? "" : PathOf(t.parent) + "/" + t.name; }

    [Fact]
    public void Explore()
    {
        Headless.Reset();
        typeof(LogoScene).GetProperty("Shown").SetValue(null, false);
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName()));
        DataAssets.Install();
        output.WriteLine("sound " + (((Balance.GameSettings)Headless.AssetOfType(typeof(Balance.GameSettings))).soundSettings == null));
        Scenes.Register(false);
        SceneManager.LoadScene(Scenes.First);
        var ok = Headless.RunUntil(() => Object.FindObjectOfType<BrightnessMenu>() != null, 200);
        Dump("brightness " + ok + " photon " + (PhotonConnection.instance != null) + " menu active " + (Object.FindObjectOfType<MainMenuScene>() != null));
        Headless.Step();
        Object.FindObjectOfType<BrightnessMenu>().BrightnessApply();
        Headless.Step();
        var menu = Object.FindObjectOfType<MainMenuScene>();
        Dump("menu " + (menu != null));
        Find<ButtonWithBrackets>(menu, "newGameButton").OnPointerClick(null);
        Headless.Step();
        var box = Object.FindObjectOfType<YesNoMessageBox>();
        Dump("box " + (box != null));
        Input.Press(KeyCode.Escape);
        Headless.Step();
        Input.Release(KeyCode.Escape);
        Headless.Step();
        Dump("difficulty " + Find<Transform>(menu, "difficulty").gameObject.activeSelf);
        Find<ButtonChangeDifficulty>(menu, "startGameAdventureButton").OnPointerClick(null);
        Headless.Step();
        var selection = Object.FindObjectOfType<SceneCharactersSelection>();
        Dump("selection " + (selection != null) + " easy " + MainMenuScene.isEasyMode + " menuactive " + menu.isActiveAndEnabled);
        var icons = selection.GetComponentsInChildren<CharactersSelectionPersonageIcon>();
        output.WriteLine("icons " + icons.Length);
        foreach (var icon in icons)
        {
            var button = (UnityEngine.UI.Button)typeof(CharactersSelectionPersonageIcon).GetField("button", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(icon);
            if (!icon.IsSelected) button.onClick.Invoke();
            button.onClick.Invoke();
            Headless.Step();
        }
        var start = Find<CustomButton>(selection, "startButtonSingle");
        Dump("elected " + string.Join(",", SceneCharactersSelection.electedCharacters.Select(c => c.name)) + " start " + start.interactable);
        start.onClick.Invoke();
        var loaded = Headless.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.World, 300);
        Dump("world " + loaded);
        loaded = Headless.RunUntil(() => R.game != null && R.game.world != null && R.game.world.CurrentZone != null, 2000);
        Dump("base " + loaded);
        foreach (var m in Object.FindObjectsOfType<GameOverUI>()) output.WriteLine("GO " + PathOf(m.transform));
        foreach (var m in Object.FindObjectsOfType<MainMenuScene>()) output.WriteLine("MMS " + PathOf(m.transform));
        foreach (var m in Object.FindObjectsOfType<SceneCharactersSelection>()) output.WriteLine("SCS " + PathOf(m.transform));
        Headless.RunUntil(() => false, 60);
        var p = GamePanel.SceneInstance;
        output.WriteLine("time " + TimeManager.GameTime() + " stopped " + R.game.GetComponent<TimeController>().IsStopped() + " windows " + (p.inventoryWindow != null) + (p.toolsWindow != null) + (p.mapWindow != null) + (p.bioWindow != null) + " loading " + LoadingScreen.IsLoading);
        Dump("squad " + (R.game.world != null ? R.game.world.squad.Heroes.Count + " " + string.Join(",", R.game.world.squad.Heroes.Select(h => h.Description.name)) : "noworld"));
        ((GameLoadingScreen)LoadingScreen.Instance).OnPointerDown(null);
        Headless.RunUntil(() => false, 30);
        output.WriteLine("time " + TimeManager.GameTime() + " stopped " + R.game.GetComponent<TimeController>().IsStopped() + " loading " + LoadingScreen.IsLoading);
        output.WriteLine("sound2 " + (B.gameSettings.soundSettings == null) + " same " + ReferenceEquals(Headless.AssetOfType(typeof(Balance.GameSettings)), B.gameSettings) + " " + B.gameSettings.name);
        var hero = (Hero)R.game.world.squad.Heroes[0].Instance;
        var locker = R.game.world.CurrentZone.AllProps.Where(x => x.Props.name == "Locker").OrderBy(x => (x.InstancePos - hero.transform.position).sqrMagnitude).First();
        var task = locker.Tasks.Single();
        output.WriteLine("locker " + locker.InstancePos + " hero " + hero.transform.position + " task " + task.task.name + " locator " + (locker.Instance.Locator != null) + " active " + locker.Instance.gameObject.activeSelf + " room " + (locker.Instance.Room == null ? "none" : locker.Instance.Room.IsAvailable.ToString()) + " items " + R.game.world.squad.Items.ItemsCount);
        R.game.regime.StartTask(hero, new TaskData(task.task.name, locker.name, locker.GridPosition));
        Headless.RunUntil(() => task.IsInProgress, 300);
        output.WriteLine("started " + task.IsInProgress + " hero " + hero.transform.position + " time " + TimeManager.GameTime());
        var done = Headless.RunUntil(() => task.IsCompleted, 300);
        Dump("done " + done + " inprogress " + task.IsInProgress + " hero " + hero.transform.position + " items " + R.game.world.squad.Items.ItemsCount + " time " + TimeManager.GameTime());
    }
}
