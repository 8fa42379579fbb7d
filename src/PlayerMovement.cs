/*
 * Each physics step first updates Grounded, then, unless the body is kinematic or interaction is
 * locked, steers horizontal velocity toward a camera-relative walk or sprint target. Jump is
 * subscribed to the input's JumpPressed only while the component is enabled and reads the Grounded
 * value left by the last physics step.
 */
using UnityEngine;

/// <summary>
/// Walks, sprints and jumps the player's Rigidbody relative to the camera; in the air input only
/// adds velocity, so a grapple swing keeps its speed.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public float walkSpeed = 6f, sprintSpeed = 10f, acceleration = 60f, airAcceleration = 10f, jumpForce = 5f;
    public float groundCheckDistance = 1.1f;

    public Rigidbody Rigidbody { get; private set; }
    public bool Grounded { get; private set; }

    InputManager input;
    PlayerInteract playerInteract;

    void Awake()
    {
        Rigidbody = GetComponent<Rigidbody>();
        input = GetComponent<InputManager>();
        playerInteract = GetComponent<PlayerInteract>();
    }

    void OnEnable() => input.JumpPressed += Jump;

    void OnDisable() => input.JumpPressed -= Jump;

    void FixedUpdate()
    {
        // Down from the centre and near the four bottom corners, so a body resting on a slope by a corner is grounded.
        Grounded = false;
        for (int i = 0; i < 5 && !Grounded; i++)
        {
            // i = 0 is the centre; 1 to 4 give (-0.45, 0.45), (0.45, 0.45), (-0.45, -0.45) and
            // (0.45, -0.45) on x and z, and the loop stops at the first hit.
            Vector3 corner = i == 0 ? Vector3.zero : new Vector3(i % 2 == 0 ? 0.45f : -0.45f, 0f, i < 3 ? 0.45f : -0.45f);
            Grounded = Physics.Raycast(transform.position + corner, Vector3.down, out _, groundCheckDistance, PlayerInteract.raycastLayerMask, QueryTriggerInteraction.Ignore);
        }
        if (Rigidbody.isKinematic || playerInteract.InteractionLockRequests > 0)
        {
            return;
        }

        Vector3 forward = playerInteract.cameraTransform.forward;
        // Flattened so looking up or down does not slow walking; looking straight up or down
        // leaves a zero vector and so no movement.
        forward = new Vector3(forward.x, 0f, forward.z).normalized;
        // Forward turned a quarter clockwise about up: forward (0, 0, 1) gives right (1, 0, 0).
        Vector3 right = new Vector3(forward.z, 0f, -forward.x);
        Vector3 direction = forward * input.Movement.y + right * input.Movement.x;
        Vector3 target = direction * (input.Sprint ? sprintSpeed : walkSpeed);

        if (Grounded)
        {
            Vector3 velocity = Rigidbody.velocity;
            Vector3 change = target - new Vector3(velocity.x, 0f, velocity.z);
            // Only horizontal velocity is steered, so jumps and falls keep their vertical speed;
            // with acceleration 60 and a 0.02 s step the change is capped at 1.2 per step.
            float maxChange = acceleration * Time.fixedDeltaTime;
            if (change.magnitude > maxChange)
            {
                change = change.normalized * maxChange;
            }
            Rigidbody.AddForce(change, ForceMode.VelocityChange);
        }
        else if (direction != Vector3.zero && Vector3.Dot(Rigidbody.velocity, direction) < target.magnitude)
        {
            Rigidbody.AddForce(direction * airAcceleration, ForceMode.Acceleration);
        }
    }

    void Jump()
    {
        if (Grounded && !Rigidbody.isKinematic && playerInteract.InteractionLockRequests == 0)
        {
            Rigidbody.AddForce(Vector3.up * jumpForce, ForceMode.Impulse);
        }
    }
}
