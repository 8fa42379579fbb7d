/*
 * Runs the start menu: a horizontally sliding panel strip, camera moves between preset poses, and
 * the hand-off into play for one player or for two or three split-screen players. Escape or the
 * gamepad's east button steps back toward mainMenuIndex, and cancels device pairing if it is
 * running. The class shares the static lists FloatingWorldOrigin.players and playerInteracts with
 * the rest of the game. Outside play, players holds FloatingWorldOrigin.origin as a placeholder.
 * During pairing, PairPlayer runs for each press on an unpaired device: it spawns a player, pairs
 * the device through InputUser, gives the player its own PlayerControls and assigns its viewport.
 * When enough players have joined, OnAllPlayersPaired moves the menu camera onto player one's
 * view, activates every player and destroys the menu camera.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

using TMPro;

using Pigeon;
using Button = Pigeon.Button;

public class StartMenu : MonoBehaviour
{
    public Camera camera;
    /// <summary>
    /// This is the slot of the panel strip. Update eases menuMove's x toward menuIndex *
    /// menuLength; for example, index 2 with menuLength 1920 targets x = 3840.
    /// </summary>
    private int menuIndex = -1;
    public int mainMenuIndex;
    public float menuLength;
    public const float menuMoveSpeed = 15f;
    public RectTransform menuMove;

    public GameObject player;

    /// <summary>
    /// This selects the three-player viewport layout and sets how many joins finish pairing.
    /// </summary>
    private bool threePlayers;

    /// <summary>
    /// These dividers are fractions of the screen that split the camera viewports during pairing.
    /// </summary>
    [Range(0f, 1f)]
    public float playerHeightDivider = .5f;
    [Range(0f, 1f)]
    public float playerWidthDivider = .65f;

    public MovingMenu playMenu;
    public Button playerSelectBackButton;
    public Button[] playerSelectButtons;
    public RectTransform[] playerSelectButtonTransforms;
    public TextMeshProUGUI[] playerSelectText;
    public float playerSelectedAnimateSpeed;

    public GameObject twoPlayersButton;
    public GameObject threePlayersButton;

    public float defaultGamepadLookSensitivity;
    public float defaultGamepadZoomSensitivity;

    public Canvas canvas;
    public UICursor cursor;

    /// <summary>
    /// This guard keeps BeginPairingPlayers from starting a second pairing session while one is
    /// running.
    /// </summary>
    bool pairingPlayers;

    public Vector3[] cameraPositions;
    public Vector3[] cameraRotations;
    public float cameraTransformSpeed;
    /// <summary>
    /// The handle lets a new camera move stop the running one. MoveCamera clears it when it
    /// finishes.
    /// </summary>
    IEnumerator cameraTransformCoroutine;

    public RectTransform loadingObject;

    void Awake()
    {
        // The OS cursor is locked and hidden; the menu is driven by the UICursor set up below.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        cursor.Setup(canvas, true);
    }

    public void SetCursorSettings()
    {
        // Cursor size and colours come from player 0's control settings.
        cursor.transform.localScale = Vector3.one * OptionsMenu.playerControls[0].cursorSize;
        cursor.GetComponent<Graphic>().color = OptionsMenu.playerControls[0].cursorColorOuter;
        cursor.transform.GetChild(0).GetComponent<Graphic>().color = OptionsMenu.playerControls[0].cursorColorInner;
    }

    public void StartDestroyLoadingObjectCoroutine()
    {
        StartCoroutine(DestroyLoadingObject());
    }

    IEnumerator DestroyLoadingObject()
    {
        // The loading panel slides over one second of unscaled time to a fixed y position, and is
        // then destroyed.
        float startPosition = loadingObject.anchoredPosition.y;

        float time = 0;
        while (time < 1)
        {
            time += 1 * Time.unscaledDeltaTime;
            if (time > 1)
            {
                time = 1;
            }

            float easeTime = EaseFunctions.EaseInOutExponential(time);
            loadingObject.anchoredPosition = new Vector2(loadingObject.anchoredPosition.x, Mathf.Lerp(startPosition, -2160, easeTime));
            yield return null;
        }
        Destroy(loadingObject.gameObject);
    }

    void Update()
    {
        if (Keyboard.current.escapeKey.wasPressedThisFrame || (Gamepad.current != null && Gamepad.current.buttonEast.wasPressedThisFrame))
        {
            // At the first panel, with playMenu at index -1, the back key does nothing.
            if (menuIndex == 0 && playMenu.menuIndex == -1)
            {
                return;
            }
            // Pairing is active, so it is cancelled: coroutines stop, listening ends, the slot
            // buttons reset, and every spawned player's controls are disposed and its root is
            // destroyed. The origin itself is kept.
            if (InputUser.listenForUnpairedDeviceActivity > 0)
            {
                print("aaaaaaaaaaaaaaaaaaaaa");
                StopAllCoroutines();
                InputUser.listenForUnpairedDeviceActivity = 0;
                InputUser.onUnpairedDeviceUsed -= PairPlayer;
                for (int i = 0; i < playerSelectButtons.Length; i++)
                {
                    print(i);
                    playerSelectButtons[i].SetHover(false);
                    playerSelectButtons[i].SetClick(false);
                }
                for (int i = 0; i < FloatingWorldOrigin.players.Count; i++)
                {
                    if (FloatingWorldOrigin.players[i].TryGetComponent(out InputManager inputManager))
                    {
                        inputManager.controls?.Dispose();
                    }
                    if (FloatingWorldOrigin.players[i] != FloatingWorldOrigin.origin)
                    {
                        Destroy(FloatingWorldOrigin.players[i].parent.gameObject);
                    }
                }
                // Removing a user shrinks InputUser.all, so index 0 is taken until the list is
                // empty.
                while (InputUser.all.Count > 0)
                {
                    InputUser.all[0].UnpairDevicesAndRemoveUser();
                }
                pairingPlayers = false;
                FloatingWorldOrigin.players.Clear();
                FloatingWorldOrigin.playerInteracts.Clear();
                // This restores the origin placeholder that non-play states expect.
                FloatingWorldOrigin.players.Add(FloatingWorldOrigin.origin);

                print(FloatingWorldOrigin.players.Count + "|AAAAAAAAAAA");
            }
            // One back step moves the index toward mainMenuIndex from either side; for example,
            // mainMenuIndex 1 and menuIndex 3 give 2.
            if (menuIndex < mainMenuIndex)
            {
                menuIndex++;
            }
            else if (menuIndex > mainMenuIndex)
            {
                menuIndex--;
            }
            if (menuIndex == -1)
            {
                StartCameraTransformCoroutine(0);
            }
        }

        // The lerp factor depends on frame time. At 15 and a delta of 0.016, about 24% of the
        // remaining distance is covered each frame.
        menuMove.localPosition = new Vector2(Mathf.Lerp(menuMove.localPosition.x, menuIndex * menuLength, menuMoveSpeed * Time.deltaTime), menuMove.localPosition.y);
    }

    [ContextMenu("Reset Camera Transform")]
    public void ResetCamera()
    {
        transform.position = cameraPositions[0];
        transform.eulerAngles = cameraRotations[0];
    }

    public void StartCameraTransformCoroutine(int cameraTransformIndex)
    {
        if(cameraTransformCoroutine != null)
        {
            StopCoroutine(cameraTransformCoroutine);
        }
        cameraTransformCoroutine = MoveCamera(cameraTransformIndex);
        StartCoroutine(cameraTransformCoroutine);
    }

    /// <summary>
    /// Time advances by cameraTransformSpeed per unscaled second, so a move lasts
    /// 1/cameraTransformSpeed seconds; a speed of 2 gives 0.5 s. Position and rotation follow the
    /// eased value.
    /// </summary>
    IEnumerator MoveCamera(int cameraTransformIndex)
    {
        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;
        Quaternion endRotation = Quaternion.Euler(cameraRotations[cameraTransformIndex]);

        float time = 0;
        while(time < 1)
        {
            time += cameraTransformSpeed * Time.unscaledDeltaTime;
            if (time > 1)
            {
                time = 1;
            }

            float easeTime = EaseFunctions.EaseInOutQuartic(time);
            transform.position = Vector3.LerpUnclamped(startPosition, cameraPositions[cameraTransformIndex], easeTime);
            transform.rotation = Quaternion.LerpUnclamped(startRotation, endRotation, easeTime);
            yield return null;
        }

        cameraTransformCoroutine = null;
    }

    public void IncreaseMenuIndex(int increase)
    {
        menuIndex += increase;
    }
    public void SetMenuIndex(int index)
    {
        menuIndex = index;
    }
    public void QuitToDesktop()
    {
        Application.Quit();
    }

    public void ResetDeviceSelect()
    {
        for (int i = 0; i < playerSelectButtons.Length; i++)
        {
            playerSelectButtons[i].SetClick(false);
            playerSelectButtons[i].SetHover(false);
        }

        twoPlayersButton.SetActive(false);
        threePlayersButton.SetActive(false);
    }

    public void SpawnSinglePlayer()
    {
        // Both lists are cleared, which drops the origin placeholder, so the new player is index
        // 0.
        FloatingWorldOrigin.players.Clear();
        FloatingWorldOrigin.playerInteracts.Clear();

        // The prefab is spawned under the origin, and its first child is the player transform that
        // other code reads.
        FloatingWorldOrigin.players.Add(Instantiate(player, FloatingWorldOrigin.origin).transform.GetChild(0));
        FloatingWorldOrigin.playerInteracts.Add(FloatingWorldOrigin.players[0].GetComponent<PlayerInteract>());

        StartCoroutine(MoveCameraToPlayerCamera());
    }

    /// <summary>
    /// The menu camera flies onto player one's view. The target is read again every frame, so the
    /// camera tracks the view if it moves. Player input is only created after the flight ends; then
    /// the player is activated and the menu camera is removed.
    /// </summary>
    IEnumerator MoveCameraToPlayerCamera()
    {
        if(cameraTransformCoroutine != null)
        {
            StopCoroutine(cameraTransformCoroutine);
        }

        Destroy(cursor.gameObject);

        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;

        float time = 0;
        while (time < 1)
        {
            time += cameraTransformSpeed * Time.unscaledDeltaTime;
            if (time > 1)
            {
                time = 1;
            }

            float easeTime = EaseFunctions.EaseInOutQuartic(time);
            transform.position = Vector3.LerpUnclamped(startPosition, FloatingWorldOrigin.playerInteracts[0].playerLook.transform.position, easeTime);
            transform.rotation = Quaternion.LerpUnclamped(startRotation, FloatingWorldOrigin.playerInteracts[0].playerLook.transform.rotation, easeTime);

            // The menu panels' parent is moved between two fixed positions in step with the
            // camera.
            menuMove.parent.position = Vector2.LerpUnclamped(new Vector2(3840, 0), new Vector2(3840, 3260), easeTime);

            yield return null;
        }

        InputManager inputManager = FloatingWorldOrigin.players[0].GetComponentInChildren<InputManager>();

        inputManager.controls = new PlayerControls();
        // The InputManager receives the Player action map's callbacks before the actions are
        // enabled.
        inputManager.controls.Player.SetCallbacks(inputManager);
        inputManager.controls.Enable();

        FloatingWorldOrigin.players[0].parent.gameObject.SetActive(true);

        Destroy(camera.gameObject);
    }

    public void BeginPairingPlayers(bool threePlayers)
    {
        // BeginPairingPlayers resets the lists to the origin placeholder, highlights the first
        // slot and starts listening for unpaired devices.
        if (pairingPlayers) return;

        FloatingWorldOrigin.players.Clear();
        FloatingWorldOrigin.players.Add(FloatingWorldOrigin.origin);

        FloatingWorldOrigin.playerInteracts.Clear();

        playerSelectButtons[0].SetHover(true);
        playerSelectButtons[0].SetClick(false);

        this.threePlayers = threePlayers;

        StartCoroutine(EnablePairing());

        pairingPlayers = true;
    }

    /// <summary>
    /// This performs the same cleanup as cancelling with the back key, but only players other than
    /// the origin have their controls disposed.
    /// </summary>
    public void StopPairingPlayersEarly()
    {
        InputUser.listenForUnpairedDeviceActivity = 0;
        InputUser.onUnpairedDeviceUsed -= PairPlayer;

        pairingPlayers = false;
        StopAllCoroutines();
        for (int i = 0; i < FloatingWorldOrigin.players.Count; i++)
        {
            if (FloatingWorldOrigin.players[i] != FloatingWorldOrigin.origin)
            {
                FloatingWorldOrigin.players[i].GetComponent<InputManager>().controls?.Dispose();
                Destroy(FloatingWorldOrigin.players[i].parent.gameObject);
            }
        }
        while (InputUser.all.Count > 0)
        {
            InputUser.all[0].UnpairDevicesAndRemoveUser();
        }
        FloatingWorldOrigin.players.Clear();
        FloatingWorldOrigin.playerInteracts.Clear();
        FloatingWorldOrigin.players.Add(FloatingWorldOrigin.origin);
    }

    /// <summary>
    /// Listening is cleared whenever the menu is disabled, so PairPlayer cannot fire afterwards.
    /// </summary>
    void OnDisable()
    {
        InputUser.listenForUnpairedDeviceActivity = 0;
        InputUser.onUnpairedDeviceUsed -= PairPlayer;
        pairingPlayers = false;
    }

    IEnumerator EnablePairing()
    {
        // Subscribing waits one frame after pairing begins.
        yield return null;

        InputUser.onUnpairedDeviceUsed += PairPlayer;
        // listenForUnpairedDeviceActivity is a counter, and the event fires while it is above
        // zero. PairPlayer decrements it when pairing completes; the cancel paths set it to zero.
        InputUser.listenForUnpairedDeviceActivity++;
    }

    /// <summary>
    /// PairPlayer runs for each input from a device no InputUser owns yet. Each accepted press adds
    /// one player.
    /// </summary>
    void PairPlayer(InputControl control, InputEventPtr eventPtr)
    {
        // Only button presses can claim a slot; stick and axis motion is ignored.
        if(control is not ButtonControl)
        {
            print(0);
            return;
        }
        print(control.displayName);

        // Esc, Options and Menu never join a player. Esc is the back key that Update handles.
        if (control.displayName == "Esc" || control.displayName == "Options" || control.displayName == "Menu")
        {
            print("werwerwerwer");
            return;
        }

        // A device already owned by a joined player's controls is rejected.
        if(FloatingWorldOrigin.playerInteracts.Count > 0)
        {
            for (int i = 0; i < FloatingWorldOrigin.players.Count; i++)
            {
                for (int j = 0; j < FloatingWorldOrigin.playerInteracts[i].GetComponent<InputManager>().controls.devices?.Count; j++)
                {
                    if(control.device == FloatingWorldOrigin.playerInteracts[i].GetComponent<InputManager>().controls.devices?[j])
                    {
                        print(1);
                        return;
                    }
                }
            }
        }

        // The origin placeholder is removed before the first real player is added, so players and
        // playerInteracts line up from index 0.
        if (FloatingWorldOrigin.players.Count == 1 && FloatingWorldOrigin.players[0] == FloatingWorldOrigin.origin)
        {
            print("A");
            FloatingWorldOrigin.players.RemoveAt(0);
        }
        print('a');

        InputUser user = InputUser.PerformPairingWithDevice(control.device);

        GameObject player = Instantiate(this.player, FloatingWorldOrigin.origin);
        FloatingWorldOrigin.players.Add(player.transform.GetChild(0));
        FloatingWorldOrigin.playerInteracts.Add(FloatingWorldOrigin.players[FloatingWorldOrigin.players.Count - 1].GetComponent<PlayerInteract>());

        InputManager inputManager = FloatingWorldOrigin.players[FloatingWorldOrigin.players.Count - 1].GetComponentInChildren<InputManager>();
        inputManager.controls = new PlayerControls();
        inputManager.controls.Player.SetCallbacks(inputManager);
        inputManager.controls.Enable();
        // Associating the actions with the user limits this player's controls to the user's paired
        // devices.
        user.AssociateActionsWithUser(inputManager.controls);
        string device;

        print(2);
        // When the first device is a keyboard or a mouse, the other one is looked for among the
        // unpaired devices and added to this player's device list; the slot is then labelled
        // "Mouse & Keyboard". For example, a key press with a free mouse gives the devices
        // [Keyboard, Mouse].
        if ((device = FloatingWorldOrigin.players[FloatingWorldOrigin.players.Count - 1].GetComponent<InputManager>().controls.devices?[0].name) == "Keyboard" || device == "Mouse")
        {
            print(3);
            InputControlList<InputDevice> unpairedDevices = InputUser.GetUnpairedInputDevices();
            int j = 0;
            for (; j < unpairedDevices.Count; j++)
            {
                print(unpairedDevices[j].name);
                if ((device == "Keyboard" && unpairedDevices[j].name == "Mouse") || (device == "Mouse" && unpairedDevices[j].name == "Keyboard"))
                {
                    device = "Mouse & Keyboard";
                    print(4);
                    break;
                }
            }

            // j is below the count only when the loop broke on a match.
            if (j < unpairedDevices.Count)
            {
                List<InputDevice> updatedDevices = FloatingWorldOrigin.players[FloatingWorldOrigin.players.Count - 1].GetComponent<InputManager>().controls.devices?.ToList();

                updatedDevices.Add(unpairedDevices[j]);

                FloatingWorldOrigin.players[FloatingWorldOrigin.players.Count - 1].GetComponent<InputManager>().controls.devices = new ReadOnlyArray<InputDevice>(updatedDevices.ToArray());
            }
        }

        Camera camera = player.GetComponentInChildren<Camera>(true);

        // Camera rects start at the bottom-left. With the defaults .5 and .65 and three players,
        // player one gets (0,.5,.65,.5) at top left, player two (0,0,.65,.5) at bottom left and
        // player three (.65,0,.35,1) down the right side. With two players the width is 1.
        if (FloatingWorldOrigin.players.Count - 1 == 0)
        {
            camera.rect = new Rect(0f, playerHeightDivider, threePlayers ? playerWidthDivider : 1f, 1 - playerHeightDivider);
            playerSelectButtons[1].SetHover(true);
        }
        else if (FloatingWorldOrigin.players.Count - 1 == 1)
        {
            camera.rect = new Rect(0f, 0, threePlayers ? playerWidthDivider : 1f, playerHeightDivider);
            if (threePlayers)
            {
                playerSelectButtons[2].SetHover(true);
            }
        }
        else if (FloatingWorldOrigin.players.Count - 1 == 2)
        {
            camera.rect = new Rect(playerWidthDivider, 0, 1 - playerWidthDivider, 1f);
        }

        // Depths go -1, -2 and -3 in join order.
        camera.depth = -FloatingWorldOrigin.players.Count;

        playerSelectText[FloatingWorldOrigin.players.Count - 1].text = device;

        // Every label other than "Mouse & Keyboard" marks the player as gamepad, and that includes
        // a lone keyboard or mouse.
        if (device != "Mouse & Keyboard")
        {
            FloatingWorldOrigin.playerInteracts[FloatingWorldOrigin.players.Count - 1].input.gamepad = true;
        }

        playerSelectButtons[FloatingWorldOrigin.players.Count - 1].GetComponent<OutlineThicknessButton>().SetClick(true);

        ((FloatingWorldOrigin.playerInteracts[FloatingWorldOrigin.players.Count - 1].actionHintInfoText.transform.parent.parent as RectTransform)).anchoredPosition = 
            new Vector2(FloatingWorldOrigin.playerInteracts[FloatingWorldOrigin.players.Count - 1].ScreenRight - 50,
            FloatingWorldOrigin.playerInteracts[FloatingWorldOrigin.players.Count - 1].ScreenBottom + 50);

        // Pairing ends at three joins in three-player mode, otherwise at two. The listener is
        // removed, the counter is released and the hand-off begins.
        if (threePlayers ? FloatingWorldOrigin.players.Count == 3 : FloatingWorldOrigin.players.Count == 2)
        {
            InputUser.onUnpairedDeviceUsed -= PairPlayer;
            InputUser.listenForUnpairedDeviceActivity--;
            print("DONE");
            StartCoroutine(OnAllPlayersPaired(FloatingWorldOrigin.players.Count));
        }
    }

    /// <summary>
    /// The slot buttons move and resize toward each player's screen rectangle while the camera
    /// flies to player one's view. Two yields per step mean time advances by only one frame's delta
    /// every two frames, so the flight lasts about 2/cameraTransformSpeed seconds.
    /// </summary>
    IEnumerator OnAllPlayersPaired(int players)
    {
        if(cameraTransformCoroutine != null)
        {
            StopCoroutine(cameraTransformCoroutine);
        }

        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;

        Destroy(cursor.gameObject);

        float time = 0;
        while (time < 1)
        {
            time += cameraTransformSpeed * Time.unscaledDeltaTime;
            if(time > 1)
            {
                time = 1;
            }

            float easeTime = EaseFunctions.EaseInOutQuartic(time);

            for (int i = 0; i < players; i++)
            {
                // Each lerp starts from the current value, so the movement compounds on top of the
                // ease curve.
                playerSelectButtonTransforms[i].anchoredPosition = Vector2.Lerp(playerSelectButtonTransforms[i].anchoredPosition, FloatingWorldOrigin.playerInteracts[i].ScreenCenter, easeTime);
                playerSelectButtonTransforms[i].sizeDelta = Vector2.Lerp(playerSelectButtonTransforms[i].sizeDelta,
                    new Vector2(FloatingWorldOrigin.playerInteracts[i].ScreenRight - FloatingWorldOrigin.playerInteracts[i].ScreenLeft,
                    FloatingWorldOrigin.playerInteracts[i].ScreenTop - FloatingWorldOrigin.playerInteracts[i].ScreenBottom), easeTime);
            }

            transform.position = Vector3.LerpUnclamped(startPosition, FloatingWorldOrigin.playerInteracts[0].playerLook.transform.position, easeTime);
            transform.rotation = Quaternion.LerpUnclamped(startRotation, FloatingWorldOrigin.playerInteracts[0].playerLook.transform.rotation, easeTime);


            yield return null;
            yield return null;
        }

        for (int i = 0; i < players; i++)
        {
            // This destroys the Button component, not its GameObject.
            Destroy(playerSelectButtons[i]);
        }

        for (int i = 0; i < FloatingWorldOrigin.players.Count; i++)
        {
            if (i > 0)
            {
                // Only player one keeps an AudioListener, so the scene has a single listener.
                Destroy(FloatingWorldOrigin.playerInteracts[i].playerLook.GetComponent<AudioListener>());
            }

            FloatingWorldOrigin.players[i].parent.gameObject.SetActive(true);
            // Each player's control settings are applied by their index in the players list.
            OptionsMenu.AssignControlValues(i);
        }
        
        Destroy(camera.gameObject);
    }
}
