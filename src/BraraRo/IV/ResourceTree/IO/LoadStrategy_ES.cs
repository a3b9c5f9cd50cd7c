/*
 * Shared reading steps for the Easy Save 2 resource loaders. ReadUntypedValue finds a stored type
 * name in CustomDataTypeHelper.TypeDic and switches on that entry's numeric key. Plain values and
 * vectors are read directly. Resource references are read as a Guid and resolved in the resource
 * tree, object references as a Guid matched against ObjectData under a scene root. List keys read
 * a count followed by that many items.
 */
using System;
using System.Linq;
using BraraRo.IV.Common;
using BraraRo.IV.RuntimeData;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// Base for Easy Save readers: skips the 4.1 header and reads back what SaveStrategy_ES.WriteById
    /// wrote for each custom field type id.
    /// </summary>
    public abstract class LoadStrategy_ES<T> : LoadStrategy<T> where T : IResourceNode
    {
        protected LoadStrategy_ES(Uri uri) : base(uri) { }

        /// <summary>
        /// Skips the raw "SENSE.TAG.NN" header (12 bytes); Prepare has already parsed it into Info.
        /// </summary>
        protected void ReadHeader(ES2Reader reader)
        {
            // Exactly 12 bytes are read through the underlying binary reader, so the next Read
            // starts at the first saved value.
            reader.reader.ReadBytes(12);
        }

        /// <summary>
        /// Reads one value of the named type; resource references resolve in root, object
        /// references under sceneRoot. An unknown type name was written as nothing, so nothing is read.
        /// </summary>
        protected object ReadUntypedValue(ES2Reader reader, string typeName, ContainerNode root, GameObject sceneRoot = null)
        {
            // TypeDic is searched by each entry's name, and the first match wins. When nothing
            // matches, FirstOrDefault returns the default pair whose Value is null, which is the
            // unknown-type case below.
            var type = CustomDataTypeHelper.TypeDic.FirstOrDefault(x => x.Value.name == typeName);
            if (type.Value == null)
            {
                Debug.LogWarning("load unsupported type");
                return null;
            }
            // Keys 13 to 19 and 21 are list forms of the single kinds: 13 strings, 14 floats, 15
            // colors, 16 to 19 the four resource kinds, and 21 objects. A key outside 1 to 21
            // reads nothing and returns null.
            switch (type.Key)
            {
                case 1: return reader.Read<string>();
                case 2: return reader.Read<float>();
                case 3: return reader.Read<bool>();
                case 4: return reader.Read<Vector2>();
                case 5: return reader.Read<Vector3>();
                case 6: return reader.Read<Vector4>();
                case 7: return reader.Read<Quaternion>();
                case 8: return reader.Read<Color>();
                case 9: return FindResource<SceneResource>(reader, root);
                case 10: return FindResource<TextureResource>(reader, root);
                case 11: return FindResource<MaterialResource>(reader, root);
                case 12: return FindResource<FileResource>(reader, root);
                case 13: return ReadList(reader, () => reader.Read<string>());
                case 14: return ReadList(reader, () => reader.Read<float>());
                case 15: return ReadList(reader, () => reader.Read<Color>());
                case 16: return ReadList(reader, () => FindResource<SceneResource>(reader, root));
                case 17: return ReadList(reader, () => FindResource<TextureResource>(reader, root));
                case 18: return ReadList(reader, () => FindResource<MaterialResource>(reader, root));
                case 19: return ReadList(reader, () => FindResource<FileResource>(reader, root));
                // Without sceneRoot the Guid is still consumed, so later values stay in step, but
                // the result is null.
                case 20: return FindObject(reader, sceneRoot);
                case 21: return ReadList(reader, () => FindObject(reader, sceneRoot));
                default: return null;
            }
        }

        static ObservableList<U> ReadList<U>(ES2Reader reader, Func<U> readItem)
        {
            var list = new ObservableList<U>();
            // The count is an int stored ahead of the items, so a count of 0 gives an empty list,
            // never null. Unresolved references stay in the list as null entries, so indices keep
            // the stored order.
            int count = reader.Read<int>();
            for (int i = 0; i < count; i++)
                list.Add(readItem());
            return list;
        }

        static U FindResource<U>(ES2Reader reader, ContainerNode root) where U : ResourceNode
        {
            var guid = reader.Read<Guid>();
            // An empty Guid means no reference was saved. The Guid is read in every case, so the
            // stream always moves past it.
            return guid == Guid.Empty || root == null ? null : root.FindNodeByID<U>(guid, true);
        }

        static ObjectData FindObject(ES2Reader reader, GameObject sceneRoot)
        {
            var guid = reader.Read<Guid>();
            // Passing true includes inactive children, so disabled objects still resolve. The
            // first ObjectData with the Guid wins.
            return guid == Guid.Empty || sceneRoot == null ? null : sceneRoot.GetComponentsInChildren<ObjectData>(true).FirstOrDefault(o => o.Guid == guid);
        }
    }
}
