/*
 * Drives one player's pointing and interaction: a crosshair that can be steered off-centre, camera
 * raycasts to pick up, place, inspect or use objects, outline highlighting of the hovered
 * collectable, animated info panels, and a pause menu shared by all players. Input events only
 * queue raycasts, and FixedUpdate serves them through stored callbacks before running the hover
 * raycast each physics step. The InteractionLockRequests counter gates most of this: requests are
 * rejected and the info panels collapse while it is above zero. The pause menu changes this
 * counter on every entry in FloatingWorldOrigin.playerInteracts at once, so open and close calls
 * must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pigeon;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;


public class PlayerInteract : MonoBehaviour
{
    [HideInInspector]
    public PlayerMovement playerMovement;
    public PlayerLook playerLook;
    [HideInInspector]
    public GrapplingHook grapple;
    [HideInInspector]
    public Transform cameraTransform;
    [HideInInspector]
    public InputManager input;
    public static float interactDistance = 10f;
    public static float crosshairMoveSpeed = 20f;
    /// <summary>
    /// Hits every layer except layer 2, Unity's built-in Ignore Raycast layer.
    /// </summary>
    public const int raycastLayerMask = ~(1 << 2);
    /// <summary>
    /// Non-null while the player holds a collectable; the next primary action then tries to place
    /// it instead of raycasting.
    /// </summary>
    public ICollectable currentCollectable;
    /// <summary>
    /// Non-null while an inspectable is in use; the menu button and the interact button both end it
    /// instead of doing their usual work.
    /// </summary>
    public IInspectable currentInspectable;
    
    /// <summary>
    /// Pending callback for the RaycastHit overload of RequestRaycast; only one is kept, so a
    /// second request before the next FixedUpdate replaces the first.
    /// </summary>
    Action<bool, RaycastHit> raycastHitCallback;
    Action<bool, Transform> raycastTransformCallback;
    bool raycastHitRequested;
    bool raycastTransformRequested;

    public static Action<ICollectable> onCollectableCollected;
    public RectTransform crosshair;
    const float crosshairSensitivity = 1.42f;
    /// <summary>
    /// True whenever the crosshair is away from the viewport centre, so CrosshairRay casts through
    /// the crosshair instead of straight down the camera's forward axis.
    /// </summary>
    bool customRaycastPosition;
    [HideInInspector]
    public bool lockCrosshairPosition;

    Vector3 previousPlayerPosition;
    /// <summary>
    /// Holds the player's local-position change over the last physics step multiplied by
    /// fixedDeltaTime, not divided by it; it only offsets ray origins.
    /// </summary>
    Vector3 playerVelocity;

    public Material previewMaterialClear;
    public float previewColorLerpSpeed;
    [ColorUsageAttribute(true, true)] public Color previewColorClear;
    [ColorUsageAttribute(true, true)] public Color previewColorObstructed;
    [HideInInspector]
    public Color previewMaterialColor;
    /// <summary>
    /// Stores the colour and also writes it to the shared clear preview material, then returns it
    /// so callers can assign and use it in one expression.
    /// </summary>
    public Color SetPreviewColor(Color color) {
        previewMaterialColor = color;
        previewMaterialClear.SetColor("BaseColor", color);
        return color;
    }
    public Color uiColorWhite, uiColorRed;

    /// <summary>
    /// Algebraically always 3840 (and 2160 below) whatever the resolution, e.g. a width of 1920
    /// gives 1 / 0.5 * 1920 = 3840, so all crosshair and panel maths runs in a fixed 3840x2160
    /// reference space. These are computed once, when the class is first initialised.
    /// </summary>
    public static float ScreenWidth = 1f / (Screen.width / 3840f) * Screen.width;
    public static float ScreenHeight = 1f / (Screen.height / 2160f) * Screen.height;

    /// <summary>
    /// Maps the camera's normalised viewport rect into reference space; a split-screen rect of (0,
    /// 0.5, 1, 0.5) has centre (0.5, 0.75), giving (1920, 1620).
    /// </summary>
    public Vector2 ScreenCenter {
        get {
            return new Vector2(ScreenWidth, ScreenHeight) * playerLook.camera.rect.center;
        }
    }
    public float ScreenBottom {
        get {
            return ScreenHeight * playerLook.camera.rect.y;
        }
    }
    public float ScreenTop {
        get {
            return ScreenHeight * playerLook.camera.rect.yMax;
        }
    }
    public float ScreenLeft {
        get {
            return ScreenWidth * playerLook.camera.rect.x;
        }
    }
    public float ScreenRight {
        get {
            return ScreenWidth * playerLook.camera.rect.xMax;
        }
    }

    public Transform rotationArrows;
    public Renderer horizontalArrow;
    public Renderer verticalArrow;

    [HideInInspector]
    public bool rotating;

    public float arrowScaleSpeed;

    Collectable focusedAirshipPart;
    public Material outlineMaskMaterial;
    public Material outlineFillMaterial;

    IInteractInfo currentInteractInfo;
    bool interactInfoActive;
    [Space(20)]
    public RectOutline interactionInfoTitleOutline;
    public TMPro.TextMeshProUGUI interactionTitleText;
    public RectOutline interactionInfoDetailOutline;
    public TMPro.TextMeshProUGUI interactionTextLeft;
    public TMPro.TextMeshProUGUI interactionTextRight;
    [Space(10)]
    public RectOutline hintInfoOutline;
    public TMPro.TextMeshProUGUI hintInfoText;
    IEnumerator hintInfoCoroutine;
    [Space(10)]
    public float interactInfoSpeed;
    public float interactTitleWidth;
    public float interactDetailWidth;
    float interactOutlineThickness;
    float interactInfoHeight;
    public Vector2 interactionInfoOffset;
    public float interactionInfoRotateAmount;
    public AnimationCurve interactionInfoScaleCurve;

    [Space(10)]
    public Pigeon.Button actionHintInfoText;

    [HideInInspector]
    public RespawnStation respawnStation;

    [Space(20)]
    public Graphic lineRect;
    public TextMeshProUGUI lineRightText;

    public Canvas cursorCanvas;
    public UICursor cursor;
    [HideInInspector]
    public float cursorSensitivity;
    [HideInInspector]
    public float objectRotationSensitivity;

    public Canvas playerCanvas;

    /// <summary>
    /// Count of outstanding requests to block interaction; interaction runs only at zero, and the
    /// setter clamps at zero so an unmatched decrement can't push it negative.
    /// </summary>
    private int _interactionLockRequests;
    public int InteractionLockRequests {
        get {
            return _interactionLockRequests;
        }
        set {
            _interactionLockRequests = value;
            if (_interactionLockRequests < 0) {
                _interactionLockRequests = 0;
            }
        }
    }
    public static OptionsMenu pauseMenu;

    /// <summary>
    /// The title outline's inspector thickness is kept as the full "open" thickness that every
    /// panel animation lerps toward, and the live thickness is zeroed so the panel starts
    /// collapsed.
    /// </summary>
    private void Awake() {
        playerMovement = GetComponent<PlayerMovement>();
        grapple = GetComponent<GrapplingHook>();
        cameraTransform = playerLook.GetComponent<Transform>();
        input = GetComponent<InputManager>();

        interactOutlineThickness = interactionInfoTitleOutline.thickness;
        interactionInfoTitleOutline.thickness = 0f;

        // The menu is static and shared, so only the first player to wake has to look it up.
        if (!pauseMenu) {
            pauseMenu = FindObjectOfType<FloatingWorldOrigin>().pauseMenu;
        }
    }
    /// <summary>
    /// Every handler added here is removed in OnDisable; keeping the two lists matched avoids
    /// handlers firing on a disabled component or being added twice.
    /// </summary>
    public void OnEnable() {
        input.PrimaryActionPressed += RequestRaycastForCollectables;
        input.PrimaryInteractPressed += RequestRaycastForInteractables;
        input.SecondaryActionPressed += LockCrosshair;
        input.SecondaryActionReleased += UnlockCrosshair;
        input.MenuPressed += TogglePauseMenu;
    }
    public void OnDisable() {
        input.PrimaryActionPressed -= RequestRaycastForCollectables;
        input.PrimaryInteractPressed -= RequestRaycastForInteractables;
        input.SecondaryActionPressed -= LockCrosshair;
        input.SecondaryActionReleased -= UnlockCrosshair;
        input.MenuPressed -= TogglePauseMenu;
    }
    /// <summary>
    /// While inspecting, the menu button only ends the inspection. Otherwise it does nothing if any
    /// player is dead, closes an open menu, or opens it and adds one lock of each kind to every
    /// player, hiding their crosshairs and giving each a full-screen cursor on the menu canvas.
    /// </summary>
    public void TogglePauseMenu() {
        if (currentInspectable != null) {
            RequestRaycastForInteractables();
        } else {
            if (PlayerDeath.IsAnyoneDead()) {
                return;
            }
            if (OptionsMenu.active) {
                DeactivatePauseMenu();
            } else {
                OptionsMenu.menuPlayerInteract = this;
                pauseMenu.StartAnimateInOut(true);
                for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++) {
                    FloatingWorldOrigin.playerInteracts[i].InteractionLockRequests += 1;
                    FloatingWorldOrigin.playerInteracts[i].playerLook.RotationLockRequests += 1;
                    FloatingWorldOrigin.playerInteracts[i].playerLook.ZoomLockRequests += 1;
                    FloatingWorldOrigin.playerInteracts[i].crosshair.gameObject.SetActive(false);
                    FloatingWorldOrigin.playerInteracts[i].EnableCursor(pauseMenu.canvas, true);
                }
            }
        }
    }
    /// <summary>
    /// Exact mirror of the opening branch of TogglePauseMenu; calling it without a matching open
    /// would decrement every player's counters an extra time.
    /// </summary>
    public void DeactivatePauseMenu() {
        pauseMenu.StartAnimateInOut(false);
        for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++) {
            FloatingWorldOrigin.playerInteracts[i].InteractionLockRequests -= 1;
            FloatingWorldOrigin.playerInteracts[i].playerLook.RotationLockRequests -= 1;
            FloatingWorldOrigin.playerInteracts[i].playerLook.ZoomLockRequests -= 1;
            FloatingWorldOrigin.playerInteracts[i].crosshair.gameObject.SetActive(true);
            FloatingWorldOrigin.playerInteracts[i].DisableCursor();
        }
        OptionsMenu.menuPlayerInteract = null;
    }

    /// <summary>
    /// The cursor always starts at the centre of this player's viewport, not at its last position.
    /// </summary>
    public void EnableCursor(Canvas canvas, bool useFullScreen = false) {
        cursorCanvas.gameObject.SetActive(true);
        cursor.Setup(canvas, useFullScreen);
        (cursor.transform as RectTransform).anchoredPosition = ScreenCenter;
    }
    public void DisableCursor() {
        cursorCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Holding the secondary action freezes camera rotation so mouse movement steers the crosshair
    /// in SetCrosshair instead; the release handler must undo exactly one lock.
    /// </summary>
    void LockCrosshair() {
        playerLook.RotationLockRequests += 1;
    }
    void UnlockCrosshair() {
        playerLook.RotationLockRequests -= 1;
    }
    /// <summary>
    /// Restarting replaces any running hint animation, so the newest text always gets a full
    /// show-stay-hide cycle instead of two coroutines fighting over the same panel.
    /// </summary>
    public void SetHintText(string text, float inOutSpeed, float stayTime) {
        if (hintInfoCoroutine != null) {
            StopCoroutine(hintInfoCoroutine);
        }
        hintInfoText.text = text;
        hintInfoCoroutine = ShowHintText(inOutSpeed, stayTime);
        StartCoroutine(hintInfoCoroutine);
    }
    /// <summary>
    /// Each phase advances time by inOutSpeed per second and clamps at 1, so it lasts 1 /
    /// inOutSpeed seconds; a speed of 2 gives half a second to open, stayTime seconds held, and
    /// half a second to close. The open phase grows from the current width, so a restart
    /// mid-animation continues smoothly.
    /// </summary>
    IEnumerator ShowHintText(float inOutSpeed, float stayTime) {
        hintInfoOutline.gameObject.SetActive(true);
        float initialWidth = hintInfoOutline.rectTransform.sizeDelta.x;

        float time = 0f;
        while (time < 1f) {
            time += inOutSpeed * Time.deltaTime;
            if (time > 1f) {
                time = 1f;
            }
            float a = EaseFunctions.EaseOutQuintic(time);
            hintInfoOutline.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(initialWidth, interactDetailWidth, a), hintInfoOutline.rectTransform.sizeDelta.y);
            hintInfoOutline.thickness = Mathf.Lerp(1f, interactOutlineThickness, a);
            
            yield return null;
        }
        yield return new WaitForSeconds(stayTime);
        time = 0f;
        while (time < 1f) {
            time += inOutSpeed * Time.deltaTime;
            if (time > 1f) {
                time = 1f;
            }
            float a = EaseFunctions.EaseOutQuintic(time);
            hintInfoOutline.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(interactDetailWidth, 1f, a), hintInfoOutline.rectTransform.sizeDelta.y);
            hintInfoOutline.thickness = Mathf.Lerp(interactOutlineThickness, 1f, a);
            
            yield return null;
        }
        hintInfoOutline.gameObject.SetActive(false);
        // Cleared so that SetHintText does not stop a coroutine that has already finished.
        hintInfoCoroutine = null;
    }

    void Update() {
        // The crosshair moves first so the panels placed below follow its position from this
        // frame.
        SetCrosshair();

        if (interactInfoActive) {
            // Anchors are pinned to the bottom of this player's viewport, so the crosshair
            // position is shifted down by ScreenBottom to become relative to that edge.
            Vector2 offset = crosshair.anchoredPosition + interactionInfoOffset;
            offset.y -= ScreenBottom;
            
            interactionInfoTitleOutline.rectTransform.anchorMin = new Vector2(interactionInfoTitleOutline.rectTransform.anchorMin.x, playerLook.camera.rect.y);
            interactionInfoTitleOutline.rectTransform.anchorMax = new Vector2(interactionInfoTitleOutline.rectTransform.anchorMax.x, playerLook.camera.rect.y);
            interactionInfoDetailOutline.rectTransform.anchorMin = new Vector2(interactionInfoDetailOutline.rectTransform.anchorMin.x, playerLook.camera.rect.y);
            interactionInfoDetailOutline.rectTransform.anchorMax = new Vector2(interactionInfoDetailOutline.rectTransform.anchorMax.x, playerLook.camera.rect.y);

            // Panel would cross the right edge, so it flips to the crosshair's left side.
            if (offset.x + interactionInfoTitleOutline.rectTransform.rect.width - ScreenWidth > 0f) {
                offset -= new Vector2(interactionInfoTitleOutline.rectTransform.rect.width, 0f);
            }
            // Near the top the title flips below the crosshair; near the bottom, where the detail
            // panel hangs under the title, the whole group moves up by the detail height instead.
            if (offset.y + interactionInfoTitleOutline.rectTransform.rect.height + interactionInfoOffset.y - ScreenTop + ScreenBottom > 0f) {
                offset -= new Vector2(0f, interactionInfoTitleOutline.rectTransform.rect.height);
            } else if (offset.y - interactionInfoDetailOutline.rectTransform.rect.height - interactionInfoOffset.y < 0f) {
                offset += new Vector2(0f, interactionInfoDetailOutline.rectTransform.rect.height);
            }
            
            interactionInfoTitleOutline.rectTransform.anchoredPosition = offset;

            if (hintInfoOutline.gameObject.activeSelf) {
                hintInfoOutline.rectTransform.anchorMin = new Vector2(hintInfoOutline.rectTransform.anchorMin.x, playerLook.camera.rect.y);
                hintInfoOutline.rectTransform.anchorMax = new Vector2(hintInfoOutline.rectTransform.anchorMax.x, playerLook.camera.rect.y);
                // The hint sits beside the title, moved left by twice the horizontal offset.
                hintInfoOutline.rectTransform.anchoredPosition = new Vector2(offset.x - interactionInfoOffset.x * 2f, offset.y);
            }

            // The detail panel hangs below the title by twice the configured vertical offset.
            offset.y -= interactionInfoOffset.y * 2f;
            interactionInfoDetailOutline.rectTransform.anchoredPosition = offset;
        } else {
            // With no info panel shown, the hint still uses the same edge-flipping placement so it
            // stays on screen next to the crosshair.
            if (hintInfoOutline.gameObject.activeSelf) {
                Vector2 offset = crosshair.anchoredPosition + interactionInfoOffset;
                offset.y -= ScreenBottom;

                if (offset.x + interactionInfoTitleOutline.rectTransform.rect.width - ScreenWidth > 0f) {
                    offset -= new Vector2(interactionInfoTitleOutline.rectTransform.rect.width, 0f);
                }
                if (offset.y + interactionInfoTitleOutline.rectTransform.rect.height + interactionInfoOffset.y - ScreenTop + ScreenBottom > 0f) {
                    offset -= new Vector2(0f, interactionInfoTitleOutline.rectTransform.rect.height);
                } else if (offset.y - interactionInfoDetailOutline.rectTransform.rect.height - interactionInfoOffset.y < 0f) {
                    offset += new Vector2(0f, interactionInfoDetailOutline.rectTransform.rect.height);
                }

                hintInfoOutline.rectTransform.anchorMin = new Vector2(hintInfoOutline.rectTransform.anchorMin.x, playerLook.camera.rect.y);
                hintInfoOutline.rectTransform.anchorMax = new Vector2(hintInfoOutline.rectTransform.anchorMax.x, playerLook.camera.rect.y);

                offset.x -= interactionInfoOffset.x * 2f;
                hintInfoOutline.rectTransform.anchoredPosition = offset;
            }
        }

        if (rotating) {
            rotationArrows.localScale = Vector3.one * Mathf.Lerp(rotationArrows.localScale.x, 1f, arrowScaleSpeed * Time.deltaTime);
        } else {
            // Once the scale falls below 0.02 it snaps to zero and the arrows are hidden; the lerp
            // after that keeps zero at zero, so this branch stops running on later frames.
            if (rotationArrows.localScale.x > 0f) {
                if (rotationArrows.localScale.x < 0.02f) {
                    rotationArrows.localScale = Vector3.zero;
                    rotationArrows.gameObject.SetActive(false);
                }
                rotationArrows.localScale = Vector3.one * Mathf.Lerp(rotationArrows.localScale.x, 0f, arrowScaleSpeed * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Steering happens only while the secondary action is held and interaction isn't locked; the
    /// crosshair moves by mouse delta and is clamped to this player's viewport rect in reference
    /// space, so in split screen it can't enter another player's view.
    /// </summary>
    void SetCrosshair() {
        if (input.SecondaryAction && InteractionLockRequests == 0) {
            if (!lockCrosshairPosition) {
                Vector2 targetPosition = crosshair.anchoredPosition + input.MouseDelta * cursorSensitivity * crosshairSensitivity;
                
                if (targetPosition.x < ScreenLeft) {
                    targetPosition.x = ScreenLeft;
                } else if (targetPosition.x > ScreenRight) {
                    targetPosition.x = ScreenRight;
                }
                if (targetPosition.y < ScreenBottom) {
                    targetPosition.y = ScreenBottom;
                } else if (targetPosition.y > ScreenTop) {
                    targetPosition.y = ScreenTop;
                }

                crosshair.anchoredPosition = targetPosition;
                customRaycastPosition = true;
            }
        } else {
            // When released, the crosshair eases back at crosshairMoveSpeed and snaps to the
            // centre once its local position is within 0.1 units, so the lerp doesn't creep
            // forever. After that the ray again follows the camera's forward axis.
            if (crosshair.anchoredPosition != ScreenCenter) {
                if (crosshair.localPosition.magnitude > 0.1f) {
                    crosshair.anchoredPosition = Vector2.Lerp(crosshair.anchoredPosition, ScreenCenter, crosshairMoveSpeed * Time.deltaTime);
                    customRaycastPosition = true;
                } else {
                    crosshair.anchoredPosition = ScreenCenter;
                    customRaycastPosition = false;
                }
            } else {
                customRaycastPosition = false;
            }
        }
    }

    /// <summary>
    /// Fires when an inspected object's rigidbody changes; losing it (null) ends the inspection and
    /// unsubscribes so this handler isn't left on that object.
    /// </summary>
    void OnInspectedRigidbodyChanged(Rigidbody rigidbody) {
        if (!rigidbody) {
            ((IVolatileRigidbody) currentInspectable).OnRigidbodyChanged -= OnInspectedRigidbodyChanged;
            currentInspectable.EndInteract(this);
            currentInspectable = null;
        }
    }

    /// <summary>
    /// Placing is refused while locked; picking up needs no check here because RequestRaycast
    /// itself answers a locked request at once with a miss. The held item and its info are cleared
    /// only when Place reports success.
    /// </summary>
    void RequestRaycastForCollectables() {
        if (currentCollectable != null) {
            if (InteractionLockRequests > 0) {
                return;
            }
            if (currentCollectable.Place()) {
                currentInteractInfo = null;
                currentCollectable = null;
            }
        } else {
            RequestRaycast(RaycastForCollectables);
        }
    }
    void RaycastForCollectables(bool hit, Transform hitTransform) {
        // Collect may refuse the pick-up, in which case nothing is held and no event fires.
        if (hit && hitTransform.TryGetComponent<ICollectable>(out var collected)) {
            if (!collected.Collect(transform, this)) { return; }
            currentCollectable = collected;
            onCollectableCollected?.Invoke(currentCollectable);

            if (collected is IInteractInfo interactInfo) {
                interactInfoActive = true;
                interactionInfoTitleOutline.gameObject.SetActive(true);
                interactionInfoDetailOutline.gameObject.SetActive(true);
                interactionTextLeft.text = interactInfo.GetTextLeft();
                interactionTextRight.text = interactInfo.GetTextRight();
                // Detail height is 90 for one line plus 65 per extra line, e.g. three lines gives
                // 90 + 2 * 65 = 220.
                interactInfoHeight = 90 + (interactInfo.GetTextLines() - 1) * 65;
            }
        }
    }
    
    void RequestRaycastForInteractables() {
        if (currentInspectable != null) {
            // An inspection can end while at most one lock request is outstanding; with two or
            // more, the request is ignored and the inspection continues.
            if (InteractionLockRequests <= 1) {
                if (currentInspectable is IVolatileRigidbody volatileRigidbody) {
                    volatileRigidbody.OnRigidbodyChanged -= OnInspectedRigidbodyChanged;
                }
                currentInspectable.EndInteract(this);
                currentInspectable = null;
            }
        } else {
            RequestRaycast(RaycastForInteractables);
        }
    }
    void RaycastForInteractables(bool hit, Transform hitTransform) {
        if (hit) {
            // An inspectable on the hit object takes precedence over an interactable on the same
            // object, and the interactable only gets a one-off Interact call.
            if (hitTransform.TryGetComponent<IInspectable>(out var inspectable)) {
                // An object can be inspected by only one player at a time; this player's own
                // current value is null here, so only other players can match.
                for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++) {
                    if (FloatingWorldOrigin.playerInteracts[i].currentInspectable == inspectable) {
                        return;
                    }
                }
                currentInspectable = inspectable;
                currentInspectable.BeginInteract(this);

                if (inspectable is IVolatileRigidbody volatileRigidbody) {
                    volatileRigidbody.OnRigidbodyChanged += OnInspectedRigidbodyChanged;
                }
                // The hover outline is removed when inspection starts, because ContinuousRaycast
                // would otherwise leave its extra materials on the object.
                UnfocusOnObject();
            } else if (hitTransform.TryGetComponent<IInteractable>(out var interactable)) {
                interactable.Interact(this);
            }
        }
    }

    /// <summary>
    /// Requests are deferred to the next FixedUpdate so the ray is cast in step with physics. When
    /// interaction is locked the callback runs at once with a miss and a null transform, so callers
    /// always get an answer.
    /// </summary>
    public void RequestRaycast(Action<bool, Transform> callback) {
        if (InteractionLockRequests > 0) {
            callback.Invoke(false, null);
            return;
        }
        raycastTransformCallback = callback;
        raycastTransformRequested = true;
    }
    public void RequestRaycast(Action<bool, RaycastHit> callback) {
        if (InteractionLockRequests > 0) {
            callback.Invoke(false, new RaycastHit());
            return;
        }
        raycastHitCallback = callback;
        raycastHitRequested = true;
    }

    /// <summary>
    /// The player's displacement is sampled before the queued raycasts are served, so they use this
    /// step's ray offset.
    /// </summary>
    void FixedUpdate() {
        playerVelocity = (playerMovement.transform.localPosition - previousPlayerPosition) * Time.fixedDeltaTime;
        previousPlayerPosition = playerMovement.transform.localPosition;

        if (raycastTransformRequested) {
            raycastTransformRequested = false;
            raycastTransformCallback.Invoke(RaycastFromCamera(out Transform hitTransform), hitTransform);
        }
        if (raycastHitRequested) {
            raycastHitRequested = false;
            raycastHitCallback.Invoke(RaycastFromCamera(out RaycastHit hit), hit);
        }

        // SetInteractInfo is also called here with null while locked, which runs its closing
        // animation and collapses any open info panel; since this runs in FixedUpdate,
        // Time.deltaTime inside it equals the fixed step.
        if (InteractionLockRequests == 0) {
            ContinuousRaycast();
        } else {
            SetInteractInfo(null);
        }
    }

    /// <summary>
    /// Outlining works by appending the two outline materials to the end of every renderer of the
    /// focused collectable, so the rule is that a focused part carries exactly these two extra
    /// entries and unfocusing strips the last two. Any code that adds materials to those renderers
    /// in between would break this.
    /// </summary>
    void ContinuousRaycast() {
        RaycastFromCamera(out Transform hitTransform);
        Collectable collectable;

        if (hitTransform && hitTransform.TryGetComponent(out collectable)) {
            // Moving directly from one collectable to another strips the old outline before the
            // new one is added.
            if (collectable != focusedAirshipPart) {
                if (focusedAirshipPart) {
                    for (int i = 0; i < focusedAirshipPart.renderers.Length; i++) {
                        List<Material> materials = focusedAirshipPart.renderers[i].materials.ToList<Material>();
                        materials.RemoveAt(materials.Count - 1);
                        materials.RemoveAt(materials.Count - 1);
                        focusedAirshipPart.renderers[i].materials = materials.ToArray();
                    }
                }
                focusedAirshipPart = collectable;
                for (int i = 0; i < focusedAirshipPart.renderers.Length; i++) {
                    List<Material> materials = focusedAirshipPart.renderers[i].materials.ToList<Material>();
                    materials.Add(outlineMaskMaterial);
                    materials.Add(outlineFillMaterial);
                    focusedAirshipPart.renderers[i].materials = materials.ToArray();
                }
            }
        } else {
            if (focusedAirshipPart) {
                for (int i = 0; i < focusedAirshipPart.renderers.Length; i++) {
                    List<Material> materials = focusedAirshipPart.renderers[i].materials.ToList<Material>();
                    materials.RemoveAt(materials.Count - 1);
                    materials.RemoveAt(materials.Count - 1);
                    focusedAirshipPart.renderers[i].materials = materials.ToArray();
                }
                focusedAirshipPart = null;
            }    
        }
        // Runs on every hover, whether or not a collectable was hit, so the info panel tracks any
        // object with IInteractInfo.
        SetInteractInfo(hitTransform);
    }

    void UnfocusOnObject() {
        if (focusedAirshipPart) {
            for (int i = 0; i < focusedAirshipPart.renderers.Length; i++) {
                List<Material> materials = focusedAirshipPart.renderers[i].materials.ToList<Material>();
                materials.RemoveAt(materials.Count - 1);
                materials.RemoveAt(materials.Count - 1);
                focusedAirshipPart.renderers[i].materials = materials.ToArray();
            }
            focusedAirshipPart = null;
        }
    }

    /// <summary>
    /// The first branch opens or refreshes the panel for a newly hovered IInteractInfo while
    /// nothing is held or inspected. The second collapses the panel when hovering nothing with
    /// info. The third, while a collectable is held, shrinks only the title and keeps the detail
    /// panel open with the held item's text.
    /// </summary>
    void SetInteractInfo(Transform focusedHit) {
        IInteractInfo interactInfo = null;
        if (focusedHit && currentCollectable == null && currentInspectable == null && focusedHit.TryGetComponent<IInteractInfo>(out interactInfo)) {
            if (interactInfo != currentInteractInfo) {
                interactInfoActive = true;
                interactionInfoTitleOutline.gameObject.SetActive(true);
                interactionInfoDetailOutline.gameObject.SetActive(true);
                currentInteractInfo = interactInfo;
                interactionTitleText.text = currentInteractInfo.GetTitleText();
                interactionTextLeft.text = currentInteractInfo.GetTextLeft();
                interactionTextRight.text = currentInteractInfo.GetTextRight();
                interactInfoHeight = 90 + (currentInteractInfo.GetTextLines() - 1) * 65;
            } else {
                // Same target as last step, so sizes and thickness keep easing toward their open
                // values each call; the title height is fixed at 90.
                interactionInfoTitleOutline.rectTransform.sizeDelta = Vector2.Lerp(
                    interactionInfoTitleOutline.rectTransform.sizeDelta,
                    new Vector2(interactTitleWidth, 90),
                    interactInfoSpeed * Time.deltaTime);
                interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, interactOutlineThickness, interactInfoSpeed * Time.deltaTime);

                interactionInfoDetailOutline.rectTransform.sizeDelta = Vector2.Lerp(
                    interactionInfoDetailOutline.rectTransform.sizeDelta,
                    new Vector2(interactDetailWidth, interactInfoHeight),
                    interactInfoSpeed * Time.deltaTime);
                // The detail outline copies the title's thickness so both animate together.
                interactionInfoDetailOutline.thickness = interactionInfoTitleOutline.thickness;
            }
        } else if (currentCollectable == null && interactInfoActive && interactInfo == null) {
            currentInteractInfo = null;
            // Widths ease toward -1 rather than 0 so they actually cross zero in finite time and
            // trigger the hide below; with width 100 and a lerp factor of 0.1, each step takes it
            // 100 → 89.9 → 80.8 and on until it goes negative.
            interactionInfoTitleOutline.rectTransform.sizeDelta = new Vector2(
                Mathf.Lerp(interactionInfoTitleOutline.rectTransform.rect.width, -1f, interactInfoSpeed * Time.deltaTime),
                interactionInfoTitleOutline.rectTransform.rect.height);
            interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, 1f, interactInfoSpeed * Time.deltaTime);

            interactionInfoDetailOutline.rectTransform.sizeDelta = new Vector2(
                Mathf.Lerp(interactionInfoDetailOutline.rectTransform.rect.width, -1f, interactInfoSpeed * Time.deltaTime),
                interactionInfoDetailOutline.rectTransform.rect.height);
            interactionInfoDetailOutline.thickness = interactionInfoTitleOutline.thickness;

            if (interactionInfoTitleOutline.rectTransform.sizeDelta.x < 0f && interactionInfoDetailOutline.rectTransform.sizeDelta.x < 0f) {
                interactInfoActive = false;
                interactionInfoTitleOutline.gameObject.SetActive(false);
                interactionInfoDetailOutline.gameObject.SetActive(false);
            }
        } else if (interactInfoActive && currentCollectable != null) {
            interactionInfoTitleOutline.rectTransform.sizeDelta = new Vector2(
                Mathf.Lerp(interactionInfoTitleOutline.rectTransform.rect.width, -1f, interactInfoSpeed * Time.deltaTime),
                interactionInfoTitleOutline.rectTransform.rect.height);
            interactionInfoTitleOutline.thickness = Mathf.Lerp(interactionInfoTitleOutline.thickness, 0f, interactInfoSpeed * Time.deltaTime);
            
            interactionInfoDetailOutline.rectTransform.sizeDelta = Vector2.Lerp(
                    interactionInfoDetailOutline.rectTransform.sizeDelta,
                    new Vector2(interactDetailWidth, interactInfoHeight),
                    interactInfoSpeed * Time.deltaTime);
            interactionInfoDetailOutline.thickness = Mathf.Lerp(interactionInfoDetailOutline.thickness, interactOutlineThickness, interactInfoSpeed * Time.deltaTime);
        }
    }

    public bool RaycastFromCamera(out Transform hitTransform) {
        // Reach is measured from the player rather than the camera: the camera-to-player distance
        // is added, so a camera 4 units behind gives 10 + 4 = 14. This overload also hits trigger
        // colliders, while the RaycastHit overload below uses the physics default for triggers.
        if (Physics.Raycast(CrosshairRay(), out RaycastHit hit, interactDistance + Vector3.Distance(playerMovement.transform.position, cameraTransform.position), raycastLayerMask, QueryTriggerInteraction.Collide)) {
            hitTransform = hit.collider.transform;
            return true;
        }
        hitTransform = null;
        return false;
    }
    public bool RaycastFromCamera(out RaycastHit hit) {
        return Physics.Raycast(CrosshairRay(), out hit, interactDistance + Vector3.Distance(playerMovement.transform.position, cameraTransform.position), raycastLayerMask);
    }

    /// <summary>
    /// Both rays are shifted by the player's stored displacement; the custom ray reads the
    /// crosshair's world position as a screen point on this player's camera.
    /// </summary>
    private Ray CrosshairRay() {
        Ray ray;
        if (customRaycastPosition) {
            ray = playerLook.camera.ScreenPointToRay(crosshair.position);
            ray.origin = ray.origin + playerVelocity;
        } else {
            ray = new Ray(cameraTransform.position + playerVelocity, cameraTransform.forward);
        }
        return ray;
    }

    /// <summary>
    /// Any collision ends an active rope ride, and only a rope ride; other inspectables continue.
    /// </summary>
    public void OnCollisionEnter(Collision collision) {
        if (currentInspectable != null) {
            if (currentInspectable is RideableRope rideableRope) {
                rideableRope.EndInteract(this);
                currentInspectable = null;
            }
        }
    }
}
