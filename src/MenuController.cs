using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Shows and rebinds the keys of the player who opened the pause menu (else player 0): the
/// action's first non-composite binding for the player's device kind (Movement's "up" part).
/// </summary>
public class MenuController : MonoBehaviour
{
    PlayerControls ownControls; // before any player exists
    InputManager shownInput;

    InputManager MenuInput
    {
        get
        {
            PlayerInteract player = OptionsMenu.menuPlayerInteract ? OptionsMenu.menuPlayerInteract
                : FloatingWorldOrigin.playerInteracts.Count > 0 ? FloatingWorldOrigin.playerInteracts[0] : null;
            return player ? player.input : null;
        }
    }

    PlayerControls Controls => MenuInput && MenuInput.controls != null ? MenuInput.controls : (ownControls ??= new PlayerControls());

    InputAction FindAction(RebindButton.InputBindings binding, out int bindingIndex)
    {
        InputAction action = Controls.FindAction(binding.ToString(), true);
        bool gamepad = MenuInput && MenuInput.gamepad;
        bindingIndex = Math.Max(0, action.bindings.ToList().FindIndex(b => !b.isComposite && b.path.StartsWith("<Gamepad>") == gamepad));
        return action;
    }

    /// <summary>When another player opens the menu, the rebind buttons show that player's keys.</summary>
    void Update()
    {
        if (MenuInput != shownInput)
        {
            shownInput = MenuInput;
            foreach (RebindButton rebindButton in GetComponentsInChildren<RebindButton>())
            {
                rebindButton.text.text = GetInputKeybind(rebindButton.inputBinding);
            }
        }
    }

    public string GetInputKeybind(RebindButton.InputBindings binding) => FindAction(binding, out int bindingIndex).GetBindingDisplayString(bindingIndex);

    /// <summary>The next press (a 2D control moved, for a Vector2 action's own binding) becomes the binding (callback gets its text); Escape cancels (null).</summary>
    public void RemapInput(RebindButton.InputBindings binding, Action<string> callback)
    {
        PlayerControls controls = Controls;
        InputAction action = FindAction(binding, out int bindingIndex);
        bool wasEnabled = controls.Player.enabled;
        controls.Player.Disable();
        Action<InputActionRebindingExtensions.RebindingOperation> Finish(bool completed) => operation =>
        {
            operation.Dispose();
            if (wasEnabled)
            {
                controls.Player.Enable();
            }
            callback(completed ? action.GetBindingDisplayString(bindingIndex) : null);
        };
        action.PerformInteractiveRebinding(bindingIndex)
            .WithCancelingThrough("<Keyboard>/escape")
            .OnComplete(Finish(true))
            .OnCancel(Finish(false))
            .Start();
    }
}
