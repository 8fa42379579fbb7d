using UnityEngine;

/// <summary>An airship part that a player makes their respawn station with the primary interact.</summary>
public class RespawnStation : Collectable, IInteractable
{
    /// <summary>Where the player comes back, local to the station.</summary>
    public Vector3 respawnPoint;
    /// <summary>Some player respawns here; cleanup keeps its airship.</summary>
    public bool isActive;

    public void Interact(PlayerInteract playerInteract)
    {
        if (playerInteract.respawnStation)
        {
            playerInteract.respawnStation.isActive = false;
        }
        playerInteract.respawnStation = this;
        isActive = true;
    }
}
