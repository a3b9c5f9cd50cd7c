using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BraraRo.IV;
using UnityEngine;

namespace SceneStudio
{
    /// <summary>
    /// Example 3.0 project driver: saves or loads the model file and every side file of one folder, and imports bundles.
    /// File names are this example's own (the first commit has no 3.0 project loader).
    /// </summary>
    public static class Studio3Example
    {
        static readonly string[] Names = { "model.es2", "project.json", "page.json", "points.json", "markers.json", "roaming.json",
            "viewports.json", "defaulttransforms.json", "timelines.json", "animations.json" };
        static readonly Action<string>[] Savers = { EasySaveLoadModel.Save, PersistentProjectFiles.Save, PersistentPage.Save,
            PersistentInfoPoints.Save, PersistentMarker.Save, PersistentRoamingService.Save, PersistentViewPort.Save,
            PersistentDefaultTransform.Save, PersistentTimelines.Save, PersistentAnimationFiles.Save };
        static readonly Action<string>[] Loaders = { p => EasySaveLoadModel.Load(p), PersistentProjectFiles.Load, PersistentPage.Load,
            PersistentInfoPoints.Load, PersistentMarker.Load, PersistentRoamingService.Load, PersistentViewPort.Load,
            PersistentDefaultTransform.Load, PersistentTimelines.Load, PersistentAnimationFiles.Load };

        static Studio3Example()
        {
            // The Easy Save types the 3.0 model file needs (ES2's generated init in Unity); the Light formats are identical.
            ES2TypeManager.Register(new EasySaveLoadMaterial());
            if (ES2TypeManager.GetES2Type(typeof(Light)) == null)
                ES2TypeManager.Register(new EasySaveLoadLight());
        }

        /// <summary>Saves everything under root (it becomes the scene root) into folder.</summary>
        public static void Save(string folder, GameObject root)
        {
            UseRoot(root);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < Names.Length; i++)
                Savers[i](Path.Combine(folder, Names[i]));
        }

        /// <summary>
        /// Loads the files present in folder under root (or the current scene root, or a new one) and returns the root.
        /// The model comes first, since the side files refer to its object IDs. Animation clips finish in a later
        /// frame, reported through StudioDataManager.OnAnimationLoaded.
        /// </summary>
        public static GameObject Load(string folder, GameObject root = null)
        {
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException("missing folder " + folder);
            if (root == null)
                root = SceneObjectsManager.Instance.SceneRoot;
            if (root == null)
                root = new GameObject("SceneRoot");
            UseRoot(root);
            StudioDataManager studio = Singleton<StudioDataManager>.Instance;
            studio.ProjectPath = folder.TrimEnd('/', '\\') + "/";
            for (int i = 0; i < Names.Length; i++)
            {
                string path = Path.Combine(folder, Names[i]);
                if (File.Exists(path))
                    Loaders[i](path);
                else if (i == Names.Length - 1)
                    studio.OnAnimationLoaded();
            }
            return root;
        }

        /// <summary>
        /// Imports the models of the bundles as the studio does: each gets an ObjectData and joins root. done runs after the last bundle.
        /// </summary>
        public static void Import(GameObject root, List<string> bundles, Action done)
        {
            ImportBundle.Instance.StartCoroutine(ImportBundle.Instance.ImportBundles(bundles, null, done,
                go => { go.AddComponent<ObjectData>(); go.transform.SetParent(root.transform, false); }));
        }

        // The scene root is a serialized field of SceneObjectsManager, set here as the scene file would set it.
        static void UseRoot(GameObject root)
        {
            typeof(SceneObjectsManager).GetField("sceneRoot", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(SceneObjectsManager.Instance, root);
        }
    }
}
