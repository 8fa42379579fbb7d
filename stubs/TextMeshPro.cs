// Stand-in for TextMeshPro (namespace TMPro): UI text that holds its string, and TMP_Dropdown.
// Nothing is drawn. Leaves out fonts, styles, rich text, layout, mesh generation and the
// dropdown's list, template and captions.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro;

public abstract class TMP_Text : MaskableGraphic
{
    public string text = "";
}

public class TextMeshProUGUI : TMP_Text
{
}

/// <summary>A choice among <c>options</c>; <c>value</c> is the chosen index.</summary>
public class TMP_Dropdown : MonoBehaviour
{
    [Serializable]
    public class OptionData
    {
        public string text;

        public OptionData(string text) => this.text = text;
    }

    [Serializable]
    public class DropdownEvent : UnityEvent<int>
    {
    }

    public List<OptionData> options = new();
    public DropdownEvent onValueChanged = new();
    int m_Value;

    /// <summary>Setting clamps to the options and calls onValueChanged if the value changed.</summary>
    public int value { get => m_Value; set => Set(value, true); }

    public void SetValueWithoutNotify(int input) => Set(input, false);

    void Set(int input, bool notify)
    {
        int v = Math.Clamp(input, 0, Math.Max(0, options.Count - 1));
        if (v == m_Value) return;
        m_Value = v;
        if (notify) onValueChanged.Invoke(v);
    }
}
