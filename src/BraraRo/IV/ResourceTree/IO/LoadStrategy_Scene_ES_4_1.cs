/*
 * Builds a Unity GameObject hierarchy for a scene resource from an ES2Reader byte stream fetched
 * from the strategy's URI. The public Load only starts the download; the protected Load parses the
 * bytes in a fixed order: a header, one transform record per object, and then one section per
 * component kind, each read across every registered object. Meshes, materials, animation clips and
 * custom data templates are looked up by GUID under the container's "studio" node. Those not yet
 * initialized are loaded asynchronously and counted in Counter, and Loaded() runs once Finish is
 * true and Counter is back to zero, whichever happens last.
 */
using BraraRo.IV.RuntimeData;
using System;
using System.Collections.Generic;
using UnityEngine;
using BraraRo.IV.Common;
using System.Linq;

namespace BraraRo.IV.ResourceTree.IO
{
    public class LoadStrategy_Scene_ES_4_1 : LoadStrategy_ES<SceneResource>
    {
        /// <summary>
        /// Number of resource loads started during parsing whose WaitResource callback has not yet
        /// run. It rises with each Counter++ before a WaitResource call and falls when that
        /// callback runs, whether or not the load succeeded.
        /// </summary>
        protected int counter = 0;

        /// <summary>
        /// The setter is the completion check for async loads. For example, with two pending loads,
        /// Counter goes 0→1→2 while parsing, and Finish = true does nothing because the count is 2.
        /// The first callback brings it to 1, and the second brings it to 0 and calls Loaded().
        /// </summary>
        protected int Counter
        {
            get
            {
                return counter;
            }
            set
            {
                counter = value;
                if (finish && counter == 0)
                {
                    Loaded();
                }
            }
        }

        /// <summary>
        /// Becomes true only after the whole stream has been read. Together with counter, it
        /// decides when Loaded() fires.
        /// </summary>
        protected bool finish = false;

        /// <summary>
        /// 当加載完成
        /// </summary>
        public bool Finish
        {
            get
            {
                return finish;
            }

            // This setter makes the same check as the Counter setter. If no load was pending when
            // parsing ends, setting Finish to true here calls Loaded() at once.
            protected set
            {
                finish = value;
                if (finish && counter == 0)
                {
                    Loaded();
                }
            }
        }

        public LoadStrategy_Scene_ES_4_1(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// A resource matches only if it is a SceneResource, its state is not Unexist, its
        /// Info.version is 1 and its typeName is "SCE". Any other version or type name is rejected.
        /// </summary>
        public static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource is SceneResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "SCE";
        };

        /// <summary>
        /// Passes the inherited uri to the WWWBytesReader singleton along with a callback. All
        /// parsing happens inside that callback, after the bytes arrive.
        /// </summary>
        public override void Load(SceneResource resource, ContainerNode root)
        {
            Action<byte[]> loadEnd = delegate (byte[] bytes)
            {
                // The reader is built over the downloaded bytes with default ES2Settings and is
                // disposed by the using block once the protected Load returns. Async callbacks
                // queued during parsing do not read from it.
                using (ES2Reader reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(root, reader, resource);
                };
            };

            Singleton<WWWBytesReader>.Instance.Load(uri, loadEnd);
        }

