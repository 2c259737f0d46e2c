/*
 * Each frame casts one ray from the main camera, or from this object when there is none. It keeps
 * up to 64 hits within 100 units, sorted nearest first, for interaction and tooltips to read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FirstPersonController : MonoBehaviour
{
    private const float lookDistance = 100f;
    private static readonly IComparer<RaycastHit> byDistance =
        Comparer<RaycastHit>.Create((a, b) => a.distance.CompareTo(b.distance));

    [NonSerialized] public int raycastHitsCount;
    [NonSerialized] public RaycastHit[] raycastHits = new RaycastHit[64];

    private void Update()
    {
        Transform eye = Camera.main != null ? Camera.main.transform : transform;
        raycastHitsCount = Physics.RaycastNonAlloc(eye.position, eye.forward, raycastHits, lookDistance);
        Array.Sort(raycastHits, 0, raycastHitsCount, byDistance);
    }

    public void teleportViaPad(Vec3f position)
    {
        transform.position = position;
    }
}
