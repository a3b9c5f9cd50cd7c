/*
 * Scales and moves an object so that the combined world bounds of its child MeshColliders fit
 * inside a box of the given size, centred on the given position.
 */
using UnityEngine;
using System.Linq;

namespace SceneStudio
{
    public class MeshTools : MonoBehaviour
    {
        public static void MoveMesh(Transform targets, Vector3 position, Vector3 size)
        {
            float maxX = float.MinValue, maxY = float.MinValue, maxZ = float.MinValue, minX = float.MaxValue, minY = float.MaxValue, minZ = float.MaxValue;
            var mc = targets.GetComponentsInChildren<MeshCollider>().Select(o => o.bounds);
            // With no colliders there are no bounds to fit, and the object is left as it is.
            if (!mc.Any()) return;
            foreach (var c in mc)
            {
                maxX = Mathf.Max(maxX, c.max.x);
                maxY = Mathf.Max(maxY, c.max.y);
                maxZ = Mathf.Max(maxZ, c.max.z);
                minX = Mathf.Min(minX, c.min.x);
                minY = Mathf.Min(minY, c.min.y);
                minZ = Mathf.Min(minZ, c.min.z);
            }

            Vector3 center = new Vector3(maxX + minX, maxY + minY, maxZ + minZ) / 2;
            Vector3 tmpsize = new Vector3(maxX - minX, maxY - minY, maxZ - minZ) / 2;

            var k1 = (tmpsize * 2).x / size.x;
            var k2 = (tmpsize * 2).y / size.y;
            var k3 = (tmpsize * 2).z / size.z;

            // The largest ratio wins so that all three axes fit: bounds of 4×2×2 into a size of
            // 2×2×2 give ratios 2, 1 and 1, so k is 2 and the object is halved.
            float k = Mathf.Max(k1, k2, k3);

            targets.localScale = targets.localScale / k;
            // This works out to position − (center − old position)/k: the bounds centre's offset
            // from the pivot shrinks by k, and subtracting it puts the centre on position.
            targets.position -= (center - targets.position) / k + targets.position - position;
        }
    }
}
