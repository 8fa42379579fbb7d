using UnityEngine;

/// <summary>A tree held by a kinematic Rigidbody until pulled on enough for its mass.</summary>
public class Extractable : MonoBehaviour
{
    public float mass = 1f;
    /// <summary>Force per unit of mass that must add up before it comes loose.</summary>
    public float extractThreshold = 10f;

    [HideInInspector]
    public Rigidbody rigidbody;

    float accumulatedForce;

    public event System.Action OnDestroyed;

    void Awake() => rigidbody = GetComponent<Rigidbody>();

    /// <summary>The body takes the mass ProceduralIslands set, which a rope on it pulls against.</summary>
    void Start() => rigidbody.mass = mass;

    public void AddForce(float force)
    {
        accumulatedForce += force;
        if (enabled && accumulatedForce > mass * extractThreshold)
        {
            transform.SetParent(FloatingWorldOrigin.origin, true);
            rigidbody.isKinematic = false;
            enabled = false;
            ProceduralIslands.cleanupList.Add(gameObject);
        }
    }

    void OnDestroy() => OnDestroyed?.Invoke();
}
