/*
 * Defines two distinct marker objects, comparable only by reference, and MonoBehaviour extensions
 * that wrap an IEnumerator in a TaskTheaded and start it as a coroutine on that behaviour.
 */
using UnityEngine;

namespace ThreadNinja
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpToBackground = new object();
    }
    
    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, System.Collections.IEnumerator routine, out TaskTheaded task)
        {
            task = new TaskTheaded(routine);
            // The TaskTheaded wrapper, not the raw routine, is what the coroutine runs.
            return behaviour.StartCoroutine(task);
        }

        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, System.Collections.IEnumerator routine)
        {
            TaskTheaded task;
            // Starts the same wrapped coroutine but discards the task, so the caller gets back
            // only the Coroutine.
            return StartCoroutineAsync(behaviour, routine, out task);
        }
    }
}
