/*
 * Attaches the player to a point on another object with a rope and enforces the rope's maximum
 * length through physics forces. ToggleGrapple asks PlayerInteract for a raycast. StartGrapple
 * receives the result, records what was hit, starts the rope and enables the component, which
 * turns on the Update, FixedUpdate and LateUpdate loops. EndGrapple reverses this through
 * BreakTether and disables the component again. Hook positions are worked out relative to
 * FloatingWorldOrigin.origin and compared with the player's localPosition. The rope both pushes
 * the player and pulls back on whatever body it is attached to.
 */
using UnityEngine;
using UnityEngine.InputSystem;

using TMPro;

public class GrapplingHook : MonoBehaviour, IRope
{
    PlayerInteract playerInteract;
    PlayerMovement playerMovement;

    Transform hookedObject;
    /// <summary>
    /// The hit point is kept in the hooked transform's local space, so the hook follows the object
    /// as it moves or rotates.
    /// </summary>
    Vector3 localHitPosition;

    /// <summary>
    /// This is the maximum distance allowed between player and hook. Update clamps it to
    /// minGrappleLength..maxGrappleLength only when the length input changes; the starting length
    /// taken in StartGrapple is not clamped.
    /// </summary>
    float ropeLength;

    public float breakVelocity;

    public VertletRope rope;
    public float retractSpeed;

    Rigidbody attachedRigidbody;
    Extractable attachedExtractable;
    /// <summary>
    /// This holds the attached body's own interpolation mode, which is put back when the body is
    /// released.
    /// </summary>
    RigidbodyInterpolation attachedRigidbodyInterpolateMode;

    IVolatileRigidbody attachedVolatileRigidbody;

    public float minGrappleLength;
    public float maxGrappleLength;

    public float boostForce;
    public float boostCooldownTime;
    public float boostUpForce;

    /// <summary>
    /// Update counts this down; Boost only fires once it is at or below zero.
    /// </summary>
    float boostCooldownCounter;

    /// <summary>
    /// The delegate is kept so that OnDestroy can remove the same instance from the static event.
    /// </summary>
    System.Action<ICollectable> onCollectableCollected;

    public VertletRope GetRope()
    {
        return rope;
    }

    public void ResetupRope()
    {
        rope.Setup();
    }

    void Awake()
    {
        playerInteract = GetComponent<PlayerInteract>();
        playerMovement = GetComponent<PlayerMovement>();

        playerInteract.input.TertiaryActionPressed += ToggleGrapple;
        playerInteract.input.JumpPressed += Boost;

        // The handler ends the grapple when the collected item is the hooked object's own
        // ICollectable.
        PlayerInteract.onCollectableCollected += onCollectableCollected = (ICollectable collectable) =>
        {
            if (hookedObject && collectable == hookedObject.GetComponent<ICollectable>())
            {
                EndGrapple();
            }
        };

        rope.Setup();
        hookedObject = null;
        // The component starts disabled, so none of its frame or physics loops run until
        // StartGrapple enables it.
        enabled = false;
    }

    void OnDestroy()
    {
        // The event is static, so the handler is taken off with the player.
        PlayerInteract.onCollectableCollected -= onCollectableCollected;
    }

    public Vector3 HookPosition
    {
        get
        {
            // Reading HookPosition has a side effect: if the hooked object has been destroyed, the
            // getter ends the grapple.
            if (!hookedObject)
            {
                EndGrapple();
                // The hooked object is gone, so the hook stays where it was last drawn.
                return rope.endPosition;
            }
            // Example: with the origin at (100,0,0) and the hooked world point at (105,2,0), this
            // returns (5,2,0).
            return hookedObject.TransformPoint(localHitPosition) - FloatingWorldOrigin.origin.position;
        }
    }

    public void ToggleGrapple()
    {
        if (hookedObject)
        {
            EndGrapple();
        }
        else
        {
            // StartGrapple runs as the raycast callback and does nothing unless the raycast
            // succeeded.
            playerInteract.RequestRaycast(StartGrapple);
        }
    }

    public void StartGrapple(bool successful, RaycastHit hit)
    {
        if (successful)
        {
            hookedObject = hit.collider.transform;

            attachedRigidbody = hit.rigidbody;
            if (attachedRigidbody)
            {
                // The body is forced to interpolate while it is attached, and its previous mode is
                // saved first.
                attachedRigidbodyInterpolateMode = attachedRigidbody.interpolation;
                attachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                attachedVolatileRigidbody = attachedRigidbody.GetComponent<IVolatileRigidbody>();
                if (attachedVolatileRigidbody != null)
                {
                    // If the volatile body swaps its Rigidbody, OnAttachedRigidbodyChanged
                    // re-targets the rope to the new one.
                    attachedVolatileRigidbody.OnRigidbodyChanged += OnAttachedRigidbodyChanged;
                }
            }

            attachedExtractable = hookedObject.GetComponentInParent<Extractable>();
            if (attachedExtractable)
            {
                // Destroying the extractable ends the grapple. EndGrapple removes this
                // subscription again.
                attachedExtractable.OnDestroyed += EndGrapple;
            }

            localHitPosition = hookedObject.InverseTransformPoint(hit.point);

            // HookPosition depends on hookedObject and localHitPosition, so it must come after
            // both are set above.
            ropeLength = Vector3.Distance(HookPosition, transform.localPosition);
            // The rope starts as the straight line from the player to the hook.
            rope.startPosition = transform.localPosition;
            rope.endPosition = HookPosition;
            rope.Setup();
            rope.SetSegmentLength(ropeLength);

            rope.lineRenderer.enabled = true;

            enabled = true;

            playerInteract.actionHintInfoText.SetHover(true);
        }
    }

