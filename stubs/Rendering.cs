// Stand-in for Unity's rendering types: Mesh, MeshFilter, Renderer, MeshRenderer, Material, Camera,
// LineRenderer and AudioListener. Nothing is drawn: they hold the data the game sets and reads.
// Leaves out shaders, textures, normals, UVs, submeshes, shadows, culling, projection matrices and
// line widths/colours.
using System;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>Vertices, triangles and vertex colours; the getters return copies, as Unity's do.</summary>
public class Mesh : Object
{
    Vector3[] m_Vertices = new Vector3[0];
    Color[] m_Colors = new Color[0];
    int[] m_Triangles = new int[0];

    public Vector3[] vertices { get => Copy(m_Vertices); set => m_Vertices = Copy(value); }
    public Color[] colors { get => Copy(m_Colors); set => m_Colors = Copy(value); }

    /// <summary>Stand-in extra: counts the settings of the triangles, so a MeshCollider sees the mesh change.</summary>
    internal int version;

    public int[] triangles { get => Copy(m_Triangles); set => (m_Triangles, version) = (Copy(value), version + 1); }

    /// <summary>Normals are not kept: nothing reads them.</summary>
    public void RecalculateNormals()
    {
    }

    static T[] Copy<T>(T[] array) => (T[])array.Clone();
}

public class MeshFilter : Component
{
    public Mesh sharedMesh;

    public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
}

public class Shader : Object
{
}

/// <summary>Named colour properties.</summary>
public class Material : Object
{
    Dictionary<string, Color> m_Colors = new();

    /// <summary>The renderer that made this material as its own instance, if any.</summary>
    [NonSerialized] internal Renderer owner;

    public Material(Shader shader)
    {
    }

    public Material(Material source) => (name, m_Colors) = (source.name, new Dictionary<string, Color>(source.m_Colors));

    public void SetColor(string name, Color value) => m_Colors[name] = value;
}

/// <summary>Holds materials; <c>material</c> and <c>materials</c> give this renderer its own copies on first access, as Unity does.</summary>
public class Renderer : Component
{
    public bool enabled = true;
    Material[] m_Materials = new Material[0];

    public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
    public Material material { get => m_Materials.Length > 0 ? materials[0] : null; set => sharedMaterial = value; }

    public Material[] materials
    {
        get
        {
            m_Materials = Array.ConvertAll(m_Materials, m => m != null && m.owner != this ? new Material(m) { name = m.name + " (Instance)", owner = this } : m);
            return (Material[])m_Materials.Clone();
        }
        set => m_Materials = (Material[])value.Clone();
    }

    public Material[] sharedMaterials => (Material[])m_Materials.Clone();
}

public class MeshRenderer : Renderer
{
}

public class LineRenderer : Renderer
{
    Vector3[] m_Positions = new Vector3[0];

    public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, value); }

    public Vector3 GetPosition(int index) => m_Positions[index];

    public void SetPositions(Vector3[] positions) => Array.Copy(positions, m_Positions, Math.Min(m_Positions.Length, positions.Length));
}

/// <summary>A perspective camera; <c>rect</c> is its viewport in 0..1 of the screen.</summary>
public class Camera : Behaviour
{
    public Rect rect = new(0f, 0f, 1f, 1f);
    public float depth, fieldOfView = 60f;

    /// <summary>Ray from the near plane (0.3) through a point in screen pixels (vertical field of view).</summary>
    public Ray ScreenPointToRay(Vector3 pos)
    {
        float w = rect.width * Screen.width, h = rect.height * Screen.height, tan = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        Vector3 dir = transform.rotation * new Vector3(((pos.x - rect.x * Screen.width) / w * 2f - 1f) * tan * w / h, ((pos.y - rect.y * Screen.height) / h * 2f - 1f) * tan, 1f);
        return new Ray(transform.position + dir * 0.3f, dir);
    }
}

public class AudioListener : Behaviour
{
}
