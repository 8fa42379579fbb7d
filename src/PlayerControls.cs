/*
 * Wraps an input asset built from inline JSON with one map, Player, holding eleven actions, each
 * bound to keyboard or mouse and gamepad controls. The wrapper offers enabling, device filtering
 * and action lookup over the whole asset. PlayerActions gives named access to the map, and its
 * SetCallbacks wires one IPlayerActions target, such as InputManager, to the started, performed
 * and canceled phases of every action. Each instance parses its own asset, so enabling or
 * rebinding one player's controls leaves another's alone. Dispose destroys that asset.
 */
using System;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Utilities;
using CallbackAction = System.Action<UnityEngine.InputSystem.InputAction.CallbackContext>;

/// <summary>The class Unity generates from the PlayerControls input actions (one map, Player).</summary>
public class PlayerControls : IInputActionCollection, IDisposable
{
    public InputActionAsset asset { get; }

    public PlayerControls()
    {
        // Binding order matters: within Movement, index 0 is the WASD composite and 1 to 4 its
        // parts, so MenuController's first non-composite keyboard binding is index 1, "up", and
        // its gamepad one is index 5, the left stick.
        asset = InputActionAsset.FromJson(@"{
    ""name"": ""PlayerControls"",
    ""maps"": [{ ""name"": ""Player"", ""actions"": [
    { ""name"": ""Movement"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"" },
    { ""name"": ""Look"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"" },
    { ""name"": ""Jump"", ""type"": ""Button"" },
    { ""name"": ""Sprint"", ""type"": ""Button"" },
    { ""name"": ""PrimaryAction"", ""type"": ""Button"" },
    { ""name"": ""SecondaryAction"", ""type"": ""Button"" },
    { ""name"": ""TertiaryAction"", ""type"": ""Button"" },
    { ""name"": ""PrimaryInteract"", ""type"": ""Button"" },
    { ""name"": ""SecondaryInteract"", ""type"": ""Button"" },
    { ""name"": ""ScrollAction"", ""type"": ""Value"", ""expectedControlType"": ""Vector2"" },
    { ""name"": ""Menu"", ""type"": ""Button"" }
    ], ""bindings"": [
    { ""name"": ""WASD"", ""path"": ""2DVector"", ""action"": ""Movement"", ""isComposite"": true },
    { ""name"": ""up"", ""path"": ""<Keyboard>/w"", ""action"": ""Movement"", ""isPartOfComposite"": true },
    { ""name"": ""down"", ""path"": ""<Keyboard>/s"", ""action"": ""Movement"", ""isPartOfComposite"": true },
    { ""name"": ""left"", ""path"": ""<Keyboard>/a"", ""action"": ""Movement"", ""isPartOfComposite"": true },
    { ""name"": ""right"", ""path"": ""<Keyboard>/d"", ""action"": ""Movement"", ""isPartOfComposite"": true },
    { ""path"": ""<Gamepad>/leftStick"", ""action"": ""Movement"" },
    { ""path"": ""<Mouse>/delta"", ""action"": ""Look"" },
    { ""path"": ""<Gamepad>/rightStick"", ""action"": ""Look"" },
    { ""path"": ""<Keyboard>/space"", ""action"": ""Jump"" },
    { ""path"": ""<Gamepad>/buttonSouth"", ""action"": ""Jump"" },
    { ""path"": ""<Keyboard>/leftShift"", ""action"": ""Sprint"" },
    { ""path"": ""<Gamepad>/leftShoulder"", ""action"": ""Sprint"" },
    { ""path"": ""<Mouse>/leftButton"", ""action"": ""PrimaryAction"" },
    { ""path"": ""<Gamepad>/rightTrigger"", ""action"": ""PrimaryAction"" },
    { ""path"": ""<Mouse>/rightButton"", ""action"": ""SecondaryAction"" },
    { ""path"": ""<Gamepad>/leftTrigger"", ""action"": ""SecondaryAction"" },
    { ""path"": ""<Keyboard>/q"", ""action"": ""TertiaryAction"" },
    { ""path"": ""<Gamepad>/rightShoulder"", ""action"": ""TertiaryAction"" },
    { ""path"": ""<Keyboard>/e"", ""action"": ""PrimaryInteract"" },
    { ""path"": ""<Gamepad>/buttonWest"", ""action"": ""PrimaryInteract"" },
    { ""path"": ""<Keyboard>/r"", ""action"": ""SecondaryInteract"" },
    { ""path"": ""<Gamepad>/buttonNorth"", ""action"": ""SecondaryInteract"" },
    { ""path"": ""<Mouse>/scroll"", ""action"": ""ScrollAction"" },
    { ""path"": ""<Gamepad>/dpad"", ""action"": ""ScrollAction"" },
    { ""path"": ""<Keyboard>/escape"", ""action"": ""Menu"" },
    { ""path"": ""<Gamepad>/start"", ""action"": ""Menu"" }
    ] }]
}");
        // Failing here on a missing map surfaces the error at construction instead of at the first
        // action access.
        m_Player = asset.FindActionMap("Player", throwIfNotFound: true);
    }

    /// <summary>
    /// Destroys the asset; its actions should not be used after this.
    /// </summary>
    public void Dispose() => UnityEngine.Object.Destroy(asset);

    /// <summary>
    /// Restricts the asset's actions to these devices; null lets every device drive them.
    /// </summary>
    public ReadOnlyArray<InputDevice>? devices { get => asset.devices; set => asset.devices = value; }
    public void Enable() => asset.Enable();
    public void Disable() => asset.Disable();
    /// <summary>
    /// MenuController looks actions up by its enum names with throwIfNotFound true, so those names
    /// must match the action names in the JSON.
    /// </summary>
    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => asset.FindAction(actionNameOrId, throwIfNotFound);

    // Player
    private readonly InputActionMap m_Player;
    /// <summary>
    /// The single current callback target, kept so SetCallbacks can detach it before attaching
    /// another.
    /// </summary>
    private IPlayerActions m_PlayerActionsCallbackInterface;

    /// <summary>
    /// Holds only the wrapper reference; all state lives in PlayerControls, so copies made by each
    /// Player access behave the same.
    /// </summary>
    public struct PlayerActions
    {
        private PlayerControls m_Wrapper;

        public PlayerActions(PlayerControls wrapper) => m_Wrapper = wrapper;

        /// <summary>
        /// Each property looks the action up by name on every access, so these strings must match
        /// the JSON action names.
        /// </summary>
        public InputAction Movement => m_Wrapper.m_Player["Movement"];
        public InputAction Look => m_Wrapper.m_Player["Look"];
        public InputAction Jump => m_Wrapper.m_Player["Jump"];
        public InputAction Sprint => m_Wrapper.m_Player["Sprint"];
        public InputAction PrimaryAction => m_Wrapper.m_Player["PrimaryAction"];
        public InputAction SecondaryAction => m_Wrapper.m_Player["SecondaryAction"];
        public InputAction TertiaryAction => m_Wrapper.m_Player["TertiaryAction"];
        public InputAction PrimaryInteract => m_Wrapper.m_Player["PrimaryInteract"];
        public InputAction SecondaryInteract => m_Wrapper.m_Player["SecondaryInteract"];
        public InputAction ScrollAction => m_Wrapper.m_Player["ScrollAction"];
        public InputAction Menu => m_Wrapper.m_Player["Menu"];

        public InputActionMap Get() => m_Wrapper.m_Player;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
        /// <summary>
        /// MenuController reads this before a rebind so it can re-enable the map only if it was
        /// enabled.
        /// </summary>
        public bool enabled => Get().enabled;

        (InputAction, CallbackAction)[] Callbacks(IPlayerActions instance) => new (InputAction, CallbackAction)[]
        {
            (Movement, instance.OnMovement), (Look, instance.OnLook), (Jump, instance.OnJump), (Sprint, instance.OnSprint),
            (PrimaryAction, instance.OnPrimaryAction), (SecondaryAction, instance.OnSecondaryAction),
            (TertiaryAction, instance.OnTertiaryAction), (PrimaryInteract, instance.OnPrimaryInteract),
            (SecondaryInteract, instance.OnSecondaryInteract), (ScrollAction, instance.OnScrollAction), (Menu, instance.OnMenu)
        };

        /// <summary>
        /// Detaching rebuilds the pairs from the stored target; delegates to the same method on the
        /// same object compare equal, so -= removes what += added. Passing the same instance again
        /// detaches and re-attaches it without doubling handlers, and null only detaches.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance)
        {
            if (m_Wrapper.m_PlayerActionsCallbackInterface != null)
            {
                foreach ((InputAction action, CallbackAction callback) in Callbacks(m_Wrapper.m_PlayerActionsCallbackInterface))
                {
                    action.started -= callback;
                    action.performed -= callback;
                    action.canceled -= callback;
                }
            }
            // Stored before attaching, so the next call detaches this target even if it is the
            // same object.
            m_Wrapper.m_PlayerActionsCallbackInterface = instance;
            if (instance != null)
            {
                foreach ((InputAction action, CallbackAction callback) in Callbacks(instance))
                {
                    // All three phases are attached, so a single button press reaches its handler
                    // up to three times; InputManager filters by phase.
                    action.started += callback;
                    action.performed += callback;
                    action.canceled += callback;
                }
            }
        }
    }

    /// <summary>
    /// A new struct on each access; it costs nothing because it only points back to this wrapper.
    /// </summary>
    public PlayerActions Player => new PlayerActions(this);

    /// <summary>
    /// Implementers get one call per phase per action and read the phase from the context.
    /// </summary>
    public interface IPlayerActions
    {
        void OnMovement(InputAction.CallbackContext context);
        void OnLook(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnSprint(InputAction.CallbackContext context);
        void OnPrimaryAction(InputAction.CallbackContext context);
        void OnSecondaryAction(InputAction.CallbackContext context);
        void OnTertiaryAction(InputAction.CallbackContext context);
        void OnPrimaryInteract(InputAction.CallbackContext context);
        void OnSecondaryInteract(InputAction.CallbackContext context);
        void OnScrollAction(InputAction.CallbackContext context);
        void OnMenu(InputAction.CallbackContext context);
    }
}
