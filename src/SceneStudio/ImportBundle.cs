/*
 * Loads a list of asset bundle files as a coroutine, one bundle at a time, and passes each prefab
 * in them to a caller's callback as a fresh instance. For each bundle it first looks for an
 * anim.txt in the same folder and parses it with PersistentAnimationClip.Load. It then loads the
 * bundle through WWW, loads all its assets, rebinds each material's shader by name, updates its
 * blend settings and instantiates the prefab. If the instance has an Animator and a clip was read,
 * the clip is added to AnimationManager under the instance's name and registered to its ObjectData
 * ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

namespace SceneStudio
{
    public class ImportBundle : MonoBehaviour
    {
        private const string animName = "anim.txt";
        private static ImportBundle instance;
        public static ImportBundle Instance
        {
            get
            {
                // Lazy singleton: adding the component runs Awake at once, which sets instance, so
                // the new object is what gets returned.
                if (instance == null)
                {
                    new GameObject("ImportBundle", typeof(ImportBundle));
                }

                return instance;
            }
        }

        void Awake()
        {
            instance = this;
        }

        public IEnumerator ImportBundles(List<string> filePaths, Action StartAllLoad = null, Action EndAllLoad = null, Action<GameObject> result = null)
        {
            if (StartAllLoad != null)
                StartAllLoad();

            yield return null;
            foreach (string filePath in filePaths)
            {
                string animPath = Path.GetDirectoryName(filePath);
                // The clip file is looked up beside the bundle, so every bundle in one folder
                // shares the same animation; for /scenes/chair.bundle this gives /scenes/anim.txt.
                string animFullPath = animPath + Path.AltDirectorySeparatorChar + animName;
                AnimationClipData clip = null;
                if (File.Exists(animFullPath))
                {
                    clip = PersistentAnimationClip.Load(animFullPath);
                }

                WWW www = new WWW(filePath);
                yield return www;

                AssetBundle assetBundle = www.assetBundle;

                // A bundle that fails to load is skipped: no assets, no callback and nothing to
                // unload.
                if (assetBundle == null)
                {
                    continue;
                }

                AssetBundleRequest request = assetBundle.LoadAllAssetsAsync(typeof(object));
                yield return request;
                foreach (var i in request.allAssets)
                {
                    if (i == null)
                        continue;

                    GameObject mGo = i as GameObject;
                    // Nothing is instantiated unless a result callback is given, and assets that
                    // are not GameObjects, such as textures, are passed over.
                    if (result != null && mGo != null)
                    {
                        foreach (MeshRenderer all in mGo.GetComponentsInChildren<MeshRenderer>())
                        {
                            foreach (Material mat in all.sharedMaterials)
                            {
                                string name = mat.shader.name;
                                mat.shader = Shader.Find(name);
                                MaterialHelper.UpdataMaterialBlend(mat);
                            }
                        }
                        foreach (SkinnedMeshRenderer all2 in mGo.GetComponentsInChildren<SkinnedMeshRenderer>())
                        {
                            foreach (Material mat in all2.sharedMaterials)
                            {
                                string name = mat.shader.name;
                                mat.shader = Shader.Find(name);
                                MaterialHelper.UpdataMaterialBlend(mat);
                            }
                        }
                        // The callback receives the clone, not the bundle asset, and runs before
                        // animation registration, so the clone's name, with Unity's "(Clone)"
                        // suffix, is the key used below.
                        result(mGo = (GameObject)GameObject.Instantiate(mGo));

                        Animator[] ms_Animator = mGo.GetComponentsInChildren<Animator>(true);
                        if (ms_Animator != null && ms_Animator.Length > 0)
                        {
                            // This continue moves on to the next asset; the clone has already been
                            // delivered.
                            if (clip == null)
                                continue;

                            Singleton<AnimationManager>.Instance.AddAnimationClipData(mGo.name, clip);

                            Singleton<AnimationManager>.Instance.RegisterAnimationClipData(mGo.name, mGo.GetComponent<ObjectData>().ID);
                        }
                    }
                }
                // Unloading with false frees the bundle itself but keeps the loaded assets that
                // the clones use.
                assetBundle.Unload(false);
                yield return null;
            }

            if (EndAllLoad != null)
                EndAllLoad();
            yield return null;
        }
    }
}
