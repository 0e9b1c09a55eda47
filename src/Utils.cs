using UnityEngine;

public static class Utils {
    public struct PlacementInfo {
        public bool valid;
        public Vector3 position;
        public Vector3 normal;
    }

    /// <summary>The surface under the cursor, from the player's nearest ray hit within reach.</summary>
    public static PlacementInfo GetAttachSurfaceAtCursor(float maxDistance) {
        FirstPersonController player = PiperMain.p.game.playerObject;
        if (player.raycastHitsCount == 0 || player.raycastHits[0].distance > maxDistance) {
            return new PlacementInfo();
        }
        RaycastHit hit = player.raycastHits[0];
        return new PlacementInfo { valid = true, position = hit.point, normal = hit.normal };
    }

    /// <summary>The T on this transform or its parents, or null.</summary>
    public static T getPropBehaviour<T>(Transform transform) where T : PropBehaviour {
        return transform.GetComponentInParent<T>();
    }

    /// <summary>Euler angles that turn an object's up axis onto the surface normal.</summary>
    public static Vector3 alignObjectToSurface(Vector3 normal) {
        return Quaternion.FromToRotation(Vector3.up, normal).eulerAngles;
    }

    /// <summary>Hue in degrees, saturation and value in 0..1.</summary>
    public static Color HSVToRGB(float hue, float saturation, float value) {
        float h = Mathf.Repeat(hue, 360f) / 60f;
        float c = value * saturation;
        float x = c * (1f - Mathf.Abs(h % 2f - 1f));
        float m = value - c;
        (float r, float g, float b) = h < 1 ? (c, x, 0f) : h < 2 ? (x, c, 0f) : h < 3 ? (0f, c, x) : h < 4 ? (0f, x, c) : h < 5 ? (x, 0f, c) : (c, 0f, x);
        return new Color(r + m, g + m, b + m);
    }
}
