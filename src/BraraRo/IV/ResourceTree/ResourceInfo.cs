using System;
using UnityEngine;
using BraraRo.IV.ResourceTree;

namespace BraraRo.IV.ResourceTree
{
    /// <summary>
    /// Per-resource record of state, type name, version and local location.
    /// </summary>
    public class ResourceInfo
    {
        public ResourceState state;
        public string typeName;
        public short version;
        public Uri localUri;
    }
}
