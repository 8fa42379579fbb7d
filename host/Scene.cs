/*
 * Builds the game's objects in code, from the inactive prefab root through the world and menus,
 * with Build as the only entry point. The static cube mesh and placeholder material are set first
 * in Build, and Box reads both, so every later Box shares them. The helpers stack: New makes and
 * parents an object, Rect and UI give it a RectTransform and a component, and Text, Button,
 * Slider, Picker and Dropdown add values and listeners that point at the scripts' public methods.
 * Build makes prefabs before the parts that take them: the part spawner before the player's death
 * script, and the player before the start menu.
 */
using System;
using Pigeon;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Mewlist.MassiveClouds;
using Button = Pigeon.Button;

/// <summary>
/// Builds in code what the game's one scene and its prefabs hold, with their inspector values and
/// the wiring of UI elements to the scripts' public methods, as Unity's serialized scene does.
/// Prefabs are kept under an inactive "Prefabs" root, so they are not in play; art is a plain box.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Mesh shared by every Box. Build sets it before the first Box call; an earlier call would
    /// give the MeshFilter a null mesh.
    /// </summary>
    static Mesh cube;
    /// <summary>
    /// Material shared by boxes, rocks and islands. The player's preview and outline materials are
    /// built from it.
    /// </summary>
    static Material placeholder;
    /// <summary>OptionsMenu's default cursor colours.</summary>
    static readonly Color innerColor = new Color(0.1472f, 0.14f, 0.98f), outerColor = new Color(0f, 0f, 0.09f, OptionsMenu.PlayerControls.cursorOuterColorAlpha);

    /// <summary>
    /// Order matters: the material and mesh come first, then prefabs, then world objects that copy
    /// or refer to those prefabs. The player is built last because the start menu needs it.
    /// </summary>
    public static void Build()
    {
        // Paired with EndSceneLoad at the end of Build, so all the objects below are created
        // between the two calls.
        EngineLoop.BeginSceneLoad();
        placeholder = new Material((Shader)null) { name = "Placeholder" };
        cube = CubeMesh();
        // Objects under this inactive root are inactive in the hierarchy, so no prefab plays.
        // Instantiate copies a prefab elsewhere.
        Transform prefabs = New("Prefabs", null).transform;
        prefabs.gameObject.SetActive(false);

        foreach (string resource in new[] { "Wood", "Fiber", "Stone", "Metal" })
        {
            // Resources are half-unit boxes at the prefab root's origin.
            GameObject resourceObject = Box("Resource" + resource, prefabs, Vector3.zero, Vector3.one * 0.5f);
            resourceObject.AddComponent<Resource>();
            resourceObject.AddComponent<Rigidbody>();
            // Each resource prefab is stored under its path, for example
            // "GameObjects/ResourceWood".
            Resources.Add("GameObjects/Resource" + resource, resourceObject);
        }
        // Kept as a prefab. One copy is placed in the world below, and the player's death script
        // is given the prefab itself.
        GameObject partSpawner = PartSpawner(prefabs);

        // Root of the moving world. The sky, pause menu, spawner copy and rope hang under it; the
        // islands and menus do not.
        FloatingWorldOrigin origin = New("Floating World Origin", null).AddComponent<FloatingWorldOrigin>();
        GameObject sky = New("Sky", origin.transform);
        Transform sun = New("Sun", sky.transform).transform;
        // Where the sky draws the sun: opposite the light's forward. Noon, as the Time Of Day slider starts.
        New("Sun Disc", sun).transform.localPosition = Vector3.back * 100f;
        // This equals AtmosPad.SetHour(12): (12 - 6) * 15 = 90 degrees on x, with -90 on y.
        sun.localRotation = Quaternion.Euler(90f, -90f, 0f);
        // AtmosPad turns this transform when SetHour is called.
        sky.AddComponent<AtmosPad>().sun = sun;
        // The clouds component sits on the sky object and becomes the menu's cloudRenderer. The
        // finished menu is given to the world origin.
        origin.pauseMenu = PauseMenu(origin.transform, sky.AddComponent<MassiveCloudsPhysicsCloud>());
        Islands(prefabs);
        // The copied spawner is active because its parent is active. In Awake, each Collectable
        // finds the AirshipGroup on its parent and adds itself to that group's parts.
        UnityEngine.Object.Instantiate(partSpawner, origin.transform).transform.localPosition = new Vector3(0f, 12f, 6f);
        RideableRope rope = New("Rideable Rope", origin.transform).AddComponent<RideableRope>();
        rope.transform.localPosition = new Vector3(-19f, 0f, 0f);
        rope.length = 8f;
        // The rope's line is drawn by a LineRenderer on a child object, not on the rope object
        // itself.
        rope.rope = new VertletRope { lineRenderer = New("Rope Line", rope.transform).AddComponent<LineRenderer>() };
        BoxCollider ropeCollider = rope.gameObject.AddComponent<BoxCollider>();
        ropeCollider.isTrigger = true;
        // The trigger is centred on the rope object and is twice the rope's length tall: with
        // length 8 it spans 16 units, 8 above and 8 below.
        ropeCollider.size = new Vector3(1f, 2f * rope.length, 1f);

        // Player returns the inactive player prefab, and the start menu keeps it as menu.player.
        StartMenu(Player(prefabs, partSpawner));
        EngineLoop.EndSceneLoad();
    }

    /// <summary>
    /// Components in the params list are added at construction. If no parent is given, the object
    /// stays at the scene root.
    /// </summary>
    static GameObject New(string name, Transform parent, params Type[] components)
    {
        GameObject gameObject = new GameObject(name, components);
        // Unity's bool conversion is false both for null and for a destroyed object.
        if (parent)
        {
            // With worldPositionStays false, the object keeps its local values, so position and
            // scale set afterwards are relative to the parent.
            gameObject.transform.SetParent(parent, false);
        }
        return gameObject;
    }

    static Mesh CubeMesh()
    {
        Vector3[] vertices = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            // Bits 0, 1 and 2 of i pick x, y and z. For example, i = 5 (binary 101) gives (0.5,
            // -0.5, 0.5). The eight corners make a unit cube centred on the origin.
            vertices[i] = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f);
        }
        Mesh mesh = new Mesh { name = "Cube", vertices = vertices };
        // Two triangles per face over six faces, 36 indices in all. For example, 0,2,3 and 0,3,1
        // cover the four corners whose z is -0.5. No normals or UVs are set.
        mesh.triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 };
        return mesh;
    }

    /// <summary>
    /// A placeholder box: a cube mesh with a renderer and a box collider.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        // The collider is added with the mesh components, so every box is both drawn and solid.
        GameObject box = New(name, parent, typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
        box.GetComponent<MeshFilter>().sharedMesh = cube;
        box.GetComponent<MeshRenderer>().sharedMaterial = placeholder;
        box.transform.localPosition = position;
        box.transform.localScale = scale;
        return box;
    }

    static RectTransform Rect(string name, Transform parent, Vector2 position, Vector2 size, Vector2? anchor = null)
    {
        RectTransform rect = (RectTransform)New(name, parent, typeof(RectTransform)).transform;
        // Both anchors are set to one point, by default the parent's centre. Then sizeDelta is the
        // rect's full size and anchoredPosition is measured from that point. With anchor (0, 0),
        // the position (1920, 1080) lies 1920 right of and 1080 above the parent's bottom-left
        // corner.
        rect.anchorMin = rect.anchorMax = anchor ?? new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = position;
        rect.sizeDelta = size;
        return rect;
    }

    static T UI<T>(string name, Transform parent, Vector2 position, Vector2 size, Vector2? anchor = null) where T : Component
    {
        return Rect(name, parent, position, size, anchor).gameObject.AddComponent<T>();
    }

    static TextMeshProUGUI Text(string name, Transform parent, Vector2 position, string text)
    {
        // Every label is 600 by 90 and centred on the given position.
        TextMeshProUGUI label = UI<TextMeshProUGUI>(name, parent, position, new Vector2(600f, 90f));
        label.text = text;
        return label;
    }

    static T Button<T>(string name, Transform parent, Vector2 position, UnityAction onClick, Vector2? anchor = null) where T : Button
    {
        // Every button is 600 by 120. Its Image is the graphic that the hover and click colours
        // tint.
        T button = UI<T>(name, parent, position, new Vector2(600f, 120f), anchor);
        button.graphic = button.gameObject.AddComponent<Image>();
        button.hoverColor = new Color(0.8f, 0.9f, 1f);
        button.clickColor = new Color(0.5f, 0.7f, 1f);
        // The label's text is the button's own name. Rebind buttons later take this label as their
        // text.
        Text(name + " Text", button.transform, Vector2.zero, name);
        // Callers pass null for buttons whose clicks other components handle: the rebind buttons,
        // the player select slots and the action hint.
        if (onClick != null)
        {
            button.OnClickDown.AddListener(onClick);
        }
        return button;
    }

    /// <summary>A cursor in OptionsMenu's default colours: the outer on the root, the inner on child 0.</summary>
    static Graphic Cursor(string name, Transform parent, Vector2 position)
    {
        // The outer image is anchored at the parent's bottom-left corner. The inner image, added
        // next, becomes its first child and is centred on it.
        Image cursor = UI<Image>(name, parent, position, new Vector2(48f, 48f), Vector2.zero);
        cursor.color = outerColor;
        UI<Image>(name + " Inner", cursor.transform, Vector2.zero, new Vector2(16f, 16f)).color = innerColor;
        return cursor;
    }

    static void OnHover(Component element, UnityAction onHover)
    {
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter };
        // The event data is ignored; only the entry is reported.
        entry.callback.AddListener(data => onHover());
        // A new EventTrigger is added on each call. Each element here is given one hover action.
        element.gameObject.AddComponent<EventTrigger>().triggers.Add(entry);
    }

    static EasySlider Slider(string name, Transform parent, Vector2 position, UnityAction<float> onChange, UnityAction onHover, float value)
    {
        Slider slider = UI<Slider>(name, parent, position, new Vector2(800f, 60f));
        // minValue keeps its default of 0, so every slider built here runs from 0 to 100.
        slider.maxValue = 100f;
        slider.value = value;
        EasySlider easySlider = slider.gameObject.AddComponent<EasySlider>();
        // The listener goes on the EasySlider, not on the Slider itself.
        easySlider.onValueChanged.AddListener(onChange);
        OnHover(slider, onHover);
        return easySlider;
    }

    static ColorPicker Picker(string name, Transform parent, Vector2 position, UnityAction onChange, UnityAction onHover, Color color)
    {
        ColorPicker picker = UI<ColorPicker>(name, parent, position, new Vector2(800f, 180f));
        foreach ((string channel, float value) in new[] { (" R", color.r), (" G", color.g), (" B", color.b) })
        {
            // The channel sliders keep the default 0 to 1 range, matching colour channels. Names
            // get " R", " G" and " B" added, for example "Inner Color 1 R".
            UI<Slider>(name + channel, picker.transform, Vector2.zero, new Vector2(800f, 60f)).value = value;
        }
        picker.onColorChanged.AddListener(onChange);
        OnHover(picker, onHover);
        return picker;
    }

    static TMP_Dropdown Dropdown(string name, Transform parent, Vector2 position, UnityAction<int> onChange, UnityAction onHover, int value, params string[] options)
    {
        TMP_Dropdown dropdown = UI<TMP_Dropdown>(name, parent, position, new Vector2(600f, 90f));
        foreach (string option in options)
        {
            // Options are added in the order given, so value is an index into that list. For
            // example, value 1 on the width list selects "1920".
            dropdown.options.Add(new TMP_Dropdown.OptionData(option));
        }
        dropdown.value = value;
        dropdown.onValueChanged.AddListener(onChange);
        OnHover(dropdown, onHover);
        return dropdown;
    }

    static GameObject PartSpawner(Transform prefabs)
    {
        // The spawner root holds the airship's Rigidbody and AirshipGroup, so the part boxes below
        // start as one airship.
        GameObject spawner = New("Part Spawner", prefabs, typeof(Rigidbody), typeof(AirshipGroup));
        // The newline makes two lines on each side, so GetTextLines gives 2 for the hull and 1 for
        // the balloon.
        Part<Collectable>("Hull", spawner.transform, new Vector3(0f, 0f, 0f), "Hull", "Mass\nArmour", "40\n3");
        Part<Collectable>("Balloon", spawner.transform, new Vector3(0f, 1f, 0f), "Balloon", "Lift", "60");
        // Part<T> requires T to derive from Collectable, so the station is also a part.
        Part<RespawnStation>("Respawn Station", spawner.transform, new Vector3(2f, 0f, 0f), "Respawn Station", "Respawn", "Here").respawnPoint = Vector3.up * 2f;
        return spawner;
    }

    /// <summary>
    /// Each part lists only its own box renderer.
    /// </summary>
    static T Part<T>(string name, Transform parent, Vector3 position, string title, string textLeft, string textRight) where T : Collectable
    {
        GameObject box = Box(name, parent, position, Vector3.one);
        T part = box.AddComponent<T>();
        part.renderers = new Renderer[] { box.GetComponent<MeshRenderer>() };
        part.title = title;
        part.textLeft = textLeft;
        part.textRight = textRight;
        return part;
    }

    static ProceduralObject Foliage(string name, Transform prefabs, float height, float minMass, float maxMass)
    {
        ProceduralObject foliage = ScriptableObject.CreateInstance<ProceduralObject>();
        foliage.name = name;
        // Abundance rises linearly from 0.5 at 0 to 1 at 1.
        foliage.abundanceCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 1f);
        // One entry for every Biomes.Biome value, so the object may grow in all four biomes.
        foliage.biomes = Array.ConvertAll((Biomes.Biome[])Enum.GetValues(typeof(Biomes.Biome)), biome => new ProceduralObject.Biome { biome = biome });
        foliage.minSize = 0.8f;
        foliage.maxSize = 1.5f;
        foliage.maxSizeExtreme = 3f;
        foliage.minMass = minMass;
        foliage.maxMass = maxMass;
        // True only when both masses are equal, as for the bush (1, 1) and not the tree (5, 20).
        foliage.color1IsLeaf = maxMass == minMass;
        foliage.variants = new GameObject[2];
        for (int i = 0; i < foliage.variants.Length; i++)
        {
            // Variant i is one unit taller than the one before: the tree's trunks are 8 and 9
            // high.
            GameObject variant = Box(name + " " + (i + 1), prefabs, Vector3.zero, new Vector3(0.5f, height + i, 0.5f));
            // The y scale 1/(height + i) undoes the trunk's stretch. For the 8-high trunk at 0.5
            // wide, the leaves end up 2 by 1 by 2 in world size. Local y 0.5 puts them at the
            // trunk's top face.
            Box("Leaves", variant.transform, Vector3.up * 0.5f, new Vector3(4f, 1f / (height + i), 4f));
            // Only objects with a mass range get a kinematic body and Extractable. The tree (5 to
            // 20) gets them; the bush (1 to 1) does not.
            if (maxMass > minMass)
            {
                variant.AddComponent<Rigidbody>().isKinematic = true;
                variant.AddComponent<Extractable>();
            }
            foliage.variants[i] = variant;
        }
        return foliage;
    }

    static void Islands(Transform prefabs)
    {
        // Placed at the scene root, not under the floating world origin.
        GameObject islandsObject = New("Procedural Islands", null);
        islandsObject.AddComponent<ProceduralRocks>().rockMaterial = placeholder;
        ProceduralIslands islands = islandsObject.AddComponent<ProceduralIslands>();
        islands.minIslandSize = 10;
        islands.maxIslandSize = 30;
        islands.customIslandSettings = new Island.Settings
        {
            seed = 1, size = new Vector2(20f, 20f), vertices = 424, noiseScale = 6f, topHeight = 4f, bottomHeight = 10f,
            octaves = 4, persistence = 0.5f, lacunarity = 2f, biomeValue = 0.5f,
            colorMap = new Island.Settings.ColorMap(new Color(0.3f, 0.6f, 0.2f), new Color(0.5f, 0.4f, 0.3f), new Color(0.4f, 0.35f, 0.3f)),
        };
        islands.customIslandTreeSubtypes = 2;
        islands.customIslandBushSubtypes = 2;
        islands.customIslandTreeAbundance = 1f;
        islands.customIslandBushAbundance = 1f;
        islands.customIslandTreeScale = 0.5f;
        islands.customIslandBushScale = 0.5f;
        islands.customIslandTreeColor = new Color(0.2f, 0.5f, 0.2f);
        islands.customIslandBushColor = new Color(0.3f, 0.6f, 0.3f);
        islands.vertexColorsMaterial = placeholder;
        islands.chunkViewDistance = 1;
        // The normal, size and height curves are the identity line from (0, 0) to (1, 1), and the
        // next line does the same for the two object curves.
        islands.normalCurve = islands.sizeCurve = islands.heightCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        islands.objectWeightingCurve = islands.objectScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        islands.maxObjectDistanceFromPlayer = 600;
        islands.minObjectHeight = -300;
        islands.trees = new[] { Foliage("Tree", prefabs, 8f, 5f, 20f) };
        islands.bushes = new[] { Foliage("Bush", prefabs, 1f, 1f, 1f) };
        islands.minObjectSubtypes = 1;
        islands.maxObjectSubtypes = 3;
        islands.woodBaseColor = new Color(0.4f, 0.3f, 0.2f);
        islands.woodBaseColorWeight = 0.5f;
        islands.objectScaleJitter = 0.1f;
        ProceduralIslands.ChunkObject rockIsland = new ProceduralIslands.ChunkObject("Rock Island", 20f);
        // When the rock island chunk object spawns, ProceduralIslands.GenerateRockIsland is
        // called.
        rockIsland.spawnMethod.AddListener(islands.GenerateRockIsland);
        islands.chunkObjects.Add(rockIsland);
    }

    static OptionsMenu PauseMenu(Transform parent, MassiveCloudsPhysicsCloud clouds)
    {
        Canvas canvas = New("Pause Canvas", parent, typeof(RectTransform)).AddComponent<Canvas>();
        // The panel is one full 3840 by 2160 screen, set 2160 above its anchor.
        OptionsMenu menu = UI<OptionsMenu>("Pause Menu", canvas.transform, new Vector2(0f, 2160f), new Vector2(3840f, 2160f));
        Transform panel = menu.transform;
        menu.canvas = canvas;
        menu.cloudRenderer = clouds;
        menu.animateInOutSpeed = 2f;
        menu.infoText = Text("Info Text", panel, new Vector2(1200f, 600f), "");
        // Every per-player array below has this many slots, and slot i belongs to player i.
        int players = 3;
        menu.controls = new RectTransform[players];
        menu.playerButtons = new OutlineThicknessButton[players];
        menu.cursorSensitivitySliders = new EasySlider[players];
        menu.lookSensitivitySliders = new EasySlider[players];
        menu.zoomSensitivitySliders = new EasySlider[players];
        menu.objectRotationSensitivitySliders = new EasySlider[players];
        menu.cursorColorInnerPickers = new ColorPicker[players];
        menu.cursorColorOuterPickers = new ColorPicker[players];
        menu.cursorSizePreviews = new Transform[players];
        for (int i = 0; i < players; i++)
        {
            // A per-pass copy. Lambdas that captured i directly could read a later value of the
            // loop variable rather than the player they belong to.
            int player = i;
            string number = " " + (i + 1);
            // Player buttons sit at x -1200, -600 and 0 for players 1 to 3.
            OutlineThicknessButton playerButton = Button<OutlineThicknessButton>("Player" + number, panel, new Vector2(-1200f + 600f * i, 900f), () => menu.SelectPlayer(player));
            playerButton.outline = UI<RectOutline>("Player" + number + " Outline", playerButton.transform, Vector2.zero, new Vector2(600f, 120f));
            playerButton.hoverThickness = 6f;
            playerButton.clickThickness = 10f;
            menu.playerButtons[i] = playerButton;
            // Each player's settings panel starts one panel width to the right.
            RectTransform controls = Rect("Player Settings" + number, panel, new Vector2(3840f, 0f), new Vector2(3840f, 1600f));
            menu.controls[i] = controls;
            menu.cursorSensitivitySliders[i] = Slider("Cursor Sensitivity" + number, controls, new Vector2(-1200f, 600f), menu.SetCursorSensitivity, menu.SetInfoCursorSensitivity, 14f);
            menu.lookSensitivitySliders[i] = Slider("Look Sensitivity" + number, controls, new Vector2(-1200f, 450f), menu.SetLookSensitivity, menu.SetInfoLookSensitivity, 8f);
            menu.zoomSensitivitySliders[i] = Slider("Zoom Sensitivity" + number, controls, new Vector2(-1200f, 300f), menu.SetZoomSensitivity, menu.SetInfoZoomSensitivity, 17f);
            menu.objectRotationSensitivitySliders[i] = Slider("Object Rotation Sensitivity" + number, controls, new Vector2(-1200f, 150f), menu.SetObjectRotationSensitivity, menu.SetInfoObjectRotationSensitivity, 33f);
            // Cursor size has no per-player array. Its value reaches the menu only through
            // SetCursorSize.
            Slider("Cursor Size" + number, controls, new Vector2(-1200f, 0f), menu.SetCursorSize, menu.SetInfoCursorSize, 14f);
            // The preview uses the same default colours as the real cursors.
            menu.cursorSizePreviews[i] = Cursor("Cursor Size Preview" + number, controls, new Vector2(-600f, 0f)).transform;
            menu.cursorColorInnerPickers[i] = Picker("Inner Color" + number, controls, new Vector2(-1200f, -200f), menu.SetCursorColorInner, menu.SetInfoCursorColor, innerColor);
            menu.cursorColorOuterPickers[i] = Picker("Outer Color" + number, controls, new Vector2(-1200f, -400f), menu.SetCursorColorOuter, menu.SetInfoCursorColor, outerColor);
        }
        // Declared first so each lambda can read the dropdown it belongs to. The lambdas only run
        // once the assignments are done.
        TMP_Dropdown width = null, height = null;
        // The selected option's text is parsed. For example, index 2 gives "2560", and
        // SetResolutionWidth(2560) is called.
        width = Dropdown("Resolution Width", panel, new Vector2(0f, 600f), i => menu.SetResolutionWidth(int.Parse(width.options[i].text)), menu.SetInfoResolution, 1, "1280", "1920", "2560", "3840");
        height = Dropdown("Resolution Height", panel, new Vector2(0f, 500f), i => menu.SetResolutionHeight(int.Parse(height.options[i].text)), menu.SetInfoResolution, 1, "720", "1080", "1440", "2160");
        // The options follow Unity's FullScreenMode order, 0 to 3, so the current mode's int is
        // its index.
        Dropdown("Screen Mode", panel, new Vector2(0f, 400f), menu.SetFullscreenMode, menu.SetInfoScreenMode, (int)Screen.fullScreenMode, "Exclusive Fullscreen", "Fullscreen Window", "Maximized Window", "Windowed");
        Slider("Lower Cloud Quality", panel, new Vector2(0f, 300f), menu.SetCloudQualityLower, menu.SetInfoCloudResolution, 100f);
        Slider("Upper Cloud Quality", panel, new Vector2(0f, 200f), menu.SetCloudQualityUpper, menu.SetInfoCloudResolution, 100f);
        Slider("Rope Simulation Quality", panel, new Vector2(0f, 100f), menu.SetRopeSimQuality, menu.SetInfoRopeSimQuality, 100f);
        Slider("Time Of Day", panel, new Vector2(0f, 0f), menu.SetTimeOfDay, () => { }, 50f);
        Button<Button>("Resume", panel, new Vector2(0f, -700f), menu.FindTogglePauseMenu);
        Button<Button>("Quit", panel, new Vector2(0f, -850f), menu.Quit);

        // One MenuController is shared by every rebind button.
        MenuController menuController = menu.gameObject.AddComponent<MenuController>();
        RectTransform keyBindings = Rect("Key Bindings", panel, new Vector2(1200f, 0f), new Vector2(1200f, 1600f));
        foreach (RebindButton.InputBindings binding in Enum.GetValues(typeof(RebindButton.InputBindings)))
        {
            // Buttons step down 150 per binding value from y 600. For example, value 2 sits at
            // 300.
            Button rebind = Button<Button>("Rebind " + binding, keyBindings, new Vector2(0f, 600f - 150f * (int)binding), null);
            RebindButton rebindButton = rebind.gameObject.AddComponent<RebindButton>();
            // This is the label that Button made as a child.
            rebindButton.text = rebind.GetComponentInChildren<TextMeshProUGUI>();
            rebindButton.menuController = menuController;
            rebindButton.inputBinding = binding;
        }
        return menu;
    }

    /// <summary>
    /// The player prefab: an inactive root whose child 0 is the player with its camera, rope,
    /// canvas, crosshair, cursor, info panels and death screen.
    /// </summary>
    static GameObject Player(Transform prefabs, GameObject partSpawner)
    {
        GameObject root = New("Player", prefabs);
        // Inactive on its own as well, so a copy placed under an active parent still starts
        // inactive.
        root.SetActive(false);
        GameObject body = New("Player Body", root.transform, typeof(Rigidbody), typeof(BoxCollider));
        // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts with the default mask pass
        // through the body.
        body.layer = 2;
        body.transform.localPosition = new Vector3(0f, 10f, 0f);
        body.GetComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        body.AddComponent<PlayerMovement>();
        InputManager input = body.AddComponent<InputManager>();
        PlayerInteract interact = body.AddComponent<PlayerInteract>();
        // PlayerInteract reads its input from the InputManager on the same body.
        interact.input = input;
        GrapplingHook grapple = body.AddComponent<GrapplingHook>();
        PlayerDeath death = body.AddComponent<PlayerDeath>();

        PlayerLook look = New("Camera", body.transform, typeof(Camera), typeof(AudioListener)).AddComponent<PlayerLook>();
        look.camera = look.GetComponent<Camera>();
        interact.playerLook = look;
        // The arrows sit 3 units before the camera, start at zero scale and inactive.
        // Collectable.Update makes them active when turning starts.
        interact.rotationArrows = New("Rotation Arrows", look.transform).transform;
        interact.rotationArrows.localPosition = Vector3.forward * 3f;
        interact.rotationArrows.localScale = Vector3.zero;
        interact.rotationArrows.gameObject.SetActive(false);
        // Each material is a separate copy, so changing its colour leaves the shared material and
        // the other copies as they were.
        interact.previewMaterialClear = new Material(placeholder) { name = "Preview" };
        interact.outlineMaskMaterial = new Material(placeholder) { name = "Outline Mask" };
        interact.outlineFillMaterial = new Material(placeholder) { name = "Outline Fill" };
        interact.previewColorLerpSpeed = 10f;
        // Collectable.Update blends toward the clear colour or the obstructed colour, using a
        // fraction of previewColorLerpSpeed times deltaTime each frame. At 10 and a 0.016 s frame,
        // that is 0.16 of the remaining gap.
        interact.previewColorClear = new Color(0.3f, 0.6f, 1f, 0.5f);
        interact.previewColorObstructed = new Color(1f, 0.3f, 0.3f, 0.5f);
        // The starting sensitivities are OptionsMenu.PlayerControls' default values.
        interact.cursorSensitivity = OptionsMenu.PlayerControls.cursorDefault;
        interact.objectRotationSensitivity = OptionsMenu.PlayerControls.objectRotationDefault;
        interact.arrowScaleSpeed = 10f;
        interact.interactInfoSpeed = 10f;
        interact.interactTitleWidth = 600f;
        interact.interactDetailWidth = 600f;
        interact.interactionInfoOffset = new Vector2(60f, 60f);

        grapple.rope = new VertletRope { lineRenderer = New("Rope", body.transform).AddComponent<LineRenderer>() };
        // The grapple's rope line is created turned off.
        grapple.rope.lineRenderer.enabled = false;
        grapple.retractSpeed = 10f;
        // Grapple lengths range from 2 to 40 units.
        grapple.minGrappleLength = 2f;
        grapple.maxGrappleLength = 40f;
        grapple.boostForce = 8f;
        grapple.boostUpForce = 4f;
        grapple.boostCooldownTime = 2f;

        Canvas canvas = New("Player Canvas", body.transform, typeof(RectTransform)).AddComponent<Canvas>();
        interact.playerCanvas = canvas;
        // With anchor (0, 0), this is the middle of a 3840 by 2160 area.
        Vector2 center = new Vector2(1920f, 1080f);
        interact.crosshair = Cursor("Crosshair", canvas.transform, center).rectTransform;
        interact.interactionInfoTitleOutline = UI<RectOutline>("Interaction Title", canvas.transform, center, new Vector2(600f, 90f), Vector2.zero);
        interact.interactionInfoTitleOutline.thickness = 6f;
        interact.interactionTitleText = Text("Interaction Title Text", interact.interactionInfoTitleOutline.transform, Vector2.zero, "");
        interact.interactionInfoDetailOutline = UI<RectOutline>("Interaction Detail", canvas.transform, center, new Vector2(600f, 220f), Vector2.zero);
        interact.interactionTextLeft = Text("Interaction Text Left", interact.interactionInfoDetailOutline.transform, new Vector2(-150f, 0f), "");
        interact.interactionTextRight = Text("Interaction Text Right", interact.interactionInfoDetailOutline.transform, new Vector2(150f, 0f), "");
        // The title and detail panels start inactive, and the hint panel does too.
        interact.interactionInfoTitleOutline.gameObject.SetActive(false);
        interact.interactionInfoDetailOutline.gameObject.SetActive(false);
        interact.hintInfoOutline = UI<RectOutline>("Hint", canvas.transform, center, new Vector2(1f, 90f), Vector2.zero);
        interact.hintInfoText = Text("Hint Text", interact.hintInfoOutline.transform, Vector2.zero, "");
        interact.hintInfoOutline.gameObject.SetActive(false);
        // Anchored at bottom-left, at (3790, 50): 50 units in from the right and bottom edges of a
        // 3840 by 2160 area.
        RectTransform actionHints = Rect("Action Hints", canvas.transform, new Vector2(3790f, 50f), new Vector2(600f, 300f), Vector2.zero);
        interact.actionHintInfoText = Button<Button>("Action Hint", Rect("Action Hint Panel", actionHints, Vector2.zero, new Vector2(600f, 300f)), Vector2.zero, null);
        // Passing true searches inactive children as well.
        interact.actionHintInfoText.GetComponentInChildren<TextMeshProUGUI>(true).text = "[Jump] Boost";

        // The cursor has its own canvas, which starts inactive.
        Canvas cursorCanvas = New("Cursor Canvas", body.transform, typeof(RectTransform)).AddComponent<Canvas>();
        interact.cursorCanvas = cursorCanvas;
        interact.cursor = Cursor("Cursor", cursorCanvas.transform, center).gameObject.AddComponent<UICursor>();
        cursorCanvas.gameObject.SetActive(false);

        // Its bottom edge sits at PlayerDeath's anchoredPosition (0, ScreenBottom): the bottom of the player's share.
        RectTransform deathScreen = Rect("Death Screen", canvas.transform, Vector2.zero, new Vector2(3840f, 1080f), new Vector2(0.5f, 0f));
        // With the pivot on the bottom edge, the 1080-high screen grows upward from its anchored
        // point.
        deathScreen.pivot = new Vector2(0.5f, 0f);
        Text("Death Text", deathScreen, new Vector2(0f, 300f), "You fell");
        // Death keeps this button's GameObject.
        death.respawnStationButton = Button<Button>("Respawn At Station", deathScreen, new Vector2(0f, 0f), death.RespawnAtRespawnStation).gameObject;
        Button<Button>("Respawn At Start", deathScreen, new Vector2(0f, -150f), death.RespawnAtStart);
        // Starts hidden; death.deathCanvas refers to it.
        deathScreen.gameObject.SetActive(false);
        death.deathCanvas = deathScreen.gameObject;
        death.player = body.transform;
        death.deathHeight = -400f;
        // The start respawn point is the same as the body's starting local position, (0, 10, 0).
        death.startRespawnPoint = new Vector3(0f, 10f, 0f);
        // This is the prefab, not the copy placed in the world.
        death.partSpawner = partSpawner;
        return root;
    }

    static void StartMenu(GameObject player)
    {
        StartMenu menu = New("Menu Camera", null, typeof(Camera), typeof(AudioListener)).AddComponent<StartMenu>();
        menu.camera = menu.GetComponent<Camera>();
        menu.player = player;
        // Index 0 is the title view. The Start button moves to index 1, and Pair moves to index 2.
        // The rotation array below uses the same indices.
        menu.cameraPositions = new[] { new Vector3(0f, 30f, -60f), new Vector3(40f, 25f, -40f), new Vector3(-40f, 25f, -40f) };
        menu.cameraRotations = new[] { new Vector3(15f, 0f, 0f), new Vector3(20f, -40f, 0f), new Vector3(20f, 40f, 0f) };
        menu.cameraTransformSpeed = 1f;
        // Called after both camera arrays and the speed are set.
        menu.ResetCamera();
        menu.mainMenuIndex = 0;
        // This equals one screen width, negative.
        menu.menuLength = -3840f;

        menu.canvas = New("Start Canvas", null, typeof(RectTransform)).AddComponent<Canvas>();
        Transform canvas = menu.canvas.transform;
        RectTransform menuRoot = Rect("Menu Root", canvas, Vector2.zero, new Vector2(3840f, 2160f));
        // The strip starts at x 3840. The title at -3840 within it is then at 0, on screen. The
        // main menu is at 3840 and player select at 7680, both off to the right.
        menu.menuMove = Rect("Menu Strip", menuRoot, new Vector2(3840f, 0f), new Vector2(3840f, 2160f));
        RectTransform title = Rect("Title Menu", menu.menuMove, new Vector2(-3840f, 0f), new Vector2(3840f, 2160f));
        Text("Title", title, new Vector2(0f, 400f), "Sky Islands");
        Button<Button>("Start", title, Vector2.zero, () =>
        {
            menu.SetMenuIndex(0);
            menu.StartCameraTransformCoroutine(1);
        });
        RectTransform main = Rect("Main Menu", menu.menuMove, Vector2.zero, new Vector2(3840f, 2160f));
        menu.playMenu = UI<MovingMenu>("Play Menu", main, new Vector2(-600f, 0f), new Vector2(600f, 800f));
        // The play menu has its own MovingMenu with a 700-unit length.
        menu.playMenu.menuLength = 700f;
        Button<Button>("Play", main, new Vector2(-1200f, 150f), () => menu.playMenu.SetMenuIndex(0));
        Button<Button>("Quit To Desktop", main, new Vector2(-1200f, -150f), menu.QuitToDesktop);
        Transform play = menu.playMenu.transform;
        Button<Button>("Single Player", play, new Vector2(0f, 300f), menu.SpawnSinglePlayer);
        RectTransform select = Rect("Player Select", menu.menuMove, new Vector2(3840f, 0f), new Vector2(3840f, 2160f));
        // Both titles share one position; Pair shows only the one matching the player count.
        menu.twoPlayersButton = Text("Two Players Title", select, new Vector2(0f, 800f), "Two Players").gameObject;
        menu.threePlayersButton = Text("Three Players Title", select, new Vector2(0f, 800f), "Three Players").gameObject;
        Button<Button>("Two Players", play, new Vector2(0f, 150f), () => Pair(menu, false));
        Button<Button>("Three Players", play, new Vector2(0f, 0f), () => Pair(menu, true));
        Button<Button>("Back", play, new Vector2(0f, -150f), () => menu.playMenu.SetMenuIndex(-1));
        menu.playerSelectButtons = new Button[3];
        menu.playerSelectButtonTransforms = new RectTransform[3];
        menu.playerSelectText = new TextMeshProUGUI[3];
        for (int i = 0; i < 3; i++)
        {
            // Slots are anchored bottom-left at x 720, 1920 and 3120, all at y 1080. They have no
            // click action.
            OutlineThicknessButton slot = Button<OutlineThicknessButton>("Player Select " + (i + 1), select, new Vector2(720f + 1200f * i, 1080f), null, Vector2.zero);
            slot.outline = UI<RectOutline>("Player Select Outline " + (i + 1), slot.transform, Vector2.zero, new Vector2(600f, 120f));
            slot.hoverThickness = 6f;
            slot.clickThickness = 12f;
            menu.playerSelectButtons[i] = slot;
            menu.playerSelectButtonTransforms[i] = (RectTransform)slot.transform;
            menu.playerSelectText[i] = slot.GetComponentInChildren<TextMeshProUGUI>();
            menu.playerSelectText[i].text = "Press a button";
        }
        // Stops pairing, clears the device slots and returns to menu index 0, in that order.
        Button<Button>("Player Select Back", select, new Vector2(0f, -700f), () =>
        {
            menu.StopPairingPlayersEarly();
            menu.ResetDeviceSelect();
            menu.SetMenuIndex(0);
        });
        // Called once all three slots and their texts exist.
        menu.ResetDeviceSelect();
        menu.cursor = Cursor("Menu Cursor", canvas, new Vector2(1920f, 1080f)).gameObject.AddComponent<UICursor>();
        // A full-screen image carrying the "Loading" text.
        menu.loadingObject = UI<Image>("Loading", canvas, Vector2.zero, new Vector2(3840f, 2160f)).rectTransform;
        Text("Loading Text", menu.loadingObject, Vector2.zero, "Loading");
    }

    static void Pair(StartMenu menu, bool threePlayers)
    {
        // Switches the menu index and shows the matching title before the camera move and pairing
        // begin.
        menu.SetMenuIndex(1);
        menu.twoPlayersButton.SetActive(!threePlayers);
        menu.threePlayersButton.SetActive(threePlayers);
        menu.StartCameraTransformCoroutine(2);
        menu.BeginPairingPlayers(threePlayers);
    }
}
