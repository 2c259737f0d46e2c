/*
 * Stores a three-float vector with length and add or subtract, converting implicitly to and from
 * UnityEngine.Vector3 component by component.
 */
using System;
using UnityEngine;

public struct Vec3f
{
    public float x;
    public float y;
    public float z;

    public Vec3f(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    /// <summary>
    /// Example: (3, 4, 0) gives sqrMagnitude 25 and magnitude 5; the square form skips the square
    /// root.
    /// </summary>
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);

    public static Vec3f operator +(Vec3f a, Vec3f b) => new Vec3f(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vec3f operator -(Vec3f a, Vec3f b) => new Vec3f(a.x - b.x, a.y - b.y, a.z - b.z);

    public static implicit operator Vector3(Vec3f v) => new Vector3(v.x, v.y, v.z);
    public static implicit operator Vec3f(Vector3 v) => new Vec3f(v.x, v.y, v.z);
}
