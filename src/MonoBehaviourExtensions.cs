using System;
using System.Collections;
using UnityEngine;

public static class MonoBehaviourExtensions
{
    /// <summary>
    /// Runs routine on behaviour and calls completion once it has finished.
    /// </summary>
    public static Coroutine StartCoroutineWithCompletion(this MonoBehaviour behaviour, IEnumerator routine, Action completion)
    {
        return behaviour.StartCoroutine(RunThenComplete(routine, completion));
    }

    /// <summary>
    /// Calls completion after delay seconds of game time.
    /// </summary>
    public static Coroutine StartCoroutineWithCompletion(this MonoBehaviour behaviour, float delay, Action completion)
    {
        return behaviour.StartCoroutine(RunThenComplete(Wait(delay), completion));
    }

    private static IEnumerator Wait(float delay)
    {
        yield return new WaitForSeconds(delay);
    }

    private static IEnumerator RunThenComplete(IEnumerator routine, Action completion)
    {
        yield return routine;
        completion();
    }
}
