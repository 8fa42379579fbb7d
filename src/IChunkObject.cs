using UnityEngine;

/// <summary>What occupies a chunk of ProceduralIslands.chunks: an island, a rock island or nothing.</summary>
public interface IChunkObject
{
    int Seed { get; }
    void Load();
    void Unload();
    void SetActive(bool active);
    void OnDequeue();
    Biomes.Biome GetBiome();
    /// <summary>The parent of the trees, bushes and rocks spawned on it.</summary>
    GameObject GetGameObject();
}
