// Stand-in for the UnityEngine attributes the scripts use. Only RequireComponent has an effect (in
// AddComponent); the rest are for Unity's inspector and menus.
using System;

namespace UnityEngine;

public sealed class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }

public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha, bool hdr) { } }

public sealed class CreateAssetMenuAttribute : Attribute
{
    public string fileName, menuName;
}

public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
}
