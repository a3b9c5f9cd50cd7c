/*
 * Writes a mesh resource to a local file in the 4.0 layout: three marker strings, the mesh itself
 * through the ES2 writer, then every blend shape frame by frame. Saved is raised only after the
 * writer has saved and been disposed; an exception leaves it unraised.
 */
using System.IO;

using UnityEngine;

using System;

using BraraRo.IV.Common;
using BraraRo.IV.ResourceTree;
using BraraRo.IV.ResourceTree.IO;



namespace BraraRo.IV.ResourceTree.IO
{
    public class SaveStrategy_Mesh_ES_4_0 : SaveStrategy<MeshResource>
    {
        public SaveStrategy_Mesh_ES_4_0(Uri uri) : base(uri)
        {

        }

        public override void Save(MeshResource resource, ContainerNode root)
        {
            string loadFilePath = Uri.UnescapeDataString(uri.AbsolutePath);
            using (var writer = ES2Writer.Create(loadFilePath))
            {
                writer.Write("STUDIO");
                writer.Write("Mesh");
                writer.Write("4.0");
                writer.Write(resource.Mesh);
                
                // The blend-shape layout is the shape count, then per shape its frame count and
                // name, then per frame its weight and the vertex, normal and tangent delta arrays.
                int blendShapeCount = resource.Mesh.blendShapeCount;
                writer.Write(blendShapeCount);
                int vertCount = resource.Mesh.vertexCount;
                for (int shapeIndex = 0; shapeIndex < blendShapeCount; shapeIndex++)
                {
                    int frameCount = resource.Mesh.GetBlendShapeFrameCount(shapeIndex);
                    writer.Write(frameCount);
                    string shapeName = resource.Mesh.GetBlendShapeName(shapeIndex);
                    writer.Write(shapeName);
                    for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
                    {
                        float w = resource.Mesh.GetBlendShapeFrameWeight(shapeIndex, frameIndex);
                        writer.Write(w);
                        // Each delta array is sized to the mesh vertex count. For example, two
                        // shapes with three frames each on 100 vertices write six weights and
                        // eighteen arrays of 100 vectors.
                        Vector3[] deltaVertices = new Vector3[vertCount];
                        Vector3[] deltaNormals = new Vector3[vertCount];
                        Vector3[] deltaTangents = new Vector3[vertCount];
                        resource.Mesh.GetBlendShapeFrameVertices(shapeIndex, frameIndex, deltaVertices, deltaNormals, deltaTangents);
                        writer.Write(deltaVertices);
                        writer.Write(deltaNormals);
                        writer.Write(deltaTangents);
                    }

                }
                writer.Save();
            }
            Saved();
        }

        /// <summary>
        /// Chosen for mesh resources whose URI scheme is file.
        /// </summary>
        public readonly static Predicate<IResourceNode> Match = (resource) =>
        {
            return resource is MeshResource && resource.Uri.GetComponents(UriComponents.Scheme, UriFormat.Unescaped) == Uri.UriSchemeFile;
        };
    }
}
