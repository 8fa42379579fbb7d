using UnityEngine;

/// <summary>A tether on a child of the player, held to a rigidbody; it deletes itself when that body goes.</summary>
public class Tether : MonoBehaviour
{
    public void OnConnectedRigidbodyChanged(Rigidbody rigidbody)
    {
        if (!rigidbody)
        {
            Destroy(gameObject);
        }
    }
}
