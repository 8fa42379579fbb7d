/*
 * Holds one generated island as a chunk occupant. IslandGenerator builds it from Settings and two
 * meshes, and the biome is fixed from biomeValue at construction. The two game objects stay null
 * until they are assigned after dequeue, and Load, Unload and SetActive use both of them, so those
 * calls need the halves to exist first.
 */
using System;
using UnityEngine;

/// <summary>A generated island: its mesh data until ProceduralIslands instantiates it, then its two halves.</summary>
public class Island : IChunkObject
{
    [Serializable]
    public class Settings
    {
        /// <summary>The top goes from middle at the rim to top at its highest, the underside from middle to bottom.</summary>
        [Serializable]
        public struct ColorMap
        {
            public Color top, middle, bottom;

            public ColorMap(Color top, Color middle, Color bottom) => (this.top, this.middle, this.bottom) = (top, middle, bottom);
        }

        public int seed;
        public Vector2 size;
        /// <summary>Points on the outline: round(size.magnitude * 15), at least 3.</summary>
        public int vertices;
        public float noiseScale, topHeight, bottomHeight;
        public int octaves;
        public float persistence, lacunarity;
        [Range(0f, 1f)] public float biomeValue;
        public ColorMap colorMap;

        /// <summary>
        /// Leaves vertices at 0; IslandGenerator raises any count below 3 to 3.
        /// </summary>
        public Settings() { }

        public Settings(int seed, int size, float noiseScale, float topHeight, float bottomHeight, int octaves, float persistence, float lacunarity, float biomeValue, ColorMap colorMap)
        {
            this.size = new Vector2(size, size);
            // Example: size 4 gives magnitude √32 ≈ 5.657, times 15 ≈ 84.85, rounded to 85 points;
            // size 0 gives 0, raised to 3.
            vertices = Mathf.Max(3, Mathf.RoundToInt(this.size.magnitude * 15));
            (this.seed, this.noiseScale, this.topHeight, this.bottomHeight, this.octaves) = (seed, noiseScale, topHeight, bottomHeight, octaves);
            (this.persistence, this.lacunarity, this.biomeValue, this.colorMap) = (persistence, lacunarity, biomeValue, colorMap);
        }
    }

    public Vector2Int Coordinate { get; }
    public int Seed { get; }
    /// <summary>
    /// Null until the island is instantiated; both are toggled together by SetActive.
    /// </summary>
    public GameObject topGameObject, bottomGameObject;
    /// <summary>
    /// MinVertexHeight on these is the lowest point of each half, which lies on the outline ring.
    /// </summary>
    public MeshData topMeshData, bottomMeshData;
    private readonly Biomes.Biome biome;

    public Island(Vector2Int coordinate, Settings settings, MeshData topMeshData, MeshData bottomMeshData)
    {
        Coordinate = coordinate;
        Seed = settings.seed;
        biome = Biomes.GetBiome(settings.biomeValue);
        this.topMeshData = topMeshData;
        this.bottomMeshData = bottomMeshData;
    }

    public void Load() => SetActive(true);
    public void Unload() => SetActive(false);

    /// <summary>
    /// Throws if either half is still null.
    /// </summary>
    public void SetActive(bool active)
    {
        topGameObject.SetActive(active);
        bottomGameObject.SetActive(active);
    }

    public void OnDequeue() => ProceduralIslands.instance.InstantiateIsland(this);
    public Biomes.Biome GetBiome() => biome;
    /// <summary>
    /// Only the top half is returned, so spawned trees, bushes and rocks end up under it, not under
    /// the underside.
    /// </summary>
    public GameObject GetGameObject() => topGameObject;
}
