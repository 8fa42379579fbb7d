// Stand-in for Unity's Random: a xorshift128 generator that InitState seeds, so runs repeat.
// Leaves out state save/restore, rotation, insideUnitCircle/Sphere and the ColorHSV range overloads.
using System;

namespace UnityEngine;

public static class Random
{
    static uint s0, s1, s2, s3;

    static Random() => InitState(Environment.TickCount);

    public static void InitState(int seed)
    {
        ulong z = (uint)seed;
        (s0, s1, s2, s3) = (Mix(ref z), Mix(ref z), Mix(ref z), Mix(ref z) | 1u);
    }

    static uint Mix(ref ulong z)
    {
        ulong r = z += 0x9E3779B97F4A7C15ul;
        r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9ul;
        r = (r ^ (r >> 27)) * 0x94D049BB133111EBul;
        return (uint)((r ^ (r >> 31)) >> 16);
    }

    static uint Next()
    {
        uint t = s0 ^ (s0 << 11);
        (s0, s1, s2) = (s1, s2, s3);
        return s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
    }

    /// <summary>A float in 0..1, both ends included.</summary>
    public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

    /// <summary>An int from min up to max, max excluded (min if they are equal).</summary>
    public static int Range(int minInclusive, int maxExclusive)
    {
        long span = (long)maxExclusive - minInclusive;
        return span == 0 ? minInclusive : (int)(minInclusive + (long)(Next() % (ulong)Math.Abs(span)) * Math.Sign(span));
    }

    /// <summary>A colour of random hue, saturation and value, alpha 1.</summary>
    public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
}
