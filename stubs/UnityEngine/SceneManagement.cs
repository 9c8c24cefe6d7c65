// Stand-in for UnityEngine.SceneManagement: scenes are built in code by the host, which registers a
// builder for each scene name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Host hook: the code that builds the scene's objects.
        public static void AddScene(string sceneName, Action build) => builders[sceneName] = build;
        public static Scene GetActiveScene() => active;

        // Objects not kept by DontDestroyOnLoad go, the scene is built, its objects wake, then sceneLoaded fires.
        public static void LoadScene(string sceneName)
        {
            if (!builders.TryGetValue(sceneName, out Action build)) throw new ArgumentException($"Scene '{sceneName}' is not registered");
            foreach (GameObject root in Engine.roots.Where(r => !r.kept).ToList()) Engine.DestroyNow(root);
            active = new Scene { name = sceneName };
            Engine.loading = true;
            try { build(); }
            finally { Engine.loading = false; }
            foreach (GameObject root in Engine.roots.ToList()) Engine.Awaken(root, false);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        internal static void Reset() { sceneLoaded = null; active = default; }
    }
}
