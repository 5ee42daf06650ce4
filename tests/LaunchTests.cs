using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LaunchTests
{
    [Fact]
    public void WithoutSteamTheLicenceCheckQuitsAtOnce()
    {
        Headless.Reset();
        Headless.SetFolders(Path.Combine(Path.GetTempPath(), "arctic-data"), Path.Combine(Path.GetTempPath(), "arctic-tests"));
        Scenes.Register(true);
        SceneManager.LoadScene(Scenes.First);
        Assert.Equal(1, Headless.Run(100));
        Assert.True(Headless.QuitRequested);
    }
}
