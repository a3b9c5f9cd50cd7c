/*
 * Easy Save handler for Unity meshes. It stores the plugin's mesh settings first and uses them to
 * decide which optional blocks follow. Write emits the settings bytes, the index format, the
 * vertices and the triangles. It then writes submeshes, skinning, normals, UVs, tangents and
 * colors, each only when its flag is set. Read first loads the stored settings into
 * reader.settings, so the flags in the stream, not the reader's own, choose which blocks are read,
 * in the same order.
 */
using UnityEngine;

namespace BraraRo.IV
{
    public class EasySaveLoadMesh : ES2Type
    {
        public EasySaveLoadMesh() : base(typeof(UnityEngine.Mesh))
        {
            key = 15;
        }

        public override void Write(object data, ES2Writer writer)
        {
            Mesh mesh = (Mesh)data;
            // Plugin settings
            writer.writer.Write (writer.settings.MeshSettingsToByteArray ());
            // Written with the raw binary writer, to match the raw ReadInt32 in Read.
            writer.writer.Write ((int)mesh.indexFormat);
            writer.Write<Vector3>(mesh.vertices);
            writer.Write<int>(mesh.triangles);
            if (writer.settings.saveSubmeshes) {
                writer.Write<int>(mesh.subMeshCount);
                // Writes the count first, then one triangle array per submesh.
                for (int i = 0; i < mesh.subMeshCount; i++) {
                    writer.Write<int>(mesh.GetTriangles(i));
                }
            }
            if (writer.settings.saveSkinning) {
                writer.Write <Matrix4x4>(mesh.bindposes);
                writer.Write<BoneWeight> (mesh.boneWeights);
            }
            if (writer.settings.saveNormals) {
                writer.Write <Vector3>(mesh.normals);
            }
            if (writer.settings.saveUV) {
                writer.Write <Vector2>(mesh.uv);
            }
            if (writer.settings.saveUV2) {
                writer.Write <Vector2>(mesh.uv2);
            }
            if (writer.settings.saveTangents) {
                writer.Write <Vector4>(mesh.tangents);
            }
            if (writer.settings.saveColors) {
                writer.Write <Color32>(mesh.colors32);
            }
        }

        public override object Read(ES2Reader reader)
        {
            // Builds an empty Mesh and fills it through the two-argument Read.
            Mesh mesh= new Mesh();
            Read(reader, mesh);
            return mesh;
        }

        public override void Read(ES2Reader reader, object obj)
        {
            Mesh mesh = (Mesh)obj;
            // Plugin settings
            reader.settings.MeshSettingsFromByteArray(reader.ReadMeshSettings());
            // Set before the vertices, because a 16-bit index format limits a mesh to 65535
            // vertices.
            mesh.indexFormat = (UnityEngine.Rendering.IndexFormat)reader.reader.ReadInt32();
            mesh.vertices = reader.ReadArray<Vector3>(new ES2_Vector3());
            mesh.triangles = reader.ReadArray<int>(new ES2_int());
            if (reader.settings.saveSubmeshes) {
                mesh.subMeshCount = reader.reader.ReadInt32();
                for (int i = 0; i < mesh.subMeshCount; i++) {
                    mesh.SetTriangles(reader.ReadArray<int>(new ES2_int()),i);
                }
            }
            if (reader.settings.saveSkinning) {
                mesh.bindposes = reader.ReadArray<Matrix4x4>();
                mesh.boneWeights = reader.ReadArray<BoneWeight>();
            }
            if (reader.settings.saveNormals) {
                mesh.normals = reader.ReadArray<Vector3>(new ES2_Vector3());
            } else {
                // When no normals were stored, Unity computes them from the triangles just read.
                mesh.RecalculateNormals();
            }
            if (reader.settings.saveUV) {
                mesh.uv = reader.ReadArray<Vector2>(new ES2_Vector2());
            }
            if (reader.settings.saveUV2) {
                mesh.uv2 = reader.ReadArray<Vector2>(new ES2_Vector2());
            }
            if (reader.settings.saveTangents) {
                mesh.tangents = reader.ReadArray<Vector4>(new ES2_Vector4());
            }
            if (reader.settings.saveColors) {
                mesh.colors32 = reader.ReadArray<Color32>(new ES2_Color32());
            }
        }
    }
}
