// Part of the engine stand-in: the headless player. It keeps the live objects, registers scenes and runs the frame loop.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Headless
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool quitRequested;

        /// <summary>Seconds of game time a frame lasts before timeScale.</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Exceptions the scripts threw, logged as the engine logs them.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Loads an asset of a type from a file of data/; set by the start for the game's serialized assets.</summary>
        public static Func<string, Type, Object> AssetLoader;

        /// <summary>Finds the data/ asset of a balance type for a serialized field; set by the start, else a blank instance is made.</summary>
        public static Func<Type, ScriptableObject> AssetOfType;

        /// <summary>A new prefab: an asset object outside every scene, for the game to instantiate; the start makes them from data/.</summary>
        public static GameObject CreatePrefab(string name)
        {
            return new GameObject(name, false, true);
        }

        /// <summary>A blank object that data/ describes is a prefab like any other: it no longer answers for components it lacks.</summary>
        public static void Describe(GameObject go)
        {
            go.placeholder = false;
        }

        public static bool QuitRequested
        {
            get { return quitRequested; }
        }

        /// <summary>Sets the folder holding data/ (Resources) and the player's files (persistent data).</summary>
        public static void SetFolders(string dataFolder, string persistentFolder)
        {
            Application.dataFolder = dataFolder;
            Application.persistentFolder = persistentFolder;
        }

        /// <summary>Registers a scene: its builder creates the scene's root objects when it loads.</summary>
        public static void RegisterScene(string name, Action build)
        {
            SceneManagement.SceneManager.Register(name, build);
        }

        /// <summary>Destroys everything and starts the clock and the random generator again, as a new run of the player.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
                DestroyNow(go);
            gameObjects.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            coroutines.Clear();
            Exceptions.Clear();
            quitRequested = false;
            Application.ClearLogCallbacks();
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
        }

        /// <summary>Runs frames until Application.Quit or until maxFrames have run.</summary>
        public static int Run(int maxFrames = int.MaxValue)
        {
            int frames = 0;
            while (!quitRequested && frames < maxFrames)
            {
                Step();
                frames++;
            }
            if (quitRequested)
                foreach (var b in Behaviours())
                    Lifecycle.Call(b, "OnApplicationQuit", null);
            return frames;
        }

        /// <summary>Runs frames until the condition holds; false when maxFrames ran out first.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !quitRequested; i++)
            {
                if (condition())
                    return true;
                Step();
            }
            return condition();
        }

        /// <summary>One frame: Start, Update, Invoke, coroutines, LateUpdate, end of frame, destruction, scene loads.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            foreach (var b in Behaviours().Where(b => !b.started))
            {
                if (b.destroyed || b.destroyQueued || b.gameObject.destroyQueued || !b.isActiveAndEnabled || b.started)
                    continue;
                b.started = true;
                // A Start that yields runs on as a coroutine.
                var routine = Lifecycle.Call(b, "Start", null) as System.Collections.IEnumerator;
                if (routine != null)
                    b.StartCoroutine(routine);
            }
            foreach (var b in Behaviours().Where(b => b.started))
                if (!b.destroyed && !b.gameObject.destroyQueued && b.isActiveAndEnabled)
                    Lifecycle.Call(b, "Update", null);
            foreach (var b in EngineBehaviours())
                if (!b.destroyed && b.isActiveAndEnabled)
                    Lifecycle.Call(b, "Update", null);
            Physics.SyncTriggers();
            foreach (var b in Behaviours())
                if (!b.destroyed && b.isActiveAndEnabled)
                    b.RunInvocations();
            ResumeCoroutines(false);
            foreach (var b in Behaviours().Where(b => b.started))
                if (!b.destroyed && b.isActiveAndEnabled)
                    Lifecycle.Call(b, "LateUpdate", null);
            ResumeCoroutines(true);
            foreach (var pair in delayedDestroys.Where(p => p.Key <= Time.time).ToArray())
            {
                delayedDestroys.Remove(pair);
                QueueDestroy(pair.Value);
            }
            FlushDestroyed();
            SceneManagement.SceneManager.ActivatePending();
            Input.EndFrame();
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.finished || c.AtEndOfFrame != endOfFrame || !c.Ready)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                    continue;
                c.Step();
            }
        }

        internal static IEnumerable<MonoBehaviour> Behaviours()
        {
            return gameObjects.ToArray().Where(g => !g.destroyed).SelectMany(g => g.components.OfType<MonoBehaviour>().ToArray());
        }

        static IEnumerable<Behaviour> EngineBehaviours()
        {
            return gameObjects.ToArray().Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Behaviour>().Where(b => !(b is MonoBehaviour) && Lifecycle.Has(b, "Update")).ToArray());
        }

        internal static IEnumerable<GameObject> Live()
        {
            return gameObjects.Where(g => !g.destroyed).ToArray();
        }

        internal static void Register(GameObject go)
        {
            go.sceneHandle = SceneManagement.SceneManager.LoadingHandle;
            gameObjects.Add(go);
        }

        internal static void Unregister(GameObject go)
        {
            gameObjects.Remove(go);
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!obj.destroyQueued)
            {
                obj.destroyQueued = true;
                destroyQueue.Add(obj);
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        internal static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (!obj.destroyed)
                    DestroyNow(obj);
            }
        }

        /// <summary>
        /// Destroys a scene's objects together, as an unloaded scene's are: every script is disabled, then told of its end,
        /// before any of them is gone, so each still finds the others.
        /// </summary>
        internal static void DestroyTogether(IList<GameObject> roots)
        {
            var behaviours = roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).Where(b => !b.destroyed).ToList();
            foreach (var b in behaviours)
                Lifecycle.Disable(b);
            foreach (var b in behaviours)
            {
                b.StopAllCoroutines();
                b.CancelInvoke();
                if (b.awoken)
                    Lifecycle.Call(b, "OnDestroy", null);
            }
            foreach (var b in behaviours)
                b.destroyed = true;
            foreach (var root in roots)
                DestroyNow(root);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray())
                    DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t)
                DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is MonoBehaviour b)
            {
                Lifecycle.Disable(b);
                b.StopAllCoroutines();
                b.CancelInvoke();
                if (b.awoken)
                    Lifecycle.Call(b, "OnDestroy", null);
            }
            c.destroyed = true;
        }
    }
}
