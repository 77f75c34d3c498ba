// Stand-in for Unity's SceneManager: scenes are built by code that the host registers per scene name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        internal Scene(string name) { this.name = name; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static Scene _active;
        private static string _pending;

        public static event Action<Scene, Scene> activeSceneChanged;

        /// <summary>Registers the code that builds a scene in place of a scene file (stand-in only).</summary>
        public static void RegisterScene(string sceneName, Action builder) => Builders[sceneName] = builder;

        public static Scene GetActiveScene() => _active;

        /// <summary>Loads at the end of the current frame, or at once when called between frames.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Engine.InFrame) _pending = sceneName;
            else Load(sceneName);
        }

        internal static void RunPendingLoad()
        {
            if (_pending == null) return;
            var name = _pending;
            _pending = null;
            Load(name);
        }

        private static void Load(string sceneName)
        {
            if (!Builders.TryGetValue(sceneName, out var builder))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in Engine.SceneObjects.ToArray())
                if (go && go.transform.parent == null && !go.dontDestroyOnLoad) Engine.DestroyNow(go);
            Time.LevelLoaded();
            var old = _active;
            _active = new Scene(sceneName);
            activeSceneChanged?.Invoke(old, _active);
            builder();
        }

        internal static void ResetState()
        {
            _active = default;
            _pending = null;
        }
    }
}
