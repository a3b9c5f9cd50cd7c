/*
 * Builds a Unity GameObject hierarchy for a SceneResource from a sequential Easy Save (ES2)
 * stream. The public Load opens a reader on the local file and passes it to the protected Load.
 * That method reads a header and one transform record per object, then links children to parents
 * through two guid maps. It then makes one pass over all objects per component section, and
 * finishes with scene custom data, timelines and bundle animations. Referenced resources are
 * looked up by guid under root["studio"]. Each one that is not yet initialized is loaded
 * asynchronously and tracked by Counter, and Loaded() runs when Finish is set and no such load is
 * pending.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 场景资源加载策略
    /// </summary>
    public class LoadStrategy_Scene_ES_4_0 : LoadStrategy_ES<SceneResource>
    {
        /// <summary>
        /// Selects this loader only for scene resources with the "file" scheme (a local path).
        /// </summary>
        public static Predicate<IResourceNode> Match = resource => resource is SceneResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.SafeUnescaped) == "file";

        /// <summary>
        /// Number of asynchronous resource loads started by this parse whose WaitResource callbacks
        /// have not yet run; each start adds one and each callback subtracts one, whether the load
        /// succeeded or not.
        /// </summary>
        protected int counter = 0;
        /// <summary>
        /// Becomes true only after the protected Load has consumed the whole stream, so Loaded()
        /// cannot run while the synchronous parse is still going.
        /// </summary>
        protected bool finish = false;
        /// <summary>
        /// Every write re-checks completion, so the decrement that brings the count to zero after
        /// Finish is set is what triggers Loaded().
        /// </summary>
        protected int Counter
        {
            get { return this.counter; }
            set
            {
                this.counter = value;
                if (this.finish && this.counter == 0)
                    this.Loaded();
            }
        }

        /// <summary>
        /// Setting this to true when Counter is already zero triggers Loaded() at once; otherwise
        /// the last pending callback triggers it through Counter.
        /// </summary>
        public bool Finish
        {
            get { return this.finish; }
            protected set
            {
                this.finish = value;
                if (this.finish && this.counter == 0)
                    this.Loaded();
            }
        }

        public LoadStrategy_Scene_ES_4_0(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// Uri.UnescapeDataString turns the escaped AbsolutePath back into a file-system path, so
        /// "%20" becomes a space. The reader is disposed when parsing returns, and pending
        /// callbacks do not touch it.
        /// </summary>
        public override void Load(SceneResource resource, ContainerNode root)
        {
            using (ES2Reader reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                this.Load(root, reader, resource);
            }
        }

        /// <summary>
        /// Shared by this class and the URL-based subclass, which passes a reader built over
        /// downloaded bytes. The stream has no per-section lengths, so every pass must read exactly
        /// the fields the writer wrote, in the same order.
        /// </summary>
        protected void Load(ContainerNode root, ES2Reader reader, SceneResource resource)
        {
            // Maps each object that has a parent to that parent's guid; it is filled while reading
            // transforms and used only after all transforms are read, because a parent may appear
            // after its child.
            Dictionary<GameObject, Guid> dictionary_ParentGuid = new Dictionary<GameObject, Guid>();
            // Maps record guids to their objects; it is used for reparenting, for skinned-mesh
            // bones and for timeline targets. Its Values also fix the object order for every later
            // component pass.
            Dictionary<Guid, GameObject> dictionary_Guid = new Dictionary<Guid, GameObject>();
            // The first record in the stream is applied to this object, and the SceneData
            // component that holds the scene-level results is attached to it.
            GameObject rootGameObject = new GameObject();
            resource.SceneData = rootGameObject.AddComponent<SceneData>();

            //scene header
            string tag = reader.Read<string>();
            // The header fields are read only to move the stream past them; none of them is
            // checked.
            string ver = reader.Read<string>();
            string fileType = reader.Read<string>();
            // The count includes the root object. For example, dataCount 5 means the root plus 4
            // child records, and a count of 1 or less reads no child records.
            int dataCount = reader.Read<int>();

            this.LoadModelTranform(rootGameObject, reader, dictionary_ParentGuid, dictionary_Guid);//root object

            for (int i = 0; i < dataCount - 1; i++)
            {
                this.LoadModelTranform(new GameObject(), reader, dictionary_ParentGuid, dictionary_Guid);//child objects
            }
            // A Count is never negative, so this test only checks that both maps are non-null, and
            // they always are here.
            if (dictionary_ParentGuid != null && dictionary_ParentGuid.Count >= 0
                && dictionary_Guid != null && dictionary_Guid.Count >= 0)
            {
                foreach (var childGuid in dictionary_ParentGuid)
                {
                    // A parent guid with no matching record is skipped, and that object stays
                    // unparented at the scene top level.
                    if (!dictionary_Guid.ContainsKey(childGuid.Value))
                        continue;
                    // worldPositionStays false keeps the transform values that were read as local
                    // values relative to the new parent.
                    childGuid.Key.transform.SetParent(dictionary_Guid[childGuid.Value].transform, false);
                }
            }

            // Each following loop reads one section for every object before moving to the next
            // section. An object whose guid repeated was not added to the map, so no section data
            // is read for it.
            foreach (var obj in dictionary_Guid.Values)
                this.LoadGUID(obj.gameObject, reader);

            // The mesh, material and skinned-mesh passes may start asynchronous loads that finish
            // after this method returns.
            foreach (var obj in dictionary_Guid.Values)
                this.LoadMeshFilter(obj.gameObject, reader, root);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadMeshRender(obj.gameObject, reader, root);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadSkinnedMeshRenderer(obj.gameObject, reader, root, dictionary_Guid);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadCollider<SphereCollider>(obj.gameObject, reader);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadCollider<BoxCollider>(obj.gameObject, reader);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadCollider<CapsuleCollider>(obj.gameObject, reader);

            foreach (var obj in dictionary_Guid.Values)
                this.LoadLight(obj.gameObject, reader);

            // Field values are resolved against SceneData.Root. This pass needs the ObjectData
            // components added by the LoadGUID pass, because entries are appended to them.
            foreach (var obj in dictionary_Guid.Values)
                this.LoadCustomData(obj.gameObject, reader, root, resource.SceneData.Root);

            this.LoadSceneCustomData(resource, reader, root);

            // Timeline steps are built on the root object, while field values are resolved against
            // SceneData.Root.
            this.LoadTimelines(resource, reader, dictionary_Guid, root, rootGameObject, resource.SceneData.Root);

            foreach (var obj in dictionary_Guid.Values)
            {
                this.LoadBundleAnimation(obj.gameObject, reader, root);
            }
            // The maps are cleared only after every pass that looks up objects by guid has run. No
            // asynchronous callback reads them.
            if (dictionary_ParentGuid != null && dictionary_ParentGuid.Count >= 0)
            {
                dictionary_ParentGuid.Clear();
            }
            if (dictionary_Guid != null && dictionary_Guid.Count >= 0)
            {
                dictionary_Guid.Clear();
            }
            // Marks the synchronous parse as done. If no resource load is pending, this assignment
            // calls Loaded() directly.
            this.Finish = true;
        }

        /// <summary>
        /// Record layout: guid, transform, name, a has-parent flag, and the parent guid only when
        /// the flag is true. The transform data goes straight into the object's existing Transform.
        /// When a guid repeats, the first object keeps it.
        /// </summary>
        private void LoadModelTranform(GameObject @object, ES2Reader reader, Dictionary<GameObject, Guid> dictionary_ParentGuid, Dictionary<Guid, GameObject> dictionary_Guid)
        {
            Guid guid = reader.Read<Guid>();
            reader.Read<Transform>(@object.transform);
            @object.name = reader.Read<String>();
            bool haveParent = reader.Read<bool>();
            if (dictionary_Guid != null && !dictionary_Guid.ContainsKey(guid))
            {
                dictionary_Guid.Add(guid, @object);
            }
            // The parent guid is read whenever the flag is set, even if the entry is not stored,
            // so the stream stays aligned.
            if (haveParent)
            {
                Guid parentGuid = reader.Read<Guid>();
                if (dictionary_ParentGuid != null && !dictionary_ParentGuid.ContainsKey(@object))
                {
                    dictionary_ParentGuid.Add(@object, parentGuid);
                }
            }
        }

        /// <summary>
        /// Reads one guid per object and stores it on a new ObjectData component. The custom-data
        /// pass later uses GetComponent to find this component.
        /// </summary>
        private void LoadGUID(GameObject @object, ES2Reader reader)
        {
            Guid guid = reader.Read<Guid>();
            var data = @object.AddComponent<ObjectData>();
            data.Guid = guid;
        }

        /// <summary>
        /// Layout: a has-component flag, then a has-mesh flag, then a mesh guid. The guid is always
        /// consumed before the lookup, so a missing resource leaves the component without a mesh
        /// but does not misalign the stream.
        /// </summary>
        private void LoadMeshFilter(GameObject @object, ES2Reader reader, ContainerNode root)
        {
            bool hasMeshFilter = reader.Read<bool>();
            if (hasMeshFilter)
            {
                MeshFilter meshFilter = @object.AddComponent<MeshFilter>();
                bool meshExist = reader.Read<bool>();
                if (meshExist)
                {
                    Guid meshResourceID = reader.Read<Guid>();
                    var meshResource = root["studio"].FindNodeByID<MeshResource>(meshResourceID, true);
                    if (meshResource == null)
                        return;
                    if (!meshResource.Initialized)
                    {
                        meshResource.Load(root);
                        // The count is raised before WaitResource is registered. If the callback
                        // runs straight away, the count returns to its old value, and because
                        // Finish is still false, Loaded() is not triggered early.
                        this.Counter++;
                        meshResource.WaitResource(res =>
                        {
                            if (res.success)
                            {
                                // On a failed load the filter keeps no mesh, but the count is
                                // still released.
                                meshFilter.sharedMesh = meshResource.Mesh;
                            }
                            this.Counter--;
                        });
                    }
                    else
                    {
                        meshFilter.sharedMesh = meshResource.Mesh;
                    }
                }
            }
        }

        /// <summary>
        /// Layout: a has-component flag, a has-materials flag, then an array of material guids with
        /// one slot per renderer material. Slots whose material is not found stay null.
        /// </summary>
        private void LoadMeshRender(GameObject @object, ES2Reader reader, ContainerNode root)
        {
            bool hasMeshFilter = reader.Read<bool>();
            if (hasMeshFilter)
            {
                MeshRenderer meshFilter = @object.AddComponent<MeshRenderer>();
                bool meshExist = reader.Read<bool>();
                if (meshExist)
                {
                    var meshResourceIDs = reader.ReadArray<Guid>();
                    var mats = new Material[meshResourceIDs.Length];
                    // The renderer keeps its own copy of the assigned array, so each slot that is
                    // filled later is pushed again by reassigning mats.
                    meshFilter.sharedMaterials = mats;
                    for (int i = 0; i < meshResourceIDs.Length; i++)
                    {
                        var meshResource = root["studio"].FindNodeByID<MaterialResource>(meshResourceIDs[i], true);
                        if (meshResource == null)
                            continue;
                        if (meshResource.Initialized)
                        {
                            mats[i] = meshResource.Material;
                            meshFilter.sharedMaterials = mats;
                        }
                        else
                        {
                            // Copies the loop index so each callback fills its own slot, not the
                            // value i has after the loop ends.
                            int sn = i;
                            meshResource.Load(root);
                            this.Counter++;
                            meshResource.WaitResource(res =>
                            {
                                if (res.success)
                                {
                                    mats[sn] = meshResource.Material;
                                    meshFilter.sharedMaterials = mats;
                                }
                                this.Counter--;
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Layout: bone guid array, quality, motion-vector flag, offscreen-update flag, then a mesh
        /// block and a materials block like those of the other two renderer sections. Unlike
        /// LoadMeshFilter, a missing mesh resource does not return early, so the materials block is
        /// still read.
        /// </summary>
        private void LoadSkinnedMeshRenderer(GameObject @object, ES2Reader reader, ContainerNode root, Dictionary<Guid, GameObject> dictionary_Guid)
        {
            bool hasMeshFilter = reader.Read<bool>();
            if (hasMeshFilter)
            {
                SkinnedMeshRenderer meshFilter = @object.AddComponent<SkinnedMeshRenderer>();
                // Bone guids are resolved against records already read. An unknown guid becomes a
                // null bone, so the bone indices keep their positions.
                meshFilter.bones = reader.ReadArray<Guid>().Select(o =>
                {
                    GameObject bone;
                    return dictionary_Guid.TryGetValue(o, out bone) ? bone.transform : null;
                }).ToArray();
                // The stored int is cast straight to the SkinQuality enum value.
                meshFilter.quality = (SkinQuality)reader.Read<int>();
                meshFilter.skinnedMotionVectors = reader.Read<bool>();
                meshFilter.updateWhenOffscreen = reader.Read<bool>();
                bool meshExist = reader.Read<bool>();
                if (meshExist)
                {
                    Guid meshResourceID = reader.Read<Guid>();
                    var meshResource = root["studio"].FindNodeByID<MeshResource>(meshResourceID, true);
                    if (meshResource != null)
                    {
                        if (!meshResource.Initialized)
                        {
                            meshResource.Load(root);
                            this.Counter++;
                            meshResource.WaitResource(res =>
                            {
                                if (res.success)
                                {
                                    meshFilter.sharedMesh = meshResource.Mesh;
                                }
                                this.Counter--;
                            });
                        }
                        else
                        {
                            meshFilter.sharedMesh = meshResource.Mesh;
                        }
                    }
                }

                bool materialsExist = reader.Read<bool>();
                if (materialsExist)
                {
                    var meshResourceIDs = reader.ReadArray<Guid>();
                    var mats = new Material[meshResourceIDs.Length];
                    meshFilter.sharedMaterials = mats;
                    for (int i = 0; i < meshResourceIDs.Length; i++)
                    {
                        var meshResource = root["studio"].FindNodeByID<MaterialResource>(meshResourceIDs[i], true);
                        if (meshResource == null)
                            continue;
                        if (meshResource.Initialized)
                        {
                            mats[i] = meshResource.Material;
                            meshFilter.sharedMaterials = mats;
                        }
                        else
                        {
                            // Copies the loop index so each callback writes its own slot.
                            int sn = i;
                            meshResource.Load(root);
                            this.Counter++;
                            meshResource.WaitResource(res =>
                            {
                                if (res.success)
                                {
                                    mats[sn] = meshResource.Material;
                                    meshFilter.sharedMaterials = mats;
                                }
                                this.Counter--;
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Layout: a flag, a count, then the collider data. The count is clamped at zero, so for
        /// example -3 adds no colliders. The components are created first because the reader fills
        /// existing instances.
        /// </summary>
        private void LoadCollider<T>(GameObject @object, ES2Reader reader) where T : Collider
        {
            bool exist = reader.Read<bool>();
            if (exist)
            {
                var length = Math.Max(0, (int)reader.Read<int>());
                T[] colliders = new T[length];
                for (int i = 0; i < length; i++)
                {
                    colliders[i] = @object.AddComponent<T>();
                }
                reader.ReadArray<T>(colliders);
            }
        }

        /// <summary>
        /// The light data is read into a newly added Light component, not into a new object.
        /// </summary>
        private void LoadLight(GameObject @object, ES2Reader reader)
        {
            bool exist = reader.Read<bool>();
            if (exist)
            {
                Light light = @object.AddComponent<Light>();
                reader.Read<Light>(light);
            }
        }

        /// <summary>
        /// Each entry holds a name, a field count, then per field a type string, a field name and a
        /// value, followed by a template guid stored as a byte array. The entry is attached to the
        /// object's ObjectData only once its template is available, so an entry whose template is
        /// missing or fails to load is dropped.
        /// </summary>
        private void LoadCustomData(GameObject @object, ES2Reader reader, ContainerNode root, GameObject gameObject)
        {
            int customdata_count = reader.Read<int>();
            for (int i = 0; i < customdata_count; i++)
            {
                CustomData customdata = new CustomData();
                customdata.Name = reader.Read<string>();
                var customField_count = reader.Read<int>();
                for (int j = 0; j < customField_count; j++)
                {
                    var value_type = reader.Read<string>();
                    var fieldName = reader.Read<string>();
                    // The type string picks both how the value is read and which field object
                    // CustomDataTypeHelper.GetCustomField creates.
                    var value = ReadUntypedValue(reader, value_type, root, gameObject);
                    var field = CustomDataTypeHelper.GetCustomField(value_type);
                    field.Name = fieldName;
                    field.Value = value;
                    customdata.Fields.Add(field);
                }
                // new Guid(byte[]) requires exactly 16 bytes and throws ArgumentException for any
                // other length.
                Guid templateID = new Guid(reader.ReadArray<byte>());
                var templateResource = root["studio"].FindNodeByID<CustomDataTemplateResource>(templateID, true);
                // All fields have already been read, so skipping the entry here keeps the stream
                // aligned.
                if (templateResource == null)
                    continue;
                if (!templateResource.Initialized)
                {
                    templateResource.Load(root);
                    Counter++;
                    templateResource.WaitResource(res =>
                    {
                        if (res.success)
                        {
                            customdata.Template = templateResource.CustomDataTemplate;
                            var objData = @object.GetComponent<ObjectData>();
                            objData.CustomDataList.Add(customdata);
                        }
                        Counter--;
                    });
                }
                else
                {
                    customdata.Template = templateResource.CustomDataTemplate;
                    var objData = @object.GetComponent<ObjectData>();
                    objData.CustomDataList.Add(customdata);
                }
            }
        }

        /// <summary>
        /// Same entry layout as object custom data, but the results replace the scene's own
        /// CustomDataList, which is emptied before reading.
        /// </summary>
        private void LoadSceneCustomData(SceneResource resource, ES2Reader reader, ContainerNode root)
        {
            int customdata_count = reader.Read<int>();
            resource.SceneData.CustomDataList.Clear();
            for (int i = 0; i < customdata_count; i++)
            {
                CustomData customdata = new CustomData();
                customdata.Name = reader.Read<string>();
                var customField_count = reader.Read<int>();
                for (int j = 0; j < customField_count; j++)
                {
                    var value_type = reader.Read<string>();
                    var fieldName = reader.Read<string>();
                    // Object references in field values are resolved against SceneData.Root.
                    var value = ReadUntypedValue(reader, value_type, root, resource.SceneData.Root);
                    var field = CustomDataTypeHelper.GetCustomField(value_type);
                    field.Name = fieldName;
                    field.Value = value;
                    customdata.Fields.Add(field);
                }
                Guid templateID = new Guid(reader.ReadArray<byte>());
                var templateResource = root["studio"].FindNodeByID<CustomDataTemplateResource>(templateID, true);
                if (templateResource == null)
                    continue;
                if (!templateResource.Initialized)
                {
                    templateResource.Load(root);
                    Counter++;
                    templateResource.WaitResource(res =>
                    {
                        if (res.success)
                        {
                            customdata.Template = templateResource.CustomDataTemplate;
                            resource.SceneData.CustomDataList.Add(customdata);
                        }
                        Counter--;
                    });
                }
                else
                {
                    customdata.Template = templateResource.CustomDataTemplate;
                    resource.SceneData.CustomDataList.Add(customdata);
                }
            }
        }

        /// <summary>
        /// The timeline section starts with a version string. Only "1.0" is parsed; any other value
        /// reads nothing further here and leaves the scene's timeline data unchanged.
        /// </summary>
        private void LoadTimelines(SceneResource resource, ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject @object, GameObject rootObject)
        {
            var version = reader.Read<String>();
            switch (version)
            {
                case "1.0":
                    this.LoadTimelines_1_0(resource, reader, objDic, root, @object, rootObject);
                    break;
            }
        }

        /// <summary>
        /// Per timeline: name, image guid as a string, transform records, animation groups, then
        /// custom data. The scene's timeline list is replaced only after every timeline has been
        /// read.
        /// </summary>
        private void LoadTimelines_1_0(SceneResource resource, ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject @object, GameObject rootObject)
        {
            var timelineCount = reader.Read<int>();
            List<AnimationStepData> stepList = new List<AnimationStepData>();
            for (int i = 0; i < timelineCount; i++)
            {
                var timelineDescription = new AnimationStepData(@object);
                timelineDescription.Name = reader.Read<String>();
                // new Guid(string) throws FormatException if the text is not a valid guid.
                timelineDescription.ImageReferenced = new Guid(reader.Read<String>());
                var recordCount = reader.Read<int>();
                var dic = new Dictionary<Guid, AnimationStepData.RecordTransform>();
                for (int j = 0; j < recordCount; j++)
                {
                    var guid = reader.Read<Guid>();
                    var localPosition = reader.Read<Vector3>();
                    var localRotation = reader.Read<Quaternion>();
                    var localScale = reader.Read<Vector3>();
                    // All five record values are read before the checks below, so a skipped record
                    // still consumes its bytes.
                    var active = reader.Read<bool>();
                    GameObject target;
                    // Records whose guid has no loaded object, and repeats of a guid within one
                    // timeline, are dropped; the first record for a guid wins.
                    if (!objDic.TryGetValue(guid, out target) || dic.ContainsKey(guid))
                        continue;
                    var record = new AnimationStepData.RecordTransform(target.transform, false);
                    record.localPosition = localPosition;
                    record.localRotation = localRotation;
                    record.localScale = localScale;
                    record.active = active;
                    dic.Add(guid, record);
                }
                timelineDescription.RecordDic = dic;
                var groupCount = reader.Read<int>();
                for (int j = 0; j < groupCount; j++)
                {
                    var group = new AnimationGroupData();
                    group.Name = reader.Read<String>();
                    var animationCount = reader.Read<int>();
                    for (int t = 0; t < animationCount; t++)
                    {
                        // Each item is read by LoadAnimationItem_1_0; an unknown type adds a null
                        // item to the group.
                        group.Animations.Add(this.LoadAnimationItem_1_0(reader, objDic, root, rootObject));
                    }
                    timelineDescription.Groups.Add(group);
                }
                var scustomDataCount = reader.Read<int>();
                for (int j = 0; j < scustomDataCount; j++)
                {
                    var customdata = new CustomData();
                    customdata.Name = reader.Read<string>();
                    var customField_count = reader.Read<int>();

                    for (int x = 0; x < customField_count; x++)
                    {
                        var value_type = reader.Read<string>();
                        var fieldName = reader.Read<string>();
                        var value = this.ReadUntypedValue(reader, value_type, root, rootObject);
                        var field = CustomDataTypeHelper.GetCustomField(value_type);
                        field.Name = fieldName;
                        field.Value = value;
                        customdata.Fields.Add(field);
                    }

                    // Same template handling as object custom data; the entry is added to the
                    // timeline only once its template is available.
                    Guid templateID = new Guid(reader.ReadArray<byte>());
                    var templateResource = root["studio"].FindNodeByID<CustomDataTemplateResource>(templateID, true);
                    if (templateResource == null)
                        continue;
                    if (!templateResource.Initialized)
                    {
                        templateResource.Load(root);
                        Counter++;
                        templateResource.WaitResource(res =>
                        {
                            if (res.success)
                            {
                                customdata.Template = templateResource.CustomDataTemplate;
                                timelineDescription.CustomDatas.Add(customdata);
                            }
                            Counter--;
                        });
                    }
                    else
                    {
                        customdata.Template = templateResource.CustomDataTemplate;
                        timelineDescription.CustomDatas.Add(customdata);
                    }

                }
                stepList.Add(timelineDescription);
            }
            // Clear then AddRange replaces the existing list contents rather than appending to
            // them.
            resource.SceneData.TimelineData.SceneTimelineData.Clear();
            resource.SceneData.TimelineData.SceneTimelineData.AddRange(stepList);
        }

        /// <summary>
        /// A leading int selects the item kind: 0 tween, 1 active toggle, 2 model animation, 3
        /// custom data. Each kind has its own field order; for example, kind 1 reads Active before
        /// Name. Any other value reads nothing more and returns null. A target guid with no loaded
        /// object leaves Target unset.
        /// </summary>
        private AnimationItemData LoadAnimationItem_1_0(ES2Reader reader, Dictionary<Guid, GameObject> objDic, ContainerNode root, GameObject rootObject)
        {
            var animationType = reader.Read<int>();
            if (animationType == 0)
            {
                var obj = new TweenAnimationItemData();
                var guid = reader.Read<Guid>();
                if (objDic.ContainsKey(guid))
                    obj.Target = objDic[guid].transform;
                obj.Name = reader.Read<string>();
                obj.PositionActive = reader.Read<bool>();
                obj.RotationActive = reader.Read<bool>();
                obj.ScaleActive = reader.Read<bool>();
                // Both enum values are stored as ints and cast directly.
                obj.TransformType = (TweenAnimationItemData.CoordinateSystemType)reader.Read<int>();
                obj.Duration = reader.Read<float>();
                obj.TargetPosition = reader.Read<Vector3>();
                obj.TargetRotation = reader.Read<Vector3>();
                obj.TargetScale = reader.Read<Vector3>();
                obj.TransformationType = (TweenAnimationItemData.Ease)reader.Read<int>();
                return obj;
            }
            else if (animationType == 1)
            {
                var obj = new ActiveAnimationItemData();
                var guid = reader.Read<Guid>();
                if (objDic.ContainsKey(guid))
                    obj.Target = objDic[guid].transform;
                obj.Active = reader.Read<bool>();
                obj.Name = reader.Read<string>();
                return obj;
            }
            else if (animationType == 2)
            {
                var obj = new ModelAnimationItemData();
                var guid = reader.Read<Guid>();
                if (objDic.ContainsKey(guid))
                    obj.Target = objDic[guid].transform;
                obj.Name = reader.Read<string>();
                obj.TotalTime = reader.Read<float>();
                obj.DelayTime = reader.Read<float>();
                obj.StartTime = reader.Read<float>();
                obj.Speed = reader.Read<float>();
                obj.DurationTime = reader.Read<float>();
                return obj;
            }
            else if (animationType == 3)
            {
                var customAnimationItem = new CustomAnimationItemData();
                var customdata = new CustomData();
                customdata.Name = reader.Read<string>();
                var customField_count = reader.Read<int>();
                for (int j = 0; j < customField_count; j++)
                {
                    var value_type = reader.Read<string>();
                    var fieldName = reader.Read<string>();
                    var value = this.ReadUntypedValue(reader, value_type, root, rootObject);
                    var field = CustomDataTypeHelper.GetCustomField(value_type);
                    field.Name = fieldName;
                    field.Value = value;
                    customdata.Fields.Add(field);
                }
                // The template guid is read as a byte array, as in the other custom-data blocks.
                Guid templateID = new Guid(reader.ReadArray<byte>());
                var templateResource = root["studio"].FindNodeByID<CustomDataTemplateResource>(templateID, true);
                // Without a template, the item is returned with no AnimationCustomData.
                if (templateResource == null)
                    return customAnimationItem;
                if (!templateResource.Initialized)
                {
                    templateResource.Load(root);
                    // When the template loads asynchronously, the item is returned at once and its
                    // AnimationCustomData is filled in later by the callback.
                    Counter++;
                    templateResource.WaitResource(res =>
                    {
                        if (res.success)
                        {
                            customdata.Template = templateResource.CustomDataTemplate;
                            customAnimationItem.AnimationCustomData = customdata;
                        }
                        Counter--;
                    });
                }
                else
                {
                    customdata.Template = templateResource.CustomDataTemplate;
                    customAnimationItem.AnimationCustomData = customdata;
                }
                return customAnimationItem;
            }
            return null;
        }

        /// <summary>
        /// Layout: a has-animation flag, then a has-clip flag and a clip guid. The Animation
        /// component is added before the clip is known and does not play on its own. If the clip
        /// resource is not found, the component stays without a clip.
        /// </summary>
        private void LoadBundleAnimation(GameObject @object, ES2Reader reader, ContainerNode root)
        {
            var animExist = reader.Read<bool>();
            Animation animation = null;
            if (animExist)
            {
                animation = @object.AddComponent<Animation>();
                animation.playAutomatically = false;
            }
            else
            {
                return;
            }

            bool _IsExist = reader.Read<bool>();
            if (_IsExist)
            {
                Guid animationID = reader.Read<Guid>();
                var animationResource = root["studio"].FindNodeByID<AnimationResource>(animationID, true);
                if (animationResource == null)
                    return;
                if (animationResource.Initialized)
                {
                    animation.clip = animationResource.Clip;
                    // The clip is registered under the name "Default" as well as being set as the
                    // component's clip.
                    animation.AddClip(animationResource.Clip, "Default");
                    animation.Play();
                    animation.Stop();
                }
                else
                {
                    animationResource.Load(root, false);
                    Counter++;
                    animationResource.WaitResource(res =>
                    {
                        if (res.success)
                        {
                            animation.clip = animationResource.Clip;
                            animation.AddClip(animationResource.Clip, "Default");
                            animation.Play();
                            animation.Stop();
                        }
                        else
                        {
                            // A failed asynchronous load removes the Animation component added
                            // above.
                            UnityEngine.Object.DestroyImmediate(animation);
                        }
                        Counter--;
                    });
                }
            }
        }
    }
}
