// Stand-in for UnityEngine Physics, RaycastHit, Collider, BoxCollider and Camera (Unity engine): ray casts against enabled box colliders as world-space axis-aligned boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // The axis-aligned box around the collider's eight corners in world space.
        internal bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
            // A rotated box is tested as the axis-aligned box around its corners, so a ray can hit
            // empty corner space; Unity tests the oriented box itself.
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f));
                Vector3 w = transform.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
                max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            int nearAxis = 0;
            float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        distance = 0;
                        normal = Vector3.zero;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    nearAxis = axis;
                }
                far = Math.Min(far, t2);
            }
            distance = near;
            float[] n = new float[3];
            n[nearAxis] = d[nearAxis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            return near >= 0 && near <= far;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (GameObject go in Scene.objects)
            {
                if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy)
                {
                    continue;
                }
                // Only BoxCollider is tested; a Collider of any other class is never hit here,
                // whereas Unity casts against every enabled collider shape.
                foreach (Component component in go.components)
                {
                    if (component is BoxCollider box && box.enabled && box.Intersect(origin, direction, out float distance, out Vector3 normal) && distance <= maxDistance)
                    {
                        hits.Add(new RaycastHit { point = origin + direction * distance, normal = normal, distance = distance, collider = box });
                    }
                }
            }
            return hits;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        // Like Unity, the results are in no particular order.
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
            int count = Math.Min(hits.Count, results.Length);
            hits.CopyTo(0, results, 0, count);
            return count;
        }
    }

    public sealed class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                // Tags are ignored: the first enabled camera on an active object in scene order is
                // returned, while Unity's Camera.main returns only an enabled camera tagged
                // MainCamera.
                foreach (GameObject go in Scene.objects)
                {
                    if (go.activeInHierarchy)
                    {
                        foreach (Component component in go.components)
                        {
                            if (component is Camera camera && camera.enabled)
                            {
                                return camera;
                            }
                        }
                    }
                }
                return null;
            }
        }
    }
}
