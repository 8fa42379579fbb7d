// Stand-in for Unity's Vector2Int: an integer 2D vector, usable as a dictionary key.
// Leaves out arithmetic operators, magnitude, clamping and the rounding helpers.
using System;

namespace UnityEngine;

[Serializable]
public record struct Vector2Int(int x, int y)
{
    public static Vector2Int zero => new(0, 0);

    public static implicit operator Vector2(Vector2Int v) => new(v.x, v.y);

    public override string ToString() => $"({x}, {y})";
}
