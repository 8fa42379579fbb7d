// Stand-in for Unity's Bounds: an axis-aligned box by centre and extents.
// Leaves out min/max, Encapsulate, Contains, Intersects and the other helpers.
using System;

namespace UnityEngine;

[Serializable]
public struct Bounds
{
    public Vector3 center, extents;

    public Bounds(Vector3 center, Vector3 size) => (this.center, extents) = (center, size * 0.5f);
}
