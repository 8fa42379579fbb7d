// Stand-in for Unity's Input System package: input users and device pairing, and the small
// collection types the API hands out. A user holds the one device it was paired with. Leaves out
// control schemes and lost devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        static readonly List<InputDevice> paired = new();
        InputDevice device;

        /// <summary>While above 0, a button pressed on a device no user holds raises onUnpairedDeviceUsed.</summary>
        public static int listenForUnpairedDeviceActivity { get; set; }

        public static event Action<InputControl, InputEventPtr> onUnpairedDeviceUsed;

        public static InputUser PerformPairingWithDevice(InputDevice device)
        {
            paired.Add(device);
            return new InputUser { device = device };
        }

        public static ReadOnlyArray<InputUser> all => new(paired.Select(d => new InputUser { device = d }).ToArray());

        public void UnpairDevicesAndRemoveUser() => paired.Remove(device);

        public void AssociateActionsWithUser(IInputActionCollection actions) => actions.devices = new ReadOnlyArray<InputDevice>(new[] { device });

        public static InputControlList<InputDevice> GetUnpairedInputDevices() => new(InputSystem.devices.Where(d => !paired.Contains(d)));

        internal static void OnPress(IEnumerable<ButtonControl> pressed)
        {
            // Only buttons that went down this frame count here, while Unity also reports other
            // actuated controls of an unpaired device, such as sticks.
            foreach (ButtonControl button in pressed.Where(b => listenForUnpairedDeviceActivity > 0 && !paired.Contains(b.device)))
            {
                // The event pointer passed here is always default, while Unity passes the event
                // that moved the control.
                onUnpairedDeviceUsed?.Invoke(button, default);
            }
        }
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    public struct InputEventPtr { }
}

namespace UnityEngine.InputSystem
{
    public struct InputControlList<TControl> : IReadOnlyList<TControl> where TControl : InputControl
    {
        readonly List<TControl> list;

        internal InputControlList(IEnumerable<TControl> controls) => list = controls.ToList();

        public int Count => list.Count;
        public TControl this[int index] => list[index];
        public IEnumerator<TControl> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace UnityEngine.InputSystem.Utilities
{
    public struct ReadOnlyArray<TValue> : IReadOnlyList<TValue>
    {
        readonly TValue[] array;

        public ReadOnlyArray(TValue[] array) => this.array = array;

        public int Count => array.Length;
        public TValue this[int index] => array[index];
        public IEnumerator<TValue> GetEnumerator() => ((IEnumerable<TValue>)array).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
