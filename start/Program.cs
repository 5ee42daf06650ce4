// The program's start: sets the folders, registers the scenes, loads the first and runs frames until Application.Quit.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        var persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ArcticBase");
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), persistent);
        DataAssets.Install();
        Scenes.Register(true);
        SceneManager.LoadScene(Scenes.First);
        int frames = Headless.Run();
        Console.WriteLine("Application quit after " + frames + " frame(s).");
        return 0;
    }
}
