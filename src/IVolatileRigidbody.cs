using UnityEngine;

/// <summary>
/// An object whose carrying Rigidbody can change (a part joining or leaving an airship); null when it has none.
/// </summary>
public interface IVolatileRigidbody
{
    event System.Action<Rigidbody> OnRigidbodyChanged;
}
