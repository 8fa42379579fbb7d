using UnityEngine;

/// <summary>An empty chunk; also the placeholder of a chunk whose island is still generating.</summary>
public class EmptyChunkObject : IChunkObject
{
    public int Seed => 0;
    public void Load() { }
    public void Unload() { }
    public void SetActive(bool active) { }
    public void OnDequeue() { }
    public Biomes.Biome GetBiome() => Biomes.Biome.Plains;
    public GameObject GetGameObject() => null;
}
