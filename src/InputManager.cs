/*
 * Receives the Player map's callbacks as the PlayerControls.IPlayerActions target and turns them
 * into state other code reads: one-shot events for buttons, bools for held buttons and stored
 * vectors for sticks, mouse and scroll. Every action is subscribed for its started, performed and
 * canceled phases, so each handler here decides which phase matters. Button events fire once per
 * press, on performed. Held flags stay true until canceled.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>Turns the player's input actions into press events and held values.</summary>
public class InputManager : MonoBehaviour, PlayerControls.IPlayerActions
{
    [HideInInspector]
    public PlayerControls controls;

    public event Action JumpPressed, PrimaryActionPressed, SecondaryActionPressed, SecondaryActionReleased,
        TertiaryActionPressed, PrimaryInteractPressed, MenuPressed;

    [HideInInspector]
    public Vector2 Movement;
    [HideInInspector]
    public bool gamepad, Sprint, SecondaryAction, SecondaryInteract;
    [HideInInspector]
    public float lengthChange;
    public float gamepadLookSpeed = 600f;

    /// <summary>
    /// Raw look value: a per-frame delta from the mouse, a stick deflection from a gamepad;
    /// MouseDelta scales it depending on the gamepad flag, which this class never sets.
    /// </summary>
    Vector2 look;

    /// <summary>A gamepad's look stick is a rate, turned into a per-frame delta.</summary>
    public Vector2 MouseDelta => gamepad ? look * gamepadLookSpeed * Time.deltaTime : look;

    /// <summary>
    /// The handler also runs on started and canceled, so filtering to performed keeps one press
    /// from raising the event several times.
    /// </summary>
    static void Press(InputAction.CallbackContext context, Action pressed)
    {
        if (context.performed)
        {
            pressed?.Invoke();
        }
    }

    public void OnMovement(InputAction.CallbackContext context) => Movement = context.ReadValue<Vector2>();

    public void OnLook(InputAction.CallbackContext context) => look = context.ReadValue<Vector2>();

    public void OnJump(InputAction.CallbackContext context) => Press(context, JumpPressed);

    /// <summary>
    /// Started and performed both set true and only canceled clears it, so the flag holds for the
    /// whole press.
    /// </summary>
    public void OnSprint(InputAction.CallbackContext context) => Sprint = !context.canceled;

    public void OnPrimaryAction(InputAction.CallbackContext context) => Press(context, PrimaryActionPressed);

    /// <summary>
    /// A release is raised only after a recorded press, so a cancel that was never performed raises
    /// no SecondaryActionReleased.
    /// </summary>
    public void OnSecondaryAction(InputAction.CallbackContext context)
    {
        if (context.performed)
        {
            SecondaryAction = true;
            SecondaryActionPressed?.Invoke();
        }
        else if (context.canceled && SecondaryAction)
        {
            SecondaryAction = false;
            SecondaryActionReleased?.Invoke();
        }
    }

    public void OnTertiaryAction(InputAction.CallbackContext context) => Press(context, TertiaryActionPressed);

    public void OnPrimaryInteract(InputAction.CallbackContext context) => Press(context, PrimaryInteractPressed);

    public void OnSecondaryInteract(InputAction.CallbackContext context) => SecondaryInteract = !context.canceled;

    /// <summary>
    /// Only the vertical scroll is kept, clamped: a reading of 120 becomes 1, and -0.5 stays -0.5.
    /// </summary>
    public void OnScrollAction(InputAction.CallbackContext context) => lengthChange = Mathf.Clamp(context.ReadValue<Vector2>().y, -1f, 1f);

    public void OnMenu(InputAction.CallbackContext context) => Press(context, MenuPressed);
}
