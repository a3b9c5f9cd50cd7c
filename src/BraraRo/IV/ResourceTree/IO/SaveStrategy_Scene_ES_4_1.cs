/*
 * Saves a scene to a local file in the ES2 4.1 layout and then marks the resource Available with
 * type SCE and version 1. Save collects every ObjectData under the scene root, including inactive
 * ones, and writes the object count once. It then writes a series of sections, each covering all
 * those objects in one shared order, followed by scene custom data, timelines and per-object
 * animation clips. Meshes, materials, templates and clips are stored as the Guids of their
 * resource-tree nodes found through root.FindResource, not as asset data.
 */
namespace BraraRo.IV.ResourceTree.IO
{
    using System;
    using UnityEngine;
    using System.Linq;
    using IV.Common;
    using IV.RuntimeData;
    /// <summary>
    /// 场景保存策略，改版ES2数据格式(4.1)
    /// </summary>
    public class SaveStrategy_Scene_ES_4_1 : SaveStrategy_ES<SceneResource>
    {
        /// <summary>
        /// 构造场景保存策略
        /// </summary>
        /// <param name="uri">路径</param>
        public SaveStrategy_Scene_ES_4_1(Uri uri) : base(uri)
        {
        }

        /// <summary>
        /// 保存场景
        /// </summary>
        /// <param name="resource">场景资源</param>
        /// <param name="root">资源树根节点</param>
        public override void Save(SceneResource resource, ContainerNode root)
        {
            // The file path is the URI's absolute path with percent escapes removed, so a %20 in
            // the URI becomes a space in the path.
            var uriString = Uri.UnescapeDataString(uri.AbsolutePath);
            using (var writer = ES2Writer.Create(uriString))
            {
                // When SceneData is null, the method returns inside the using block: writer.Save
                // is never reached, resource.Info keeps its old value and Saved is not raised.
                if (resource.SceneData == null)
                {
                    return;
                }
                var rootGameObject = resource.SceneData.Root;
                // Passing true includes inactive children, and GetComponentsInChildren also
                // returns the root's own ObjectData if it has one. This single array drives every
                // section below, so all sections share its order and length.
                var gameObjectList = rootGameObject.GetComponentsInChildren<ObjectData>(true);

                WriteHeader(writer, "sce", 1);

                // Each per-object section after this count has exactly this many entries, and a
                // reader pairs entries across sections by position. Reordering these loops or
                // sections therefore changes the file layout.
                writer.Write(gameObjectList.Length);
                foreach (var item in gameObjectList)
                {
                    SaveModelTranform(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    SaveGUID(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    SaveMeshFilter(item.gameObject, writer, root);
                }
                foreach (var item in gameObjectList)
                {
                    SaveMeshRender(item.gameObject, writer, root);
                }
                foreach (var item in gameObjectList)
                {
                    SaveSkinnedMeshRenderer(item.gameObject, writer, root);
                }
                // Sphere, box and capsule colliders form three separate sections, written in that
                // fixed order.
                foreach (var item in gameObjectList)
                {
                    SaveCollider<SphereCollider>(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    this.SaveCollider<BoxCollider>(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    this.SaveCollider<CapsuleCollider>(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    SaveLight(item.gameObject, writer);
                }
                foreach (var item in gameObjectList)
                {
                    SaveCustomData(item.gameObject, writer, root);
                }
                // Scene-level custom data and timelines are written once, between the per-object
                // custom data and the per-object clip section.
                SaveSceneCustomData(resource, writer, root);
                SaveTimelines(resource.SceneData.TimelineData.SceneTimelineData, writer, root);

                foreach (var item in gameObjectList)
                {
                    SaveBundleAnimation(item.gameObject, writer, root);
                }
                writer.Save();
            }
            // The resource gets the SCE type and version 1 only after writer.Save has returned.
            resource.Info = new ResourceInfo()
            {
                state = ResourceState.Available,
                typeName = "SCE",
                version = 1,
                localUri = uri
            };

            Saved();
        }

        /// <summary>
        /// Writes the object's Guid, transform and name, then a bool telling whether the parent
        /// carries ObjectData, followed by that parent's Guid when it does. An object with no
        /// parent, or whose parent has no ObjectData, gets false, so no parent link is recorded for
        /// it.
        /// </summary>
        void SaveModelTranform(GameObject gameObject, ES2Writer writer)
        {
            writer.Write(gameObject.GetComponent<ObjectData>().Guid);
            writer.Write(gameObject.transform);
            writer.Write(gameObject.name);
            if (gameObject.transform.parent != null && gameObject.transform.parent.GetComponent<ObjectData>() != null)
            {
                writer.Write(true);
                writer.Write(gameObject.transform.parent.GetComponent<ObjectData>().Guid);
            }
            else
            {
                writer.Write(false);
            }
        }

        /// <summary>
        /// The Guid forms its own section here, even though the transform section already contains
        /// it.
        /// </summary>
        void SaveGUID(GameObject gameObject, ES2Writer writer)
        {
            var guid = gameObject.GetComponent<ObjectData>().Guid;
            writer.Write(guid);
        }

        /// <summary>
        /// Optional-component sections write a bool presence flag and add data only when it is
        /// true, so an absent component costs one bool.
        /// </summary>
        void SaveMeshFilter(GameObject gameObject, ES2Writer writer, ContainerNode root)
        {
            var meshfilter = gameObject.GetComponent<MeshFilter>();
            var exist = meshfilter == null ? false : true;
            writer.Write(exist);
            if (exist)
            {
                SaveMesh(meshfilter.sharedMesh, writer, root);
            }
        }
        void SaveMeshRender(GameObject gameObject, ES2Writer writer, ContainerNode root)
        {
            var meshRender = gameObject.GetComponent<MeshRenderer>();
            var exit = meshRender == null ? false : true;
            writer.Write(exit);
            if (exit)
            {
                SaveMaterials(meshRender.sharedMaterials, writer, root);
            }
        }
        /// <summary>
        /// Bones are written as the ObjectData Guids of their transforms, so every bone is expected
        /// to carry ObjectData. Quality as an int, the two flags, the shared mesh and the shared
        /// materials then follow in that order.
        /// </summary>
        void SaveSkinnedMeshRenderer(GameObject gameObject, ES2Writer writer, ContainerNode root)
        {
            var skinedMesh = gameObject.GetComponent<SkinnedMeshRenderer>();
            var exit = skinedMesh == null ? false : true;
            writer.Write(exit);
            if (exit)
            {
                var boneIdList = skinedMesh.bones.Select(o =>
                {
                    return o.GetComponent<ObjectData>().Guid;
                }).ToArray();
                writer.Write(boneIdList);
                writer.Write((int)skinedMesh.quality);
                writer.Write(skinedMesh.skinnedMotionVectors);
                writer.Write(skinedMesh.updateWhenOffscreen);
                SaveMesh(skinedMesh.sharedMesh, writer, root);
                SaveMaterials(skinedMesh.sharedMaterials, writer, root);
            }
        }
        /// <summary>
        /// Writes true and the mesh's resource Guid only when the mesh is non-null and present in
        /// the resource tree. A mesh missing from the tree is written as false, the same as having
        /// no mesh.
        /// </summary>
        void SaveMesh(Mesh mesh, ES2Writer writer, ContainerNode root)
        {
            var exist = mesh != null && root.FindResource(mesh) != null ? true : false;
            writer.Write(exist);
            if (exist)
            {
                var meshResource = root.FindResource(mesh);
                writer.Write(meshResource.Guid);
            }
        }
        /// <summary>
        /// A null array writes only false. Otherwise the array keeps its length and slot order, and
        /// a null or unregistered material becomes Guid.Empty: [matA, null, matB not in tree] is
        /// written as [guidA, Empty, Empty].
        /// </summary>
        void SaveMaterials(Material[] materials, ES2Writer writer, ContainerNode root)
        {
            var exit = materials == null ? false : true;
            writer.Write(exit);
            if (!exit)
            {
                return;
            }
            var guidList = materials.Select(o =>
            {
                if (o == null || root.FindResource(o) == null)
                {
                    return Guid.Empty;
                }
                return root.FindResource(o).Guid;
            }).ToArray();
            writer.Write(guidList);
        }

        /// <summary>
        /// GetComponents returns every collider of type T on the object. When there are none, only
        /// false is written; otherwise the count is written and then the array.
        /// </summary>
        void SaveCollider<T>(GameObject gameObject, ES2Writer writer) where T : Collider
        {
            var collider = gameObject.GetComponents<T>();
            var exit = collider != null && collider.Length > 0 ? true : false;
            writer.Write(exit);
            if (exit)
            {
                writer.Write(collider.Length);
                writer.Write(collider);
            }
        }

        void SaveLight(GameObject gameObject, ES2Writer writer)
        {
            var light = gameObject.GetComponent<Light>();
            var exit = light == null ? false : true;
            writer.Write(exit);
            if (exit)
            {
                writer.Write(light);
            }
        }

        /// <summary>
        /// For each entry, writes its name and field count, then each field's type name string,
        /// name and value, and finally the template Guid. SaveUntypedValue encodes the value by
        /// that same type string, so a reader needs the string to decode it.
        /// </summary>
        void SaveCustomData(GameObject gameObject, ES2Writer writer, ContainerNode root)
        {
            var cudomDataList = gameObject.GetComponent<ObjectData>().CustomDataList;
            writer.Write(cudomDataList.Count);
            foreach (var item in cudomDataList)
            {
                writer.Write(item.Name);
                writer.Write(item.Fields.Count);

                for (var j = 0; j < item.Fields.Count; j++)
                {
                    writer.Write(item.Fields[j].Type.ToString());
                    writer.Write(item.Fields[j].Name);
                    SaveUntypedValue(writer, item.Fields[j].Type.ToString(), item.Fields[j].Value);
                }
                // The template Guid is written as the 16-byte array from ToByteArray, and is
                // Guid.Empty when the template is null or not in the resource tree.
                Guid guid;
                if (item.Template != null && root.FindResource(item.Template) != null)
                {
                    guid = root.FindResource(item.Template).Guid;
                }
                else
                {
                    guid = Guid.Empty;
                }
                writer.Write(guid.ToByteArray());
            }
        }
        /// <summary>
        /// The scene's own custom data list uses the same entry layout as SaveCustomData.
        /// </summary>
        void SaveSceneCustomData(SceneResource resource, ES2Writer writer, ContainerNode root)
        {
            writer.Write(resource.SceneData.CustomDataList.Count);
            foreach (var item in resource.SceneData.CustomDataList)
            {
                writer.Write(item.Name);
                writer.Write(item.Fields.Count);
                for (var j = 0; j < item.Fields.Count; j++)
                {
                    writer.Write(item.Fields[j].Type.ToString());
                    writer.Write(item.Fields[j].Name);
                    SaveUntypedValue(writer, item.Fields[j].Type.ToString(), item.Fields[j].Value);
                }
                Guid guid;
                if (item.Template != null && root.FindResource(item.Template) != null)
                {
                    guid = root.FindResource(item.Template).Guid;
                }
                else
                {
                    guid = Guid.Empty;
                }
                writer.Write(guid.ToByteArray());
            }
        }

        /// <summary>
        /// Writes a timeline version string and the step count. Each step then writes its name,
        /// ImageReferenced as a string, its recorded states, its groups and its custom data, the
        /// last in the same layout as SaveCustomData.
        /// </summary>
        void SaveTimelines(ObservableList<AnimationStepData> animationStepDatas, ES2Writer writer, ContainerNode root)
        {
            writer.Write("1.0");
            writer.Write(animationStepDatas.Count);
            animationStepDatas.ForEach(stepData =>
            {
                writer.Write(stepData.Name);
                writer.Write(stepData.ImageReferenced.ToString());
                writer.Write<int>(stepData.RecordDic.Count);

                // Each record writes its key, then local position, local rotation, local scale and
                // the active flag.
                foreach (var item in stepData.RecordDic)
                {
                    writer.Write(item.Key);
                    writer.Write(item.Value.localPosition);
                    writer.Write(item.Value.localRotation);
                    writer.Write(item.Value.localScale);
                    writer.Write(item.Value.active);
                }

                // Each group writes its name, its item count and then each item through
                // SaveAnimationItem.
                writer.Write(stepData.Groups.Count);
                stepData.Groups.ForEach(animationGroup =>
                {
                    writer.Write(animationGroup.Name);

                    writer.Write(animationGroup.Animations.Count);
                    animationGroup.Animations.ForEach(animationItem =>
                    {
                        SaveAnimationItem(animationItem, writer, root);
                    });
                });

                writer.Write(stepData.CustomDatas.Count);
                foreach (var item in stepData.CustomDatas)
                {
                    writer.Write(item.Name);
                    writer.Write(item.Fields.Count);

                    for (var j = 0; j < item.Fields.Count; j++)
                    {
                        writer.Write(item.Fields[j].Type.ToString());
                        writer.Write(item.Fields[j].Name);
                        SaveUntypedValue(writer, item.Fields[j].Type.ToString(), item.Fields[j].Value);
                    }
                    Guid guid;
                    if (item.Template != null && root.FindResource(item.Template) != null)
                    {
                        guid = root.FindResource(item.Template).Guid;
                    }
                    else
                    {
                        guid = Guid.Empty;
                    }
                    writer.Write(guid.ToByteArray());
                }
            });
        }

        /// <summary>
        /// An int type tag comes first and selects the layout that follows: 0 for tween, 1 for
        /// active, 2 for model, 3 for custom. In the first three layouts, a null Target is written
        /// as default(Guid) instead of an object Guid.
        /// </summary>
        void SaveAnimationItem(AnimationItemData animationItem, ES2Writer writer, ContainerNode root)
        {
            if (animationItem is TweenAnimationItemData)
            {
                //类型
                writer.Write((int)0);
                var tweenAnimationItem = animationItem as TweenAnimationItemData;

                //对象ID
                var objGuid = tweenAnimationItem.Target == null ? default(Guid) : tweenAnimationItem.Target.GetComponent<ObjectData>().Guid;
                writer.Write(objGuid);

                writer.Write(tweenAnimationItem.Name);

                writer.Write(tweenAnimationItem.PositionActive);
                writer.Write(tweenAnimationItem.RotationActive);
                writer.Write(tweenAnimationItem.ScaleActive);
                writer.Write(tweenAnimationItem.TransformType);
                writer.Write(tweenAnimationItem.Duration);

                writer.Write(tweenAnimationItem.TargetPosition);
                writer.Write(tweenAnimationItem.TargetRotation);
                writer.Write(tweenAnimationItem.TargetScale);
                writer.Write((int)tweenAnimationItem.TransformationType);
            }
            else if (animationItem is ActiveAnimationItemData)
            {
                //类型
                writer.Write((int)1);

                var activeAnimationItem = animationItem as ActiveAnimationItemData;
                //对象
                var objGuid = activeAnimationItem.Target == null ? default(Guid) : activeAnimationItem.Target.GetComponent<ObjectData>().Guid;
                writer.Write(objGuid);

                // The active item writes Active before Name, whereas the tween and model items
                // write Name straight after the Guid.
                writer.Write(activeAnimationItem.Active);
                writer.Write(activeAnimationItem.Name);
            }
            else if (animationItem is ModelAnimationItemData)
            {
                //类型
                writer.Write((int)2);

                var modelAnimationItem = animationItem as ModelAnimationItemData;
                //对象
                var objGuid = modelAnimationItem.Target == null ? default(Guid) : modelAnimationItem.Target.GetComponent<ObjectData>().Guid;
                writer.Write(objGuid);

                writer.Write(modelAnimationItem.Name);

                writer.Write(modelAnimationItem.TotalTime);
                writer.Write(modelAnimationItem.DelayTime);
                writer.Write(modelAnimationItem.StartTime);
                writer.Write(modelAnimationItem.Speed);
                writer.Write(modelAnimationItem.DurationTime);
            }
            else if (animationItem is CustomAnimationItemData)
            {
                //类型
                writer.Write((int)3);

                var customAnimationItem = animationItem as CustomAnimationItemData;
                //对象
                var customData = customAnimationItem.AnimationCustomData;
                writer.Write(customData.Name);
                writer.Write(customData.Fields.Count);
                foreach (var item in customData.Fields)
                {
                    writer.Write(item.Type.ToString());
                    writer.Write(item.Name);
                    SaveUntypedValue(writer, item.Type.ToString(), item.Value);
                }

                // Here the template Guid is written as a Guid value, while the custom data
                // sections write it as a byte array.
                var guid = customData.Template != null && root.FindResource(customData.Template) != null ? root.FindResource(customData.Template).Guid : Guid.Empty;
                writer.Write(guid);
            }
        }

        /// <summary>
        /// Writes whether the object has an Animation component and, only if it does, whether its
        /// clip is found in the resource tree. The clip's resource Guid follows only when both
        /// flags are true.
        /// </summary>
        void SaveBundleAnimation(GameObject gameObject, ES2Writer writer, ContainerNode root)
        {
            var animation = gameObject.GetComponent<Animation>();
            var exist = animation == null ? false : true;
            writer.Write(exist);
            if (!exist)
            {
                return;
            }
            var clipResource = root.FindResource(animation.clip);
            exist = clipResource != null ? true : false;
            writer.Write(exist);
            if (exist && clipResource != null)
            {
                writer.Write(clipResource.Guid);
            }
        }

        /// <summary>
        /// The strategy matches only scene resources with the "file" scheme.
        /// </summary>
        static public Predicate<IResourceNode> Match = delegate (IResourceNode resource)
        {
            return resource is SceneResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";
        };
    }
}
