// Stand-in for Unity's Mesh and renderers: mesh arrays, sub-meshes, blend shapes, real normal/bounds recalculation; renderers hold materials.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16 = 0, UInt32 = 1 }
    public enum LightShadowResolution { FromQualitySettings = -1, Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
}

namespace UnityEngine
{
    public struct BoneWeight
    {
        public float weight0, weight1, weight2, weight3;
        public int boneIndex0, boneIndex1, boneIndex2, boneIndex3;
    }

    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Mesh : Object
    {
        class BlendFrame { public float weight; public Vector3[] dv, dn, dt; }
        class BlendShape { public string name; public List<BlendFrame> frames = new List<BlendFrame>(); }

        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color32[] m_Colors = new Color32[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        List<BlendShape> m_Shapes = new List<BlendShape>();

        /// <summary>
        /// Only stored: the 65535-vertex limit that Unity enforces for UInt16 is not applied here.
        /// </summary>
        public Rendering.IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = (Vector2[])(value ?? new Vector2[0]).Clone(); }
        public Color32[] colors32 { get => (Color32[])m_Colors.Clone(); set => m_Colors = (Color32[])(value ?? new Color32[0]).Clone(); }

        /// <summary>
        /// Indices are not checked against vertexCount, whereas Unity reports an error for indices
        /// that point past the vertices.
        /// </summary>
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(t => t).ToArray();
            set { m_SubMeshes = new List<int[]> { (int[])(value ?? new int[0]).Clone() }; RecalculateBounds(); }
        }
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 0 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].Clone();
        public void SetTriangles(int[] tris, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Count) throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            m_SubMeshes[submesh] = (int[])(tris ?? new int[0]).Clone();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            Vector3 mn = m_Vertices[0], mx = m_Vertices[0];
            foreach (var v in m_Vertices) { mn = Vector3.Min(mn, v); mx = Vector3.Max(mx, v); }
            var b = new Bounds(); b.SetMinMax(mn, mx); bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var t in m_SubMeshes)
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    var f = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += f; n[b] += f; n[c] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public int blendShapeCount => m_Shapes.Count;
        public string GetBlendShapeName(int shape) => m_Shapes[shape].name;
        public int GetBlendShapeFrameCount(int shape) => m_Shapes[shape].frames.Count;
        public float GetBlendShapeFrameWeight(int shape, int frame) => m_Shapes[shape].frames[frame].weight;
        /// <summary>
        /// Copies only as many elements as both arrays hold, whereas Unity requires arrays of
        /// vertexCount length.
        /// </summary>
        public void GetBlendShapeFrameVertices(int shape, int frame, Vector3[] dv, Vector3[] dn, Vector3[] dt)
        {
            var f = m_Shapes[shape].frames[frame];
            if (dv != null) Array.Copy(f.dv, dv, Math.Min(dv.Length, f.dv.Length));
            if (dn != null && f.dn != null) Array.Copy(f.dn, dn, Math.Min(dn.Length, f.dn.Length));
            if (dt != null && f.dt != null) Array.Copy(f.dt, dt, Math.Min(dt.Length, f.dt.Length));
        }
        /// <summary>
        /// A null vertex delta array is accepted and becomes zero offsets, and neither array
        /// lengths nor frame weights are checked, whereas Unity rejects arrays whose length differs
        /// from vertexCount.
        /// </summary>
        public void AddBlendShapeFrame(string shapeName, float frameWeight, Vector3[] dv, Vector3[] dn, Vector3[] dt)
        {
            var s = m_Shapes.Find(x => x.name == shapeName);
            if (s == null) m_Shapes.Add(s = new BlendShape { name = shapeName });
            s.frames.Add(new BlendFrame { weight = frameWeight, dv = (Vector3[])dv?.Clone() ?? new Vector3[m_Vertices.Length], dn = (Vector3[])dn?.Clone(), dt = (Vector3[])dt?.Clone() });
        }

        internal Mesh Copy() => new Mesh
        {
            name = name + " Instance", indexFormat = indexFormat, bounds = bounds, bindposes = bindposes, boneWeights = boneWeights, m_Vertices = m_Vertices, m_Normals = m_Normals,
            m_Tangents = m_Tangents, m_Uv = m_Uv, m_Uv2 = m_Uv2, m_Colors = m_Colors, m_SubMeshes = new List<int[]>(m_SubMeshes), m_Shapes = new List<BlendShape>(m_Shapes)
        };
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh; bool m_Instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }
        public Mesh mesh
        {
            get { if (!m_Instanced) { m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh(); m_Instanced = true; } return m_Mesh; }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = false; } }
        public Material[] materials
        {
            get
            {
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])(value ?? new Material[0]).Clone(); m_Instanced = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>
    /// Holds its settings only, and no vertices are ever deformed, unlike Unity's skinning.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public SkinQuality quality { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
        public bool updateWhenOffscreen { get; set; }
    }
}
