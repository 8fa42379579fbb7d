// Stand-in for UnityEngine.RectTransform: anchors, pivot, anchoredPosition and sizeDelta in the parent's
// rect give localPosition. A root Canvas's rect is 3840 x 2160 centred on the screen at scale
// Screen.width / 3840, so UI positions are screen pixels. Leaves out offsets, layout and render modes.
namespace UnityEngine;

public sealed class RectTransform : Transform
{
    public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
    public Vector2 anchoredPosition { get; set; }
    public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

    /// <summary>The rectangle in local space: x = -pivot.x * width.</summary>
    public Rect rect
    {
        get
        {
            Vector2 size = ScreenRoot ? new Vector2(3840f, 2160f) : ParentRect.size * (anchorMax - anchorMin) + sizeDelta;
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }

    public override Vector3 localPosition
    {
        get { Vector2 p = AnchorReference + anchoredPosition; return new Vector3(p.x, p.y, lp.z); }
        set { anchoredPosition = new Vector2(value.x, value.y) - AnchorReference; lp.z = value.z; }
    }

    bool ScreenRoot => GetComponent<Canvas>() != null && (parentField is null || parentField.GetComponentInParent<Canvas>(true) == null);

    Rect ParentRect => parentField is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

    /// <summary>The point in the parent's rect that anchoredPosition is measured from (the anchors lerped by the pivot).</summary>
    Vector2 AnchorReference { get { Rect r = ParentRect; return r.min + r.size * (anchorMin + (anchorMax - anchorMin) * pivot); } }

    internal override (Transform, Vector3, Quaternion, Vector3) Local => ScreenRoot
        ? (null, new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), Quaternion.identity, Vector3.one * (Screen.width / 3840f))
        : base.Local;
}
