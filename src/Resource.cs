using UnityEngine;

/// <summary>A resource item; ProceduralIslands.Awake loads the prefabs of the four kinds.</summary>
public class Resource : MonoBehaviour
{
    public static GameObject woodObject, fiberObject, stoneObject, metalObject;
}
