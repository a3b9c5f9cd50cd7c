// Stand-in for Unity's SceneManager: a real list of scenes; registered builders create a scene's objects, loading takes frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneData
    {
        static int s_next;
        public readonly int handle = ++s_next;
        public string name, path;
        public int buildIndex = -1;
        public bool isLoaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData d;
        internal Scene(SceneData data) { d = data; }
        public int handle => d?.handle ?? 0;
        public string name => d?.name;
        public string path => d?.path;
        public int buildIndex => d?.buildIndex ?? -1;
        public bool isLoaded => d != null && d.isLoaded;
        public bool IsValid() { var x = d; return x != null && (x.isLoaded || SceneManager.s_pendingLoads.Any(p => p.data == x)); }
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() { var x = d; return x == null ? new GameObject[0] : GameObject.s_all.Where(g => !g.m_destroyed && g.m_transform.m_parent == null && g.m_scene == x).ToArray(); }
        public bool Equals(Scene o) => d == o.d;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.d == b.d;
        public static bool operator !=(Scene a, Scene b) => a.d != b.d;
    }

    public static class SceneManager
    {
        internal sealed class Pending { public AsyncOperation op; public SceneData data; public LoadSceneMode mode; public int frames; public bool unload; }
        static readonly Dictionary<string, Action<Scene>> s_builders = new Dictionary<string, Action<Scene>>();
        static readonly List<string> s_buildOrder = new List<string>();
        internal static readonly Dictionary<string, string> s_bundleScenes = new Dictionary<string, string>(); // scene name -> its .unity file's text
        static Action<Scene, string> s_bundleBuilder;
        static readonly List<SceneData> s_scenes = new List<SceneData>();
        internal static readonly List<Pending> s_pendingLoads = new List<Pending>();
        static SceneData s_active, s_dontDestroy;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            s_scenes.Clear(); s_pendingLoads.Clear(); s_bundleScenes.Clear();
            s_active = new SceneData { name = "Untitled", path = "", isLoaded = true };
            s_scenes.Add(s_active);
            s_dontDestroy = new SceneData { name = "DontDestroyOnLoad", path = "", isLoaded = true };
        }
        internal static SceneData ActiveSceneData => s_active;
        internal static SceneData DontDestroyScene => s_dontDestroy;

        public static void RegisterScene(string name, Action<Scene> build)
        {
            if (!s_builders.ContainsKey(name)) s_buildOrder.Add(name);
            s_builders[name] = build;
        }
        // Builds a scene of a loaded AssetBundle, given its .unity file's text; a scene with a builder of its own is built by that first.
        public static void RegisterBundleScenes(Action<Scene, string> build) => s_bundleBuilder = build;
        static string Resolve(string name)
        {
            if (name == null) return null;
            if (s_builders.ContainsKey(name) || s_bundleScenes.ContainsKey(name)) return name;
            var n = Path.GetFileNameWithoutExtension(name);
            return s_builders.ContainsKey(n) || s_bundleScenes.ContainsKey(n) ? n : null;
        }

        public static int sceneCount => s_scenes.Count;
        public static Scene GetActiveScene() => new Scene(s_active);
        public static Scene GetSceneAt(int index) => new Scene(s_scenes[index]);
        public static Scene GetSceneByName(string name) => new Scene(s_scenes.FirstOrDefault(s => s.name == name || s.path == name) ?? s_pendingLoads.Where(p => !p.unload).Select(p => p.data).FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.d == null || !scene.d.isLoaded || scene.d == s_dontDestroy) return false;
            s_active = scene.d;
            return true;
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { var op = LoadSceneAsync(sceneName, mode); if (op != null) s_pendingLoads.Last().frames = 1; }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var name = Resolve(sceneName);
            if (name == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            // Every scene gets the path Assets/Scenes/<name>.unity whatever it was built from,
            // where Unity reports the scene's real asset path; buildIndex is the order of
            // RegisterScene calls, so a scene known only from a bundle gets -1.
            var data = new SceneData { name = name, path = "Assets/Scenes/" + name + ".unity", buildIndex = s_buildOrder.IndexOf(name) };
            var p = new Pending { op = new AsyncOperation(), data = data, mode = mode };
            s_pendingLoads.Add(p);
            return p.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.d == null || !scene.d.isLoaded || !s_scenes.Contains(scene.d) || s_scenes.Count <= 1)
            {
                Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported.");
                return null;
            }
            var p = new Pending { op = new AsyncOperation(), data = scene.d, unload = true };
            s_pendingLoads.Add(p);
            return p.op;
        }

        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            if (sourceScene.d == null || destinationScene.d == null || sourceScene.d == destinationScene.d || !sourceScene.isLoaded || !destinationScene.isLoaded) return;
            foreach (var g in sourceScene.GetRootGameObjects()) g.m_scene = destinationScene.d;
            RemoveScene(sourceScene.d, false);
        }

        static void RemoveScene(SceneData d, bool destroyObjects)
        {
            if (destroyObjects) foreach (var g in new Scene(d).GetRootGameObjects()) g.DestroyNow();
            d.isLoaded = false;
            s_scenes.Remove(d);
            if (s_active == d && s_scenes.Count > 0) SetActiveScene(new Scene(s_scenes[0]));
            sceneUnloaded?.Invoke(new Scene(d));
        }

        internal static void Tick()
        {
            if (s_pendingLoads.Count == 0) return;
            var p = s_pendingLoads[0];
            p.frames++;
            if (p.unload) { s_pendingLoads.RemoveAt(0); if (p.data.isLoaded) RemoveScene(p.data, true); p.op.Complete(); return; }
            // Progress is a fixed step here, unlike Unity, where it follows the actual loading
            // work: the first Tick gives 0.45 and the second gives 0.9, and at that point the
            // scene activates if allowSceneActivation is set.
            p.op.SetProgress(Math.Min(0.9f, p.frames * 0.45f));
            if (p.frames < 2 || !p.op.allowSceneActivation) return;
            s_pendingLoads.RemoveAt(0);
            if (p.mode == LoadSceneMode.Single)
                foreach (var s in s_scenes.ToArray()) RemoveScene(s, true);
            s_scenes.Add(p.data);
            var scene = new Scene(p.data);
            p.data.isLoaded = true;
            if (p.mode == LoadSceneMode.Single || s_active == null || !s_scenes.Contains(s_active)) SetActiveScene(scene);
            GameObject.s_deferDepth++;
            var prevBuild = GameObject.s_buildScene;
            GameObject.s_buildScene = p.data;
            try { if (s_builders.TryGetValue(p.data.name, out var build)) build(scene); if (s_bundleScenes.TryGetValue(p.data.name, out var text)) s_bundleBuilder?.Invoke(scene, text); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { GameObject.s_buildScene = prevBuild; GameObject.EndDefer(); }
            sceneLoaded?.Invoke(scene, p.mode);
            p.op.Complete();
        }
    }
}