        /// <summary>
        /// Reads the stream strictly in sequence, so each section must come in the order and object
        /// order the writer used. The objects are created and parented first. Per-object sections
        /// then loop over GuidDic.Values, so the file must hold one record per registered object,
        /// in the dictionary's enumeration order.
        /// </summary>
        protected void Load(ContainerNode root, ES2Reader reader, SceneResource resource)
        {
            // ParentGuidDic maps each object that has a parent record to its parent's GUID.
            // GuidDic maps each object's stream GUID to the GameObject built for it, and every
            // later section and cross-reference is resolved through it.
            Dictionary<GameObject, Guid> ParentGuidDic = new Dictionary<GameObject, Guid>();
            Dictionary<Guid, GameObject> GuidDic = new Dictionary<Guid, GameObject>();

            // The first transform record is read into this object. Its SceneData component is what
            // the resource exposes afterwards.
            GameObject rootObject = new GameObject();
            resource.SceneData = rootObject.AddComponent<SceneData>();

            // The header is read and discarded here. It must come first so that the next Int32
            // read is the object count.
            ReadHeader(reader);
            //创建GameObjects列表
            int gameObjectSize = reader.Read<Int32>();
            //加载第一个物体
            LoadModelTranform(rootObject, reader, ParentGuidDic, GuidDic);
            //从第二个物体开始
            for (int i = 0; i < gameObjectSize - 1; i++)
            {
                // Each remaining record gets a fresh GameObject. For a count of 5, the root plus
                // four new objects are built.
                GameObject newObject = new GameObject();
                LoadModelTranform(newObject, reader, ParentGuidDic, GuidDic);
            }
            // Parenting waits until all records are read, so a parent may appear later in the
            // stream than its child. A child whose parent GUID has no entry in GuidDic stays at
            // the top level.
            if (ParentGuidDic != null && ParentGuidDic.Count >= 0 && GuidDic != null && GuidDic.Count >= 0)
            foreach (var keyValuePair in ParentGuidDic)
            {
                if (GuidDic.ContainsKey(keyValuePair.Value))
                {
                        string tempString = keyValuePair.Key.name;
                        string tempString2 = GuidDic[keyValuePair.Value].name;
                        // Passing false keeps the local position, rotation and scale already read
                        // from the stream, instead of preserving world values under the new
                        // parent.
                        keyValuePair.Key.transform.SetParent(GuidDic[keyValuePair.Value].transform, false);
                }
            }
            //加载GUID
            foreach (GameObject gameObject in GuidDic.Values)
                LoadGUID(gameObject, reader);
            //加载模型数据
            foreach (GameObject gameObject in GuidDic.Values)
                LoadMeshFilter(gameObject, reader, root);
            //加载模型材质
            foreach (GameObject gameObject in GuidDic.Values)
                LoadMeshRender(gameObject, reader, root);
            //加载蒙皮网格
            foreach (GameObject gameObject in GuidDic.Values)
                LoadSkinnedMeshRenderer(gameObject, reader, root, GuidDic);
            //加载碰撞器
            foreach (GameObject gameObject in GuidDic.Values)
                LoadCollider<SphereCollider>(gameObject, reader);
            // The three collider kinds are separate sections, each covering every object: all
            // spheres first, then boxes, then capsules.
            foreach (GameObject gameObject in GuidDic.Values)
                LoadCollider<BoxCollider>(gameObject, reader);
            foreach (GameObject gameObject in GuidDic.Values)
                LoadCollider<CapsuleCollider>(gameObject, reader);
            //加载灯光
            foreach (GameObject gameObject in GuidDic.Values)
                LoadLight(gameObject, reader);
            //加载模板数据
            foreach (GameObject gameObject in GuidDic.Values)
                LoadCustomData(gameObject, reader, root, resource.SceneData.Root);
            //加载场景模板数据
            LoadSceneCustomData(resource, reader, root);
            //加载Timeline数据
            LoadTimelines(resource, reader, GuidDic, root, rootObject, resource.SceneData.Root);
            //加载物体动画
            foreach (GameObject gameObject in GuidDic.Values)
                LoadBundleAnimation(gameObject, reader, root);
            // Both maps are emptied after all parsing is done. Pending callbacks hold direct
            // references to components and objects, not lookups through these maps.
            if (ParentGuidDic != null && ParentGuidDic.Count >= 0)
                ParentGuidDic.Clear();
            if (GuidDic != null && GuidDic.Count >= 0)
                GuidDic.Clear();
            // Marks the stream as fully read. If Counter is already zero, this call triggers
            // Loaded().
            Finish = true;
        }

