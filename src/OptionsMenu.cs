using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Pigeon;
using Mewlist.MassiveClouds;
using UnityEngine.UI;

/// <summary>
/// Controls UI that pops up when pausing, as well as options to store
/// settings, such as sensitivity and rope quality.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    /// <summary>
    /// The global rope tessellation quality. Multiplies with the rope stiffness to
    /// see how many iterations to do in simulation.
    /// </summary>
    public static float ropeSimulationQuality = 1f;

    public static PlayerInteract menuPlayerInteract;

    /// <summary>
    /// Settings to store per player.
    /// </summary>
    [System.Serializable]
    public struct PlayerControls
    {
        /// <summary>
        /// How fast the cursor moves using D-Pad/Right Stick
        /// </summary>
        public float cursorSensitivity;
        public const float cursorMax = 5f;

        /// <summary>
        /// How fast the camera rotates.
        /// </summary>
        public float lookSensitivity;
        public const float lookMax = 0.5f;

        /// <summary>
        /// How fast the zoom changes.
        /// </summary>
        public float zoomSensitivity;
        public const float zoomMax = 12f;

        /// <summary>
        /// How fast objects rotate.
        /// </summary>
        public float objectRotationSensitivity;
        public const float objectRotationMax = 3f;

        /// <summary>
        /// How big crosshair and cursorgraphics are.
        /// </summary>
        public float cursorSize;
        public const float cursorSizeMax = 7f;

        /// <summary>
        /// Color of the cursor/crosshair's center
        /// </summary>
        public Color cursorColorInner;

        /// <summary>
        /// Color of the cursor/crosshair's outer rim/arrow.
        /// </summary>
        public Color cursorColorOuter;

        //values when reverting to default
        public const float cursorDefault = 0.7f;
        public const float lookDefault = 0.04f;
        public const float zoomDefault = 2f;
        public const float objectRotationDefault = 1f;
        public const float cursorSizeDefault = 1f;
        public const float cursorOuterColorAlpha = 0.86f;
    }

    /// <summary>
    /// Where the animation is currently at, used to be able to stop it and transition
    /// to new animation without waiting for current animation to finish.
    /// </summary>
    public IEnumerator animateInOutCoroutine;

    /// <summary>
    /// How fast the menu in/out animation should play.
    /// </summary>
    public float animateInOutSpeed;

    /// <summary>
    /// Whether or not this menu is in front of the player's screen.
    /// </summary>
    public static bool active;

    /// <summary>
    /// Reference to the canvas so it can disable itself when not animating in.
    /// (Controls if the user can hover).
    /// </summary>
    public Canvas canvas;

    /// <summary>
    /// If the default settings have already been applied.
    /// </summary>
    static bool assignedDefaults;

    /// <summary>
    /// Shows information about the button hovered on.
    /// </summary>
    public TextMeshProUGUI infoText;

    /// <summary>
    /// Which of the 3 players this menu controls settings for.
    /// </summary>
    public int selectedPlayer;

    /// <summary>
    /// How fast the menu gets pulled left of the screen when swapping players.
    /// </summary>
    const float menuMoveSpeed = 5.5f;

    /// <summary>
    /// All containers of UI controls to show/hide depending on selected player.
    /// </summary>
    public RectTransform[] controls;

    /// <summary>
    /// The buttons that highlight when hovered or selected.
    /// Used to check which one to move menu to.
    /// </summary>
    public OutlineThicknessButton[] playerButtons;

    /// <summary>
    /// Sensitity to re-adjust upon selecting new player.
    /// </summary>
    public EasySlider[] cursorSensitivitySliders;
    /// <summary>
    /// LookSensitivity to re-adjust upon selecting new player.
    /// </summary>
    public EasySlider[] lookSensitivitySliders;
    /// <summary>
    /// ZoomSensitity to re-adjust upon selecting new player.
    /// </summary>
    public EasySlider[] zoomSensitivitySliders;
    /// <summary>
    /// RotationSpeed of objects to re-adjust upon selecting new player.
    /// </summary>
    public EasySlider[] objectRotationSensitivitySliders;
    /// <summary>
    /// Size of the crosshair/cursor to re-adjust upon selecting new player.
    /// </summary>
    public EasySlider[] cursorSizeSliders;

    /// <summary>
    /// Color picker, used to re-adjust
    /// upon selecting new player.
    /// </summary>
    public ColorPicker[] cursorColorInnerPickers,
                         cursorColorOuterPickers;

    /// <summary>
    /// Preview to re-adjust upon selecting new player.
    /// </summary>
    public Transform[] cursorSizePreviews;

    /// <summary>
    /// Array of struct storing the values.
    /// </summary>
    public static PlayerControls[] playerControls;

    public void SetInfoCloudResolution()
    {
        infoText.text =
            "Cloud Quality\r\n" +
            "\r\n" +
            "Affects the resolution of clouds as they get further away from the camera. " +
            "Higher settings don't look much different, but the cost to GPU increases <b>exponentially</b> with higher settings.\r\n" +
            "\r\n" +
            "HIGH GPU IMPACT\r\n";
    }
    public void SetInfoResolution()
    {
        infoText.text =
            "Resolution\r\n" +
            "\r\n" +
            "Literally just resolution.";
    }

    public void SetInfoRopeSimQuality()
    {
        infoText.text =
            "Rope Simulation Quality\r\n" +
            "\r\n" +
            "Affects the number of segments to be simulated on ropes.\r\n" +
            "\r\n" +
            "HIGH CPU IMPACT";
    }

    public void SetInfoCursorSensitivity()
    {
        infoText.text =
            "Cursor/Crosshair Sensitivity\r\n" +
            "\r\n" +
            "Affects how fast the cursor moves in menus.";
    }
    public void SetInfoLookSensitivity()
    {
        infoText.text =
            "Look Sensitivity\r\n" +
            "\r\n" +
            "Affects how fast you can rotate the camera.";
    }
    public void SetInfoZoomSensitivity()
    {
        infoText.text =
            "Zoom Sensitivity\r\n" +
            "\r\n" +
            "Affects how fast you can zoom the camera in and out.";
    }
    public void SetInfoObjectRotationSensitivity()
    {
        infoText.text =
            "Object Rotation Sensitivity\r\n" +
            "\r\n" +
            "Affects how fast you can rotate things.";
    }
    public void SetInfoCursorSize()
    {
        infoText.text =
            "Cursor/Crosshair Size\r\n" +
            "\r\n" +
            "Change the size of the cursor and crosshair.";
    }
    public void SetInfoCursorColor()
    {
        infoText.text =
            "Cursor/Crosshair Color\r\n" +
            "\r\n" +
            "Change the color of the cursor and crosshair.";
    }

    public void SetInfoScreenMode()
    {
        infoText.text =
            "Screen Mode\r\n" +
            "\r\n" +
            "I think you want fullscreen.";
    }

    /// <summary>
    /// value is expected in 0..1. Mathf.Lerp clamps it, so the result stays between 0 and
    /// cursorMax.
    /// </summary>
    public void SetCursorSensitivity(float value)
    {
        playerControls[selectedPlayer].cursorSensitivity = Mathf.Lerp(0f,
            PlayerControls.cursorMax, value);
    }
    public void SetLookSensitivity(float value)
    {
        playerControls[selectedPlayer].lookSensitivity = Mathf.Lerp(0f,
            PlayerControls.lookMax, value);
    }
    public void SetZoomSensitivity(float value)
    {
        playerControls[selectedPlayer].zoomSensitivity = Mathf.Lerp(0f,
            PlayerControls.zoomMax, value);
    }

    public void SetObjectRotationSensitivity(float value)
    {
        playerControls[selectedPlayer].objectRotationSensitivity = Mathf.Lerp(0f,
            PlayerControls.objectRotationMax, value);
    }

    public void SetCursorSize(float value)
    {
        playerControls[selectedPlayer].cursorSize = Mathf.Lerp(0f,
            PlayerControls.cursorSizeMax, value);
        cursorSizePreviews[selectedPlayer].localScale = Vector3.one * playerControls[selectedPlayer].cursorSize;
    }

    public void SetCursorColorInner()
    {
        playerControls[selectedPlayer].cursorColorInner = cursorColorInnerPickers[selectedPlayer].GetColor();
    }
    public void SetCursorColorOuter()
    {
        playerControls[selectedPlayer].cursorColorOuter = cursorColorOuterPickers[selectedPlayer].GetColor();
        // The alpha of the outer colour is forced to a fixed value, whatever the picker returns.
        playerControls[selectedPlayer].cursorColorOuter.a = PlayerControls.cursorOuterColorAlpha;
    }

    /// <summary>
    /// Pushes the stored settings for one player onto that player's live PlayerInteract. The index
    /// must be valid for both playerControls (3 entries) and FloatingWorldOrigin.playerInteracts.
    /// </summary>
    public static void AssignControlValues(int player)
    {
        FloatingWorldOrigin.playerInteracts[player].cursorSensitivity = playerControls[player].cursorSensitivity;
        FloatingWorldOrigin.playerInteracts[player].playerLook.lookSensitivity = playerControls[player].lookSensitivity;
        FloatingWorldOrigin.playerInteracts[player].playerLook.zoomSensitivity = playerControls[player].zoomSensitivity;
        FloatingWorldOrigin.playerInteracts[player].objectRotationSensitivity = playerControls[player].objectRotationSensitivity;
        FloatingWorldOrigin.playerInteracts[player].cursor.transform.localScale = Vector3.one * playerControls[player].cursorSize;
        // The outer colour goes on the root graphic and the inner colour on child 0, for both the
        // cursor and the crosshair. Both objects need that same hierarchy.
        FloatingWorldOrigin.playerInteracts[player].cursor.GetComponent<Graphic>().color = playerControls[player].cursorColorOuter;
        FloatingWorldOrigin.playerInteracts[player].cursor.transform.GetChild(0).GetComponent<Graphic>().color = playerControls[player].cursorColorInner;
        FloatingWorldOrigin.playerInteracts[player].crosshair.localScale = Vector3.one * playerControls[player].cursorSize;
        FloatingWorldOrigin.playerInteracts[player].crosshair.GetComponent<Graphic>().color = playerControls[player].cursorColorOuter;
        FloatingWorldOrigin.playerInteracts[player].crosshair.GetChild(0).GetComponent<Graphic>().color = playerControls[player].cursorColorInner;
    }

    /// <summary>
    /// playerControls is static and created only once, so values set in one scene carry over when
    /// another menu loads. Default previews are scaled only on that first Awake.
    /// </summary>
    void Awake()
    {
        if (!assignedDefaults) //only apply it once, so that if player's settings do carry over to different scenes
        {
            assignedDefaults = true;
            // Fixed at three players. Every per-player array here (sliders, pickers, previews,
            // buttons, controls) is indexed by the same player number.
            playerControls = new PlayerControls[3];
            for (int i = 0; i < playerControls.Length; i++)
            {
                playerControls[i].cursorSensitivity = PlayerControls.cursorDefault;
                playerControls[i].lookSensitivity = PlayerControls.lookDefault;
                playerControls[i].zoomSensitivity = PlayerControls.zoomDefault;
                playerControls[i].objectRotationSensitivity = PlayerControls.objectRotationDefault;
                playerControls[i].cursorSize = PlayerControls.cursorSizeDefault;
                cursorSizePreviews[i].localScale = Vector3.one * PlayerControls.cursorSizeDefault;
                playerControls[i].cursorColorInner = new Color(/*r:*/0.1472f, /*g:*/0.14f, /*b:*/0.98f);
                playerControls[i].cursorColorOuter = new Color(/*r:*/0f, /*g:*/0f, /*b:*/0.09f, /*α:*/PlayerControls.cursorOuterColorAlpha);
            }
        }
    }

    void Start()
    {
        //re-update sliders
        SelectPlayer(-1); //-1 means no controller & KBM
    }

    /// <summary>
    /// Reads the live values back from each player, so the menu reflects what is in use. This
    /// assumes playerInteracts.Count is at most 3.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++)
        {
            playerControls[i].cursorSensitivity = FloatingWorldOrigin.playerInteracts[i].cursorSensitivity;
            playerControls[i].lookSensitivity = FloatingWorldOrigin.playerInteracts[i].playerLook.lookSensitivity;
            playerControls[i].zoomSensitivity = FloatingWorldOrigin.playerInteracts[i].playerLook.zoomSensitivity;
            playerControls[i].objectRotationSensitivity = FloatingWorldOrigin.playerInteracts[i].objectRotationSensitivity;
            // Only the x scale of the crosshair is read, so size stays uniform only while
            // AssignControlValues keeps setting all three axes to the same value.
            playerControls[i].cursorSize = FloatingWorldOrigin.playerInteracts[i].crosshair.localScale.x;
            cursorSizePreviews[i].localScale = Vector3.one * playerControls[i].cursorSize;
            playerControls[i].cursorColorInner = FloatingWorldOrigin.playerInteracts[i].crosshair.GetChild(0).GetComponent<Graphic>().color;
            // The crosshair's root colour is overwritten with the stored outer colour, and the
            // stored value is not refreshed from the crosshair.
            playerControls[i].cursorColorOuter = FloatingWorldOrigin.playerInteracts[i].crosshair.GetComponent<Graphic>().color = playerControls[i].cursorColorOuter;
            // Sliders are refreshed per player here. Size and colour controls are not set by
            // SetSliders.
            SetSliders(i);
        }
    }

    /// <summary>
    /// Settings are applied to players only when the menu is disabled. Slider changes made while it
    /// is open take effect on close.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < FloatingWorldOrigin.playerInteracts.Count; i++)
        {
            AssignControlValues(i);
        }
    }

    /// <summary>
    /// Slides the selected player's panel to x = 0 and all others toward x = 3840, off to the side.
    /// The lerp never lands exactly, so the 0.001 thresholds stop updates once it is close enough.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < controls.Length; i++)
        {
            if (i == selectedPlayer)
            {
                if (controls[i].anchoredPosition.x > 0.001f)
                {
                    // Frame-rate dependent easing: at 60 fps each frame covers about 5.5/60 ≈ 9%
                    // of the remaining distance.
                    controls[i].anchoredPosition = new Vector2(Mathf.Lerp(controls[i].anchoredPosition.x, 0f, menuMoveSpeed * Time.deltaTime), controls[i].anchoredPosition.y);
                }
            }
            else
            {
                if (controls[i].anchoredPosition.x < 3839.999f)
                {
                    controls[i].anchoredPosition = new Vector2(Mathf.Lerp(controls[i].anchoredPosition.x, 3840f, menuMoveSpeed * Time.deltaTime), controls[i].anchoredPosition.y);
                }
            }
        }
    }

    /// <summary>
    /// Start passes -1, which means keyboard and mouse. It maps to player 0 after the equality
    /// check, so -1 never matches selectedPlayer.
    /// </summary>
    public void SelectPlayer(int player)
    {
        if (player == selectedPlayer) //already selected player
        {
            SetSliders(player);
            return;
        }

        if (player == -1) //no controller, using keyboard & mouse
        {
            player = 0;
        }

        // The sliders are set before selectedPlayer changes. Their change callbacks, if raised,
        // would write into the previous player's entry.
        SetSliders(player);

        // The old selectedPlayer is used as an index, so it must already be a valid button index
        // before the first call.
        playerButtons[selectedPlayer].SetHover(false);
        selectedPlayer = player;
        playerButtons[selectedPlayer].SetHover(true);
    }

    /// <summary>
    /// Sliders run from 0 to 100, while the Set* methods take a value in 0..1 and Lerp it to the
    /// maximum. For example, a look sensitivity of 0.04 with a maximum of 0.5 shows as 8.
    /// </summary>
    void SetSliders(int player)
    {
        cursorSensitivitySliders[player].Value = Mathf.InverseLerp(0f, PlayerControls.cursorMax, playerControls[player].cursorSensitivity) * 100f;
        lookSensitivitySliders[player].Value = Mathf.InverseLerp(0f, PlayerControls.lookMax, playerControls[player].lookSensitivity) * 100f;
        zoomSensitivitySliders[player].Value = Mathf.InverseLerp(0f, PlayerControls.zoomMax, playerControls[player].zoomSensitivity) * 100f;
        objectRotationSensitivitySliders[player].Value = Mathf.InverseLerp(0f, PlayerControls.objectRotationMax, playerControls[player].objectRotationSensitivity) * 100f;
    }

    public void SetResolutionWidth(int width)
    {
        // Only one dimension is changed; the current height and screen mode are kept.
        Screen.SetResolution(width, Screen.height, Screen.fullScreenMode);
    }
    public void SetResolutionHeight(int height)
    {
        Screen.SetResolution(Screen.width, height, Screen.fullScreenMode);
    }
    public void SetResolutionToDefault()
    {

    }

    public void SetFullscreenMode(int mode)
    {
        // mode must match the FullScreenMode enum order from the dropdown.
        Screen.fullScreenMode = (FullScreenMode)mode;
    }

    public MassiveCloudsPhysicsCloud cloudRenderer;
    public void SetCloudQualityLower(float quality)
    {
        cloudRenderer.PhysicsCloudPass.resolution = quality;
    }
    public void SetCloudQualityUpper(float quality)
    {
        cloudRenderer.LayeredCloudPass.resolution = quality;
    }

    public void SetRopeSimQuality(float qualityMultiplier)
    {
        ropeSimulationQuality = qualityMultiplier;
        // Searches every GameObject, inactive ones included, so that ropes which are disabled are
        // rebuilt too. This cost is paid on every change.
        GameObject[] found = FindObjectsOfType<GameObject>(true);
        for (int i = 0; i < found.Length; i++)
        {
            if (found[i].TryGetComponent(out IRope rope))
            {
                rope.ResetupRope();
            }
        }
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void SetTimeOfDay(float value)
    {
        // Maps 0..1 to hours 6..18. For example, 0.5 gives 12.
        FindObjectOfType<AtmosPad>().SetHour(value * (18f - 6f) + 6f);
    }

    public void FindTogglePauseMenu()
    {
        // Always toggles through player 0, whichever player opened the menu.
        FloatingWorldOrigin.playerInteracts[0].TogglePauseMenu();
    }

    /// <summary>
    /// Stops any running slide first, so a new one starts from the current position rather than
    /// jumping.
    /// </summary>
    public void StartAnimateInOut(bool animateIn)
    {
        if (animateInOutCoroutine != null)
        {
            StopCoroutine(animateInOutCoroutine);
        }
        OptionsMenu.active = animateIn;
        if (OptionsMenu.active)
        {
            // The canvas is enabled immediately when animating in, but disabled only after
            // animating out finishes.
            canvas.gameObject.SetActive(true);
        }
        animateInOutCoroutine = AnimateInOut(animateIn ? 0f : 2160f); // The 2160 is hard-coded, because the animation is always from or to 0.
        StartCoroutine(animateInOutCoroutine);
    }

    /// <summary>
    /// Animates between 0f and 2160f.
    /// </summary>
    IEnumerator AnimateInOut(float targetPosition)
    {
        float startPosition = transform.localPosition.y;
        float time = 0;

        while (time < 1f)
        {
            // Unscaled time keeps the animation running while the game is paused with timeScale
            // set to 0.
            time += animateInOutSpeed * Time.unscaledDeltaTime;
            if (time > 1f) // Clamp time to be between 0 and 1.
            {
                time = 1f;
            }
            transform.localPosition = new Vector2(transform.localPosition.x, Mathf.Lerp(startPosition, targetPosition, EaseFunctions.EaseOutQuintic(time)));
            yield return null;
        }

        // Once out of the loop, the animation has ended, and we should disable the canvas (turning off UI interactivity).
        if (!OptionsMenu.active)
        {
            canvas.gameObject.SetActive(false);
        }

        // Set the coroutine reference to null to signify that it has finished.
        animateInOutCoroutine = null;
    }
}
