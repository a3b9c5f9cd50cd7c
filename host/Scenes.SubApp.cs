// Sub-app part of the host: the Lua hotfix controller, the AR scene "ExtendScene", the scenes of a sub-app's
// scene bundle, and the prefabs the sub-app scene loads (StandardCube, XluaLoader).
using System;
using System.Linq;
using EzStoryboard.Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Vuforia;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterSubApp()
        {
            Controllers.AddRange(new[] { typeof(SubAppResCtrl), typeof(XluaHotfixCtrl) });
            SceneManager.RegisterScene("ExtendScene", s =>
            {
                new GameObject(nameof(ExtendSceneController)).AddComponent<ExtendSceneController>();
                new GameObject("ARCamera", typeof(Camera), typeof(VuforiaBehaviour), typeof(focus));
            });
            SceneManager.RegisterBundleScenes(BundleScene);
            // The AR camera sees or loses an image target: `track <trackable name> <TRACKED|EXTENDED_TRACKED|DETECTED|NO_POSE>`.
            AppHost.Commands["track"] = (w, output) =>
            {
                var status = (TrackableBehaviour.Status)Enum.Parse(typeof(TrackableBehaviour.Status), w[2], true);
                foreach (var t in UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().Where(t => t.TrackableName == w[1])) t.SetStatus(status);
            };
            Resources.Register("Prefabs/controllers/model/StandardCube", () => new GameObject("StandardCube", typeof(MeshRenderer), typeof(BoxCollider)));
            Resources.Register("Prefabs/controllers/hotfix/XluaLoader", () =>
            {
                var go = new GameObject("XLuaLoader", typeof(Coroutine_Runner));
                var loader = go.AddComponent<XLuaLoader>();
                loader.initSuccess = new UnityEvent();
                loader.initFailed = new UnityEvent();
                return go;
            });
        }

        // A scene of a sub-app's scene.unity3d: its root "<scene>MainController" (off until the app activates it)
        // runs the Lua scripts the scene file names, one a line (their text comes from the sub-app's xlua.bundle),
        // and holds an image target whose content the tracking handler shows; beside it the "Main Storyboard".
        // A scene the host builds (SubScenePages, IVScene, planets) keeps its objects: the scripts go on its *MainController root.
        static void BundleScene(Scene scene, string sceneFile)
        {
            bool built = scene.rootCount > 0;
            var main = scene.GetRootGameObjects().FirstOrDefault(g => g.name.Contains("MainController"));
            if (main == null) { main = new GameObject(scene.name + "MainController"); main.SetActive(false); }
            foreach (var script in sceneFile.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                var lua = main.AddComponent<XLuaBehaviour>();
                lua.luaScript = new TextAsset("") { name = script };
                lua.injections = new InjectionParam[0];
            }
            if (built) return;
            var target = new GameObject("ImageTarget", typeof(TrackableBehaviour), typeof(CustomTrackableEventHandler));
            target.transform.SetParent(main.transform, false);
            target.GetComponent<TrackableBehaviour>().TrackableName = scene.name;
            new GameObject("Content", typeof(MeshRenderer), typeof(BoxCollider)).transform.SetParent(target.transform, false);
            new GameObject("Main Storyboard").AddComponent<EzStoryboardPlayer>().AutoLoad = false;
        }
    }
}
