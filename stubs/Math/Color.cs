// Stand-in for Unity's Color: RGBA floats with Lerp and HSV conversion.
// Leaves out most named colours, operators, gamma/linear conversion, the indexer and Color32.
using System;

namespace UnityEngine;

[Serializable]
public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a = 1f) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

    public static Color white => new(1f, 1f, 1f);
    public static Color red => new(1f, 0f, 0f);

    public static Color Lerp(Color a, Color b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
    {
        float max = Math.Max(rgbColor.r, Math.Max(rgbColor.g, rgbColor.b));
        float d = max - Math.Min(rgbColor.r, Math.Min(rgbColor.g, rgbColor.b));
        V = max;
        S = max > 0f ? d / max : 0f;
        H = d <= 0f ? 0f
            : max == rgbColor.r ? ((rgbColor.g - rgbColor.b) / d + 6f) % 6f / 6f
            : max == rgbColor.g ? ((rgbColor.b - rgbColor.r) / d + 2f) / 6f
            : ((rgbColor.r - rgbColor.g) / d + 4f) / 6f;
    }

    public static Color HSVToRGB(float H, float S, float V)
    {
        float h = (H - MathF.Floor(H)) * 6f, f = h - MathF.Floor(h);
        float p = V * (1f - S), q = V * (1f - S * f), t = V * (1f - S * (1f - f));
        return ((int)h % 6) switch
        {
            0 => new Color(V, t, p),
            1 => new Color(q, V, p),
            2 => new Color(p, V, t),
            3 => new Color(p, q, V),
            4 => new Color(t, p, V),
            _ => new Color(V, p, q),
        };
    }
}
