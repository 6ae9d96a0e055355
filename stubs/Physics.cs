// Stand-in for Unity's physics queries and meshes (Physics, Collider, BoxCollider, RaycastHit, Mesh, MeshFilter).
// Rotations in this game are quarter turns about y, so every box is tested as a world-aligned box.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Mesh
    {
        public Bounds bounds;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public static class Physics
    {
        public static bool CheckBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask) =>
            OverlapBox(center, halfExtents, orientation, layerMask).Length > 0;

        /// <summary>The colliders on the mask's layers that the box overlaps, in scene order</summary>
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask)
        {
            Vector3 half = Extent(orientation * halfExtents);
            return Colliders(layerMask).Where(c =>
            {
                (Vector3 min, Vector3 max) = WorldBox(c);
                for (int a = 0; a < 3; a++)
                    if (center[a] - half[a] >= max[a] || min[a] >= center[a] + half[a]) return false;
                return true;
            }).ToArray();
        }

        /// <summary>Sweeps the box along direction up to maxDistance and gives the nearest collider met</summary>
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo,
            Quaternion orientation, float maxDistance, int layerMask)
        {
            Vector3 half = Extent(orientation * halfExtents);
            hitInfo = default;
            float nearest = float.MaxValue;
            // Only BoxColliders are swept, and direction is used as given rather than normalized
            // as in Unity, so maxDistance counts in lengths of direction; enter starts at 0, so a
            // collider the box already overlaps is hit at distance 0, which Unity's BoxCast does
            // not report.
            foreach (BoxCollider collider in Colliders(layerMask))
            {
                (Vector3 min, Vector3 max) = WorldBox(collider);
                float enter = 0, exit = maxDistance;
                for (int a = 0; a < 3; a++)
                {
                    float low = min[a] - half[a] - center[a], high = max[a] + half[a] - center[a];
                    if (direction[a] == 0)
                    {
                        if (low >= 0 || high <= 0) exit = -1;
                        continue;
                    }
                    float t1 = low / direction[a], t2 = high / direction[a];
                    enter = System.MathF.Max(enter, System.MathF.Min(t1, t2));
                    exit = System.MathF.Min(exit, System.MathF.Max(t1, t2));
                }
                if (enter < exit && enter < nearest)
                {
                    nearest = enter;
                    // Only transform is filled in; Unity also sets point, normal and distance.
                    hitInfo.transform = collider.transform;
                }
            }
            return hitInfo.transform != null;
        }

        static IEnumerable<BoxCollider> Colliders(int layerMask) => Engine.Objects
            .Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
            .SelectMany(o => o.GetComponents<BoxCollider>());

        static (Vector3 min, Vector3 max) WorldBox(BoxCollider collider)
        {
            Vector3 a = collider.transform.TransformPoint(collider.center - collider.size * 0.5f);
            Vector3 b = collider.transform.TransformPoint(collider.center + collider.size * 0.5f);
            return (Vector3.Min(a, b), Vector3.Max(a, b));
        }

        static Vector3 Extent(Vector3 v) => new Vector3(System.MathF.Abs(v.x), System.MathF.Abs(v.y), System.MathF.Abs(v.z));
    }
}
