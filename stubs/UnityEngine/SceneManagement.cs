// Stands in for the Unity engine's scene management. Scene files are not written: the host
// registers how each scene is built.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> loaded = new List<string>();
        static readonly List<(string name, bool load)> requests = new List<(string, bool)>();
        internal static string active;
        internal static string building;

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneByName(string name) { return new Scene { name = name }; }
        public static void SetActiveScene(Scene scene) { active = scene.name; }

        // Loads and unloads take effect at the next frame.
        public static void LoadSceneAsync(string sceneName, LoadSceneMode mode) { requests.Add((sceneName, true)); }
        public static void UnloadSceneAsync(string sceneName) { requests.Add((sceneName, false)); }

        internal static void ApplyRequests()
        {
            foreach (var (name, load) in requests.ToArray())
            {
                requests.RemoveAt(0);
                if (load)
                {
                    // What the build makes belongs to the scene; its Awake and OnEnable run once
                    // the whole scene is built.
                    loaded.Add(name);
                    active = active ?? name;
                    building = name;
                    builders[name]();
                    building = null;
                    Engine.objects.Where(g => g.transform.parent == null && g.sceneName == name).ToList().ForEach(Engine.Sync);
                }
                else
                {
                    loaded.Remove(name);
                    Engine.objects.Where(g => g.transform.parent == null && g.sceneName == name).ToList().ForEach(Engine.DestroyNow);
                }
            }
        }

        internal static void Reset()
        {
            loaded.Clear();
            requests.Clear();
            active = null;
        }
    }
}
