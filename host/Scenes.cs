// Scene and prefab builders: what Unity would load from the app's scenes and prefabs. Each creates the
// real components of src on GameObjects named as the code looks them up; art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static partial class Scenes
    {
        // The app-level controllers the first scene preloads (each a prefab named after its class).
        public static readonly List<Type> Controllers = new List<Type>
        {
            typeof(BrowserApplicationCtrl), typeof(BrowserDataController), typeof(OrderCenterController),
            typeof(ResLoadOrderCtrl), typeof(ResourceTaskCtrl),
        };

        // A controller prefab that holds more than its one component (else: an object named after the class).
        public static readonly Dictionary<Type, Func<GameObject>> ControllerPrefabs = new Dictionary<Type, Func<GameObject>>();

        // Each part of the app registers its scenes, prefabs and controllers in its own file.
        static partial void RegisterAccounts();
        static partial void RegisterInstall();
        static partial void RegisterShelf();
        static partial void RegisterSubApp();
        static partial void RegisterStoryboard();
        static partial void RegisterIV();
        static partial void RegisterStudio();
        static partial void RegisterGestures();

        public static void Register()
        {
            RegisterAccounts();
            RegisterInstall();
            RegisterShelf();
            RegisterSubApp();
            RegisterStoryboard();
            RegisterIV();
            RegisterStudio();
            RegisterGestures();
            Resources.Register("Prefabs/MessageSystem", () => new GameObject("MessageSystem", typeof(InstanceMonoBehavior)));
            foreach (var t in Controllers.Distinct())
            {
                var type = t;
                Resources.Register("Prefabs/controllers/" + type.Name, ControllerPrefabs.TryGetValue(type, out var build) ? build : () => Controller(type));
            }
            Resources.Register("Prefabs/MessageCenter", MessageCenterPrefab);
            SceneManager.RegisterScene(AppHost.FirstScene, s => MessageCenterPrefab());
        }

        static GameObject Controller(Type type)
        {
            var go = new GameObject(type.Name);
            go.AddComponent(type);
            return go;
        }

        static GameObject MessageCenterPrefab()
        {
            var go = new GameObject("MessageCenter");
            var mc = go.AddComponent<MessageCenter>();
            mc.preloads = new List<GameObject>();
            foreach (var t in Controllers.Distinct()) mc.preloads.Add(Resources.Load<GameObject>("Prefabs/controllers/" + t.Name));
            mc.OnFinishActiveList = new List<GameObject>();
            return go;
        }
    }
}
