// Stand-in of Unity: scenes, each built in code by the builder that the host registered under its name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
        public bool isLoaded => name != null && SceneManager.loaded.Contains(name);
    }

    public static class SceneManager
    {
        private sealed class Operation
        {
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public AsyncOperation progress = new AsyncOperation();
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Operation> pending = new List<Operation>();
        internal static readonly List<string> loaded = new List<string>();
        internal static string building;

        public static void Register(string sceneName, Action build) { builders[sceneName] = build; }

        public static void LoadScene(string sceneName) => Queue(sceneName, LoadSceneMode.Single, false);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode, false);
        public static AsyncOperation UnloadSceneAsync(string sceneName) => Queue(sceneName, LoadSceneMode.Additive, true);
        public static Scene GetSceneByName(string sceneName) => new Scene { name = sceneName };
        /// <summary>
        /// The active scene here is simply the first name in loaded, unlike Unity, where it is
        /// tracked separately and can be changed with SetActiveScene.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = loaded.FirstOrDefault() };

        private static AsyncOperation Queue(string sceneName, LoadSceneMode mode, bool unload)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Engine.Report(new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings"));
                return null;
            }
            Operation op = new Operation { name = sceneName, mode = mode, unload = unload };
            pending.Add(op);
            return op.progress;
        }

        // Runs at the end of the frame in which the load or unload was asked for.
        internal static void Process()
        {
            List<Operation> batch = pending.ToList();
            pending.Clear();
            foreach (Operation op in batch)
            {
                bool single = !op.unload && op.mode == LoadSceneMode.Single;
                // An additive load of a scene that is already loaded first destroys that scene's
                // objects, so it replaces the scene, unlike Unity, which loads a second copy
                // beside the first.
                foreach (GameObject g in Engine.objects.Where(g => g.scene != null && (single || g.scene == op.name)).ToList()) Engine.DestroyNow(g);
                if (single) loaded.Clear(); else loaded.Remove(op.name);

                if (!op.unload)
                {
                    loaded.Add(op.name);
                    building = op.name;
                    try { builders[op.name](); }
                    finally { building = null; }
                    foreach (GameObject g in Engine.objects.Where(g => g.scene == op.name).ToList()) Engine.Wake(g);
                }
                op.progress.isDone = true;
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            loaded.Clear();
            building = null;
        }
    }
}
