// Stand-in for Unity's AnimationCurve and Keyframe: keys evaluated linearly between them, clamped outside.
// Leaves out tangents, weights, wrap modes, the keys property, AddKey/MoveKey and EaseInOut.
using System;

namespace UnityEngine;

[Serializable]
public struct Keyframe
{
    public float time, value;

    public Keyframe(float time, float value) => (this.time, this.value) = (time, value);
}

[Serializable]
public class AnimationCurve
{
    Keyframe[] m_Keys;

    public AnimationCurve(params Keyframe[] keys)
    {
        m_Keys = (Keyframe[])keys.Clone();
        Array.Sort(m_Keys, (p, q) => p.time.CompareTo(q.time));
    }

    public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
        new(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));

    public float Evaluate(float time)
    {
        if (m_Keys.Length == 0) return 0f;
        if (time <= m_Keys[0].time) return m_Keys[0].value;
        for (int i = 1; i < m_Keys.Length; i++)
        {
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            if (time <= b.time)
                return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
        }
        return m_Keys[^1].value;
    }
}
