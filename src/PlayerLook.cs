/*
 * Turns look input into a yaw on the parent player and a pitch on this transform, then orbits this
 * transform around pivot at distance. Awake takes yaw from the player's current heading, so the
 * first Place keeps that heading; Update changes angles or distance only while the matching lock
 * count is zero, then places again every frame.
 */
using UnityEngine;

/// <summary>
/// The third-person camera, a child of the player: look turns the player and tilts the camera
/// about a pivot; scroll zooms. Lock requests stop either.
/// </summary>
public class PlayerLook : MonoBehaviour
{
    public Camera camera;

    [HideInInspector]
    public float lookSensitivity = OptionsMenu.PlayerControls.lookDefault;
    [HideInInspector]
    public float zoomSensitivity = OptionsMenu.PlayerControls.zoomDefault;

    public Vector3 pivot = new Vector3(0f, 0.5f, 0f);
    public float distance = 1.5f, minDistance = 0.5f, maxDistance = 8f;
    public float minPitch = -80f, maxPitch = 80f;

    Transform player;
    InputManager input;
    float yaw, pitch;

    private int _rotationLockRequests, _zoomLockRequests;
    /// <summary>
    /// The setters clamp at zero, so an unmatched release cannot leave a negative count that would
    /// need an extra request before locking works.
    /// </summary>
    public int RotationLockRequests { get => _rotationLockRequests; set => _rotationLockRequests = Mathf.Max(0, value); }
    public int ZoomLockRequests { get => _zoomLockRequests; set => _zoomLockRequests = Mathf.Max(0, value); }

    void Awake()
    {
        player = transform.parent;
        input = player.GetComponent<InputManager>();
        yaw = player.eulerAngles.y;
        Place();
    }

    void Update()
    {
        if (RotationLockRequests == 0)
        {
            Vector2 delta = input.MouseDelta * lookSensitivity;
            yaw += delta.x;
            // Subtracting makes an upward delta give a negative x-rotation, which tilts the view
            // up.
            pitch = Mathf.Clamp(pitch - delta.y, minPitch, maxPitch);
        }
        if (ZoomLockRequests == 0)
        {
            // With zoomSensitivity 1, a lengthChange of 2 at distance 1.5 gives -0.5, clamped to
            // 0.5.
            distance = Mathf.Clamp(distance - input.lengthChange * zoomSensitivity, minDistance, maxDistance);
        }
        Place();
    }

    void Place()
    {
        player.rotation = Quaternion.Euler(0f, yaw, 0f);
        transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
        // At pitch 0 and distance 1.5 this gives (0, 0.5, -1.5), level behind the pivot; forward
        // is the same rotated axis, so this transform faces the pivot.
        transform.localPosition = pivot + transform.localRotation * Vector3.back * distance;
    }
}
