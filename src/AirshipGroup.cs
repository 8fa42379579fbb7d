using System.Collections.Generic;
using UnityEngine;

/// <summary>An airship: the object holding one Rigidbody that carries its parts as children.</summary>
public class AirshipGroup : MonoBehaviour
{
    public List<IAirshipPart> parts = new List<IAirshipPart>();
}
