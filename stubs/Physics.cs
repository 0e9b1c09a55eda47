// Stand-in for Unity's physics queries (Physics, Collider, BoxCollider, RaycastHit, LayerMask; the engine can't be had here): no physics engine, only rays against axis-aligned boxes.
namespace UnityEngine;

public struct LayerMask { }

public struct RaycastHit {
    public float distance;
    public Vector3 point;
    public Vector3 normal;
    public Collider collider;
    public Transform transform => collider != null ? collider.transform : null;
}

public class Collider : Component {
    public bool enabled { get; set; } = true;
}

public class BoxCollider : Collider {
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
    // World box: axis-aligned, rotation ignored.
    public Bounds bounds {
        get { var s = transform.lossyScale; return new(transform.position + Vector3.Scale(center, s), Transform.Abs(Vector3.Scale(size, s))); }
    }
}

public static class Physics {
    public const int DefaultRaycastLayers = -1;

    // Hits in collider creation order (unsorted, as in Unity); at most results.Length.
    public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) {
        int n = 0;
        foreach (var c in Scene.components) {
            if (n >= results.Length) break;
            if (c is BoxCollider box && Cast(ray, box, maxDistance, layerMask, out var hit)) results[n++] = hit;
        }
        return n;
    }

    // Slab test; a ray starting inside a box hits it at distance 0 with normal -direction.
    static bool Cast(Ray ray, BoxCollider box, float maxDistance, int layerMask, out RaycastHit hit) {
        hit = default;
        if (!box.enabled || !box.gameObject.activeInHierarchy || ((1 << box.gameObject.layer) & layerMask) == 0) return false;
        Bounds b = box.bounds;
        Vector3 o = ray.origin, d = ray.direction, min = b.min, max = b.max;
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
        int axis = -1;
        for (int i = 0; i < 3; i++) {
            if (Mathf.Abs(d[i]) < 1e-9f) {
                if (o[i] < min[i] || o[i] > max[i]) return false;
                continue;
            }
            float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tmin) { tmin = t1; axis = i; }
            if (t2 < tmax) tmax = t2;
        }
        if (tmax < tmin || tmax < 0f) return false;
        float dist = Mathf.Max(tmin, 0f);
        if (dist > maxDistance) return false;
        Vector3 normal = -d;
        if (tmin >= 0f && axis >= 0) { normal = Vector3.zero; normal[axis] = d[axis] > 0f ? -1f : 1f; }
        hit = new RaycastHit { distance = dist, point = o + d * dist, normal = normal, collider = box };
        return true;
    }
}
