/*
 * Streams a grid of 500-unit chunks around the first player and fills new ones with islands or
 * other spawned content. Each Update passes at most one queued generation result to its OnDequeue.
 * Then UpdateChunks loads chunks in square rings out to chunkViewDistance, unloads those left
 * behind and starts a coroutine that prunes cleanupList. Islands are built from seeded weighted
 * settings and come back through QueueIsland; InstantiateIsland builds their top and bottom meshes
 * and decorates them with rocks, trees and bushes. The static chunks dictionary and the global
 * Random state, reseeded at several points, are shared by all these steps.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class ProceduralIslands : MonoBehaviour
{
    /// <summary>
    /// Inspector entry for a non-island chunk type: when a new chunk's roll selects it, spawnMethod
    /// is invoked with the chunk coordinate instead of generating an island.
    /// </summary>
    [System.Serializable]
    public class ChunkObject
    {
        public string name;
        /// <summary>
        /// Compared against a 0–100 roll after the list is sorted ascending, so it acts as a
        /// cumulative threshold: this entry's real chance is its value minus the previous entry's
        /// value.
        /// </summary>
        [Range(0, 100)] public float spawnChance;
        public UnityEvent<Vector2Int> spawnMethod;

        public ChunkObject(string name, float spawnChance)
        {
            this.name = name;
            this.spawnChance = spawnChance;
            // Starts with no listeners, so invoking it does nothing until one is added.
            spawnMethod = new UnityEvent<Vector2Int>();
        }
    }

    private void OnValidate()
    {
        // Vertex count follows island size, e.g. a size magnitude of 10 gives 150 vertices; the
        // floor of 3 keeps very small sizes from going below a triangle's worth.
        customIslandSettings.vertices = Mathf.RoundToInt(customIslandSettings.size.magnitude * 15);
        if (customIslandSettings.vertices < 3)
        {
            customIslandSettings.vertices = 3;
        }
    }

    /// <summary>
    /// Filled by the QueueIsland callback and drained one entry per Update, so finishing islands is
    /// spread over frames; Update also accepts a null entry.
    /// </summary>
    private readonly Queue<IChunkObject> islandGenerationQueue = new Queue<IChunkObject>();

    /// <summary>
    /// Bounds fed through the animation curves in RandomSettings; noise scale and both heights are
    /// later multiplied by the drawn size.
    /// </summary>
    [Space(10)] public int minIslandSize = 10;
    public int maxIslandSize = 150;
    public float minNoiseScale = 0.03f;
    public float maxNoiseScale = 0.7f;
    public float minTopHeight = 0.08f;
    public float maxTopHeight = 0.24f;
    public float minBottomHeight = 0.2f;
    public float maxBottomHeight = 0.6f;
    public int minOctaves = 4;
    public int maxOctaves = 6;
    public float minPersistence = 0.8f;
    public float maxPersistence = 8f;
    public float minLacunarity = 0.5f;
    public float maxLacunarity = 3.25f;
    /// <summary>
    /// Settings and inspector-picked object choices used only for the island at chunk (0,0), in
    /// place of random draws; customIslandTree and customIslandBush index into trees and bushes.
    /// </summary>
    public Island.Settings customIslandSettings;
    public int customIslandTree;
    public int customIslandBush;
    public int customIslandTreeSubtypes;
    public int customIslandBushSubtypes;
    public float customIslandTreeAbundance;
    public float customIslandBushAbundance;
    public float customIslandTreeScale;
    public float customIslandBushScale;
    public Color customIslandTreeColor;
    public Color customIslandBushColor;
    /// <summary>
    /// Vertical range for RandomHeight, which places non-origin islands inside their chunk.
    /// </summary>
    public static float minHeight = -230f;
    public static float maxHeight = 260f;
    public static ProceduralIslands instance;
    public Material vertexColorsMaterial;

    public const float shadowColorSaturation = 0.41f;
    public const float shadowColorValue = 0.14f;
    public const float shadowColorValueThreshold = 0.26f;

    public int startingIslandSeed;
    public Vector3 startingIslandPosition;

    /// <summary>
    /// Every coordinate visited keeps an entry here; EmptyChunkObject marks chunks with nothing
    /// built yet, including ones whose island is still generating.
    /// </summary>
    public static Dictionary<Vector2Int, IChunkObject> chunks = new Dictionary<Vector2Int, IChunkObject>();
    /// <summary>
    /// Coordinates loaded in the most recent pass; chunks dropped from this list are unloaded.
    /// </summary>
    public List<Vector2Int> activeChunks = new List<Vector2Int>();
    public List<ChunkObject> chunkObjects = new List<ChunkObject>();

    /// <summary>
    /// Side length of a chunk in world units; positions are divided or multiplied by it to convert
    /// between chunk and world coordinates.
    /// </summary>
    [Space(10)] public const int chunkSize = 500;
    public int chunkViewDistance;
    private Vector3 prevPlayerPosition;

    public AnimationCurve normalCurve;
    public AnimationCurve sizeCurve;
    public AnimationCurve heightCurve;

    [HideInInspector] public ProceduralRocks proceduralRocks;

    public static float RandomHeight => Random.Range(minHeight, maxHeight);

    /// <summary>
    /// Objects checked by CleanupObjects, which destroys those IsObjectClean rejects.
    /// </summary>
    public static List<GameObject> cleanupList = new List<GameObject>();
    private bool cleaningUp;
    public int maxObjectDistanceFromPlayer;
    public int minObjectHeight;

    /// <summary>
    /// Candidate object types; GenerateObjects picks one whose biome list includes the island's
    /// biome.
    /// </summary>
    [Space(10)] [Space(20)] public ProceduralObject[] trees;
    public ProceduralObject[] bushes;
    public int minObjectSubtypes;
    public int maxObjectSubtypes;
    /// <summary>
    /// Scales abundanceCurve results into a fraction of mesh vertices, e.g. a curve value of 2
    /// gives 0.02.
    /// </summary>
    public float objectAbundanceMultiplier = 0.01f;
    public AnimationCurve objectWeightingCurve;
    /// <summary>
    /// Lerp weight toward the mesh's face color: 0 keeps the jittered random color, 1 uses the mesh
    /// color.
    /// </summary>
    [Range(0f, 1f)] public float foliageVertexColorWeighting = 0.6f;
    [Range(0f, 1f)] public float foliageColorJitter = 0.2f;
    [Range(0f, 1f)] public float woodVertexColorWeighting = 0.2f;
    [Range(0f, 1f)] public float woodColorJitter;
    public Color woodBaseColor;
    /// <summary>
    /// Weight of the mixed wood color against woodBaseColor: 0 gives pure woodBaseColor, 1 ignores
    /// it.
    /// </summary>
    [Range(0f, 1f)] public float woodBaseColorWeight;
    public AnimationCurve objectScaleCurve;
    public float objectScaleJitter;

    private void Awake()
    {
        instance = this;
        Resource.woodObject = Resources.Load<GameObject>("GameObjects/ResourceWood");
        Resource.fiberObject = Resources.Load<GameObject>("GameObjects/ResourceFiber");
        Resource.stoneObject = Resources.Load<GameObject>("GameObjects/ResourceStone");
        Resource.metalObject = Resources.Load<GameObject>("GameObjects/ResourceMetal");
        // Game time stays paused until the origin island is instantiated, which sets timeScale
        // back to 1.
        Time.timeScale = 0;
    }

    private void Start()
    {
        // Must run before any chunk is loaded, since the spawn roll in UpdateChunks relies on
        // ascending order.
        SortChunkObjects();
        proceduralRocks = GetComponent<ProceduralRocks>();

        prevPlayerPosition = Vector3.forward;

        // The placeholder goes in before generation starts, so the first UpdateChunks finds the
        // origin and neither rolls nor generates a second island there.
        chunks.Add(Vector2Int.zero, new EmptyChunkObject());
        IslandGenerator.GenerateIsland(customIslandSettings, Vector2Int.zero, QueueIsland);

        // Reseeds from the clock so later chunk rolls and island settings differ between runs.
        Random.InitState((int) System.DateTime.Now.Ticks);

        // Passing false skips the movement check so the chunks around the player load at once.
        UpdateChunks(false);
    }

    /// <summary>
    /// Sorts into ascending spawn chance, which the spawn roll depends on; after each swap it steps
    /// back, so a smaller entry keeps moving down until it is in order.
    /// </summary>
    private void SortChunkObjects()
    {
        for (int i = 0; i < chunkObjects.Count; i++)
        {
            if (i < chunkObjects.Count - 1 && chunkObjects[i].spawnChance > chunkObjects[i+1].spawnChance)
            {
                var chunkObject = chunkObjects[i];
                chunkObjects[i] = chunkObjects[i + 1];
                chunkObjects[i + 1] = chunkObject;
                // Setting i to i-2 and letting the loop add 1 rechecks the previous pair; the -1
                // floor restarts at 0. E.g. [50,10,30]: the swap at 0 gives [10,50,30] and
                // restarts at 0, the swap at 1 gives [10,30,50] and rechecks pair 0.
                i = Mathf.Max(i - 2, -1);
            }
        }
    }

    private void Update()
    {
        if (islandGenerationQueue.Count > 0)
        {
            IChunkObject island = islandGenerationQueue.Dequeue();
            // A null result still refreshes chunks, but OnDequeue is skipped.
            if (island == null)
            {
                Debug.Log("Island generation returned Null");
                UpdateChunks(true);
                return;
            }
            island.OnDequeue();
        }

        // Runs every frame; with true it only rescans when the first player's position changed
        // since the last call.
        UpdateChunks(true);
    }

    private void UpdateChunks(bool checkPlayerPos)
    {
        HashSet<Vector2Int> activatedChunks = new HashSet<Vector2Int>();

        // Marks a coordinate as needed this pass. A new coordinate gets an empty placeholder
        // first, so later passes call Load on it instead of rolling again while its content is
        // still being built.
        void LoadChunk(Vector2Int coordinate)
        {
            if (!activeChunks.Contains(coordinate))
            {
                if (chunks.ContainsKey(coordinate))
                {
                    chunks[coordinate].Load();
                }
                else
                {
                    chunks.Add(coordinate, new EmptyChunkObject());

                    bool chunkSpawned = false;
                    // Picks the first entry in ascending order whose chance is at least the roll;
                    // e.g. chances 5 and 20 with a roll of 12 invoke the second entry, a roll of 3
                    // the first, and a roll of 50 falls through to island generation.
                    float random = Random.Range(0f, 100f);

                    for (int i = 0; i < chunkObjects.Count; i++)
                    {
                        if (random <= chunkObjects[i].spawnChance)
                        {
                            chunkObjects[i].spawnMethod.Invoke(coordinate);
                            chunkSpawned = true;
                            break;
                        }
                    }

                    if (!chunkSpawned)
                    {
                        BeginIslandGeneration(coordinate);
                    }
                }

                activeChunks.Add(coordinate);
            }

            activatedChunks.Add(coordinate);
        }

        bool removeChunks = false;

        //if the player has moved or if this is the first time loading, go through the chunks around the player and activate the ones that are within range
        if (!checkPlayerPos || Vector3.Distance(FloatingWorldOrigin.players[0].localPosition, prevPlayerPosition) != 0)
        {
            removeChunks = true;
            // Floor rather than truncation keeps negative positions in the right chunk, e.g. x =
            // -1 maps to chunk -1 and x = 1200 to chunk 2.
            Vector2Int localChunkCoords = new Vector2Int(Mathf.FloorToInt(FloatingWorldOrigin.players[0].localPosition.x / chunkSize), Mathf.FloorToInt(FloatingWorldOrigin.players[0].localPosition.z / chunkSize));
            Vector2Int coordinate = localChunkCoords;
                
            LoadChunk(coordinate);
            // Ring i starts at the corner (+i, +i) and walks down, left, up and right 2i steps
            // each, visiting all 8i cells of its perimeter once and ending at its start; with the
            // center, a view distance of 2 covers 25 chunks.
            for (int i = 1; i <= chunkViewDistance; i++)
            {
                coordinate.x = localChunkCoords.x + i;
                coordinate.y = localChunkCoords.y + i;

                for (int j = 0; j < i * 2; j++)
                {
                    LoadChunk(coordinate);
                    coordinate.y -= 1;
                }
                for (int j = 0; j < i * 2; j++)
                {
                    LoadChunk(coordinate);
                    coordinate.x -= 1;
                }
                for (int j = 0; j < i * 2; j++)
                {
                    LoadChunk(coordinate);
                    coordinate.y += 1;
                }
                for (int j = 0; j < i * 2; j++)
                {
                    LoadChunk(coordinate);
                    coordinate.x += 1;
                }
            }
        }

        // Stored on every call so the next movement check compares against this frame.
        prevPlayerPosition = FloatingWorldOrigin.players[0].localPosition;

        //if the player has moved, get rid of the chunks that are too far away from the player
        if (removeChunks)
        {
            // Anything not visited this pass is out of range; placeholders have nothing to unload
            // but are still dropped from the active list.
            for (int i = 0; i < activeChunks.Count; i++)
            {
                if (!activatedChunks.Contains(activeChunks[i]))
                {
                    if (!(chunks[activeChunks[i]] is EmptyChunkObject))
                    {
                        chunks[activeChunks[i]].Unload();
                    }
                    activeChunks.RemoveAt(i);
                    // Steps back after RemoveAt so the element shifted into this slot is not
                    // skipped.
                    i--;
                    // One run at a time: a second would index past the entries the first removes.
                    if (!cleaningUp)
                    {
                        StartCoroutine(CleanupObjects());
                    }
                }
            }
        }
    }

    public static Vector3 RandomPositionInChunk(Vector2Int coordinate)
    {
        // Integer ranges with an exclusive upper end, e.g. coordinate (2, -1) gives x in [1000,
        // 1500) and z in [-500, 0), with a random height between minHeight and maxHeight.
        return new Vector3(Random.Range(coordinate.x * chunkSize, coordinate.x * chunkSize + chunkSize), RandomHeight, Random.Range(coordinate.y * chunkSize, coordinate.y * chunkSize + chunkSize));
    }

    //This function takes the mesh data and puts it on a mesh renderer
    public void InstantiateIsland(Island island)
    {
        // Finishing the origin island is what unpauses the game paused in Awake.
        if (island.Coordinate == Vector2Int.zero)
        {
            Time.timeScale = 1;
            FindObjectOfType<StartMenu>().StartDestroyLoadingObjectCoroutine();
        }

        island.topGameObject = new GameObject("Island " + island.Coordinate.ToString() + " (Top)");
        // Parented to the floating origin, so positions set below are local to it and move with
        // it.
        island.topGameObject.transform.parent = FloatingWorldOrigin.origin;

        if (island.Coordinate == Vector2Int.zero)
        {
            island.topGameObject.transform.localPosition = startingIslandPosition;
        }
        else
        {
            island.topGameObject.transform.localPosition = RandomPositionInChunk(island.Coordinate);
        }

        Mesh topMesh = island.topMeshData.CreateMesh();

        void AddMeshComponents(GameObject gameObject, Mesh mesh)
        {
            MeshFilter filter = gameObject.AddComponent<MeshFilter>();
            filter.mesh = mesh;

            MeshRenderer renderer = gameObject.AddComponent<MeshRenderer>();
            renderer.material = vertexColorsMaterial;

            MeshCollider collider = gameObject.AddComponent<MeshCollider>();
            collider.sharedMesh = mesh;
        }

        AddMeshComponents(island.topGameObject, topMesh);

        island.bottomGameObject = new GameObject("Island " + island.Coordinate.ToString() + " (Bottom)");
        island.bottomGameObject.transform.parent = FloatingWorldOrigin.origin;

        Mesh bottomMesh = island.bottomMeshData.CreateMesh();
        AddMeshComponents(island.bottomGameObject, bottomMesh);

        // Rotating 180° about X flips y and z, and the -1 z scale flips z back, so the bottom mesh
        // ends up mirrored vertically under the top one.
        island.bottomGameObject.transform.eulerAngles = new Vector3(180, 0, 0);
        island.bottomGameObject.transform.localScale = new Vector3(1, 1, -1);

        // With the origin at world zero and an unscaled top object this is topY + topMin +
        // bottomMin; after the vertical mirror, the bottom mesh's vertex at height bottomMin lands
        // at topY + topMin, the top mesh's lowest point.
        island.bottomGameObject.transform.localPosition = new Vector3(island.topGameObject.transform.localPosition.x,
                                                                       -island.topGameObject.transform.localPosition.y +
                                                                       island.topGameObject.transform.TransformPoint(Vector3.up * island.topMeshData.MinVertexHeight).y +
                                                                       island.topGameObject.transform.TransformPoint(Vector3.up * island.bottomMeshData.MinVertexHeight).y,
                                                                       island.topGameObject.transform.localPosition.z);

        // Replaces the EmptyChunkObject placeholder added when the chunk was first loaded, or in
        // Start for the origin.
        chunks[island.Coordinate] = island;

        // The player may have left while the island was generating; it is then kept but hidden
        // until the chunk loads again.
        if (!activeChunks.Contains(island.Coordinate))
        {
            chunks[island.Coordinate].SetActive(false);
        }

        proceduralRocks.GenerateRocksOnIsland(island, topMesh);

        // The origin island gets inspector-chosen objects; others draw trees and bushes with seed
        // offsets 1 and 2, so the two passes differ but repeat for the same island seed.
        if (island.Coordinate == Vector2Int.zero)
        {
            GenerateObjectsNotRandom(island, topMesh);
        }
        else
        {
            GenerateObjects(island, topMesh, trees, 1);
            GenerateObjects(island, topMesh, bushes, 2);
        }
    }

    public void QueueIsland(IChunkObject island)
    {
        // Passed as the completion callback to IslandGenerator, so finished islands reach Update
        // through this queue.
        islandGenerationQueue.Enqueue(island);
    }

    public Island.Settings RandomSettings()
    {
        // The seed is drawn from the current state and then used to reseed, so every later draw in
        // this method follows from the stored seed.
        int seed = Random.Range(-100000, 100000);
        Random.InitState(seed);
        Island.Settings.ColorMap colors = new Island.Settings.ColorMap(Random.ColorHSV(), Random.ColorHSV(), Random.ColorHSV());
        // Size is truncated to int; noise scale and both heights below are multiplied by it, e.g.
        // size 100 with a top height draw of 0.1 gives 10.
        int size = (int)WeightedRandom(sizeCurve, minIslandSize, maxIslandSize);

        return new Island.Settings(
          seed,
          size,
          WeightedRandom(normalCurve, minNoiseScale, maxNoiseScale) * size,
          WeightedRandom(heightCurve, minTopHeight, maxTopHeight) * size,
          WeightedRandom(heightCurve, minBottomHeight, maxBottomHeight) * size,
          Mathf.RoundToInt(WeightedRandom(normalCurve, minOctaves, maxOctaves)),
          WeightedRandom(normalCurve, minPersistence, maxPersistence),
          WeightedRandom(normalCurve, minLacunarity, maxLacunarity),
          WeightedRandom(normalCurve, 0, 1),
          colors);
    }

    public Island.Settings RandomSettings(int seed)
    {
        // Unlike the parameterless overload, noise scale here is a uniform Random.Range draw
        // rather than going through normalCurve.
        Random.InitState(seed);
        Island.Settings.ColorMap colors = new Island.Settings.ColorMap(Random.ColorHSV(), Random.ColorHSV(), Random.ColorHSV());
        int size = (int)WeightedRandom(sizeCurve, minIslandSize, maxIslandSize);

        Island.Settings settings = new Island.Settings(
          seed,
          size,
          Random.Range(minNoiseScale, maxNoiseScale) * size,
          WeightedRandom(heightCurve, minTopHeight, maxTopHeight) * size,
          WeightedRandom(heightCurve, minBottomHeight, maxBottomHeight) * size,
          Mathf.RoundToInt(WeightedRandom(normalCurve, minOctaves, maxOctaves)),
          WeightedRandom(normalCurve, minPersistence, maxPersistence),
          WeightedRandom(normalCurve, minLacunarity, maxLacunarity),
          WeightedRandom(normalCurve, 0, 1),
          colors);

        // Reseeds from the clock afterwards so draws after this call do not follow the fixed seed.
        Random.InitState((int)System.DateTime.Now.Ticks);

        return settings;
    }

    private static float WeightedRandom(AnimationCurve curve, float min, float max)
    {
        // The curve reshapes a uniform draw; a curve value of 0.5 with min 10 and max 150 gives
        // 80, and curve values outside 0–1 land outside the range.
        return curve.Evaluate(Random.value) * (max - min) + min;
    }

    public void GenerateObjects(
        IChunkObject chunkObject,
        Mesh mesh,
        ProceduralObject[] proceduralObjects,
        int seedIncrease)
    {
        // Reseeding ties the chosen type, counts, placement and colors to the chunk's seed, so the
        // same island gets the same objects.
        Random.InitState(chunkObject.Seed + seedIncrease);

        ProceduralObject proceduralObject = null;
        List<int> indices = Enumerable.Range(0, proceduralObjects.Length).ToList();
        bool validObjectFound = false;
        // Tries candidates in random order, removing each one tried, until one lists the chunk's
        // biome; at least one must match, since the steps below read from proceduralObject.
        while (!validObjectFound && indices.Count > 0)
        {
            int index = indices[Random.Range(0, indices.Count)];
            
            for (int i = 0; i < proceduralObjects[index].biomes.Length; i++)
            {
                if (proceduralObjects[index].biomes[i].biome == chunkObject.GetBiome())
                {
                    proceduralObject = proceduralObjects[index];
                    validObjectFound = true;
                    break;
                }
            }
            
            indices.Remove(index);
        }

        // Integer Random.Range excludes the upper end, so subtypes run from minObjectSubtypes to
        // maxObjectSubtypes - 1.
        int subtypes = Random.Range(minObjectSubtypes, maxObjectSubtypes);
        float abundance = proceduralObject.abundanceCurve.Evaluate(Random.value) * objectAbundanceMultiplier;
        Color randColor = Random.ColorHSV();
        // Indices of triangles still free; each placed object removes its triangle so no two share
        // one.
        List<int> triangles = Enumerable.Range(0, mesh.triangles.Length / 3).ToList();

        float totalWeight = 0;
        for (int i = 0; i < subtypes; i++)
        {
            var weight = objectWeightingCurve.Evaluate(Random.value);
            // Caps the running total at 1, e.g. draws of 0.7 and 0.6 become 0.7 and 0.3, and any
            // later subtype gets 0.
            if (totalWeight + weight > 1)
            {
                weight = 1 - totalWeight;
            }

            totalWeight += weight;

            SpawnObject(weight);
        }

        void SpawnObject(float weight)
        {
            float maxSize = chunkObject.GetBiome() == Biomes.Biome.Exotic
                    ? proceduralObject.maxSizeExtreme
                    : proceduralObject.maxSize;

            float size = objectScaleCurve.Evaluate(Random.value) * (maxSize - proceduralObject.minSize) + proceduralObject.minSize;
            float massDifference = proceduralObject.maxMass - proceduralObject.minMass;

            // Objects per subtype scale with vertex count, e.g. weight 0.5, abundance 0.02 and
            // 3000 vertices give 30.
            int count = (int)(weight * abundance * mesh.vertices.Length);
            if (count > mesh.vertices.Length)
            {
                count = mesh.vertices.Length;
            }

            for (int j = 0; j < count; j++)
            {
                int index = Random.Range(0, triangles.Count);
                int triangle = triangles[index];
                // The triangle index times 3 is used directly as a vertex index, which requires
                // the mesh to store three unshared vertices per triangle in order.
                triangle *= 3;
                // Index values are unique, so removing by value drops exactly this entry.
                triangles.Remove(triangles[index]);

                // Centroid of the triangle, in the chunk object's local space since the object is
                // parented there below.
                Vector3 position = (mesh.vertices[triangle] + mesh.vertices[triangle + 1] + mesh.vertices[triangle + 2]) / 3;
                position += proceduralObject.yDisplacement * Vector3.up;

                Vector3 normal = Vector3.Cross(
                  mesh.vertices[triangle + 1] - mesh.vertices[triangle],
                  mesh.vertices[triangle + 2] - mesh.vertices[triangle]);

                // Tilt is halfway between upright and the face normal, combined with a random spin
                // about the vertical axis.
                Transform transform = Object.Instantiate(
                  proceduralObject.variants[Random.Range(0, proceduralObject.variants.Length)],
                  Vector3.zero,
                  Quaternion.Lerp(
                    Quaternion.FromToRotation(Vector3.up, normal),
                    Quaternion.identity,
                    0.5f) * Quaternion.Euler(0, Random.Range(-360, 360), 0),
                chunkObject.GetGameObject().transform).transform;

                transform.localPosition = position;

                float finalSize = (size + ((Random.value * 2 - 1) * objectScaleJitter));
                transform.localScale *= finalSize;

                if (massDifference > 0)
                    transform.GetComponent<Extractable>().mass = ((finalSize - proceduralObject.minSize) / (proceduralObject.maxSize - proceduralObject.minSize)) * massDifference + proceduralObject.minMass;

                Color color1Jitter = new Color(
                  randColor.r + (Random.value * 2 - 1) * foliageColorJitter,
                  randColor.g + (Random.value * 2 - 1) * foliageColorJitter,
                  randColor.b + (Random.value * 2 - 1) * foliageColorJitter);

                Color color2Jitter = new Color(
                  randColor.r + (Random.value * 2 - 1) * woodColorJitter,
                  randColor.g + (Random.value * 2 - 1) * woodColorJitter,
                  randColor.b + (Random.value * 2 - 1) * woodColorJitter);

                // mesh.colors[triangle] is the color of the triangle's first vertex; foliage pulls
                // a jittered random color toward it.
                Color color1 = Color.Lerp(color1Jitter, mesh.colors[triangle], foliageVertexColorWeighting);
                // Wood pulls its jittered color toward the face color, then blends from
                // woodBaseColor by woodBaseColorWeight.
                Color color2 = Color.Lerp(
                  woodBaseColor,
                  Color.Lerp(color2Jitter, mesh.colors[triangle], woodVertexColorWeighting),
                  woodBaseColorWeight);

                // Renderer.material gives each object its own material instance, so these colors
                // do not spread to other objects.
                Material material = transform.GetComponent<Renderer>().material;
                Color mainResultColor = proceduralObject.color1IsLeaf ? color1 : color2;
                material.SetColor("MainColor", mainResultColor);
                material.SetColor("ShadowColor", SetColorSV(mainResultColor));

                // A first child with a renderer is treated as leaves and always gets the foliage
                // color.
                if (transform.childCount > 0 && transform.GetChild(0).TryGetComponent<Renderer>(out Renderer leafRenderer))
                {
                    leafRenderer.material.SetColor("MainColor", color1);
                    leafRenderer.material.SetColor("ShadowColor", SetColorSV(color1));
                }
            }
        }
    }

    /// <summary>
    /// Origin-island version of GenerateObjects: tree and bush types, abundance input, color and
    /// scale come from the customIsland fields, while subtype weights, placement and jitter still
    /// come from the seeded generator.
    /// </summary>
    public void GenerateObjectsNotRandom(IChunkObject chunkObject, Mesh mesh)
    {
        // Shared with the local SpawnObject, which reads the weight set just before each call.
        float weight;
        Random.InitState(chunkObject.Seed);

        ProceduralObject proceduralObject = trees[customIslandTree];

        float abundance = proceduralObject.abundanceCurve.Evaluate(customIslandTreeAbundance) * objectAbundanceMultiplier;
        Color randColor = customIslandTreeColor;
        List<int> triangles = Enumerable.Range(0, mesh.triangles.Length / 3).ToList();

        float totalWeight = 0;
        for (int i = 0; i < customIslandTreeSubtypes; i++)
        {
            weight = objectWeightingCurve.Evaluate(Random.value);
            if (totalWeight + weight > 1)
            {
                weight = 1 - totalWeight;
            }

            totalWeight += weight;

            SpawnObject(customIslandTreeScale);
        }



        proceduralObject = bushes[customIslandBush];

        abundance = proceduralObject.abundanceCurve.Evaluate(customIslandBushAbundance) * objectAbundanceMultiplier;
        randColor = customIslandBushColor;
        // The triangle list is rebuilt, so bushes may land on triangles already used by trees.
        triangles = Enumerable.Range(0, mesh.triangles.Length / 3).ToList();

        totalWeight = 0;
        for (int i = 0; i < customIslandBushSubtypes; i++)
        {
            weight = objectWeightingCurve.Evaluate(Random.value);
            if (totalWeight + weight > 1)
            {
                weight = 1 - totalWeight;
            }

            totalWeight += weight;

            SpawnObject(customIslandBushScale);
        }



        void SpawnObject(float customScale)
        {
            float maxSize = chunkObject.GetBiome() == Biomes.Biome.Exotic
                    ? proceduralObject.maxSizeExtreme
                    : proceduralObject.maxSize;

            // customScale replaces the random draw as the input to objectScaleCurve.
            float size = objectScaleCurve.Evaluate(customScale) * (maxSize - proceduralObject.minSize) + proceduralObject.minSize;
            float massDifference = proceduralObject.maxMass - proceduralObject.minMass;

            int count = (int)(weight * abundance * mesh.vertices.Length);
            if (count > mesh.vertices.Length)
            {
                count = mesh.vertices.Length;
            }

            for (int i = 0; i < count; i++)
            {
                int index = Random.Range(0, triangles.Count);
                int triangle = triangles[index];
                triangle *= 3;
                triangles.Remove(triangles[index]);

                Vector3 position = (mesh.vertices[triangle] + mesh.vertices[triangle + 1] + mesh.vertices[triangle + 2]) / 3;
                position += proceduralObject.yDisplacement * Vector3.up;

                Vector3 normal = Vector3.Cross(
                  mesh.vertices[triangle + 1] - mesh.vertices[triangle],
                  mesh.vertices[triangle + 2] - mesh.vertices[triangle]);

                Transform transform = Object.Instantiate(
                  proceduralObject.variants[Random.Range(0, proceduralObject.variants.Length)],
                  Vector3.zero,
                  Quaternion.Lerp(
                    Quaternion.FromToRotation(Vector3.up, normal),
                    Quaternion.identity,
                    0.5f) * Quaternion.Euler(0, Random.Range(-360, 360), 0),
                chunkObject.GetGameObject().transform).transform;

                transform.localPosition = position;

                float finalSize = (size + ((Random.value * 2 - 1) * objectScaleJitter));
                transform.localScale *= finalSize;

                if (massDifference > 0)
                    transform.GetComponent<Extractable>().mass = ((finalSize - proceduralObject.minSize) / (proceduralObject.maxSize - proceduralObject.minSize)) * massDifference + proceduralObject.minMass;

                Color color1Jitter = new Color(
                  randColor.r + (Random.value * 2 - 1) * foliageColorJitter,
                  randColor.g + (Random.value * 2 - 1) * foliageColorJitter,
                  randColor.b + (Random.value * 2 - 1) * foliageColorJitter);

                Color color2Jitter = new Color(
                  randColor.r + (Random.value * 2 - 1) * woodColorJitter,
                  randColor.g + (Random.value * 2 - 1) * woodColorJitter,
                  randColor.b + (Random.value * 2 - 1) * woodColorJitter);

                Color color1 = Color.Lerp(color1Jitter, mesh.colors[triangle], foliageVertexColorWeighting);
                Color color2 = Color.Lerp(
                  woodBaseColor,
                  Color.Lerp(color2Jitter, mesh.colors[triangle], woodVertexColorWeighting),
                  woodBaseColorWeight);

                Material material = transform.GetComponent<Renderer>().material;
                Color mainResultColor = proceduralObject.color1IsLeaf ? color1 : color2;
                material.SetColor("MainColor", mainResultColor);
                material.SetColor("ShadowColor", SetColorSV(mainResultColor));

                if (transform.childCount > 0 && transform.GetChild(0).TryGetComponent<Renderer>(out Renderer leafRenderer))
                {
                    leafRenderer.material.SetColor("MainColor", color1);
                    leafRenderer.material.SetColor("ShadowColor", SetColorSV(color1));
                }
            }
        }
    }

    /// <summary>
    /// Shadow tint keeps the hue at a fixed saturation; dark inputs get darker shadows, e.g.
    /// value 0.2 gives shadow value 0.14 - 0.06 = 0.08.
    /// </summary>
    public static Color SetColorSV(Color color)
    {
        Color.RGBToHSV(color, out float h, out float s, out float v);
        Color result;
        if (v < shadowColorValueThreshold)
        {
            v = (shadowColorValue - (shadowColorValueThreshold - v));
            // Clamped at 0, e.g. value 0.05 gives 0.14 - 0.21 = -0.07, stored as 0.
            if (v < 0) v = 0;
            result = Color.HSVToRGB(h, shadowColorSaturation, v);
        }
        else
        {
            // Every input at or above the threshold gets the same shadow value.
            result = Color.HSVToRGB(h, shadowColorSaturation, shadowColorValue);
        }
        return result;
    }

    public void BeginIslandGeneration(Vector2Int coordinate)
    {
        // The island arrives later via QueueIsland; the chunk keeps its placeholder until then.
        IslandGenerator.GenerateIsland(RandomSettings(), coordinate, QueueIsland);
    }

    public void GenerateRockIsland(Vector2Int coordinate)
    {
        // Its public Vector2Int signature matches ChunkObject.spawnMethod, so it can be bound as a
        // chunk spawn target.
        RockIsland.Generate(coordinate);
    }

    public IEnumerator CleanupObjects()
    {
        cleaningUp = true;
        // Walks backwards, one object per frame, so removals do not shift entries not yet visited
        // and the work is spread over frames.
        for (int i = cleanupList.Count - 1; i >= 0; i--)
        {
            GameObject gameObject = cleanupList[i];

            // True from IsObjectClean means the object is kept.
            if (!IsObjectClean(gameObject))
            {
                cleanupList.Remove(gameObject);
                Destroy(gameObject);
            }

            yield return null;
        }
        cleaningUp = false;
    }

    private bool IsObjectClean(GameObject gameObject)
    {
        // Height is measured against the floating origin, so the check is unaffected by origin
        // shifts.
        if (gameObject.transform.position.y - FloatingWorldOrigin.origin.position.y < minObjectHeight)
        {
            return false;
        }

        for (int i = 0; i < FloatingWorldOrigin.players.Count; ++i)
        {
            // Subtracting the origin's position puts the object in the same frame as the players'
            // local positions, provided the origin is not rotated or scaled.
            if (Vector3.Distance(
                gameObject.transform.position - FloatingWorldOrigin.origin.position,
                FloatingWorldOrigin.players[i].localPosition) < maxObjectDistanceFromPlayer)
                return true;
        }

        // Objects neither too low nor near a player survive only as part of an airship group
        // holding an active RespawnStation.
        if (gameObject.TryGetComponent(out IAirshipPart airshipPart))
        {
            for (int i = 0; i < airshipPart.AirshipGroup.parts.Count; ++i)
            {
                if (airshipPart.AirshipGroup.parts[i] is RespawnStation station && station.isActive)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
