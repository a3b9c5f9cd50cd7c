// Scene and prefab builders: what Unity would load from the app's scenes and prefabs. Each creates the
// real components of src on GameObjects named as the code looks them up; art is a blank placeholder.
using System;
using System.Collections.Generic;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Scenes
    {
        // The app-level controllers the first scene preloads (each a prefab named after its class).
        public static readonly Type[] Controllers =
        {
            typeof(BrowserApplicationCtrl), typeof(BrowserDataController), typeof(OrderCenterController),
            typeof(ResLoadOrderCtrl), typeof(ResourceTaskCtrl),
        };

        public static void Register()
        {
            Resources.Register("Prefabs/MessageSystem", () => new GameObject("MessageSystem", typeof(InstanceMonoBehavior)));
            foreach (var t in Controllers)
            {
                var type = t;
                Resources.Register("Prefabs/controllers/" + type.Name, () => Controller(type));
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
            foreach (var t in Controllers) mc.preloads.Add(Resources.Load<GameObject>("Prefabs/controllers/" + t.Name));
            mc.OnFinishActiveList = new List<GameObject>();
            return go;
        }
    }
}
