using UnityEngine;

/// <summary>Something a player picks up, carries, and places (false if it cannot) or drops.</summary>
public interface ICollectable
{
    bool Collect(Transform holder, PlayerInteract playerInteract);
    bool Place();
    void Drop();
}