        /// <summary>
        /// Reads one record: GUID, transform values, name, a parent flag, and, when that flag is
        /// set, the parent GUID. When the flag is false the record has no parent GUID, and the
        /// object is left unparented.
        /// </summary>
        private void LoadModelTranform(GameObject object_, ES2Reader reader, Dictionary<GameObject, Guid> dictionary_ParentGuid, Dictionary<Guid, GameObject> dictionary_Guid)
        {
            Guid guid = reader.Read<Guid>();
            reader.Read<Transform>(object_.transform);
            object_.name = reader.Read<string>();
            bool actived = reader.Read<Boolean>();
            // A GUID already in the map is not added again. The later object with that GUID then
            // takes no part in any per-object section or GUID lookup.
            if (dictionary_Guid != null && !dictionary_Guid.ContainsKey(guid))
                dictionary_Guid.Add(guid, object_);
            if (actived)
            {
                Guid parentGuid = reader.Read<Guid>();
                    if (dictionary_ParentGuid != null && !dictionary_ParentGuid.ContainsKey(object_))
                        dictionary_ParentGuid.Add(object_, parentGuid);
            }
        }
        //LoadGUID
        private void LoadGUID(GameObject object_, ES2Reader reader)
        {
            Guid guid = reader.Read<Guid>();
            // Adds the ObjectData component here. LoadCustomData later calls
            // GetComponent<ObjectData>(), so this section must run before the custom data section.
            object_.AddComponent<ObjectData>().Guid = guid;
        }
        //LoadMeshFilter
        private void LoadMeshFilter(GameObject object_, ES2Reader reader, ContainerNode root)
        {
            // A false flag means the object has no MeshFilter and no more data in this section.
            // When the flag is true but haveMesh is false, the filter is added with no mesh.
            bool actived = reader.Read<Boolean>();
            if (actived)
            {
                MeshFilter meshFilter = object_.AddComponent<MeshFilter>();

                bool haveMesh = reader.Read<Boolean>();
                if (haveMesh)
                {
                    Guid guide = reader.Read<Guid>();
                    var find = root["studio"].FindNodeByID<MeshResource>(guide,true);
                    // Returning when the mesh is not found is safe for the stream, because the
                    // mesh GUID has already been consumed.
                    if (find == null) return;
                    if (!find.Initialized)
                    {
                        find.Load(root);
                        // The count is raised before WaitResource is called. If the callback ran
                        // at once, its decrement would then leave the count balanced.
                        Counter++;
                        find.WaitResource((res) =>
                        {
                            if (res.success)
                            {
                                // On a failed load the filter stays meshless, but the count is
                                // still decremented, so completion is not blocked.
                                meshFilter.sharedMesh = find.Mesh;
                            }
                            Counter--;
                        });
                    }
                    else
                    {
                        meshFilter.sharedMesh = find.Mesh;
                    }
                }
            }
        }
        //LoadMeshRender
        private void LoadMeshRender(GameObject object_, ES2Reader reader, ContainerNode root)
        {
            bool actived = reader.Read<Boolean>();
            if (actived)
            {
                MeshRenderer meshRenderer = object_.AddComponent<MeshRenderer>();

                bool haveMaterials = reader.Read<Boolean>();
                if (haveMaterials)
                {
                    Guid[] guids;
                    guids = reader.ReadArray<Guid>();

                    Material[] materials = new Material[guids.Length];
                    // The renderer gets an array of guids.Length empty slots up front, so its
                    // material count matches the stream even if some lookups fail or are still
                    // pending.
                    meshRenderer.sharedMaterials = materials;
                    for (int i = 0; i < guids.Length; ++i)
                    {
                        var find = root["studio"].FindNodeByID<MaterialResource>(guids[i], true);
                        if (find == null) continue;
                        if (find.Initialized)
                        {
                            materials[i] = find.Material;
                            // The array is assigned again after each slot is filled, because a
                            // Unity renderer keeps its own copy of sharedMaterials. Changing the
                            // local array alone would not update the renderer.
                            meshRenderer.sharedMaterials = materials;
                        }
                        else
                        {
                            // The loop variable is copied so that each callback writes to the slot
                            // it was created for, not to the final value of i.
                            int index = i;
                            find.Load(root);
                            Counter++;
                            find.WaitResource((res) =>
                            {
                                if (res.success)
                                {
                                    materials[index] = find.Material;
                                    meshRenderer.sharedMaterials = materials;
                                }
                                Counter--;
                            });
                        }
                    }
                }
            }
        }
        //LoadSkinnedMeshRenderer
        private void LoadSkinnedMeshRenderer(GameObject object_, ES2Reader reader, ContainerNode root, Dictionary<Guid, GameObject> dictionary_Guid)
        {
            bool actived = reader.Read<Boolean>();
            if (actived)
            {
                SkinnedMeshRenderer skinnedMeshRenderer = object_.AddComponent<SkinnedMeshRenderer>();

                // Bone GUIDs are looked up with the dictionary indexer, which needs the full
                // hierarchy built first. A GUID missing from the map throws KeyNotFoundException.
                skinnedMeshRenderer.bones = reader.ReadArray<Guid>().Select(o => dictionary_Guid[o].transform).ToArray();
                // The section order is: bones, then quality as an Int32 cast to SkinQuality, then
                // two booleans, then the mesh block, then the material block. The writer must use
                // the same order.
                skinnedMeshRenderer.quality = (SkinQuality)reader.Read<Int32>();
                skinnedMeshRenderer.skinnedMotionVectors = reader.Read<Boolean>();
                skinnedMeshRenderer.updateWhenOffscreen = reader.Read<Boolean>();

                bool haveMesh = reader.Read<Boolean>();
                if (haveMesh)
                {
                    Guid guide = reader.Read<Guid>();


                    var find = root["studio"].FindNodeByID<MeshResource>(guide,true);
                    if (find != null)
                    {
                        if (!find.Initialized)
                        {
                            find.Load(root);
                            Counter++;
                            find.WaitResource((res) =>
                            {
                                if (res.success)
                                {
                                    skinnedMeshRenderer.sharedMesh = find.Mesh;
                                }
                                Counter--;
                            });
                        }
                        else
                        {
                            skinnedMeshRenderer.sharedMesh = find.Mesh;
                        }
                    }
                }

                bool haveMaterials = reader.Read<Boolean>();
                if (haveMaterials)
                {
                    Guid[] guids = new Guid[0];
                    guids = reader.ReadArray<Guid>();

                    Material[] materials = new Material[guids.Length];
                    // This follows the same slot scheme as MeshRenderer: one pre-sized array, with
                    // each resolved material assigned again as a whole.
                    skinnedMeshRenderer.sharedMaterials = materials;
                    for (int i = 0; i < guids.Length; ++i)
                    {
                        var find = root["studio"].FindNodeByID<MaterialResource>(guids[i], true);
                        if (find == null) continue;
                        if (find.Initialized)
                        {
                            materials[i] = find.Material;
                            skinnedMeshRenderer.sharedMaterials = materials;
                        }
                        else
                        {
                            int index = i;
                            find.Load(root);
                            Counter++;
                            find.WaitResource((res) =>
                            {
                                if (res.success)
                                {
                                    materials[index] = find.Material;
                                    skinnedMeshRenderer.sharedMaterials = materials;
                                }
                                Counter--;
                            });
                        }
                    }
                }
            }
        }
        //LoadCollider
        private void LoadCollider<T>(GameObject object_, ES2Reader reader) where T : Collider
        {
            bool actived = reader.Read<Boolean>();
            if (actived)
            {
                // The stored count says how many components of type T to add. For example, a count
                // of 2 adds two colliders, and ReadArray then fills those existing instances in
                // order.
                int temp = reader.Read<Int32>();
                T[] colliders = new T[temp];
                for (int i = 0; i < temp; ++i)
                    colliders[i] = object_.AddComponent<T>();
                reader.ReadArray(colliders);
            }
        }
        //LoadLight
        private void LoadLight(GameObject object_, ES2Reader reader)
        {
            bool actived = reader.Read<Boolean>();
            if (actived)
            {
                Light light = object_.AddComponent<Light>();
                // The light's settings are read into the component just added, instead of into a
                // new instance.
                reader.Read<Light>(light);
            }
        }
        //LoadCustomData
        private void LoadCustomData(GameObject object_, ES2Reader reader, ContainerNode root, GameObject gameObject)
        {
            // Each entry is stored as: name, field count, then for each field its type string,
            // name and value, then the template ID. ReadUntypedValue decodes the value according
            // to the type string and is given root and the object passed in, which here is
            // resource.SceneData.Root.
            int templateSize = reader.Read<Int32>();
            for (int i = 0; i < templateSize; ++i)
            {
                CustomData customData = new CustomData();
                customData.Name = reader.Read<String>();
                int fieldSize = reader.Read<Int32>();
                for (int j = 0; j < fieldSize; ++j)
                {
                    string type = reader.Read<string>();
                    string fieldName = reader.Read<String>();
                    object value = ReadUntypedValue(reader, type, root, gameObject);

                    ICustomField field = CustomDataTypeHelper.GetCustomField(type);
                    field.Name = fieldName;
                    field.Value = value;
                    customData.Fields.Add(field);
                }
                // Template IDs are stored as a raw byte array, not with Read<Guid>. The
                // Guid(byte[]) constructor throws if the array is not exactly 16 bytes long.
                Guid id = new Guid(reader.ReadArray<byte>());
                var find = root["studio"].FindNodeByID<CustomDataTemplateResource>(id, true);
                // Skipping an entry whose template is missing keeps the stream aligned, since all
                // its fields were already read. The entry itself is dropped.
                if (find == null) continue;
                if (!find.Initialized)
                {
                    find.Load(root);
                    Counter++;
                    find.WaitResource((res) =>
                    {
                        if (res.success)
                        {
                            customData.Template = find.CustomDataTemplate;
                            // An entry is attached only after its template resolves. Async entries
                            // are appended when their load completes, so the list order can differ
                            // from the stream order.
                            object_.GetComponent<ObjectData>().CustomDataList.Add(customData);
                        }
                        Counter--;
                    });
                }
                else
                {
                    customData.Template = find.CustomDataTemplate;
                    object_.GetComponent<ObjectData>().CustomDataList.Add(customData);
                }
            }
        }
        //LoadSceneCustomData
        private void LoadSceneCustomData(SceneResource resource, ES2Reader reader, ContainerNode root)
        {
            int templateSize = reader.Read<Int32>();
            // The scene-level list is emptied before filling. Entries whose template resolves at
            // once are added in stream order, and async ones are appended later.
            resource.SceneData.CustomDataList.Clear();
            for (int i = 0; i < templateSize; ++i)
            {
                CustomData customData = new CustomData();
                customData.Name = reader.Read<String>();
                int fieldSize = reader.Read<Int32>();
                for (int j = 0; j < fieldSize; ++j)
                {
                    string type = reader.Read<string>();
                    string fieldName = reader.Read<String>();
                    object value = ReadUntypedValue(reader, type, root, resource.SceneData.Root);

                    ICustomField field = CustomDataTypeHelper.GetCustomField(type);
                    field.Name = fieldName;
                    field.Value = value;
                    customData.Fields.Add(field);
                }
                Guid id = new Guid(reader.ReadArray<byte>());
                var find = root["studio"].FindNodeByID<CustomDataTemplateResource>(id, true);
                if (find == null) continue;
                if (!find.Initialized)
                {                                    
                    find.Load(root);
                    Counter++;
                    find.WaitResource((res) =>
                    {
                        if (res.success)
                        {
                            customData.Template = find.CustomDataTemplate;
                            resource.SceneData.CustomDataList.Add(customData);
                        }
                        Counter--;
                    });
                }
                else
                {
                    customData.Template = find.CustomDataTemplate;
                    resource.SceneData.CustomDataList.Add(customData);
                }
            }
        }
        //LoadTimelines
        private void LoadTimelines(SceneResource resource, ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject object_, GameObject rootObject)
        {
            // The timeline section starts with a version string. Only "1.0" is parsed; any other
            // value reads nothing more here and leaves the existing timeline data untouched.
            string version = reader.Read<string>();
            switch (version)
            {
                case "1.0":
                    // At this call site, object_ holds the scene's first GameObject (the local
                    // rootObject in Load). The parameter named rootObject holds
                    // resource.SceneData.Root.
                    LoadTimelines_1_0(resource, reader, objDic, root, object_, rootObject);
                    break;
            }
        }
        //LoadTimelines_1_0
        private void LoadTimelines_1_0(SceneResource resource, ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject object_, GameObject rootObject)
        {
            int size = reader.Read<Int32>();
            List<AnimationStepData> datas = new List<AnimationStepData>();
            for (int i = 0; i < size; i++)
            {
                // Each step is built with the scene's first GameObject. Its record of saved
                // transforms is filled just below.
                AnimationStepData timelineDescription = new AnimationStepData(object_);
                timelineDescription.Name = reader.Read<string>();
                // The image reference is stored as a string and parsed by new Guid(string), which
                // throws FormatException if the text is not a valid GUID.
                timelineDescription.ImageReferenced = new Guid(reader.Read<string>());
                int temp = reader.Read<int>();
                Dictionary<Guid, AnimationStepData.RecordTransform> dic = new Dictionary<Guid, AnimationStepData.RecordTransform>();
                for (int j = 0; j < temp; j++)
                {
                    Guid tempGuid = reader.Read<Guid>();
                    // Record targets are looked up with the indexer, so every record GUID must
                    // belong to an object in the hierarchy. Animation item targets, by contrast,
                    // are looked up with ContainsKey and may be missing.
                    AnimationStepData.RecordTransform recordTransform = new AnimationStepData.RecordTransform(objDic[tempGuid].transform, false);
                    recordTransform.localPosition = reader.Read<Vector3>();
                    recordTransform.localRotation = reader.Read<Quaternion>();
                    recordTransform.localScale = reader.Read<Vector3>();
                    recordTransform.active = reader.Read<bool>();
                    dic.Add(tempGuid, recordTransform);
                }
                timelineDescription.RecordDic = dic;
                int animationGroupSize = reader.Read<Int32>();
                for (int j = 0; j < animationGroupSize; j++)
                {
                    AnimationGroupData animationGroup = new AnimationGroupData();
                    animationGroup.Name = reader.Read<string>();
                    int animationItemSize = reader.Read<Int32>();
                    for (int k = 0; k < animationItemSize; k++)
                    {
                        // Items are added in stream order. An unknown item type adds a null entry.
                        animationGroup.Animations.Add(LoadAnimationItem_1_0(reader, objDic, root, rootObject));
                    }
                    timelineDescription.Groups.Add(animationGroup);
                }

                int customDataSize = reader.Read<Int32>();
                for (int ii = 0; ii < customDataSize; ii++)
                {
                    CustomData customData = new CustomData();
                    customData.Name = reader.Read<String>();
                    int fieldSize = reader.Read<Int32>();
                    for (int j = 0; j < fieldSize; ++j)
                    {
                        string type = reader.Read<string>();
                        string fieldName = reader.Read<String>();
                        object value = ReadUntypedValue(reader, type, root, rootObject);

                        ICustomField field = CustomDataTypeHelper.GetCustomField(type);
                        field.Name = fieldName;
                        field.Value = value;
                        customData.Fields.Add(field);
                    }
                    // The same custom data layout as the object and scene sections is used. An
                    // entry whose template is missing is skipped after its fields are consumed.
                    Guid id = new Guid(reader.ReadArray<byte>());
                    var find = root["studio"].FindNodeByID<CustomDataTemplateResource>(id, true);
                    if (find == null) continue;
                    if (!find.Initialized)
                    {
                        find.Load(root);
                        Counter++;
                        find.WaitResource((res) =>
                        {
                            if (res.success)
                            {
                                customData.Template = find.CustomDataTemplate;
                                timelineDescription.CustomDatas.Add(customData);
                            }
                            Counter--;
                        });
                    }
                    else
                    {
                        customData.Template = find.CustomDataTemplate;
                        timelineDescription.CustomDatas.Add(customData);
                    }
                }


                datas.Add(timelineDescription);
            }
            // The scene's timeline list is replaced in one step after all steps are read. Custom
            // data attached later by callbacks still appears, because the callbacks hold the same
            // step objects.
            resource.SceneData.TimelineData.SceneTimelineData.Clear();
            resource.SceneData.TimelineData.SceneTimelineData.AddRange(datas);

        }

