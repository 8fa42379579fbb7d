// Stand-in for Unity's UI package (UnityEngine.UI): Graphic with its colour, Image and Slider.
// Nothing is drawn. Leaves out raycasting, layout, navigation, transitions, sprites, materials
// and Slider's fill/handle parts and direction.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI;

public abstract class Graphic : MonoBehaviour
{
    public Color color = Color.white;

    public RectTransform rectTransform => transform as RectTransform;
}

public abstract class MaskableGraphic : Graphic
{
}

public class Image : MaskableGraphic
{
}

/// <summary>A value between 0 and maxValue.</summary>
public class Slider : MonoBehaviour
{
    [Serializable]
    public class SliderEvent : UnityEvent<float>
    {
    }

    float m_MaxValue = 1f, m_Value;
    public SliderEvent onValueChanged = new();

    public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value, true); } }

    /// <summary>Setting clamps and calls onValueChanged if the value changed.</summary>
    public float value { get => m_Value; set => Set(value, true); }

    public void SetValueWithoutNotify(float input) => Set(input, false);

    void Set(float input, bool notify)
    {
        float v = Mathf.Clamp(input, 0f, m_MaxValue);
        if (v == m_Value) return;
        m_Value = v;
        if (notify) onValueChanged.Invoke(v);
    }
}
