/*
 * Checks that a coroutine started with StartCoroutineAsync moves between a background thread and
 * the main thread at each Ninja jump, and that the coroutine which yields it resumes only once it
 * has finished. Work notes each step with the thread it ran on, judged against the thread id
 * captured when the test object is built. Both threads append to the shared steps list, which is
 * why Note locks it. Headless is reset on construction and on Dispose, so each test starts from
 * fresh frames and leaves none behind. PathsTests sets up a throwaway persistent folder and
 * expects a save file there to be detected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using ThreadNinja;
using UnityEngine;
using Xunit;

public class ThreadTests : IDisposable
{
    /// <summary>
    /// The expected "main" entries hold only because the constructor runs on the same thread that
    /// later steps the Headless frames.
    /// </summary>
    readonly int mainThread = Thread.CurrentThread.ManagedThreadId;
    readonly List<string> steps = new List<string>();

    public ThreadTests()
    {
        Headless.Reset();
    }

    public void Dispose()
    {
        Headless.Reset();
    }

    void Note(string step)
    {
        // The lock is needed because the background steps add to this list while the main thread
        // reads it in RunUntilTheCallerResumed.
        lock (steps)
            steps.Add(step);
    }

    string Where()
    {
        return Thread.CurrentThread.ManagedThreadId == mainThread ? "main" : "background";
    }

    IEnumerator Work()
    {
        Note("load " + Where());
        yield return Ninja.JumpToBackground;
        Note("parse " + Where());
        // The wait starts on a background thread, and the expected "after wait background" step
        // shows that the wait does not move the routine back to the main thread.
        yield return new WaitForSeconds(1f);
        Note("after wait " + Where() + (Time.time >= 1f ? "" : " too early"));
        yield return Ninja.JumpToUnity;
        Note("apply " + Where());
        // Yielding null on the main thread waits one frame, and the routine stays on the main
        // thread for that frame.
        yield return null;
        Note("next frame " + Where());
        yield return Ninja.JumpToBackground;
        Note("save " + Where());
    }

    IEnumerator Caller(MonoBehaviour host, IEnumerator routine)
    {
        // The caller is suspended until the routine has finished, including its last background
        // step, so "caller resumed" must be the final entry.
        yield return host.StartCoroutineAsync(routine);
        Note("caller resumed");
    }

    /// <summary>Runs frames at most a millisecond apart, so the worker threads get their turn, until the caller resumed.</summary>
    bool RunUntilTheCallerResumed()
    {
        return Headless.RunUntil(() =>
        {
            Thread.Sleep(1);
            lock (steps)
                return steps.Contains("caller resumed");
        }, 2000);
    }

    [Fact]
    public void AnAsyncCoroutineRunsInTheBackgroundAndOnTheMainThreadAfterJumpingToUnity()
    {
        var host = new GameObject("Host").AddComponent<Host>();
        host.StartCoroutine(Caller(host, Work()));
        Assert.True(RunUntilTheCallerResumed());
        Assert.Equal(new[] { "load background", "parse background", "after wait background", "apply main", "next frame main", "save background", "caller resumed" }, steps);
        Assert.Empty(Headless.Exceptions);
    }

    class Host : MonoBehaviour
    {
    }
}

public class PathsTests
{
    [Fact]
    public void SavesGoToThePlayersDataFolder()
    {
        // A new run of the player starts with the game's statics unset.
        typeof(Paths).GetField("inited", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        // A random folder name keeps each run from finding a save left behind by an earlier run.
        var persistent = Path.Combine(Path.GetTempPath(), "arctic-tests-" + Path.GetRandomFileName());
        Headless.SetFolders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"), persistent);
        Directory.CreateDirectory(persistent);
        File.WriteAllText(Path.Combine(persistent, GameSessionControllersAggregator.saveFileName), "{}");
        Assert.True(GameSessionControllersAggregator.SingleSaveExist);
    }
}
