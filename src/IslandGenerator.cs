using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Builds an island's two meshes as rings from the outline, their lowest point, to the centre.</summary>
public static class IslandGenerator
{
    /// <summary>Passes the island, or null if generation failed, to callback.</summary>
    public static void GenerateIsland(Island.Settings settings, Vector2Int coordinate, Action<IChunkObject> callback)
    {
        Island island = null;
        try
        {
            island = Generate(settings, coordinate);
        }
        catch (Exception exception)
        {
            Debug.Log(exception);
        }
        callback(island);
    }

    private static Island Generate(Island.Settings settings, Vector2Int coordinate)
    {
        // Offsets are fractional: Perlin noise is 0.5 at every whole coordinate.
        System.Random random = new System.Random(settings.seed);
        Vector2 RandomOffset() => new Vector2((float) random.NextDouble() * 20000 - 10000, (float) random.NextDouble() * 20000 - 10000);
        int octaves = Mathf.Max(1, settings.octaves);
        Vector2[] octaveOffsets = Enumerable.Range(0, octaves).Select(i => RandomOffset()).ToArray();
        Vector2 outlineOffset = RandomOffset();
        float noiseScale = Mathf.Max(settings.noiseScale, 0.0001f);

        // Octave noise normalised to 0-1, whatever the persistence.
        float Noise(float x, float z)
        {
            float amplitude = 1, frequency = 1, sum = 0, total = 0;
            for (int i = 0; i < octaves; i++)
            {
                sum += Mathf.PerlinNoise(x / noiseScale * frequency + octaveOffsets[i].x, z / noiseScale * frequency + octaveOffsets[i].y) * amplitude;
                total += amplitude;
                amplitude *= settings.persistence;
                frequency *= settings.lacunarity;
            }
            return Mathf.Clamp01(sum / total);
        }

        // Ring 0 is the outline, the last the centre point; inner rings have at most the outline's
        // points. t is the fraction of the outline's radius.
        int outlinePoints = Mathf.Max(3, settings.vertices);
        int[] ringPoints = { outlinePoints, Mathf.Min(36, outlinePoints), Mathf.Min(24, outlinePoints), Mathf.Min(12, outlinePoints), 1 };
        Vector3[][] top = new Vector3[ringPoints.Length][], bottom = new Vector3[ringPoints.Length][];
        for (int ring = 0; ring < ringPoints.Length; ring++)
        {
            float t = 1f - (float) ring / (ringPoints.Length - 1);
            top[ring] = new Vector3[ringPoints[ring]];
            bottom[ring] = new Vector3[ringPoints[ring]];
            for (int i = 0; i < ringPoints[ring]; i++)
            {
                float angle = 2 * Mathf.PI * i / ringPoints[ring], cos = Mathf.Cos(angle), sin = Mathf.Sin(angle);
                float radius = t * (0.7f + 0.6f * Mathf.PerlinNoise(outlineOffset.x + cos * 1.5f, outlineOffset.y + sin * 1.5f));
                float x = cos * settings.size.x * radius;
                float z = sin * settings.size.y * radius;
                float noise = Noise(x, z);
                // The top is a plateau that falls off near the rim; the bottom deepens to the centre.
                top[ring][i] = new Vector3(x, settings.topHeight * noise * (1 - t * t * t), z);
                bottom[ring][i] = new Vector3(x, settings.bottomHeight * (0.75f + 0.5f * noise) * (1 - t), z);
            }
        }

        return new Island(coordinate, settings, BuildMesh(top, settings.topHeight, settings.colorMap.middle, settings.colorMap.top),
            BuildMesh(bottom, settings.bottomHeight * 1.25f, settings.colorMap.middle, settings.colorMap.bottom));
    }

    /// <summary>Joins the rings with upward triangles coloured by height, rimColor at 0 to peakColor at maxHeight.</summary>
    private static MeshData BuildMesh(Vector3[][] rings, float maxHeight, Color rimColor, Color peakColor)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Color> colors = new List<Color>();
        void AddTriangle(Vector3 a, Vector3 b, Vector3 c)
        {
            vertices.AddRange(new[] { a, b, c });
            Color color = Color.Lerp(rimColor, peakColor, (a.y + b.y + c.y) / 3 / Mathf.Max(maxHeight, 0.0001f));
            colors.AddRange(new[] { color, color, color });
        }

        // Walks both rings by angle, always advancing the one whose next point comes first.
        for (int ring = 0; ring < rings.Length - 1; ring++)
        {
            Vector3[] outer = rings[ring];
            Vector3[] inner = rings[ring + 1];
            // The centre is a single point, so it is never advanced past.
            int innerSteps = inner.Length == 1 ? 0 : inner.Length;
            int i = 0, j = 0;
            while (i < outer.Length || j < innerSteps)
            {
                if (j >= innerSteps || (i < outer.Length && (i + 1f) / outer.Length <= (j + 1f) / inner.Length))
                {
                    AddTriangle(inner[j % inner.Length], outer[(i + 1) % outer.Length], outer[i++]);
                }
                else
                {
                    AddTriangle(inner[j], inner[++j % inner.Length], outer[i % outer.Length]);
                }
            }
        }

        return new MeshData(vertices.ToArray(), Enumerable.Range(0, vertices.Count).ToArray(), colors.ToArray());
    }
}