    public void EndGrapple()
    {
        // The guard lets EndGrapple be called repeatedly, from HookPosition, FixedUpdate and
        // several events, while doing its cleanup only once.
        if(enabled)
        {
            if (attachedExtractable)
            {
                attachedExtractable.OnDestroyed -= EndGrapple;
            }

            BreakTether();
            enabled = false;
            rope.lineRenderer.enabled = false;
        }
    }

    public void OnAttachedRigidbodyChanged(Rigidbody newRigidbody)
    {
        // A null body means the attachment is gone, so the grapple ends.
        if (newRigidbody)
        {
            attachedRigidbody = newRigidbody;
            attachedRigidbodyInterpolateMode = attachedRigidbody.interpolation;
            attachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
        else
        {
            EndGrapple();
        }
    }

    /// <summary>
    /// The rope is drawn after movement in the frame, using the current positions of both ends.
    /// </summary>
    void LateUpdate()
    {
        rope.startPosition = transform.localPosition;
        rope.endPosition = HookPosition;

        rope.DrawRope();
    }

    void Update()
    {
        if (boostCooldownCounter > 0)
        {
            boostCooldownCounter -= Time.deltaTime;
        }

        if (playerInteract.input.lengthChange != 0)
        {
            // A positive lengthChange shortens the rope. For example, retractSpeed 5, lengthChange
            // 1 and deltaTime 0.02 remove 0.1 from the length.
            ropeLength += retractSpeed * -playerInteract.input.lengthChange * Time.deltaTime;
            if (ropeLength < minGrappleLength)
            {
                ropeLength = minGrappleLength;
            }
            else if(ropeLength > maxGrappleLength)
            {
                ropeLength = maxGrappleLength;
            }
            rope.SetSegmentLength(ropeLength);
        }
    }

    private void FixedUpdate()
    {
        if (!hookedObject)
        {
            EndGrapple();
            return;
        }

        // The rope only acts and simulates while nothing holds an interaction lock.
        if (playerInteract.InteractionLockRequests == 0)
        {
            Vector3 stepDisplacement = playerMovement.Rigidbody.velocity * Time.fixedDeltaTime;
            Vector3 predictedPosition = transform.localPosition + stepDisplacement;
            Vector3 hookPosition = HookPosition;

            // The player's position after this step is predicted, and the rope only acts if that
            // position would lie outside the rope's radius.
            if (Vector3.Distance(predictedPosition, hookPosition) > ropeLength)
            {
                // This is the change in velocity that lands the player exactly on the sphere of
                // radius ropeLength. Example: hook at 0, ropeLength 10, player at (10,0,0),
                // velocity (50,0,0), dt 0.02. The step is (1,0,0), the prediction (11,0,0) and the
                // target (10,0,0), so ropeForce = (0 - 1)/0.02 = (-50,0,0).
                Vector3 ropeForce = ((predictedPosition - hookPosition).normalized * ropeLength + hookPosition - transform.localPosition - stepDisplacement) / Time.fixedDeltaTime;

                // The force is scaled by the attached body's mass, or by 100 when there is no
                // body.
                playerMovement.Rigidbody.AddForce((attachedRigidbody ? attachedRigidbody.mass : 100) * ropeForce);

                if (attachedRigidbody)
                {
                    if (!attachedRigidbody.isKinematic)
                    {
                        // A non-kinematic body receives the opposite pull, scaled by the player's
                        // mass.
                        attachedRigidbody.AddForce(-playerMovement.Rigidbody.mass * ropeForce);
                    }
                    else if (attachedExtractable)
                    {
                        // An enabled extractable takes the player's mass through its own AddForce.
                        if (attachedExtractable.enabled)
                        {
                            attachedExtractable.AddForce(playerMovement.Rigidbody.mass);
                        }
                        else
                        {
                            // Once the extractable is disabled, the rope switches to the
                            // extractable's rigidbody. The old body's interpolation is restored
                            // first, and the new body's mode is saved before it is forced to
                            // interpolate.
                            attachedRigidbody.interpolation = attachedRigidbodyInterpolateMode;
                            attachedRigidbody = attachedExtractable.rigidbody;
                            attachedRigidbodyInterpolateMode = attachedRigidbody.interpolation;
                            attachedRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                        }
                    }
                }
            }

            rope.startPosition = transform.localPosition;
            rope.endPosition = HookPosition;
            rope.Simulate();
        }
    }

    void BreakTether()
    {
        // BreakTether does not disable the component; EndGrapple does that after it returns.
        hookedObject = null;
        if (attachedRigidbody)
        {
            attachedRigidbody.interpolation = attachedRigidbodyInterpolateMode;
        }
        if (attachedVolatileRigidbody != null)
        {
            attachedVolatileRigidbody.OnRigidbodyChanged -= OnAttachedRigidbodyChanged;
            attachedVolatileRigidbody = null;
        }

        playerInteract.actionHintInfoText.SetHover(false);
    }

    public void Boost()
    {
        // A boost needs an active grapple, the player off the ground and the cooldown elapsed.
        if (!enabled)
            return;

        if (!playerMovement.Grounded)
        {
            if(boostCooldownCounter <= 0)
            {
                Vector3 force = playerInteract.playerLook.transform.forward * boostForce;
                // The vertical part of the forward push is replaced by boostUpForce, so the lift
                // does not depend on the pitch of the view.
                force.y = boostUpForce;
                playerMovement.Rigidbody.AddForce(force, ForceMode.Impulse);
                boostCooldownCounter = boostCooldownTime;
            }
        }
    }
}
