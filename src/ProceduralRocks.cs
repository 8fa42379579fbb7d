/*
 * Builds flat-shaded rock meshes and places them on an island's top or around a cluster parent.
 * Each public method draws every count, position, size, rotation and corner jitter from its own
 * System.Random, so a given seed repeats the same rocks. Both pass through CreateRock, which makes
 * one GameObject whose filter, renderer and collider share a freshly built RockMesh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Scatters rocks on island tops and builds rock islands' clusters, reproducibly from the seed.</summary>
public class ProceduralRocks : MonoBehaviour
{
    public Material rockMaterial;
    public float rocksPerVertex = 0.005f;
    public float minRockSize = 0.5f, maxRockSize = 2f;

    [Space(10)] public int minClusterRocks = 4, maxClusterRocks = 10;
    public float clusterRadius = 15f, minClusterRockSize = 3f, maxClusterRockSize = 10f;

    /// <summary>Each rock sits on the centre of a random triangle, sunk by a fifth of its size.</summary>
    public void GenerateRocksOnIsland(Island island, Mesh mesh)
    {
        System.Random random = new System.Random(island.Seed + 3);
        Vector3[] vertices = mesh.vertices;
        // The count truncates: 1000 vertices at 0.005 give 5 rocks, and fewer than 200 give none.
        int count = (int) (vertices.Length * rocksPerVertex);
        for (int i = 0; i < count; i++)
        {
            // Every three consecutive vertices are treated as one triangle, and this is the index
            // of its first vertex.
            int triangle = random.Next(vertices.Length / 3) * 3;
            float size = Range(random, minRockSize, maxRockSize);
            // The centroid is lowered by 0.2 times the size, so a size-2 rock sinks 0.4.
            Vector3 position = (vertices[triangle] + vertices[triangle + 1] + vertices[triangle + 2]) / 3 - Vector3.up * size * 0.2f;
            CreateRock(random, island.topGameObject.transform, position, size);
        }
    }

    public void GenerateRockCluster(Transform parent, int seed)
    {
        System.Random random = new System.Random(seed);
        float Offset() => Range(random, -clusterRadius, clusterRadius);
        // Next's upper bound is exclusive, so the +1 lets the count reach maxClusterRocks: 4 to 10
        // with the defaults.
        int count = random.Next(minClusterRocks, maxClusterRocks + 1);
        for (int i = 0; i < count; i++)
        {
            // The vertical offset is halved, so with radius 15 rocks fall within ±15 horizontally
            // and ±7.5 vertically.
            CreateRock(random, parent, new Vector3(Offset(), Offset() * 0.5f, Offset()), Range(random, minClusterRockSize, maxClusterRockSize));
        }
    }

    private void CreateRock(System.Random random, Transform parent, Vector3 localPosition, float size)
    {
        GameObject rock = new GameObject("Rock");
        rock.transform.parent = parent;
        rock.transform.localPosition = localPosition;
        rock.transform.localRotation = Quaternion.Euler(0, Range(random, 0, 360), 0);
        rock.transform.localScale = Vector3.one * size;

        // RockMesh draws from the same random after the rotation, so this order is part of what a
        // seed reproduces.
        Mesh mesh = RockMesh(random);
        rock.AddComponent<MeshFilter>().mesh = mesh;
        rock.AddComponent<MeshRenderer>().material = rockMaterial;
        rock.AddComponent<MeshCollider>().sharedMesh = mesh;
    }

    /// <summary>A unit box with jittered corners, one vertex per triangle corner so faces stay flat.</summary>
    private static Mesh RockMesh(System.Random random)
    {
        float Jitter() => Range(random, -0.15f, 0.15f);
        // Bits 0, 1 and 2 of i choose -0.5 or +0.5 for x, y and z. For example, i = 5 gives (0.5,
        // -0.5, 0.5) before up to ±0.15 jitter per axis.
        Vector3[] corners = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f) + new Vector3(Jitter(), Jitter(), Jitter())).ToArray();
        // These are six quads of four corner indices each; the loop splits each quad into
        // triangles (0,1,2) and (0,2,3).
        int[] faces = { 0, 1, 3, 2, 4, 6, 7, 5, 0, 4, 5, 1, 2, 3, 7, 6, 0, 2, 6, 4, 1, 5, 7, 3 };
        List<Vector3> vertices = new List<Vector3>();
        for (int face = 0; face < faces.Length; face += 4)
        {
            for (int k = 1; k <= 2; k++)
            {
                Vector3 a = corners[faces[face]], b = corners[faces[face + k]], c = corners[faces[face + k + 1]];
                // Wound so the face's normal points away from the box's centre.
                if (Vector3.Dot(Vector3.Cross(b - a, c - a), a + b + c) < 0)
                {
                    (b, c) = (c, b);
                }
                vertices.AddRange(new[] { a, b, c });
            }
        }
        // There are 36 vertices: 6 faces × 2 triangles × 3. They are indexed in order because none
        // are shared, so RecalculateNormals gives each triangle its own flat normal.
        Mesh mesh = new Mesh { vertices = vertices.ToArray(), triangles = Enumerable.Range(0, 36).ToArray() };
        mesh.RecalculateNormals();
        return mesh;
    }

    /// <summary>
    /// The result is uniform in [min, max), since NextDouble lies in [0, 1).
    /// </summary>
    private static float Range(System.Random random, float min, float max) => min + (float) random.NextDouble() * (max - min);
}
