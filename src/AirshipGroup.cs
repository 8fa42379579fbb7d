using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>An airship: the object holding one Rigidbody that carries its parts as children.</summary>
public class AirshipGroup : MonoBehaviour, IVolatileRigidbody
{
    public List<IAirshipPart> parts = new List<IAirshipPart>();
    public event Action<Rigidbody> OnRigidbodyChanged;

    /// <summary>A destroyed airship (its last part taken) has no body, which ends grapples of it.</summary>
    void OnDestroy() => OnRigidbodyChanged?.Invoke(null);
}
