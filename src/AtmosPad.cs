using UnityEngine;

/// <summary>The sky: turns the sun with the time of day.</summary>
public class AtmosPad : MonoBehaviour
{
    public Transform sun;

    /// <summary>6 puts the sun on the eastern horizon, 12 overhead and 18 on the western one.</summary>
    public void SetHour(float hour) => sun.rotation = Quaternion.Euler((hour - 6f) * 15f, -90f, 0f);
}
