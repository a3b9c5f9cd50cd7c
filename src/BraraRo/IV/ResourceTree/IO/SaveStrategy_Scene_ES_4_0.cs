/*
 * Writes a scene resource to a local file as one flat stream through an ES2Writer. The stream
 * starts with three header strings and the object count. Then comes one pass over the same
 * ObjectData array for each kind of data, followed by scene custom data, timelines and a final
 * animation pass. The file holds no field names, so reading it back depends on consuming every
 * section in exactly this order and count. Assets are stored as guids looked up in the
 * ContainerNode root, and most optional parts are preceded by a bool flag.
 */
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using UnityEngine;
using System;
using System.Linq;

namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Scene_ES_4_0 : SaveStrategy_ES<SceneResource>
    {
        public static Predicate<IResourceNode> Match = resource =>
            resource is SceneResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "file";

        public SaveStrategy_Scene_ES_4_0(Uri uri) : base(uri) { }

        public override void Save(SceneResource resource, ContainerNode root)
        {
            // AbsolutePath keeps percent escapes, so "/C:/My%20Scene.es" becomes "/C:/My Scene.es"
            // before being used as a file system path.
            String path = Uri.UnescapeDataString(uri.AbsolutePath);
            using (var writer = ES2Writer.Create(path))
            {
                // Returning here leaves the using block without calling writer.Save, and it also
                // exits the method, so Saved() is not called either.
                if (resource.SceneData == null)
                {
                    return;
                }

                GameObject sceneRoot = resource.SceneData.Root;
                // Passing true includes inactive objects, and the root is included too if it has
                // ObjectData. Every later pass walks this same array, so the nth record in each
                // section belongs to the same object.
                ObjectData[] allObjects = sceneRoot.GetComponentsInChildren<ObjectData>(true);
                // The three header strings and the object count come before any per-object
                // section.
                writer.Write("STUDIO");
                writer.Write("Scene");
                writer.Write("4.0");
                writer.Write(allObjects.Length);
                // The layout is grouped by kind rather than by object: all transform records come
                // first, then all guids, then all mesh filters, and so on, each section holding
                // allObjects.Length entries.
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveModelTranform(sceneObject.gameObject, writer);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveGUID(sceneObject.gameObject, writer);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveMeshFilter(sceneObject.gameObject, writer, root);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveMeshRender(sceneObject.gameObject, writer, root);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveSkinnedMeshRenderer(sceneObject.gameObject, writer, root);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    // Each collider type gets its own full pass, in the order sphere, box,
                    // capsule.
                    SaveCollider<SphereCollider>(sceneObject.gameObject, writer);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveCollider<BoxCollider>(sceneObject.gameObject, writer);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveCollider<CapsuleCollider>(sceneObject.gameObject, writer);
                }
                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveLight(sceneObject.gameObject, writer);
                }

                foreach (ObjectData sceneObject in allObjects)
                {
                    SaveCustomData(sceneObject.gameObject, writer, root);
                }

                // Scene-level custom data and timelines sit between the per-object custom data and
                // the animation section, so moving either call shifts every later offset.
                SaveSceneCustomData(resource, writer, root);
                SaveTimelines(resource.SceneData.TimelineData.SceneTimelineData, writer, root);

                foreach (ObjectData sceneObject in allObjects)
                {
                    // The Animation component section is the last per-object pass in the stream.
                    SaveBundleAnimation(sceneObject.gameObject, writer, root);
                }

                // Called after every section has been written, and before the using block disposes
                // the writer.
                writer.Save(false);
            }
            // Reached only when SceneData was non-null, after the writer has been disposed.
            Saved();
        }

        /// <summary>
        /// Writes the guid, the transform, the name, and then a parent link. The flag is false when
        /// there is no parent or when the parent lacks ObjectData; otherwise the parent's guid
        /// follows.
        /// </summary>
        void SaveModelTranform(GameObject @object, ES2Writer writer)
        {
            writer.Write(@object.GetComponent<ObjectData>().Guid);
            writer.Write(@object.transform);
            writer.Write(@object.name);
            if (@object.transform.parent != null && @object.transform.parent.GetComponent<ObjectData>() != null)
            {
                writer.Write(true);
                writer.Write(@object.transform.parent.GetComponent<ObjectData>().Guid);
            }
            else
            {
                writer.Write(false);
            }
        }

        /// <summary>
        /// The guid was already written in the transform section; it is written again here as a
        /// section of its own.
        /// </summary>
        void SaveGUID(GameObject @object, ES2Writer writer)
        {
            Guid guid = @object.GetComponent<ObjectData>().Guid;
            writer.Write(guid);
        }

        /// <summary>
        /// The component flag comes first, and SaveMesh then adds its own flag. A filter whose mesh
        /// is not tracked in root therefore writes true followed by false.
        /// </summary>
        void SaveMeshFilter(GameObject @object, ES2Writer writer, ContainerNode root)
        {
            MeshFilter meshFilter = @object.GetComponent<MeshFilter>();
            var has = (meshFilter != null);
            writer.Write(has);
            if (has)
            {
                // Only the sharedMesh reference is stored, as a resource guid, not the mesh data.
                SaveMesh(meshFilter.sharedMesh, writer, root);
            }
        }

        void SaveMeshRender(GameObject @object, ES2Writer writer, ContainerNode root)
        {
            MeshRenderer meshRenderer = @object.GetComponent<MeshRenderer>();
            var has = (meshRenderer != null);
            writer.Write(has);
            if (has)
            {
                // All material slots of the renderer are passed, including empty ones.
                SaveMaterials(meshRenderer.sharedMaterials, writer, root);
            }
        }

        void SaveSkinnedMeshRenderer(GameObject @object, ES2Writer writer, ContainerNode root)
        {
            SkinnedMeshRenderer skinnedMeshRenderer = @object.GetComponent<SkinnedMeshRenderer>();
            var has = skinnedMeshRenderer != null;
            writer.Write(has);
            if (has)
            {
                // Every bone transform must carry ObjectData, or this lookup throws. The guid
                // array keeps the renderer's bone order.
                var guids = skinnedMeshRenderer.bones.Select(o => o.GetComponent<ObjectData>().Guid).ToArray();
                writer.Write(guids);
                // The quality enum is stored as its int value.
                writer.Write((int)skinnedMeshRenderer.quality);
                writer.Write(skinnedMeshRenderer.skinnedMotionVectors);
                writer.Write(skinnedMeshRenderer.updateWhenOffscreen);
                SaveMesh(skinnedMeshRenderer.sharedMesh, writer, root);
                SaveMaterials(skinnedMeshRenderer.sharedMaterials, writer, root);
            }
        }

        /// <summary>
        /// The flag is true only when the mesh is non-null and root finds a resource for it.
        /// FindResource is called a second time to fetch that resource.
        /// </summary>
        void SaveMesh(Mesh mesh, ES2Writer writer, ContainerNode root)
        {
            var has = mesh != null && root.FindResource(mesh) != null;
            writer.Write(has);
            if (has)
            {
                var meshResource = root.FindResource(mesh);
                writer.Write(meshResource.Guid);
            }
        }

        void SaveMaterials(Material[] materials, ES2Writer writer, ContainerNode root)
        {
            var has = materials != null;
            writer.Write(has);
            if (!has)
            {
                return;
            }

            // Each slot maps to its resource guid, or to Guid.Empty when the slot is null or
            // untracked, so the array length always equals the slot count. For example, [matA,
            // null] becomes [guidA, Guid.Empty].
            var guids = materials.Select(o => o == null || root.FindResource(o) == null ? Guid.Empty : root.FindResource(o).Guid).ToArray();
            writer.Write(guids);
        }

        void SaveCollider<T>(GameObject @object, ES2Writer writer) where T : Collider
        {
            // Several colliders of one type on an object are all kept. Because has requires at
            // least one, the count written next is always 1 or more.
            T[] colliders = @object.GetComponents<T>();
            var has = colliders != null && colliders.Length > 0;
            writer.Write(has);
            if (has)
            {
                writer.Write(colliders.Length);
                writer.Write(colliders);
            }
        }

        void SaveLight(GameObject @object, ES2Writer writer)
        {
            Light light = @object.GetComponent<Light>();
            var has = (light != null);
            writer.Write(has);
            if (has)
            {
                // The whole Light component is handed to ES2Writer's own component serialization.
                writer.Write(light);
            }
        }

        /// <summary>
        /// Each entry is written as name, field count, then per field its type string, its name and
        /// its value, followed by the template guid as a byte array. The type string is both
        /// written and passed to SaveUntypedValue with the value.
        /// </summary>
        void SaveCustomData(GameObject @object, ES2Writer writer, ContainerNode root)
        {
            ObservableList<CustomData> customDatas = @object.GetComponent<ObjectData>().CustomDataList;
            writer.Write(customDatas.Count);
            foreach (var customData in customDatas)
            {
                writer.Write(customData.Name);
                writer.Write(customData.Fields.Count);
                for (int i = 0; i < customData.Fields.Count; i++)
                {
                    writer.Write(customData.Fields[i].Type.ToString());
                    writer.Write(customData.Fields[i].Name);
                    SaveUntypedValue(writer, customData.Fields[i].Type.ToString(), customData.Fields[i].Value);
                }
                // A missing template, or one root cannot find, is written as Guid.Empty.
                var templateGuid = customData.Template != null && root.FindResource(customData.Template) != null ? root.FindResource(customData.Template).Guid : Guid.Empty;
                // ToByteArray yields 16 bytes, so the guid is stored as a byte array rather than
                // through the Guid overload.
                writer.Write(templateGuid.ToByteArray());
            }
        }

        /// <summary>
        /// Uses the same record layout as per-object custom data, but reads from the scene's own
        /// list.
        /// </summary>
        void SaveSceneCustomData(SceneResource resource, ES2Writer writer, ContainerNode root)
        {
            writer.Write(resource.SceneData.CustomDataList.Count);
            foreach (var customData in resource.SceneData.CustomDataList)
            {
                writer.Write(customData.Name);
                writer.Write(customData.Fields.Count);
                for (int i = 0; i < customData.Fields.Count; i++)
                {
                    writer.Write(customData.Fields[i].Type.ToString());
                    writer.Write(customData.Fields[i].Name);
                    SaveUntypedValue(writer, customData.Fields[i].Type.ToString(), customData.Fields[i].Value);
                }
                var templateGuid = customData.Template != null && root.FindResource(customData.Template) != null ? root.FindResource(customData.Template).Guid : Guid.Empty;
                writer.Write(templateGuid.ToByteArray());
            }
        }

        /// <summary>
        /// The timeline block carries its own "1.0" version string. For each step it writes the
        /// name, the ImageReferenced text, the recorded states, the groups with their animation
        /// items, and then the step custom data.
        /// </summary>
        void SaveTimelines(ObservableList<AnimationStepData> animationStepDatas, ES2Writer writer, ContainerNode root)
        {
            writer.Write("1.0");
            writer.Write(animationStepDatas.Count);
            animationStepDatas.ForEach(stepData =>
            {
                writer.Write(stepData.Name);
                writer.Write(stepData.ImageReferenced.ToString());
                writer.Write(stepData.RecordDic.Count);
                // Each recorded state is the key followed by local position, rotation, scale and
                // active flag. They are written in the dictionary's enumeration order.
                foreach (var kvp in stepData.RecordDic)
                {
                    writer.Write(kvp.Key);
                    writer.Write(kvp.Value.localPosition);
                    writer.Write(kvp.Value.localRotation);
                    writer.Write(kvp.Value.localScale);
                    writer.Write(kvp.Value.active);
                }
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

                // 保存步骤自定义属性
                writer.Write(stepData.CustomDatas.Count);
                foreach (var customData in stepData.CustomDatas)
                {
                    writer.Write(customData.Name);
                    writer.Write(customData.Fields.Count);
                    for (int i = 0; i < customData.Fields.Count; i++)
                    {
                        writer.Write(customData.Fields[i].Type.ToString());
                        writer.Write(customData.Fields[i].Name);
                        SaveUntypedValue(writer, customData.Fields[i].Type.ToString(), customData.Fields[i].Value);
                    }
                    var templateGuid = customData.Template != null && root.FindResource(customData.Template) != null ? root.FindResource(customData.Template).Guid : Guid.Empty;
                    writer.Write(templateGuid.ToByteArray());
                }
            });
        }

        /// <summary>
        /// Writes an int tag before the type-specific fields: 0 tween, 1 active, 2 model, 3 custom.
        /// An item that matches none of the four types writes nothing, not even a tag.
        /// </summary>
        void SaveAnimationItem(AnimationItemData animationItem, ES2Writer writer, ContainerNode root)
        {
            if (animationItem is TweenAnimationItemData)
            {
                writer.Write(0);
                TweenAnimationItemData tweenItem = animationItem as TweenAnimationItemData;
                // A missing target is written as a default Guid.
                var guid = tweenItem.Target == null ? new Guid() : tweenItem.Target.GetComponent<ObjectData>().Guid;;
                writer.Write(guid);
                writer.Write(tweenItem.Name);
                writer.Write(tweenItem.PositionActive);
                writer.Write(tweenItem.RotationActive);
                writer.Write(tweenItem.ScaleActive);
                // TransformType is written as it is, while TransformationType below is cast to
                // int.
                writer.Write(tweenItem.TransformType);
                writer.Write(tweenItem.Duration);
                writer.Write(tweenItem.TargetPosition);
                writer.Write(tweenItem.TargetRotation);
                writer.Write(tweenItem.TargetScale);
                writer.Write((int)tweenItem.TransformationType);
            }
            else if (animationItem is ActiveAnimationItemData)
            {
                writer.Write(1);
                ActiveAnimationItemData activeItem = animationItem as ActiveAnimationItemData;
                // The field order differs per type: here the Active flag comes before Name, while
                // a tween writes Name right after the guid.
                var guid = activeItem.Target == null ? new Guid() : activeItem.Target.GetComponent<ObjectData>().Guid;;
                writer.Write(guid);
                writer.Write(activeItem.Active);
                writer.Write(activeItem.Name);
            }
            else if (animationItem is ModelAnimationItemData)
            {
                writer.Write(2);
                ModelAnimationItemData modelItem = animationItem as ModelAnimationItemData;
                var guid = modelItem.Target == null ? new Guid() : modelItem.Target.GetComponent<ObjectData>().Guid;;
                writer.Write(guid);
                writer.Write(modelItem.Name);
                writer.Write(modelItem.TotalTime);
                writer.Write(modelItem.DelayTime);
                writer.Write(modelItem.StartTime);
                writer.Write(modelItem.Speed);
                writer.Write(modelItem.DurationTime);
            }
            else if (animationItem is CustomAnimationItemData)
            {
                // A custom item writes no target guid, only its custom data record.
                writer.Write(3);

                // 保存自定义动画数据
                var item = animationItem as CustomAnimationItemData;
                var customData = item.AnimationCustomData;
                writer.Write(customData.Name);
                writer.Write(customData.Fields.Count);
                foreach (var field in customData.Fields)
                {
                    writer.Write(field.Type.ToString());
                    writer.Write(field.Name);
                    SaveUntypedValue(writer, field.Type.ToString(), field.Value);
                }
                var templateGuid = customData.Template != null && root.FindResource(customData.Template) != null ? root.FindResource(customData.Template).Guid : Guid.Empty;
                // Unlike the other custom data records, the template guid here goes through the
                // Guid overload instead of ToByteArray.
                writer.Write(templateGuid);
            }
        }

        /// <summary>
        /// Writes a flag for the Animation component, then a second flag and guid for its default
        /// clip when root tracks that clip. Clips other than animation.clip are not recorded.
        /// </summary>
        void SaveBundleAnimation(GameObject @object, ES2Writer writer, ContainerNode root)
        {
            Animation animation = @object.GetComponent<Animation>();
            var has = (animation != null);
            writer.Write(has);
            if (!has)
            {
                return;
            }

            if (root.FindResource(animation.clip) != null)
            {
                writer.Write(true);
                var clipResource = root.FindResource(animation.clip);
                writer.Write(clipResource.Guid);
            }
            else
            {
                writer.Write(false);
            }
        }

    }
}
