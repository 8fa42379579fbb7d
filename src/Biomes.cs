/// <summary>The biomes an island can have; ProceduralObject lists those each tree or bush grows in.</summary>
public static class Biomes
{
    public enum Biome
    {
        Desert,
        Plains,
        Forest,
        Exotic
    }

    public static Biome GetBiome(float biomeValue) =>
        biomeValue < 0.25f ? Biome.Desert : biomeValue < 0.6f ? Biome.Plains : biomeValue < 0.85f ? Biome.Forest : Biome.Exotic;
}
