/*
 * Reads a mesh resource saved with Easy Save 2 in three forms that share the blend-shape step. The
 * 4.0 loader opens a local file at the Uri's unescaped path. The www loader fetches the bytes
 * through WWWBytesReader and parses them in its callback. The 4.1 loader keeps that fetch but
 * replaces the body with a header skip and EasySaveLoadMesh. Each class has a static Match
 * predicate that picks it, and Loaded is raised only after the mesh is assigned.
 */
using System;
using BraraRo.IV.Common;
using UnityEngine;

namespace BraraRo.IV.ResourceTree.IO
{
    /// <summary>
    /// 网格资源读取(本地)：the 4.0 layout of SaveStrategy_Mesh_ES_4_0 (three header strings, the mesh,
    /// then the blend shapes).
    /// </summary>
    public class LoadStrategy_Mesh_ES_4_0 : LoadStrategy_ES<MeshResource>
    {
        public LoadStrategy_Mesh_ES_4_0(Uri uri) : base(uri) { }

        public override void Load(MeshResource resource, ContainerNode root)
        {
            // The path is unescaped so a file name with escaped characters such as spaces opens.
            // The reader is disposed before Loaded fires.
            using (var reader = ES2Reader.Create(Uri.UnescapeDataString(uri.AbsolutePath)))
            {
                Load(resource, reader);
            }
            Loaded();
        }

        protected virtual void Load(MeshResource resource, ES2Reader reader)
        {
            // The three leading strings are read and discarded only to reach the mesh.
            reader.Read<string>();
            reader.Read<string>();
            reader.Read<string>();
            resource.Mesh = ReadBlendShapes(reader.Read<Mesh>(), reader);
        }

        protected Mesh ReadBlendShapes(Mesh mesh, ES2Reader reader)
        {
            // After the mesh comes a shape count, then for each shape a frame count and a name,
            // then for each frame a weight and three Vector3 arrays. For example, one shape with
            // two frames reads 1, then 2 and the name, then a weight and three arrays twice.
            int blendShapeCount = reader.Read<int>();
            for (int shapeIndex = 0; shapeIndex < blendShapeCount; shapeIndex++)
            {
                int frameCount = reader.Read<int>();
                string shapeName = reader.Read<string>();
                for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
                {
                    float weight = reader.Read<float>();
                    // C# evaluates arguments left to right, so the three arrays are read in stream
                    // order as the vertex, normal and tangent deltas Unity expects.
                    mesh.AddBlendShapeFrame(shapeName, weight, reader.ReadArray<Vector3>(), reader.ReadArray<Vector3>(), reader.ReadArray<Vector3>());
                }
            }
            return mesh;
        }

        /// <summary>
        /// Only the Uri scheme is checked, so any MeshResource with a file Uri picks this loader.
        /// </summary>
        public static Predicate<IResourceNode> Match = resource => resource is MeshResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeFile;
    }

    /// <summary>
    /// 网格资源读取(网络)：the 4.0 layout fetched through WWWBytesReader.
    /// </summary>
    public class LoadStrategy_Mesh_ES_4_0_www : LoadStrategy_Mesh_ES_4_0
    {
        public LoadStrategy_Mesh_ES_4_0_www(Uri uri) : base(uri) { }

        public override void Load(MeshResource resource, ContainerNode root)
        {
            // This loader is asynchronous: the method returns at once, and Loaded fires from the
            // callback after the bytes are parsed.
            Singleton<WWWBytesReader>.Instance.Load(uri, bytes =>
            {
                using (var reader = ES2Reader.Create(bytes, new ES2Settings()))
                {
                    Load(resource, reader);
                }
                Loaded();
            });
        }

        public new static Predicate<IResourceNode> Match = resource => resource is MeshResource && (resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeHttp || resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == "jar");
    }

    /// <summary>
    /// 网格资源读取(4.1)：the "SENSE.MES.01" header, the mesh written by EasySaveLoadMesh, then the blend shapes.
    /// </summary>
    public class LoadStrategy_Mesh_ES_4_1 : LoadStrategy_Mesh_ES_4_0_www
    {
        public LoadStrategy_Mesh_ES_4_1(Uri uri) : base(uri) { }

        protected override void Load(MeshResource resource, ES2Reader reader)
        {
            ReadHeader(reader);
            // The mesh is read right after the 12 header bytes, without the three 4.0 strings, and
            // the blend shapes follow as in 4.0.
            resource.Mesh = ReadBlendShapes((Mesh)new EasySaveLoadMesh().Read(reader), reader);
        }

        /// <summary>
        /// This predicate ignores the Uri and relies on Info parsed from the header. The resource
        /// must exist, with version 1 and type name MES.
        /// </summary>
        public new static Predicate<IResourceNode> Match = resource => resource is MeshResource && resource.Info.state != ResourceState.Unexist && resource.Info.version == 1 && resource.Info.typeName == "MES";
    }
}
