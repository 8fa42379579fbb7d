using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Parent of everything in the world; moves on x and z (InstantiateIsland needs height 0) to bring
/// player 0 back to zero when it goes farther than shiftDistance.
/// </summary>
public class FloatingWorldOrigin : MonoBehaviour
{
    public static Transform origin;
    /// <summary>The players' transforms; only the origin until a player spawns.</summary>
    public static List<Transform> players = new List<Transform>();
    public static List<PlayerInteract> playerInteracts = new List<PlayerInteract>();

    public OptionsMenu pauseMenu;
    public float shiftDistance = 1000f;

    private void Awake()
    {
        origin = transform;
        players.Clear();
        players.Add(origin);
        playerInteracts.Clear();
    }

    private void LateUpdate()
    {
        Vector3 offset = Vector3.Scale(players[0].position, new Vector3(1, 0, 1));
        if (players[0] != origin && offset.magnitude > shiftDistance)
        {
            origin.position -= offset;
        }
    }
}
