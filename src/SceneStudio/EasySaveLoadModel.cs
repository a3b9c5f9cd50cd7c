/*
 * Saves the hierarchy under the SceneObjectsManager root to an Easy Save 2 file, and rebuilds that
 * hierarchy from such a file. Saving collects the ObjectData objects under the root and drops
 * those marked destroyed, along with their descendants. It then writes a version string, an object
 * table of transform, ID, flags, parent ID and sibling index, and ID-keyed sections for meshes,
 * skinned meshes, colliders and lights. Load reads the version and passes one reader to the
 * matching Load_n, which must consume fields in exactly the order the writer produced them. Each
 * Load_n fills a shared list and a ParentData dictionary, and only after the reader closes does
 * Load reattach every object to its saved parent by ID.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace SceneStudio {
	/// <summary>
	/// Holds no state of its own: every member is static. The only state shared between Load and a
	/// Load_n is the list and dictionary that Load creates for each call and passes down.
	/// </summary>
	public sealed class EasySaveLoadModel {

        /// <summary>
        /// Public save entry point. It always writes the version-1.6 layout through Save_2 for the
        /// manager's scene root, and Load sends that version to Load_7.
        /// </summary>
        public static void Save(string filePath) {
            Save_2(filePath, Singleton<SceneObjectsManager>.Instance.SceneRoot);
        }

		/// <summary>
		/// Rebuilds objects from filePath under the scene root. With clear true, the manager's
		/// scene is emptied first. With false, the file's objects are added next to the existing
		/// ones, but parent IDs resolve only among objects read from this file, because the lookup
		/// below searches lists. A version string that matches none of the seven cases reads
		/// nothing more, so with clear true the scene simply ends empty.
		/// </summary>
		public static void Load(string filePath, bool clear = true)  {

            // Every Transform read from the file, in read order. It is filled by the Load_n call
            // and searched below to find a parent by ObjectData ID.
            List<Transform> lists = new List<Transform>();
            // Maps each loaded Transform to its final place: "root" for a top-level object,
            // otherwise the parent's ID and the saved sibling index. Load_n adds exactly one entry
            // per object record.
            Dictionary<Transform, ParentData> dictionary = new Dictionary<Transform, ParentData>();

            if (clear) {
                // Clearing happens before the file is read, so a load that throws partway still
                // leaves the previous scene removed.
                Singleton<SceneObjectsManager>.Instance.Clear();
            }

            // The whole file is fetched as bytes and the reader parses that buffer. The settings
            // object is still built from the path.
            byte[] buffer = Singleton<ReadByte>.Instance.GetBytes(filePath);
            ES2Settings settings = new ES2Settings(filePath);

            // The reader is disposed before reparenting starts, so every Load_n must finish all of
            // its reads inside this block.
            using (ES2Reader reader = ES2Reader.Create(buffer, settings)) {

                // The first value in every file is its version string. Save_1 writes "1.5" and
                // Save_2 writes "1.6"; the other versions are only read.
                string version = reader.Read<string>();
                // Logs the version string read from the file, before dispatch.
                Debug.Log("加载模型文件 版本：" + version);

                // Versions are matched as exact strings, and each one chooses a single Load_n. For
                // example, a file from Save_2 starts with "1.6" and goes to Load_7. The checks are
                // separate ifs, but the strings differ, so at most one of them runs.
                if(version=="1.0") {
                    Load_1(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }
                if (version == "1.1") {
                    Load_2(Singleton<SceneObjectsManager>.Instance.SceneRoot,lists,dictionary,reader);
                }
                if (version == "1.2") {
                    Load_3(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }
                if (version == "1.3") {
                    Load_4(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }
                if (version == "1.4") {
                    Load_5(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }
                if (version == "1.5") {
                    Load_6(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }
                if (version == "1.6") {
                    Load_7(Singleton<SceneObjectsManager>.Instance.SceneRoot, lists, dictionary, reader);
                }

            }

            // Reparenting waits until every object exists, because a child can be read before its
            // parent. Each object is first put directly under the scene root, so top-level entries
            // end up there even if they were moved before.
            foreach (var item in dictionary) {
                // The false argument keeps the local position, rotation and scale read from the
                // file instead of preserving world placement.
                item.Key.SetParent(Singleton<SceneObjectsManager>.Instance.SceneRoot.transform, false);
                if (item.Value.id != "root") {
                    // lists.Find returns null when no loaded object has that ID. SetParent(null,
                    // false) then leaves the object at the top level of the Unity scene, outside
                    // the root. Find reads ObjectData from every object it checks, so each loaded
                    // object must carry one by now.
                    item.Key.SetParent(lists.Find(o => o.GetComponent<ObjectData>().ID == item.Value.id), false);
                }
                // Root entries are moved to the end in turn, which keeps their saved top-level
                // order. Objects with a parent get the index they had under that
                // parent when saved.
                item.Key.SetSiblingIndex(item.Value.id != "root" ? item.Value.index : item.Key.parent.childCount - 1);
            }

        }

        #region save
        /// <summary>
        /// Writes the version-1.5 layout that Load_6 reads back. Materials are stored inline with
        /// each renderer, so a material used by several renderers is written once per use.
        /// </summary>
        private static void Save_1(string path,GameObject target) {

            List<ObjectData> objectDatas = new List<ObjectData>();
            // The true argument includes inactive objects. The result also contains target's own
            // ObjectData, if target has one.
            target.GetComponentsInChildren(true,objectDatas);
            
            // Transforms of marked objects and of the descendants excluded so far. The filter
            // reads it while it runs.
            List<Transform> markDestoryTransforms = new List<Transform>();

            // Drops each DestroyedMark object and every descendant reached through a chain of
            // ObjectData parents. This relies on parents coming before their children in the list,
            // as GetComponentsInChildren returns them, and ToList runs the lambda once per item in
            // that order. Example: for A (marked) > B > C, A is recorded, B is dropped because its
            // parent A is recorded, and C is dropped because B now is. A child whose parent has no
            // ObjectData is not reached this way.
            objectDatas = objectDatas.Where(o => {
                DestroyedMark destroyedMark = o.GetComponent<DestroyedMark>();
                if(destroyedMark!=null) {
                    markDestoryTransforms.Add(destroyedMark.transform);
                    return false;
                }
                if (o.transform.parent!=null && markDestoryTransforms.Contains(o.transform.parent)) {
                    markDestoryTransforms.Add(o.transform);
                    return false;
                }
                return true;
            }).ToList();

            // The list is needed only while filtering.
            markDestoryTransforms.Clear();

            using (ES2Writer writer = ES2Writer.Create(path)) {

                // Version tag read first by Load, which maps "1.5" to Load_6.
                writer.Write("1.5");
                // Object count, followed by one record per object. Load_6 loops exactly this many
                // times, so the count must match the records written below.
                writer.Write(objectDatas.Count);

                objectDatas.ForEach(o => {
                    Transform trans = o.transform;
                    GameObject go = trans.gameObject;

                    // The Transform goes first. The loader reads it back and takes its GameObject
                    // as the new object.
                    writer.Write(trans);
                    
                    // The ID keys every later section. Both parent links and component entries
                    // refer to objects only by this string.
                    writer.Write(go.GetComponent<ObjectData>().ID);
                    // Static flag, tag, layer, name and active flag follow in this fixed order.
                    // The loaders read them in the same order.
                    writer.Write(go.isStatic);
                    writer.Write(go.tag);
                    writer.Write(go.layer);
                    writer.Write(go.name);
                    writer.Write(go.activeSelf);
                   
                    // isParent is true when the object sits directly under target, and then no
                    // parent fields follow. Otherwise the parent's ID and the sibling index are
                    // written, so the parent must carry ObjectData or reading .ID fails on null.
                    // Example: an object that is third among its parent's children writes the
                    // parent ID and 2.
                    bool isParent = trans.parent == target.transform ? true : false;
                    writer.Write(isParent);
                    if (!isParent) {
                        writer.Write(trans.parent.GetComponent<ObjectData>().ID);
                        writer.Write(trans.GetSiblingIndex());
                    }
                });

                // Each component section is a presence flag, then a count, then one entry per
                // component, each entry starting with its owner's ID. When no kept object has the
                // component, only false is written and the loader skips the count.
                MeshFilter[] meshFilters = (from o in objectDatas select o.GetComponent<MeshFilter>() into o where o != null select o).ToArray();
                bool isMeshFilter = meshFilters != null && meshFilters.Length > 0 ? true : false;
                writer.Write(isMeshFilter);
                if (isMeshFilter) {
                    writer.Write(meshFilters.Length);
                    meshFilters.ToList().ForEach(meshFilter => {
                        writer.Write(meshFilter.GetComponent<ObjectData>().ID);
                        // Falls back to the mesh property when no shared mesh is assigned.
                        writer.Write(meshFilter.sharedMesh != null ? meshFilter.sharedMesh : meshFilter.mesh);

                        MeshRenderer meshRenderer = meshFilter.GetComponent<MeshRenderer>();
                        // A renderer flag follows each mesh. When it is true, the materials come
                        // as SceneStudioMaterial values, and their names follow in a separate
                        // parallel array that Load_6 reapplies by index.
                        bool isMeshRenderer = meshRenderer != null ? true : false;
                        writer.Write(isMeshRenderer);
                        if (isMeshRenderer) {
                            Material[] sharedMaterials = meshRenderer.sharedMaterials != null ? meshRenderer.sharedMaterials : meshRenderer.materials;
                            // t.name is read for every slot, so each slot must hold a material
                            // here.
                            string[] materialNames = (from t in sharedMaterials select t.name).ToArray();
                            writer.Write((from o in sharedMaterials select new SceneStudioMaterial(o)).ToArray());
                            writer.Write(materialNames);
                        }
                        

                    });
                }

                // Skinned renderers form their own section after the mesh filters. An object with
                // both a MeshFilter and a SkinnedMeshRenderer appears in both sections.
                SkinnedMeshRenderer[] skinnedMeshRenderers = (from o in objectDatas select o.GetComponent<SkinnedMeshRenderer>() into o where o != null select o).ToArray();
                bool isSkinnedMeshRenderer = skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0 ? true : false;
                writer.Write(isSkinnedMeshRenderer);
                if (isSkinnedMeshRenderer) {
                    writer.Write(skinnedMeshRenderers.Length);
                    skinnedMeshRenderers.ToList().ForEach(skinnedMeshRenderer => {
                        writer.Write(skinnedMeshRenderer.GetComponent<ObjectData>().ID);

                        // Bones are stored as ObjectData IDs and turned back into loaded
                        // transforms on load, so each bone must carry ObjectData. The array keeps
                        // bone order.
                        string[] bonesIDs = (from o in skinnedMeshRenderer.bones select o.GetComponent<ObjectData>().ID).ToArray();

                        writer.Write(bonesIDs);
                        // Quality is stored as an int and cast back to SkinQuality on load.
                        writer.Write((int)skinnedMeshRenderer.quality);
                        // Mesh flag. When it is true, the mesh is followed by its blend shapes,
                        // which the loader adds back with AddBlendShapeFrame before assigning the
                        // mesh.
                        bool isMesh = skinnedMeshRenderer.sharedMesh != null ? true : false;
                        writer.Write(isMesh);
                        if (isMesh) {
                            writer.Write(skinnedMeshRenderer.sharedMesh);
                            // For each shape: frame count, name, then for each frame its weight
                            // and three delta arrays of vertexCount entries. Example: a 500-vertex
                            // mesh with 2 shapes of 1 frame each adds 2 × (int + string + float +
                            // 3 × 500 Vector3) after the mesh.
                            int blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;
                            writer.Write(blendShapeCount);
                            int vertexCount = skinnedMeshRenderer.sharedMesh.vertexCount;
                            for (int i = 0; i < blendShapeCount; i++) {
                                int frameCount = skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameCount(i);
                                writer.Write(frameCount);
                                string blendShapeName = skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i);
                                writer.Write(blendShapeName);
                                for (int j = 0; j < frameCount; j++) {
                                    float frameWeight = skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameWeight(i, j);
                                    writer.Write(frameWeight);
                                    // The arrays are sized to vertexCount because
                                    // GetBlendShapeFrameVertices fills one entry per vertex. New
                                    // arrays are made for each frame.
                                    Vector3[] deltaVertices = new Vector3[vertexCount];
                                    Vector3[] deltaNormals = new Vector3[vertexCount];
                                    Vector3[] deltaTangents = new Vector3[vertexCount];
                                    skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameVertices(i, j, deltaVertices, deltaNormals, deltaTangents);
                                    writer.Write(deltaVertices);
                                    writer.Write(deltaNormals);
                                    writer.Write(deltaTangents);
                                }
                            }
                        }
                        // These two flags are written after the optional mesh block whether or not
                        // a mesh was present.
                        writer.Write(skinnedMeshRenderer.skinnedMotionVectors);
                        writer.Write(skinnedMeshRenderer.updateWhenOffscreen);

                        // The same material pair as for mesh renderers, but with no presence flag
                        // in front of it.
                        Material[] sharedMaterials = skinnedMeshRenderer.sharedMaterials != null ? skinnedMeshRenderer.sharedMaterials : skinnedMeshRenderer.materials;
                        string[] materialNames = (from t in sharedMaterials select t.name).ToArray();
                        writer.Write((from o in sharedMaterials select new SceneStudioMaterial(o)).ToArray());
                        writer.Write(materialNames);

                    });
                }

                //col
                BoxCollider[] boxColliders = (from o in objectDatas select o.GetComponent<BoxCollider>() into o where o != null select o).ToArray();
                bool isBoxCollider = boxColliders != null && boxColliders.Length > 0 ? true : false;
                writer.Write(isBoxCollider);
                if (isBoxCollider) {
                    writer.Write(boxColliders.Length);
                    boxColliders.ToList().ForEach(boxCollider => {
                        writer.Write(boxCollider.GetComponent<ObjectData>().ID);
                        writer.Write(boxCollider);
                    });
                }

                SphereCollider[] sphereColliders = (from o in objectDatas select o.GetComponent<SphereCollider>() into o where o != null select o).ToArray();
                bool isSphereCollider = sphereColliders != null && sphereColliders.Length > 0 ? true : false;
                writer.Write(isSphereCollider);
                if (isSphereCollider) {
                    writer.Write(sphereColliders.Length);
                    sphereColliders.ToList().ForEach(sphereCollider => {
                        writer.Write(sphereCollider.GetComponent<ObjectData>().ID);
                        writer.Write(sphereCollider);
                    });
                }

                CapsuleCollider[] capsuleColliders = (from o in objectDatas select o.GetComponent<CapsuleCollider>() into o where o != null select o).ToArray();
                bool boxcapsuleCollider = capsuleColliders != null && capsuleColliders.Length > 0 ? true : false;
                writer.Write(boxcapsuleCollider);
                if (boxcapsuleCollider) {
                    writer.Write(capsuleColliders.Length);
                    capsuleColliders.ToList().ForEach(capsuleCollider => {
                        writer.Write(capsuleCollider.GetComponent<ObjectData>().ID);
                        writer.Write(capsuleCollider);
                    });
                }


                //light
                Light[] lights = (from o in objectDatas select o.GetComponent<Light>() into o where o != null select o).ToArray();
                bool isLight = lights != null && lights.Length > 0 ? true : false;
                writer.Write(isLight);
                if (isLight) {
                    writer.Write(lights.Length);
                    lights.ToList().ForEach(light => {
                        writer.Write(light.GetComponent<ObjectData>().ID);
                        writer.Write(light);
                    });
                }

                // Commits the written data to path before the using block disposes the writer.
                writer.Save(false);
            }
        }

        /// <summary>
        /// Writes the version-1.6 layout that Load_7 reads. After the same destroyed-mark filter as
        /// Save_1, a material table follows the version, and renderers store slot IDs into that
        /// table instead of material data. A material used by many renderers is therefore written
        /// only once.
        /// </summary>
        private static void Save_2(string path, GameObject target) {

            List<ObjectData> objectDatas = new List<ObjectData>();
            target.GetComponentsInChildren(true, objectDatas);

            List<Transform> markDestoryTransforms = new List<Transform>();

            // Same parent-before-child exclusion as in Save_1. It also depends on the list order
            // from GetComponentsInChildren.
            objectDatas = objectDatas.Where(o => {
                DestroyedMark destroyedMark = o.GetComponent<DestroyedMark>();
                if (destroyedMark != null) {
                    markDestoryTransforms.Add(destroyedMark.transform);
                    return false;
                }
                if (o.transform.parent != null && markDestoryTransforms.Contains(o.transform.parent)) {
                    markDestoryTransforms.Add(o.transform);
                    return false;
                }
                return true;
            }).ToList();

            markDestoryTransforms.Clear();

            using (ES2Writer writer = ES2Writer.Create(path)) {
                // Load maps "1.6" to Load_7.
                writer.Write("1.6");

                #region material
                // Holds each distinct non-null material on any Renderer of a kept object, keyed by
                // reference and mapped to its instance ID. Renderer covers both MeshRenderer and
                // SkinnedMeshRenderer, so every non-null material the renderer sections look up
                // below is in this table.
                Dictionary<Material, int> dictionary_materials = new Dictionary<Material, int>();
                for (int i = 0; i < objectDatas.Count; i++) {
                    Renderer renderer = objectDatas[i].GetComponent<Renderer>();

                    if (renderer == null) {
                        continue;
                    }
                    Material[] sharedMaterials = renderer.sharedMaterials != null ? renderer.sharedMaterials : renderer.materials;
                    for (int j = 0; j < sharedMaterials.Length; j++) {
                        // Empty slots are kept out of the table. The renderer sections write 0 for
                        // them instead.
                        if (sharedMaterials[j] == null) {
                            continue;
                        }
                        // A material shared by several renderers or slots is added only once.
                        if (dictionary_materials.ContainsKey(sharedMaterials[j])) {
                            continue;
                        }
                        dictionary_materials.Add(sharedMaterials[j], sharedMaterials[j].GetInstanceID());
                    }
                }
                // Keys and Values enumerate in matching order, so index i of the two arrays
                // describes the same material.
                Material[] key_materials = dictionary_materials.Keys.ToArray();
                int[] value_materialIDs = dictionary_materials.Values.ToArray();
                // With no materials at all, only false is written. Otherwise the IDs, the material
                // data and the names follow as three arrays of equal length, which Load_7 pairs by
                // index.
                if (key_materials == null || key_materials.Length <= 0) {
                    writer.Write(false);

                } else {
                    writer.Write(true);
                    writer.Write(value_materialIDs);
                    writer.Write((from o in key_materials select new SceneStudioMaterial(o)).ToArray());
                    writer.Write((from o in key_materials select o.name).ToArray());
                }
                #endregion

                // From here on, the object table matches Save_1's record layout.
                writer.Write(objectDatas.Count);

                objectDatas.ForEach(o => {
                    Transform trans = o.transform;
                    GameObject go = trans.gameObject;

                    writer.Write(trans);

                    writer.Write(go.GetComponent<ObjectData>().ID);
                    writer.Write(go.isStatic);
                    writer.Write(go.tag);
                    writer.Write(go.layer);
                    writer.Write(go.name);
                    writer.Write(go.activeSelf);

                    bool isParent = trans.parent == target.transform ? true : false;
                    writer.Write(isParent);
                    if (!isParent) {
                        writer.Write(trans.parent.GetComponent<ObjectData>().ID);
                        writer.Write(trans.GetSiblingIndex());
                    }
                });

                MeshFilter[] meshFilters = (from o in objectDatas select o.GetComponent<MeshFilter>() into o where o != null select o).ToArray();
                bool isMeshFilter = meshFilters != null && meshFilters.Length > 0 ? true : false;
                writer.Write(isMeshFilter);
                if (isMeshFilter) {
                    writer.Write(meshFilters.Length);
                    meshFilters.ToList().ForEach(meshFilter => {
                        writer.Write(meshFilter.GetComponent<ObjectData>().ID);
                        // The mesh is still written in full for each filter. Only materials are
                        // shared through the table.
                        writer.Write(meshFilter.sharedMesh != null ? meshFilter.sharedMesh : meshFilter.mesh);

                        MeshRenderer meshRenderer = meshFilter.GetComponent<MeshRenderer>();
                        bool isMeshRenderer = meshRenderer != null ? true : false;
                        writer.Write(isMeshRenderer);
                        if (isMeshRenderer) {

                            Material[] sharedMaterials = meshRenderer.sharedMaterials != null ? meshRenderer.sharedMaterials : meshRenderer.materials;

                            // Writes slot IDs in slot order. Example: slots [M, empty, M], where
                            // M's ID is 1234, write [1234, 0, 1234], and Load_7 turns both 1234
                            // entries into the same new material.
                            writer.Write((from o in sharedMaterials select o == null ? 0 : dictionary_materials[o]).ToArray());
                        }


                    });
                }

                SkinnedMeshRenderer[] skinnedMeshRenderers = (from o in objectDatas select o.GetComponent<SkinnedMeshRenderer>() into o where o != null select o).ToArray();
                bool isSkinnedMeshRenderer = skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0 ? true : false;
                writer.Write(isSkinnedMeshRenderer);
                if (isSkinnedMeshRenderer) {
                    writer.Write(skinnedMeshRenderers.Length);
                    skinnedMeshRenderers.ToList().ForEach(skinnedMeshRenderer => {
                        writer.Write(skinnedMeshRenderer.GetComponent<ObjectData>().ID);

                        string[] bonesIDs = (from o in skinnedMeshRenderer.bones select o.GetComponent<ObjectData>().ID).ToArray();

                        writer.Write(bonesIDs);
                        writer.Write((int)skinnedMeshRenderer.quality);
                        bool isMesh = skinnedMeshRenderer.sharedMesh != null ? true : false;
                        writer.Write(isMesh);
                        if (isMesh) {
                            writer.Write(skinnedMeshRenderer.sharedMesh);
                            int blendShapeCount = skinnedMeshRenderer.sharedMesh.blendShapeCount;
                            writer.Write(blendShapeCount);
                            int vertexCount = skinnedMeshRenderer.sharedMesh.vertexCount;
                            for (int i = 0; i < blendShapeCount; i++) {
                                int frameCount = skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameCount(i);
                                writer.Write(frameCount);
                                string blendShapeName = skinnedMeshRenderer.sharedMesh.GetBlendShapeName(i);
                                writer.Write(blendShapeName);
                                for (int j = 0; j < frameCount; j++) {
                                    float frameWeight = skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameWeight(i, j);
                                    writer.Write(frameWeight);
                                    Vector3[] deltaVertices = new Vector3[vertexCount];
                                    Vector3[] deltaNormals = new Vector3[vertexCount];
                                    Vector3[] deltaTangents = new Vector3[vertexCount];
                                    skinnedMeshRenderer.sharedMesh.GetBlendShapeFrameVertices(i, j, deltaVertices, deltaNormals, deltaTangents);
                                    writer.Write(deltaVertices);
                                    writer.Write(deltaNormals);
                                    writer.Write(deltaTangents);
                                }
                            }
                        }
                        writer.Write(skinnedMeshRenderer.skinnedMotionVectors);
                        writer.Write(skinnedMeshRenderer.updateWhenOffscreen);

                        Material[] sharedMaterials = skinnedMeshRenderer.sharedMaterials != null ? skinnedMeshRenderer.sharedMaterials : skinnedMeshRenderer.materials;
                        // Skinned renderers use the same slot-ID array. The table was built from
                        // every Renderer, so each non-null slot is found in it.
                        writer.Write((from o in sharedMaterials select o == null ? 0 : dictionary_materials[o]).ToArray());
                    });
                }

                //col
                BoxCollider[] boxColliders = (from o in objectDatas select o.GetComponent<BoxCollider>() into o where o != null select o).ToArray();
                bool isBoxCollider = boxColliders != null && boxColliders.Length > 0 ? true : false;
                writer.Write(isBoxCollider);
                if (isBoxCollider) {
                    writer.Write(boxColliders.Length);
                    boxColliders.ToList().ForEach(boxCollider => {
                        writer.Write(boxCollider.GetComponent<ObjectData>().ID);
                        writer.Write(boxCollider);
                    });
                }

                SphereCollider[] sphereColliders = (from o in objectDatas select o.GetComponent<SphereCollider>() into o where o != null select o).ToArray();
                bool isSphereCollider = sphereColliders != null && sphereColliders.Length > 0 ? true : false;
                writer.Write(isSphereCollider);
                if (isSphereCollider) {
                    writer.Write(sphereColliders.Length);
                    sphereColliders.ToList().ForEach(sphereCollider => {
                        writer.Write(sphereCollider.GetComponent<ObjectData>().ID);
                        writer.Write(sphereCollider);
                    });
                }

                CapsuleCollider[] capsuleColliders = (from o in objectDatas select o.GetComponent<CapsuleCollider>() into o where o != null select o).ToArray();
                bool boxcapsuleCollider = capsuleColliders != null && capsuleColliders.Length > 0 ? true : false;
                writer.Write(boxcapsuleCollider);
                if (boxcapsuleCollider) {
                    writer.Write(capsuleColliders.Length);
                    capsuleColliders.ToList().ForEach(capsuleCollider => {
                        writer.Write(capsuleCollider.GetComponent<ObjectData>().ID);
                        writer.Write(capsuleCollider);
                    });
                }


                //light
                Light[] lights = (from o in objectDatas select o.GetComponent<Light>() into o where o != null select o).ToArray();
                bool isLight = lights != null && lights.Length > 0 ? true : false;
                writer.Write(isLight);
                if (isLight) {
                    writer.Write(lights.Length);
                    lights.ToList().ForEach(light => {
                        writer.Write(light.GetComponent<ObjectData>().ID);
                        writer.Write(light);
                    });
                }

                // Commits the data before the writer is disposed.
                writer.Save(false);
            }
        }
        #endregion

        #region load
        /// <summary>
        /// Reads version 1.0: a count, then for each object its record followed inline by optional
        /// mesh and renderer data. Unlike the later loaders, component data follows each record
        /// instead of sitting in sections after the table.
        /// </summary>
        private static void Load_1(GameObject target,List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {
            

            int count = reader.Read<int>();
            for (int i = 0; i < count; i++) {
                // Record fields are read in the writer's order: transform, ID, static flag, tag,
                // layer, name, active flag, then parent data.
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();
                // The saved active flag is applied and then overridden, so every object ends
                // active. ObjectData is added while the object is active.
                go.SetActive(isActive);
                go.SetActive(true);
                go.AddComponent<ObjectData>().OverwriteObjectID(id);

                // Every object goes under target first. The later loaders' ObjectData search
                // depends on this, and Load then moves each object to its final parent.
                go.transform.parent = target.transform;
                // True marks a top-level object. It is stored with "root" and a placeholder index,
                // and no parent fields are read. Otherwise the parent ID and sibling index follow.
                // Dictionary.Add throws if the same Transform appears twice.
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }

                // A true flag here ends this object's record and skips the mesh and renderer
                // fields.
                if (reader.Read<bool>()) {
                    continue;
                }

                if (reader.Read<bool>()) {
                    MeshFilter meshFilter = go.AddComponent<MeshFilter>();
                    meshFilter.sharedMesh = reader.Read<Mesh>();
                }

                // Renderer materials come with a parallel name array. Names are copied onto the
                // materials index by index, so the name array must not be longer than the material
                // array.
                if (reader.Read<bool>()) {
                    MeshRenderer meshRenderer = go.AddComponent<MeshRenderer>();
                    Material[] materials = reader.ReadArray<Material>();
                    string[] materialNames = reader.ReadArray<string>();
                    for (int j = 0; j < materialNames.Length; j++) {
                        materials[j].name = materialNames[j];
                    }
                    meshRenderer.sharedMaterials = materials;
                }
                
            }
        }

        /// <summary>
        /// Reads version 1.1: the object table as in Load_1, then a mesh section and a skinned-mesh
        /// section keyed by object ID.
        /// </summary>
        private static void Load_2(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {


            int count = reader.Read<int>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();
                go.SetActive(isActive);
                go.SetActive(true);
                go.AddComponent<ObjectData>().OverwriteObjectID(id);

                // Each object is parented to target as it is read, so the ObjectData search below
                // sees it.
                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            // Collected after the table, so it holds the ObjectData of every object just read.
            // When clear is false, it also holds ObjectData already under target, and the search
            // below stops at the first ID match in this array.
            ObjectData[] objectDatas = target.GetComponentsInChildren<ObjectData>(true);

            // Section flag, then count. With false there is no count, matching the writer's layout
            // for an empty section.
            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    // Linear search for the entry's owner, where break stops at the first match.
                    // Each ID must match some object. Otherwise this entry's payload is left
                    // unread and the reads that follow start inside it.
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            MeshFilter meshFilter= item.gameObject.AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            // Renderer flag, then materials and a parallel name array, read only
                            // when the flag is true.
                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = item.gameObject.AddComponent<MeshRenderer>();
                                Material[] materials = reader.ReadArray<Material>();
                                string[] materialNames = reader.ReadArray<string>();
                                for (int j = 0; j < materialNames.Length; j++) {
                                    materials[j].name = materialNames[j];
                                }
                                meshRenderer.sharedMaterials = materials;
                            }
                            break;
                        }
                    }
                }
            }

            // Skinned section. Each entry reads bones, quality, an optional mesh, two flags and
            // materials, in that order.
            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            SkinnedMeshRenderer skinnedMeshRenderer = item.gameObject.AddComponent<SkinnedMeshRenderer>();
                            // Bone IDs are mapped to transforms with the same linear search. An ID
                            // with no match is left out, so the bone array can be shorter than the
                            // saved list.
                            string[] tmp_ids= reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (ObjectData item_1 in objectDatas) {
                                    if (item_1.ID== tmp_ids[j]) {
                                        tmp_bones.Add(item_1.gameObject.transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            // Mesh presence flag. The motion-vector and offscreen flags are read
                            // whether or not it is set.
                            if (reader.Read<bool>()) {
                                skinnedMeshRenderer.sharedMesh = reader.Read<Mesh>();
                            }
                            skinnedMeshRenderer.skinnedMotionVectors= reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            Material[] materials = reader.ReadArray<Material>();
                            string[] materialNames = reader.ReadArray<string>();
                            for (int j = 0; j < materialNames.Length; j++) {
                                materials[j].name = materialNames[j];
                            }
                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }

            
        }

        /// <summary>
        /// Reads version 1.2: the same as Load_2, plus a blend-mode int array after each renderer's
        /// material names, and blend shapes after each skinned mesh.
        /// </summary>
        private static void Load_3(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {


            int count = reader.Read<int>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();
                go.SetActive(isActive);
                go.SetActive(true);
                go.AddComponent<ObjectData>().OverwriteObjectID(id);

                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            ObjectData[] objectDatas = target.GetComponentsInChildren<ObjectData>(true);

            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            MeshFilter meshFilter = item.gameObject.AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = item.gameObject.AddComponent<MeshRenderer>();
                                Material[] materials = reader.ReadArray<Material>();
                                string[] materialNames = reader.ReadArray<string>();
                                // Blend mode j is applied to material j through MaterialHelper
                                // after the names are set. The blend-mode array must not be longer
                                // than the material array.
                                int[] blendModes = reader.ReadArray<int>();
                                for (int j = 0; j < materialNames.Length; j++) {
                                    materials[j].name = materialNames[j];
                                }
                                for (int j = 0; j < blendModes.Length; j++) {
                                    MaterialHelper.SetupMaterialWithBlendMode(materials[j], blendModes[j]);
                                }
                                meshRenderer.sharedMaterials = materials;
                            }
                            break;
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            SkinnedMeshRenderer skinnedMeshRenderer = item.gameObject.AddComponent<SkinnedMeshRenderer>();
                            string[] tmp_ids = reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (ObjectData item_1 in objectDatas) {
                                    if (item_1.ID == tmp_ids[j]) {
                                        tmp_bones.Add(item_1.gameObject.transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            if (reader.Read<bool>()) {
                                // Blend shapes are rebuilt on the mesh just read, in the saved
                                // order: for each shape a frame count and name, then for each
                                // frame a weight and three delta arrays. The mesh is assigned only
                                // after all its frames are added.
                                Mesh mesh = reader.Read<Mesh>();
                                int blendShapeCount = reader.Read<int>();
                                for (int j = 0; j < blendShapeCount; j++) {
                                    int frameCount = reader.Read<int>();
                                    string blendShapeName = reader.Read<string>();
                                    for (int k = 0; k < frameCount; k++) {
                                        float frameWeight = reader.Read<float>();
                                        Vector3[] deltaVertices = reader.ReadArray<Vector3>();
                                        Vector3[] deltaNormals = reader.ReadArray<Vector3>();
                                        Vector3[] deltaTangents = reader.ReadArray<Vector3>();
                                        mesh.AddBlendShapeFrame(blendShapeName, frameWeight, deltaVertices, deltaNormals, deltaTangents);
                                    }
                                }
                                skinnedMeshRenderer.sharedMesh = mesh;
                            }
                            skinnedMeshRenderer.skinnedMotionVectors = reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            Material[] materials = reader.ReadArray<Material>();
                            string[] materialNames = reader.ReadArray<string>();
                            // This renderer has its own blend-mode array, read after the names and
                            // applied in the same way as for mesh renderers.
                            int[] blendModes = reader.ReadArray<int>();
                            for (int j = 0; j < materialNames.Length; j++) {
                                materials[j].name = materialNames[j];
                            }
                            for (int j = 0; j < blendModes.Length; j++) {
                                MaterialHelper.SetupMaterialWithBlendMode(materials[j], blendModes[j]);
                            }

                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Reads version 1.3: like Load_3, but materials arrive as SceneStudioMaterial wrappers.
        /// There is no stored blend-mode array; the blend is refreshed from each material by
        /// MaterialHelper.UpdataMaterialBlend.
        /// </summary>
        private static void Load_4(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {

            int count = reader.Read<int>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();
                // ObjectData is added while the object is inactive. Unity then defers its Awake
                // and OnEnable until SetActive(true), by which time OverwriteObjectID has set the
                // ID. The saved active flag is read, but every object ends active.
                go.SetActive(false);
                go.AddComponent<ObjectData>().OverwriteObjectID(id);
                go.SetActive(true);

                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            ObjectData[] objectDatas = target.GetComponentsInChildren<ObjectData>(true);

            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                // Logs the number of mesh entries about to be read.
                Debug.Log(count_1);
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            MeshFilter meshFilter = item.gameObject.AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = item.gameObject.AddComponent<MeshRenderer>();
                                // The material is taken out of each wrapper. Names are then
                                // reapplied by index, and the blend is refreshed for each
                                // material.
                                Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                                string[] materialNames = reader.ReadArray<string>();
                                for (int j = 0; j < materialNames.Length; j++) {
                                    materials[j].name = materialNames[j];
                                    MaterialHelper.UpdataMaterialBlend(materials[j]);
                                }
                                meshRenderer.sharedMaterials = materials;
                            }
                            break;
                        }
                    }
                }
            }


            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            SkinnedMeshRenderer skinnedMeshRenderer = item.gameObject.AddComponent<SkinnedMeshRenderer>();
                            string[] tmp_ids = reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (ObjectData item_1 in objectDatas) {
                                    if (item_1.ID == tmp_ids[j]) {
                                        tmp_bones.Add(item_1.gameObject.transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            if (reader.Read<bool>()) {
                                Mesh mesh = reader.Read<Mesh>();
                                int blendShapeCount = reader.Read<int>();
                                for (int j = 0; j < blendShapeCount; j++) {
                                    int frameCount = reader.Read<int>();
                                    string blendShapeName = reader.Read<string>();
                                    for (int k = 0; k < frameCount; k++) {
                                        float frameWeight = reader.Read<float>();
                                        Vector3[] deltaVertices = reader.ReadArray<Vector3>();
                                        Vector3[] deltaNormals = reader.ReadArray<Vector3>();
                                        Vector3[] deltaTangents = reader.ReadArray<Vector3>();
                                        mesh.AddBlendShapeFrame(blendShapeName, frameWeight, deltaVertices, deltaNormals, deltaTangents);
                                    }
                                }
                                skinnedMeshRenderer.sharedMesh = mesh;

                            }
                            skinnedMeshRenderer.skinnedMotionVectors = reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            // Skinned materials use the same wrapper, name and blend steps as mesh
                            // renderers.
                            Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                            string[] materialNames = reader.ReadArray<string>();
                            for (int j = 0; j < materialNames.Length; j++) {
                                materials[j].name = materialNames[j];
                                MaterialHelper.UpdataMaterialBlend(materials[j]);
                            }
                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Reads version 1.4: Load_4's layout followed by box, sphere and capsule collider
        /// sections, with no light section.
        /// </summary>
        private static void Load_5(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {


            int count = reader.Read<int>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();
                go.SetActive(false);
                go.AddComponent<ObjectData>().OverwriteObjectID(id);
                go.SetActive(true);

                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            ObjectData[] objectDatas = target.GetComponentsInChildren<ObjectData>(true);

            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                Debug.Log(count_1);
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            MeshFilter meshFilter = item.gameObject.AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = item.gameObject.AddComponent<MeshRenderer>();
                                Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                                string[] materialNames = reader.ReadArray<string>();
                                for (int j = 0; j < materialNames.Length; j++) {
                                    materials[j].name = materialNames[j];
                                    MaterialHelper.UpdataMaterialBlend(materials[j]);
                                }
                                meshRenderer.sharedMaterials = materials;
                            }
                            break;
                        }
                    }
                }
            }


            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            SkinnedMeshRenderer skinnedMeshRenderer = item.gameObject.AddComponent<SkinnedMeshRenderer>();
                            string[] tmp_ids = reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (ObjectData item_1 in objectDatas) {
                                    if (item_1.ID == tmp_ids[j]) {
                                        tmp_bones.Add(item_1.gameObject.transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            if (reader.Read<bool>()) {
                                Mesh mesh = reader.Read<Mesh>();
                                int blendShapeCount = reader.Read<int>();
                                for (int j = 0; j < blendShapeCount; j++) {
                                    int frameCount = reader.Read<int>();
                                    string blendShapeName = reader.Read<string>();
                                    for (int k = 0; k < frameCount; k++) {
                                        float frameWeight = reader.Read<float>();
                                        Vector3[] deltaVertices = reader.ReadArray<Vector3>();
                                        Vector3[] deltaNormals = reader.ReadArray<Vector3>();
                                        Vector3[] deltaTangents = reader.ReadArray<Vector3>();
                                        mesh.AddBlendShapeFrame(blendShapeName, frameWeight, deltaVertices, deltaNormals, deltaTangents);
                                    }
                                }
                                skinnedMeshRenderer.sharedMesh = mesh;

                            }
                            skinnedMeshRenderer.skinnedMotionVectors = reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                            string[] materialNames = reader.ReadArray<string>();
                            for (int j = 0; j < materialNames.Length; j++) {
                                materials[j].name = materialNames[j];
                                MaterialHelper.UpdataMaterialBlend(materials[j]);
                            }
                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }





            //col

            if (reader.Read<bool>()) {
                // Collider entries: an ID, then the component data, read into a component just
                // added to the matching object. There is no break, so every object with that ID
                // gets a collider and reads a payload.
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            BoxCollider boxCollider = item.gameObject.AddComponent<BoxCollider>();
                            reader.Read<BoxCollider>(boxCollider);
                        }
                    }
                }
            }

            // Sphere colliders follow the box section in the same flag, count and ID layout.
            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            SphereCollider sphereCollider = item.gameObject.AddComponent<SphereCollider>();
                            reader.Read<SphereCollider>(sphereCollider);
                        }
                    }
                }
            }

            // Capsule colliders are the last section this version reads.
            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (ObjectData item in objectDatas) {
                        if (id == item.ID) {
                            CapsuleCollider capsuleCollider = item.gameObject.AddComponent<CapsuleCollider>();
                            reader.Read<CapsuleCollider>(capsuleCollider);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads version 1.5, the layout Save_1 writes. Objects are indexed by ID in a dictionary.
        /// ObjectData is added only after all components, including lights, are attached.
        /// </summary>
        private static void Load_6(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {


            int count = reader.Read<int>();
            // Maps each ID to its loaded GameObject. Add throws ArgumentException when two records
            // share an ID, which also keeps every lookup below to at most one match.
            Dictionary<string, GameObject> dictionary_goID = new Dictionary<string, GameObject>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                dictionary_goID.Add(id, go);
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();

                // As in the earlier loaders, each object sits under target until Load reparents
                // it.
                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    // Scans the keys for the ID. With unique keys, this matches at most once, like
                    // an indexer lookup.
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            MeshFilter meshFilter = dictionary_goID[item_id].AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = dictionary_goID[item_id].AddComponent<MeshRenderer>();
                                Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                                string[] materialNames = reader.ReadArray<string>();
                                for (int j = 0; j < materialNames.Length; j++) {
                                    materials[j].name = materialNames[j];
                                    MaterialHelper.UpdataMaterialBlend(materials[j]);
                                }
                                meshRenderer.sharedMaterials = materials;
                            }
                            break;
                        }
                    }
                }
            }


            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            SkinnedMeshRenderer skinnedMeshRenderer = dictionary_goID[item_id].AddComponent<SkinnedMeshRenderer>();
                            // Bone IDs resolve through the same dictionary keys. Bones are limited
                            // to objects read from this file, and an ID with no match is left out.
                            string[] tmp_ids = reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (string item_id_1 in dictionary_goID.Keys) {
                                    if (item_id_1 == tmp_ids[j]) {
                                        tmp_bones.Add(dictionary_goID[item_id_1].transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            if (reader.Read<bool>()) {
                                Mesh mesh = reader.Read<Mesh>();
                                int blendShapeCount = reader.Read<int>();
                                for (int j = 0; j < blendShapeCount; j++) {
                                    int frameCount = reader.Read<int>();
                                    string blendShapeName = reader.Read<string>();
                                    for (int k = 0; k < frameCount; k++) {
                                        float frameWeight = reader.Read<float>();
                                        Vector3[] deltaVertices = reader.ReadArray<Vector3>();
                                        Vector3[] deltaNormals = reader.ReadArray<Vector3>();
                                        Vector3[] deltaTangents = reader.ReadArray<Vector3>();
                                        mesh.AddBlendShapeFrame(blendShapeName, frameWeight, deltaVertices, deltaNormals, deltaTangents);
                                    }
                                }
                                skinnedMeshRenderer.sharedMesh = mesh;

                            }
                            skinnedMeshRenderer.skinnedMotionVectors = reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            Material[] materials = (from o in reader.ReadArray<SceneStudioMaterial>() select o.material).ToArray();
                            string[] materialNames = reader.ReadArray<string>();
                            for (int j = 0; j < materialNames.Length; j++) {
                                materials[j].name = materialNames[j];
                                MaterialHelper.UpdataMaterialBlend(materials[j]);
                            }
                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }





            //col

            if (reader.Read<bool>()) {
                // Collider sections keep the ID, then component layout from Load_5. Lookups now go
                // through the dictionary instead of an ObjectData array.
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            BoxCollider boxCollider = dictionary_goID[item_id].AddComponent<BoxCollider>();
                            reader.Read<BoxCollider>(boxCollider);
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            SphereCollider sphereCollider = dictionary_goID[item_id].AddComponent<SphereCollider>();
                            reader.Read<SphereCollider>(sphereCollider);
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            CapsuleCollider capsuleCollider = dictionary_goID[item_id].AddComponent<CapsuleCollider>();
                            reader.Read<CapsuleCollider>(capsuleCollider);
                        }
                    }
                }
            }

            // Light section. This version and 1.6 are the only ones that read it.
            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            Light light = dictionary_goID[item_id].AddComponent<Light>();
                            reader.Read<Light>(light);
                        }
                    }
                }
            }





            // ObjectData goes on last, with the same inactive/active wrap as Load_4 so that Awake
            // and OnEnable see the ID. By then every component from the file is attached. Every
            // loaded object ends active.
            foreach (var item in dictionary_goID.Keys) {
                dictionary_goID[item].SetActive(false);
                dictionary_goID[item].AddComponent<ObjectData>().OverwriteObjectID(item);
                dictionary_goID[item].SetActive(true);
            }
        }

        /// <summary>
        /// Reads version 1.6, the layout Save_2 writes: a material table, then the same sections as
        /// Load_6, with renderer materials given as slot IDs into the table.
        /// </summary>
        private static void Load_7(GameObject target, List<Transform> lists, Dictionary<Transform, ParentData> dictionary, ES2Reader reader) {
            // Empty defaults leave the table empty when the file has no materials.
            int[] key_materials = new int[0];
            SceneStudioMaterial[] value_materials = new SceneStudioMaterial[0];
            string[] materialNames = new string[0];
            Dictionary<int, Material> dictionary_material = new Dictionary<int, Material>();
            bool isMaterials = reader.Read<bool>();
            if (isMaterials) {
                key_materials = reader.ReadArray<int>();
                value_materials = reader.ReadArray<SceneStudioMaterial>();
                materialNames = reader.ReadArray<string>();

                // Pairs the three arrays by index: name i goes onto material i, which is stored
                // under saved ID i. The indexer overwrites on a repeated ID instead of throwing.
                // Each material is created once here and shared by every slot that names its ID.
                for (int i = 0; i < value_materials.Length; i++) {

                    value_materials[i].material.name = materialNames[i];

                    dictionary_material[key_materials[i]] = value_materials[i].material;
                }
            }


            int count = reader.Read<int>();
            // Object table and ID dictionary, the same as in Load_6.
            Dictionary<string, GameObject> dictionary_goID = new Dictionary<string, GameObject>();
            for (int i = 0; i < count; i++) {
                GameObject go = reader.Read<Transform>().gameObject;

                lists.Add(go.transform);

                string id = reader.Read<string>();
                dictionary_goID.Add(id, go);
                go.isStatic = reader.Read<bool>();
                go.tag = reader.Read<string>();
                go.layer = reader.Read<int>();
                go.name = reader.Read<string>();
                bool isActive = reader.Read<bool>();

                go.transform.parent = target.transform;
                if (reader.Read<bool>()) {
                    ParentData parentData = new ParentData();
                    parentData.id = "root";
                    parentData.index = 0;
                    dictionary.Add(go.transform, parentData);
                } else {
                    ParentData parentData = new ParentData();
                    parentData.id = reader.Read<string>();
                    parentData.index = reader.Read<int>();
                    dictionary.Add(go.transform, parentData);

                }
            }


            if (reader.Read<bool>()) {
                int count_1 = reader.Read<int>();
                for (int i = 0; i < count_1; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            MeshFilter meshFilter = dictionary_goID[item_id].AddComponent<MeshFilter>();
                            meshFilter.sharedMesh = reader.Read<Mesh>();

                            if (reader.Read<bool>()) {
                                MeshRenderer meshRenderer = dictionary_goID[item_id].AddComponent<MeshRenderer>();
                                // A slot ID missing from the table (an empty slot, saved as 0)
                                // gives a null material. A shared material goes through
                                // UpdataMaterialBlend once for each renderer that uses it.
                                Material[] materials_temp= (from o in reader.ReadArray<int>().ToList() select dictionary_material.ContainsKey(o) ? dictionary_material[o] : null).ToArray();
                                // UpdataMaterialBlend is called for every entry, including null
                                // ones from empty slots.
                                for (int j = 0; j < materials_temp.Length; j++) {
                                    MaterialHelper.UpdataMaterialBlend(materials_temp[j]);
                                }
                                meshRenderer.sharedMaterials = materials_temp;
                            }
                            break;
                        }
                    }
                }
            }


            if (reader.Read<bool>()) {
                int count_1_1 = reader.Read<int>();
                for (int i = 0; i < count_1_1; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            SkinnedMeshRenderer skinnedMeshRenderer = dictionary_goID[item_id].AddComponent<SkinnedMeshRenderer>();
                            string[] tmp_ids = reader.ReadArray<string>();
                            List<Transform> tmp_bones = new List<Transform>();
                            for (int j = 0; j < tmp_ids.Length; j++) {
                                foreach (string item_id_1 in dictionary_goID.Keys) {
                                    if (item_id_1 == tmp_ids[j]) {
                                        tmp_bones.Add(dictionary_goID[item_id_1].transform);
                                        break;
                                    }
                                }
                            }
                            skinnedMeshRenderer.bones = tmp_bones.ToArray();
                            skinnedMeshRenderer.quality = (SkinQuality)reader.Read<int>();
                            if (reader.Read<bool>()) {
                                Mesh mesh = reader.Read<Mesh>();
                                int blendShapeCount = reader.Read<int>();
                                for (int j = 0; j < blendShapeCount; j++) {
                                    int frameCount = reader.Read<int>();
                                    string blendShapeName = reader.Read<string>();
                                    for (int k = 0; k < frameCount; k++) {
                                        float frameWeight = reader.Read<float>();
                                        Vector3[] deltaVertices = reader.ReadArray<Vector3>();
                                        Vector3[] deltaNormals = reader.ReadArray<Vector3>();
                                        Vector3[] deltaTangents = reader.ReadArray<Vector3>();
                                        mesh.AddBlendShapeFrame(blendShapeName, frameWeight, deltaVertices, deltaNormals, deltaTangents);
                                    }
                                }
                                skinnedMeshRenderer.sharedMesh = mesh;
                                

                            }
                            skinnedMeshRenderer.skinnedMotionVectors = reader.Read<bool>();
                            skinnedMeshRenderer.updateWhenOffscreen = reader.Read<bool>();

                            // Same slot-ID mapping and blend refresh as for mesh renderers.
                            Material[] materials= (from o in reader.ReadArray<int>().ToList() select dictionary_material.ContainsKey(o) ? dictionary_material[o] : null).ToArray();
                            for (int j = 0; j < materials.Length; j++) {
                                MaterialHelper.UpdataMaterialBlend(materials[j]);
                            }
                            skinnedMeshRenderer.sharedMaterials = materials;
                            break;
                        }
                    }

                }
            }





            //col

            if (reader.Read<bool>()) {
                // Collider and light sections read exactly as in Load_6.
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            BoxCollider boxCollider = dictionary_goID[item_id].AddComponent<BoxCollider>();
                            reader.Read<BoxCollider>(boxCollider);
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            SphereCollider sphereCollider = dictionary_goID[item_id].AddComponent<SphereCollider>();
                            reader.Read<SphereCollider>(sphereCollider);
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            CapsuleCollider capsuleCollider = dictionary_goID[item_id].AddComponent<CapsuleCollider>();
                            reader.Read<CapsuleCollider>(capsuleCollider);
                        }
                    }
                }
            }

            if (reader.Read<bool>()) {
                int count_2 = reader.Read<int>();
                for (int i = 0; i < count_2; i++) {
                    string id = reader.Read<string>();
                    foreach (string item_id in dictionary_goID.Keys) {
                        if (id == item_id) {
                            Light light = dictionary_goID[item_id].AddComponent<Light>();
                            reader.Read<Light>(light);
                        }
                    }
                }
            }



            // As in Load_6, ObjectData is added after all components, inside an inactive/active
            // wrap, and every object ends active.
            foreach (var item in dictionary_goID.Keys) {
                dictionary_goID[item].SetActive(false);
                dictionary_goID[item].AddComponent<ObjectData>().OverwriteObjectID(item);
                dictionary_goID[item].SetActive(true);
            }
        }
        #endregion

        /// <summary>
        /// Where Load places one object. id is the parent's ObjectData ID, or the marker "root" for
        /// a top-level object. index is the saved sibling index, which Load ignores for "root"
        /// entries. An object whose saved parent ID is literally "root" is treated as top-level.
        /// </summary>
        private class ParentData {
            /// <summary>
            /// Each loader always sets id, so this default is never read.
            /// </summary>
            public string id = string.Empty;
            public int index;
        }
	}
}