        /// <summary>
        /// The leading Int32 selects the item kind: 0 tween, 1 active toggle, 2 model animation, 3
        /// custom data. Any other value reads nothing more and returns null.
        /// </summary>
        private AnimationItemData LoadAnimationItem_1_0(ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject rootObject)
        {
            AnimationItemData itemData = null;
            int type = reader.Read<int>();
            switch (type)
            {
                case 0:
                    TweenAnimationItemData tweenAnimationData = new TweenAnimationItemData();
                    Guid guid = reader.Read<Guid>();
                    // An unknown target GUID leaves Target unset, but the remaining fields are
                    // still read so the stream stays aligned.
                    if (objDic.ContainsKey(guid)) tweenAnimationData.Target = objDic[guid].transform;
                    tweenAnimationData.Name = reader.Read<string>();
                    tweenAnimationData.PositionActive = reader.Read<bool>();
                    tweenAnimationData.RotationActive = reader.Read<bool>();
                    tweenAnimationData.ScaleActive = reader.Read<bool>();
                    tweenAnimationData.TransformType =(TweenAnimationItemData.CoordinateSystemType) reader.Read<int>();
                    tweenAnimationData.Duration = reader.Read<float>();
                    tweenAnimationData.TargetPosition = reader.Read<Vector3>();
                    tweenAnimationData.TargetRotation = reader.Read<Vector3>();
                    tweenAnimationData.TargetScale = reader.Read<Vector3>();
                    tweenAnimationData.TransformationType = (TweenAnimationItemData.Ease) reader.Read<int>();
                    itemData = tweenAnimationData;
                    break;
                case 1:
                    ActiveAnimationItemData activeAnimationData = new ActiveAnimationItemData();
                    Guid guid1 = reader.Read<Guid>();
                    if (objDic.ContainsKey(guid1)) activeAnimationData.Target = objDic[guid1].transform;
                    // For this kind, Active is stored before Name, unlike the tween and model
                    // kinds, where Name follows the GUID.
                    activeAnimationData.Active = reader.Read<bool>();
                    activeAnimationData.Name = reader.Read<string>();
                    itemData = activeAnimationData;
                    break;
                case 2:
                    ModelAnimationItemData modelAnimationData = new ModelAnimationItemData();
                    Guid guid2 = reader.Read<Guid>();
                    if (objDic.ContainsKey(guid2)) modelAnimationData.Target = objDic[guid2].transform;
                    modelAnimationData.Name = reader.Read<string>();
                    modelAnimationData.TotalTime = reader.Read<float>();
                    modelAnimationData.DelayTime = reader.Read<float>();
                    modelAnimationData.StartTime = reader.Read<float>();
                    modelAnimationData.Speed = reader.Read<float>();
                    modelAnimationData.DurationTime = reader.Read<float>();
                    itemData = modelAnimationData;
                    break;
                case 3:
                    CustomAnimationItemData customAnimationItem = new CustomAnimationItemData();
                    CustomData customData = new CustomData();
                    customData.Name = reader.Read<String>();
                    int fieldSize = reader.Read<Int32>();
                    for (int j = 0; j < fieldSize; ++j)
                    {
                        string fieldType = reader.Read<string>();
                        string fieldName = reader.Read<String>();
                        object value = ReadUntypedValue(reader, fieldType, root,rootObject);

                        ICustomField field = CustomDataTypeHelper.GetCustomField(fieldType);
                        field.Name = fieldName;
                        field.Value = value;
                        customData.Fields.Add(field);
                    }
                    // The template ID again uses the 16-byte array form read through
                    // ReadArray<byte>.
                    Guid id = new Guid(reader.ReadArray<byte>());
                    var find = root["studio"].FindNodeByID<CustomDataTemplateResource>(id, true);
                    // If the template is not found, the item is still returned, but without
                    // AnimationCustomData, and its fields are discarded.
                    if (find == null)
                    {
                        itemData = customAnimationItem;
                        break;
                    }
                    if (!find.Initialized)
                    {
                        find.Load(root);
                        Counter++;
                        find.WaitResource((res) =>
                        {
                            if (res.success)
                            {
                                customData.Template = find.CustomDataTemplate;
                                customAnimationItem.AnimationCustomData = customData;
                            }
                            Counter--;
                        });
                    }
                    else
                    {
                        customData.Template = find.CustomDataTemplate;
                        customAnimationItem.AnimationCustomData = customData;
                    }
                    itemData = customAnimationItem;
                    break;
            }
            // When the template is still loading, the item is returned at once. Its
            // AnimationCustomData stays null until the callback succeeds.
            return itemData;
        }
        /// <summary>
        /// Reads the per-object animation block: an enable flag, then a clip flag, then the clip
        /// GUID.
        /// </summary>
        private void LoadBundleAnimation(GameObject object_, ES2Reader reader, ContainerNode root)
        {
            bool actived = reader.Read<Boolean>();
            Animation objectAnimation = new Animation();
            if (actived)
            {
                objectAnimation = object_.AddComponent<Animation>();
                objectAnimation.playAutomatically = false;
            }
            else
            {
                // When the flag is false, the object's record in the stream ends here, with no
                // clip flag.
                return;
            }

            bool haveClip = reader.Read<Boolean>();
            if (haveClip)
            {
                Guid guide = reader.Read<Guid>();

                var find = root["studio"].FindNodeByID<AnimationResource>(guide, true);
                if (find == null) return;
                if (find.Initialized)
                {
                    objectAnimation.clip = find.Clip;
                    // The clip is set as the default clip and also registered under the name
                    // "Default". Play is then called and immediately followed by Stop, so the
                    // animation ends up stopped.
                    objectAnimation.AddClip(find.Clip, "Default");
                    objectAnimation.Play();
                    objectAnimation.Stop();
                }
                else
                {
                    // This lookup passes false as a second argument to Load, unlike the mesh,
                    // material and template loads above.
                    find.Load(root,false);
                    Counter++;
                    find.WaitResource((res) =>
                    {
                        if (res.success)
                        {
                            objectAnimation.clip = find.Clip;
                            objectAnimation.AddClip(find.Clip, "Default");
                            objectAnimation.Play();
                            objectAnimation.Stop();
                        }
                        else
                        {
                            // When the clip fails to load, the Animation component added for it is
                            // removed again, so the object ends up with no Animation component.
                            UnityEngine.Object.DestroyImmediate(objectAnimation);
                        }
                        Counter--;
                    });
                }
            }
        }
    }
}
