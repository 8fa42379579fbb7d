// Stand-in for UnityEngine.Transform: the hierarchy, local/world position, rotation and scale (per
// level translation * rotation * scale), point conversions. Leaves out Rotate, LookAt, Find, etc.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// World position, rotation and scale are not stored: each read walks up the parent chain through
/// Local, and each world setter converts through the parent's inverse into the local fields, so a
/// moved parent is seen by its children at once.
/// </summary>
public class Transform : Component
{
    internal Vector3 lp;
    internal Quaternion lr = Quaternion.identity;
    internal Vector3 ls = Vector3.one;
    internal Transform parentField;
    internal readonly List<Transform> children = new();

    public virtual Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }

    /// <summary>Setting the parent keeps the world position, rotation and scale, as in Unity.</summary>
    public Transform parent { get => parentField; set => SetParent(value); }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        for (Transform t = parent; t is not null; t = t.parentField) if (ReferenceEquals(t, this)) return;
        Vector3 p = position, s = lossyScale;
        Quaternion r = rotation;
        Attach(parent);
        if (worldPositionStays)
        {
            rotation = r;
            localScale = parent is null ? s : Divide(s, parent.lossyScale);
            position = p;
        }
        gameObject.Refresh();
    }

    internal void Attach(Transform parent)
    {
        parentField?.children.Remove(this);
        parentField = parent;
        parent?.children.Add(this);
    }

    /// <summary>The parent for world maths and the local translation, rotation and scale (a root canvas overrides them).</summary>
    internal virtual (Transform, Vector3, Quaternion, Vector3) Local => (parentField, localPosition, lr, ls);

    public Vector3 position
    {
        get => TransformPoint(Vector3.zero);
        set { var (t, _, _, _) = Local; localPosition = t?.InverseTransformPoint(value) ?? value; }
    }

    public Quaternion rotation
    {
        get { var (t, _, r, _) = Local; return t is null ? r : t.rotation * r; }
        set { var (t, _, _, _) = Local; lr = t is null ? value : Quaternion.Inverse(t.rotation) * value; }
    }

    public Vector3 lossyScale { get { var (t, _, _, s) = Local; return t is null ? s : Vector3.Scale(t.lossyScale, s); } }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 point)
    {
        var (t, p, r, s) = Local;
        Vector3 q = p + r * Vector3.Scale(s, point);
        return t is null ? q : t.TransformPoint(q);
    }

    public Vector3 InverseTransformPoint(Vector3 point)
    {
        var (t, p, r, s) = Local;
        return Divide(Quaternion.Inverse(r) * ((t?.InverseTransformPoint(point) ?? point) - p), s);
    }

    static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}
