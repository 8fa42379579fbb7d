using System.Linq;
using UnityEngine;

/// <summary>A mesh's arrays; triangle t uses vertices 3t to 3t + 2, as ProceduralIslands.GenerateObjects expects.</summary>
public class MeshData
{
    public Vector3[] vertices;
    public int[] triangles;
    public Color[] colors;

    public MeshData(Vector3[] vertices, int[] triangles, Color[] colors) => (this.vertices, this.triangles, this.colors) = (vertices, triangles, colors);

    public float MinVertexHeight => vertices.Min(v => v.y);

    public Mesh CreateMesh()
    {
        Mesh mesh = new Mesh { vertices = vertices, triangles = triangles, colors = colors };
        mesh.RecalculateNormals();
        return mesh;
    }
}
