// Stand-in for Unity's Input System package: a keyboard, a mouse and two gamepads, their controls
// and the per-frame update. Leaves out layouts, state memory, input events, processors and other devices.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Users;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        internal readonly List<InputControl> children = new();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public InputDevice device { get; internal set; }
        public InputControl parent { get; internal set; }
        public string path => parent?.path + "/" + name;

        /// <summary>
        /// A path that names no child gives null here, and the lookup carries on with null to the
        /// end; Unity's indexer throws KeyNotFoundException instead.
        /// </summary>
        public InputControl this[string path] =>
            path.Split('/').Aggregate(this, (control, part) => control?.children.Find(c => InputSystem.Same(c.name, part)));

        internal virtual object Value => null;
        internal IEnumerable<InputControl> allControls => children.SelectMany(c => c.allControls.Prepend(c));

        /// <summary>Adds controls from comma-separated "name" or "name=Display Name" entries.</summary>
        internal void Add<T>(string controls) where T : InputControl, new()
        {
            foreach (string[] parts in controls.Split(',').Select(entry => entry.Split('=')))
            {
                // "leftShift" shows as "Left Shift", "e" as "E".
                T control = new() { name = parts[0], parent = this, device = device, displayName = parts.Length > 1 ? parts[1]
                    : CultureInfo.InvariantCulture.TextInfo.ToTitleCase(string.Concat(parts[0].Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString()))) };
                children.Add(control);
                if (control is Vector2Control) control.Add<AxisControl>("x,y");
            }
        }

        internal ButtonControl Button(string controlName) => (ButtonControl)this[controlName];
    }

    public class InputDevice : InputControl
    {
        internal readonly string layout;

        internal InputDevice(string deviceName, string layoutName)
        {
            name = displayName = deviceName;
            layout = layoutName;
            device = this;
        }
    }

    public class Keyboard : InputDevice
    {
        /// <summary>
        /// This is never null here, since the one keyboard always exists; Unity's Keyboard.current
        /// is null while no keyboard is connected.
        /// </summary>
        public static Keyboard current => InputSystem.keyboard;
        public ButtonControl escapeKey => Button("escape");

        internal Keyboard() : base("Keyboard", "Keyboard") =>
            Add<ButtonControl>(string.Join(",", "abcdefghijklmnopqrstuvwxyz1234567890".ToCharArray()) + ",escape=Esc,leftCtrl=Left Control,rightCtrl=Right Control,"
                + "space,enter,tab,backspace,leftShift,rightShift,leftAlt,rightAlt,upArrow,downArrow,leftArrow,rightArrow");
    }

    public class Mouse : InputDevice
    {
        public static Mouse current => InputSystem.mouse;
        /// <summary>
        /// Here delta keeps the last value queued for it through later frames, while Unity resets
        /// the mouse delta to zero each frame.
        /// </summary>
        public Vector2Control delta => (Vector2Control)this["delta"];

        internal Mouse() : base("Mouse", "Mouse")
        {
            Add<ButtonControl>("leftButton,rightButton,middleButton");
            Add<Vector2Control>("delta,scroll");
        }
    }

    public class Gamepad : InputDevice
    {
        /// <summary>The gamepad used last ("Gamepad" until another is used).</summary>
        public static Gamepad current => InputSystem.currentGamepad;
        public ButtonControl buttonEast => Button("buttonEast");

        internal Gamepad(string deviceName) : base(deviceName, "Gamepad")
        {
            Add<ButtonControl>("buttonSouth=A,buttonEast=B,buttonWest=X,buttonNorth=Y,start=Menu,select=View,leftShoulder,rightShoulder,leftTrigger,rightTrigger");
            Add<Vector2Control>("leftStick,rightStick,dpad=D-Pad");
        }
    }

    public static class InputSystem
    {
        internal static readonly Keyboard keyboard = new();
        internal static readonly Mouse mouse = new();
        internal static readonly Gamepad[] gamepads = { new("Gamepad"), new("Gamepad1") };
        internal static Gamepad currentGamepad = gamepads[0];
        internal static readonly List<InputAction> enabledActions = new();
        internal static readonly List<InputActionRebindingExtensions.RebindingOperation> rebinds = new();
        static readonly List<(AxisControl axis, float value)> queue = new();

        public static ReadOnlyArray<InputDevice> devices => new([keyboard, mouse, .. gamepads]);

        /// <summary>Stand-in extra: a change the player's devices make, taking effect at the next Update.</summary>
        public static void QueueValue(InputControl control, Vector2 value) =>
            queue.AddRange(control is Vector2Control vector ? new[] { (vector.x, value.x), (vector.y, value.y) } : new[] { ((AxisControl)control, value.x) });

        /// <summary>Applies the queued changes, then feeds rebinding operations, unpaired-device listeners and actions.</summary>
        public static void Update()
        {
            List<InputControl> controls = devices.SelectMany(d => d.allControls).ToList();
            List<AxisControl> axes = controls.OfType<AxisControl>().ToList();
            axes.ForEach(axis => axis.previous = axis.value);
            foreach ((AxisControl axis, float value) in queue)
            {
                axis.value = value;
                currentGamepad = axis.device as Gamepad ?? currentGamepad;
            }
            queue.Clear();
            List<ButtonControl> pressed = axes.OfType<ButtonControl>().Where(b => b.wasPressedThisFrame).ToList();
            List<InputControl> used = pressed.Concat<InputControl>(controls.OfType<Vector2Control>()
                .Where(v => v.ReadValue() != Vector2.zero && v.x.previous == 0f && v.y.previous == 0f)).ToList();
            rebinds.ToList().ForEach(rebind => rebind.OnPress(used));
            InputUser.OnPress(pressed);
            foreach (InputAction action in enabledActions.ToList().Where(a => a.enabled)) action.Evaluate();
        }

        internal static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

        /// <summary>The controls a path names: "&lt;Gamepad&gt;/dpad/y" on every gamepad, "/Gamepad1/start" on that one.</summary>
        internal static IEnumerable<InputControl> Resolve(string path, IEnumerable<InputDevice> among = null)
        {
            string[] parts = (path ?? "").TrimStart('/').Split('/', 2);
            return (among ?? devices).Where(d => Same(parts[0].Trim('<', '>'), parts[0].StartsWith('<') ? d.layout : d.name))
                .Select(d => parts.Length == 1 ? d : d[parts[1]]).Where(c => c != null);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl : InputControl
    {
        internal float value, previous;

        public float ReadValue() => value;
        internal override object Value => value;
    }

    public class ButtonControl : AxisControl
    {
        public bool wasPressedThisFrame => value >= 0.5f && previous < 0.5f;
    }

    public class Vector2Control : InputControl
    {
        public AxisControl x => (AxisControl)children[0];
        public AxisControl y => (AxisControl)children[1];

        public Vector2 ReadValue() => new(x.value, y.value);
        internal override object Value => ReadValue();
    }
}
