/*
 * Provides helpers for the IV resource tree and its collections. FindResource walks a
 * ContainerNode depth-first and uses Holds to match a leaf by the identity of the asset it loaded.
 * The other extensions forward a type name to CustomDataTypeHelper, run an action over a copy of a
 * sequence, or build an ObservableList from a sequence.
 */
using System;
using System.Collections.Generic;
using BraraRo.IV.ResourceTree;
using BraraRo.IV.RuntimeData;

namespace BraraRo.IV.Common
{
    /// <summary>
    /// Extension methods of the IV studio code.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The resource in the tree whose loaded object is this very asset (mesh, material, clip,
        /// texture or template), or null.
        /// </summary>
        public static ResourceNode FindResource(this ContainerNode root, object asset)
        {
            // A null tree or a null asset returns null at once, so callers need not guard either
            // one.
            if (root == null || asset == null) return null;
            foreach (var node in root.Nodes)
            {
                // A container is searched fully before its next sibling, so the first match in
                // depth-first order wins. A node that is neither a container nor a ResourceNode
                // casts to null, and Holds returns false for it.
                var found = node is ContainerNode container ? container.FindResource(asset) : Holds(node as ResourceNode, asset) ? node as ResourceNode : null;
                if (found != null) return found;
            }
            return null;
        }

        static bool Holds(ResourceNode node, object asset)
        {
            // Only these five resource kinds expose an asset. Any other node, or one whose asset
            // is not loaded yet, gives null here and never matches.
            object held = node is MeshResource mesh ? mesh.Mesh
                : node is MaterialResource material ? material.Material
                : node is AnimationResource animation ? animation.Clip
                : node is TextureResource texture ? texture.Texture2D
                : node is CustomDataTemplateResource template ? (object)template.CustomDataTemplate : null;
            // This compares references, not Equals, so two distinct meshes with equal data do not
            // match.
            return held != null && ReferenceEquals(held, asset);
        }

        public static ICustomField GetCustomField(this string typeName)
        {
            return CustomDataTypeHelper.GetCustomField(typeName);
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // The items are copied first, so the action may add to or remove from the source
            // collection without breaking the loop.
            foreach (var item in new List<T>(source)) action(item);
        }

        public static ObservableList<T> ToObservableList<T>(this IEnumerable<T> source, bool observeItems = true)
        {
            var list = new ObservableList<T>();
            list.AddRange(source);
            return list;
        }
    }
}
