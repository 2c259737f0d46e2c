/*
 * Raycast helpers for placing props on surfaces and picking props with the main camera, plus time
 * formatting and colour and angle conversions.
 */
using System;
using UnityEngine;

public static class Utils
{
    public const int AttachSurfaceLayer = 7;
    public const int AttachSurfaceMask = Constants.LAYER_ATTACHSURFACE;
    /// <summary>
    /// Every default raycast layer except the attach surface, so prop picking ignores anything on
    /// that layer.
    /// </summary>
    public const int PropsMask = Physics.DefaultRaycastLayers & ~AttachSurfaceMask;

    public struct PlacementInfo
    {
        public bool valid;
        public Vector3 position;
        public Vector3 normal;
    }

    public static PlacementInfo GetAttachSurfaceAtCursor(float maxDistance)
    {
        Camera camera = Camera.main;
        // With no main camera or no hit within maxDistance, the result is default, whose valid is
        // false.
        if (camera == null || !Physics.Raycast(camera.transform.position, camera.transform.forward, out RaycastHit hit, maxDistance, AttachSurfaceMask))
            return default;

        return new PlacementInfo { valid = true, position = hit.point, normal = hit.normal };
    }

    public static PropBehaviour CheckPropUnderCursor(float maxDistance)
    {
        Camera camera = Camera.main;
        if (camera == null || !Physics.Raycast(camera.transform.position, camera.transform.forward, out RaycastHit hit, maxDistance, PropsMask))
            return null;

        // The collider hit may sit on a child object, so the lookup climbs to the nearest
        // PropBehaviour above it.
        return getPropBehaviour(hit.transform);
    }

    public static PropBehaviour getPropBehaviour(Transform t)
    {
        return t.GetComponentInParent<PropBehaviour>();
    }

    public static T getPropBehaviour<T>(Transform t) where T : PropBehaviour
    {
        return getPropBehaviour(t) as T;
    }

    // Euler angles (Unity's Y * X order) of a rotation that turns +Y onto the normal.
    public static Vector3 alignObjectToSurface(Vector3 normal)
    {
        double length = Math.Sqrt(normal.x * normal.x + normal.y * normal.y + normal.z * normal.z);
        if (length == 0)
            return Vector3.zero;

        // Pitch is the angle from +Y to the normal, and yaw is its heading around Y. A normal of
        // (0, 0, 1) gives (90, 0, 0), tipping +Y onto +Z; (0, 1, 0) gives zero.
        double pitch = Math.Acos(Math.Clamp(normal.y / length, -1.0, 1.0));
        double yaw = Math.Atan2(normal.x, normal.z);
        return new Vector3((float)(pitch * 180.0 / Math.PI), (float)(yaw * 180.0 / Math.PI), 0f);
    }

    // h in degrees, s and v in 0..1.
    public static Color HSVToRGB(float h, float s, float v)
    {
        // Any h is wrapped into 0..360 and split into six 60-degree sectors. For example, h = -30
        // becomes 330, sector 5, with f = 0.5.
        float hue = ((h % 360f) + 360f) % 360f / 60f;
        int sector = (int)hue;
        float f = hue - sector;
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float t = v * (1f - s * (1f - f));
        switch (sector)
        {
            case 0: return new Color(v, t, p, 1f);
            case 1: return new Color(q, v, p, 1f);
            case 2: return new Color(p, v, t, 1f);
            case 3: return new Color(p, q, v, 1f);
            case 4: return new Color(t, p, v, 1f);
            default: return new Color(v, p, q, 1f);
        }
    }

    // "45s", "1m 05s", "2h 03m", "4d 07h", "100 years"
    public static string formatSecondsAsTime(double seconds)
    {
        // Fractions are dropped and negatives become 0. For example, 3725 gives "1h 02m" and 90000
        // gives "1d 01h".
        long s = (long)Math.Max(0.0, Math.Floor(seconds));
        if (s < 60)
            return $"{s}s";
        if (s < 3600)
            return $"{s / 60}m {s % 60:00}s";
        if (s < 86400)
            return $"{s / 3600}h {s / 60 % 60:00}m";
        if (s < 365L * 86400)
            return $"{s / 86400}d {s / 3600 % 24:00}h";
        long years = s / (365L * 86400);
        return years == 1 ? "1 year" : $"{years} years";
    }

    // "0:45", "1:05", "2:03:07"
    public static string formatSecondsAsTimeCompact(double seconds)
    {
        long s = (long)Math.Max(0.0, Math.Floor(seconds));
        if (s < 3600)
            return $"{s / 60}:{s % 60:00}";
        // Hours are not wrapped into days: 90000 gives "25:00:00".
        return $"{s / 3600}:{s / 60 % 60:00}:{s % 60:00}";
    }
}
