/*
 * Asset describing one spawnable object kind: prefab variants, the biomes it may appear in, size,
 * mass and height-offset values, color roles and an abundance curve, read by ProceduralIslands
 * when decorating islands.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ProceduralObject", menuName = "Procedural Object")]
public class ProceduralObject : ScriptableObject
{
    public float maxSizeExtreme;
    [Space(10)]

    public AnimationCurve abundanceCurve;

    [Space(20)]
    public GameObject[] variants;

    [Space(20)]
    public bool color1IsLeaf;
    public int[] color1RendererIndices;
    public int[] color2RendererIndices;

    [Space(20)]
    public Biome[] biomes;
    [System.Serializable]
    public struct Biome
    {
        public Biomes.Biome biome;
    }

    [Space(20)]
    public float minSize = 1;
    public float maxSize = 1;
    public float minMass = 1;
    public float maxMass = 1;

    public float yDisplacement = -0.5f;
}
