/*
 * Wraps a generated rock cluster as a chunk object. Generate builds it under the floating origin
 * at a random spot in the chunk and stores it in ProceduralIslands.chunks at that coordinate. Load
 * and Unload only toggle its GameObject's active state.
 */
using UnityEngine;

/// <summary>A chunk holding a floating cluster of rocks instead of an island.</summary>
public class RockIsland : IChunkObject
{
    public int Seed { get; }
    private readonly GameObject gameObject;
    private readonly Biomes.Biome biome;

    private RockIsland(GameObject gameObject, int seed, Biomes.Biome biome) => (this.gameObject, Seed, this.biome) = (gameObject, seed, biome);

    /// <summary>Builds the cluster somewhere in the chunk, replacing its placeholder.</summary>
    public static void Generate(Vector2Int coordinate)
    {
        // The seed comes from Unity's shared Random, so it depends on earlier draws, while the
        // cluster itself is fixed by the seed. The int overload excludes 100000.
        int seed = Random.Range(-100000, 100000);
        GameObject gameObject = new GameObject("Rock Island " + coordinate.ToString());
        gameObject.transform.parent = FloatingWorldOrigin.origin;
        gameObject.transform.localPosition = ProceduralIslands.RandomPositionInChunk(coordinate);
        ProceduralIslands.instance.proceduralRocks.GenerateRockCluster(gameObject.transform, seed);
        ProceduralIslands.chunks[coordinate] = new RockIsland(gameObject, seed, Biomes.GetBiome(Random.value));
    }

    public void Load() => SetActive(true);
    public void Unload() => SetActive(false);
    public void SetActive(bool active) => gameObject.SetActive(active);
    public void OnDequeue() { }
    public Biomes.Biome GetBiome() => biome;
    public GameObject GetGameObject() => gameObject;
}
