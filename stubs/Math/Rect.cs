// Stand-in for Unity's Rect: an axis-aligned 2D rectangle from (x, y) with width and height.
// Leaves out MinMaxRect, Contains, Overlaps, Set, NormalizedToPoint and the other helpers.
using System;

namespace UnityEngine;

[Serializable]
public struct Rect
{
    public float x, y, width, height;

    public Rect(float x, float y, float width, float height) => (this.x, this.y, this.width, this.height) = (x, y, width, height);

    public float xMin => x;
    public float yMin => y;
    public float xMax => x + width;
    public float yMax => y + height;
    public Vector2 size => new(width, height);
    public Vector2 center => new(x + width / 2f, y + height / 2f);
    public Vector2 min => new(x, y);
}
