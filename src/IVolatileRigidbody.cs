using UnityEngine;

/// <summary>
/// An object whose Rigidbody can change (an airship destroyed); null when it has none.
/// </summary>
public interface IVolatileRigidbody
{
    event System.Action<Rigidbody> OnRigidbodyChanged;
}
