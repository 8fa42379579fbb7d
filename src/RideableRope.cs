using UnityEngine;

/// <summary>A hanging rope a player rides by inspecting it, held within its length of the anchor.</summary>
public class RideableRope : MonoBehaviour, IRope, IInspectable
{
    public VertletRope rope;
    public float length;

    PlayerInteract rider;
    float rideLength;

    public VertletRope GetRope() => rope;
    public void ResetupRope() => rope.Setup();

    void Awake()
    {
        rope.Setup();
        rope.SetSegmentLength(length);
    }

    public void BeginInteract(PlayerInteract playerInteract)
    {
        rider = playerInteract;
        rider.InteractionLockRequests += 1;
        // As GrapplingHook: a grab from beyond the rope's length rides at the grab distance, not flung in.
        rideLength = Mathf.Max(length, Vector3.Distance(rider.transform.position, transform.position));
    }

    public void EndInteract(PlayerInteract playerInteract)
    {
        playerInteract.InteractionLockRequests -= 1;
        rider = null;
    }

    void FixedUpdate()
    {
        // Positions are relative to the floating origin, as the players' are.
        Vector3 anchor = transform.position - FloatingWorldOrigin.origin.position;
        rope.endPosition = anchor + Vector3.down * length;
        if (rider)
        {
            // As GrapplingHook: the velocity change keeping the rider's next position within length.
            Rigidbody body = rider.playerMovement.Rigidbody;
            Vector3 position = rider.transform.position - FloatingWorldOrigin.origin.position;
            Vector3 step = body.velocity * Time.fixedDeltaTime;
            Vector3 predicted = position + step;
            if (Vector3.Distance(predicted, anchor) > rideLength)
            {
                body.AddForce(((predicted - anchor).normalized * rideLength + anchor - position - step) / Time.fixedDeltaTime, ForceMode.VelocityChange);
            }
            rope.endPosition = position;
        }
        rope.startPosition = anchor;
        rope.Simulate();
    }

    void LateUpdate() => rope.DrawRope();
}
