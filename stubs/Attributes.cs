// Stand-in for the UnityEngine attributes the scripts use, all for Unity's inspector and menus: none
// has an effect here.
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
