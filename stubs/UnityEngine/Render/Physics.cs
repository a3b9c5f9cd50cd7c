// Stand-in for Unity's colliders: shapes with their settings; a MeshCollider reports its mesh's world-space bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }

    public class MeshCollider : Collider
    {
        Mesh m_Mesh; bool m_Set;
        public Mesh sharedMesh { get => m_Set ? m_Mesh : GetComponent<MeshFilter>()?.sharedMesh; set { m_Mesh = value; m_Set = true; } }
        /// <summary>
        /// Encloses all eight transformed corners of the mesh bounds, but ignores enabled, whereas
        /// Unity gives empty bounds for a disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                var local = sharedMesh != null ? sharedMesh.bounds : default;
                var c = local.center; var e = local.extents; var r = new Bounds(transform.TransformPoint(c - e), Vector3.zero);
                for (int i = 1; i < 8; i++) r.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return r;
            }
        }
    }
}
