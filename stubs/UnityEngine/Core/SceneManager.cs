// Stand-in for the engine's SceneManager: builds the scenes the start registers by name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal int handle;
        internal string sceneName;
        internal int index;

        public string name
        {
            get { return sceneName; }
        }

        public int buildIndex
        {
            get { return index; }
        }

        public bool IsValid()
        {
            return handle != 0;
        }

        /// <summary>
        /// Found through FindObjectsOfType, which skips inactive objects, so inactive roots are
        /// left out, whereas Unity's GetRootGameObjects includes them.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            var handle = this.handle;
            return Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.sceneHandle == handle).Select(t => t.gameObject).ToArray();
        }
    }

    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<AsyncOperation, string>> pending = new List<KeyValuePair<AsyncOperation, string>>();
        static Scene active;
        static int nextHandle = 1;
        internal static int LoadingHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Register(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        internal static void Reset()
        {
            pending.Clear();
            active = default(Scene);
            LoadingHandle = 0;
        }

        /// <summary>
        /// Any object outside the active scene is reported as the DontDestroyOnLoad scene, even one
        /// from a scene loaded additively, whereas Unity returns the scene the object actually
        /// belongs to.
        /// </summary>
        internal static Scene SceneOf(GameObject go)
        {
            return go.sceneHandle == active.handle ? active : new Scene { handle = go.sceneHandle, sceneName = "DontDestroyOnLoad", index = -1 };
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(scenes[sceneBuildIndex].Key);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var operation = LoadSceneAsync(sceneName, mode);
            operation.allowSceneActivation = true;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            return LoadSceneAsync(scenes[sceneBuildIndex].Key);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int index = scenes.FindIndex(s => s.Key == sceneName);
            if (index < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered");
                return null;
            }
            var operation = new AsyncOperation();
            operation.onActivate = () => Load(index, mode);
            pending.Add(new KeyValuePair<AsyncOperation, string>(operation, sceneName));
            return operation;
        }

        /// <summary>Loads the scenes asked for during the frame, at its end, as the engine does.</summary>
        internal static void ActivatePending()
        {
            foreach (var load in pending.ToArray())
            {
                if (load.Key.allowSceneActivation)
                {
                    pending.Remove(load);
                    load.Key.TryActivate();
                }
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                Headless.DestroyTogether(Headless.Live().Where(g => g.transform.parent == null && !g.keptOnLoad).ToList());
            }
            var scene = new Scene { handle = nextHandle++, sceneName = scenes[index].Key, index = index };
            if (mode == LoadSceneMode.Single || !active.IsValid())
                active = scene;
            LoadingHandle = scene.handle;
            scenes[index].Value();
            Time.LevelLoaded();
            foreach (var b in Headless.Behaviours())
                Lifecycle.Call(b, "OnLevelWasLoaded", index);
            sceneLoaded?.Invoke(scene, mode);
        }
    }
}
