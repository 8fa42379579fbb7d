// Stand-in for Unity's Mathf: the float helpers the game calls and a gradient Perlin noise of our own.
// Leaves out SmoothDamp, MoveTowards, Approximately, Repeat, PingPong and similar.
using System;

namespace UnityEngine;

public static class Mathf
{
    public const float PI = MathF.PI, Deg2Rad = MathF.PI / 180f;

    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
    public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static int Max(int a, int b) => a > b ? a : b;
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static int FloorToInt(float f) => (int)MathF.Floor(f);
    public static int RoundToInt(float f) => (int)MathF.Round(f);

    static readonly int[] perm = MakePermutation();

    static int[] MakePermutation()
    {
        int[] p = new int[512];
        for (int i = 0; i < 256; i++) p[i] = i;
        uint s = 2463534242u;
        for (int i = 255; i > 0; i--)
        {
            s ^= s << 13;
            s ^= s >> 17;
            s ^= s << 5;
            int j = (int)(s % (uint)(i + 1));
            (p[i], p[j]) = (p[j], p[i]);
        }
        Array.Copy(p, 0, p, 256, 256);
        return p;
    }

    static float Fade(float t) => t * t * t * (t * (t * 6f - 15f) + 10f);

    static float Grad(int hash, float x, float y) => (hash & 7) switch
    {
        0 => x + y,
        1 => -x + y,
        2 => x - y,
        3 => -x - y,
        4 => x * 1.41421356f,
        5 => -x * 1.41421356f,
        6 => y * 1.41421356f,
        _ => -y * 1.41421356f,
    };

    /// <summary>2D gradient noise in 0..1, 0.5 at whole coordinates, smooth in between.</summary>
    public static float PerlinNoise(float x, float y)
    {
        // The permutation comes from a fixed xorshift shuffle, so the values differ from Unity's
        // noise at the same coordinates, though both are smooth and repeat for the same input.
        float fx = MathF.Floor(x), fy = MathF.Floor(y);
        int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
        x -= fx;
        y -= fy;
        float u = Fade(x), v = Fade(y);
        int a = perm[xi] + yi, b = perm[xi + 1] + yi;
        float n = LerpUnclamped(
            LerpUnclamped(Grad(perm[a], x, y), Grad(perm[b], x - 1f, y), u),
            LerpUnclamped(Grad(perm[a + 1], x, y - 1f), Grad(perm[b + 1], x - 1f, y - 1f), u), v);
        return Clamp01(n * 0.7071f + 0.5f);
    }
}
