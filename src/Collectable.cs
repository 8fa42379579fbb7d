using System;
using UnityEngine;

/// <summary>An airship part: carried before the camera, turned with the secondary interact, placed on an airship.</summary>
public class Collectable : MonoBehaviour, ICollectable, IInteractInfo, IAirshipPart
{
    public Renderer[] renderers;
    public string title;
    public string textLeft = "", textRight = "";

    public Vector3 holdPosition = new Vector3(0f, 0f, 3f);
    public float placeOffset = 0.5f;

    public AirshipGroup AirshipGroup { get; private set; }

    PlayerInteract playerInteract;
    bool rotating;
    Collider[] colliders;

    void Awake()
    {
        colliders = GetComponentsInChildren<Collider>();
        // A part that starts on an airship (a spawner's prefab) joins its group.
        if (transform.parent && transform.parent.TryGetComponent(out AirshipGroup group))
        {
            AirshipGroup = group;
            group.parts.Add(this);
        }
    }

    public bool Collect(Transform holder, PlayerInteract playerInteract)
    {
        if (this.playerInteract)
        {
            return false;
        }
        this.playerInteract = playerInteract;
        LeaveAirship();
        SetCollidersEnabled(false);
        transform.SetParent(playerInteract.cameraTransform);
        transform.localPosition = holdPosition;
        return true;
    }

    /// <summary>Places the part where the ray hits: on the hit part's airship, or as a new kinematic one.</summary>
    public bool Place()
    {
        if (!playerInteract.RaycastFromCamera(out RaycastHit hit))
        {
            playerInteract.SetHintText("Aim at a surface to place", 3f, 1.5f);
            return false;
        }
        Release();
        transform.position = hit.point + hit.normal * placeOffset;
        JoinAirship(hit.collider.TryGetComponent(out Collectable part) && part.AirshipGroup ? part.AirshipGroup : NewAirship(true));
        return true;
    }

    /// <summary>Lets the part fall as a new airship with a free body.</summary>
    public void Drop()
    {
        if (playerInteract)
        {
            playerInteract.currentCollectable = null;
            Release();
            JoinAirship(NewAirship(false));
        }
    }

    void Update()
    {
        if (!playerInteract)
        {
            return;
        }
        Color target = playerInteract.RaycastFromCamera(out RaycastHit _) ? playerInteract.previewColorClear : playerInteract.previewColorObstructed;
        playerInteract.SetPreviewColor(Color.Lerp(playerInteract.previewMaterialColor, target, playerInteract.previewColorLerpSpeed * Time.deltaTime));

        // Turning waits while interaction is locked (pause menu, death), as the other interactions do.
        if (!playerInteract.input.SecondaryInteract || playerInteract.InteractionLockRequests > 0)
        {
            SetRotating(false);
            return;
        }
        if (!rotating)
        {
            SetRotating(true);
            playerInteract.rotationArrows.gameObject.SetActive(true);
        }
        // Turns about the camera's axes, so dragging right turns the near face right.
        Vector2 turn = playerInteract.input.MouseDelta * playerInteract.objectRotationSensitivity;
        Transform cameraTransform = playerInteract.cameraTransform;
        transform.rotation = Quaternion.AngleAxis(-turn.x, cameraTransform.up) * Quaternion.AngleAxis(turn.y, cameraTransform.right) * transform.rotation;
    }

    void SetRotating(bool rotating)
    {
        if (this.rotating != rotating)
        {
            this.rotating = rotating;
            playerInteract.rotating = rotating;
            playerInteract.lockCrosshairPosition = rotating;
            playerInteract.playerLook.RotationLockRequests += rotating ? 1 : -1;
        }
    }

    void Release()
    {
        SetRotating(false);
        SetCollidersEnabled(true);
        playerInteract = null;
    }

    void SetCollidersEnabled(bool enabled) => Array.ForEach(colliders, collider => collider.enabled = enabled);

    /// <summary>Leaves its airship, which is destroyed if left empty.</summary>
    void LeaveAirship()
    {
        if (!AirshipGroup)
        {
            return;
        }
        AirshipGroup.parts.Remove(this);
        if (AirshipGroup.parts.Count == 0)
        {
            Destroy(AirshipGroup.gameObject);
        }
        AirshipGroup = null;
    }

    AirshipGroup NewAirship(bool kinematic)
    {
        GameObject airship = new GameObject("Airship");
        airship.transform.SetParent(FloatingWorldOrigin.origin);
        airship.transform.position = transform.position;
        airship.AddComponent<Rigidbody>().isKinematic = kinematic;
        return airship.AddComponent<AirshipGroup>();
    }

    void JoinAirship(AirshipGroup group)
    {
        AirshipGroup = group;
        group.parts.Add(this);
        transform.SetParent(group.transform);
        // Listed once and kept while held, so a cleanup run's list changes only by its own removals and by destruction.
        if (!ProceduralIslands.cleanupList.Contains(gameObject))
        {
            ProceduralIslands.cleanupList.Add(gameObject);
        }
    }

    void OnDestroy()
    {
        ProceduralIslands.cleanupList.Remove(gameObject);
        LeaveAirship();
        // Cleaned up in a player's hands (after a fall): no longer held, so death drops nothing and the turn is released.
        if (playerInteract)
        {
            playerInteract.currentCollectable = null;
            SetRotating(false);
        }
    }

    public string GetTitleText() => title;
    public string GetTextLeft() => textLeft;
    public string GetTextRight() => textRight;
    public int GetTextLines() => Mathf.Max(textLeft.Split('\n').Length, textRight.Split('\n').Length);
}
