// Stand-in for Unity's Ray: an origin and a normalized direction. Leaves out GetPoint and Ray2D.
using System;

namespace UnityEngine;

[Serializable]
public struct Ray
{
    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);

    public Vector3 origin { get; set; }
    public Vector3 direction { get; }
}
