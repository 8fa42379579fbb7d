// Stand-in for Unity's Input System package: input actions read from an .inputactions JSON asset,
// their bindings, callbacks and interactive rebinding. Leaves out interactions, processors, control
// schemes, pass-through actions, composites other than 2DVector, saved overrides and rebinding options.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem;

public enum InputActionType { Value, Button }

public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

public interface IInputActionCollection
{
    ReadOnlyArray<InputDevice>? devices { get; set; }
    void Enable();
    void Disable();
}

public struct InputBinding
{
    public string name, path, overridePath, action;
    public bool isComposite, isPartOfComposite;
    public string effectivePath => overridePath ?? path;
}

public class InputActionAsset : ScriptableObject, IInputActionCollection
{
    readonly List<InputActionMap> maps = new();

    /// <summary>The devices this asset's actions hear; null hears every device.</summary>
    public ReadOnlyArray<InputDevice>? devices { get; set; }

    public static InputActionAsset FromJson(string json)
    {
        JsonNode root = JsonNode.Parse(json);
        InputActionAsset asset = CreateInstance<InputActionAsset>();
        asset.name = (string)root["name"];
        foreach (JsonNode mapJson in root["maps"].AsArray())
        {
            InputActionMap map = new() { name = (string)mapJson["name"], asset = asset };
            InputBinding[] bindings = mapJson["bindings"].Deserialize<InputBinding[]>(new JsonSerializerOptions { IncludeFields = true });
            // Composite parts name the action too, so each action keeps its bindings in map order.
            map.actionList.AddRange(mapJson["actions"].AsArray().Select(j => new InputAction
            {
                name = (string)j["name"],
                type = Enum.TryParse((string)j["type"], out InputActionType type) ? type : InputActionType.Value,
                expectedControlType = (string)j["expectedControlType"],
                actionMap = map,
                bindingList = bindings.Where(b => b.action == (string)j["name"]).ToArray()
            }));
            asset.maps.Add(map);
        }
        return asset;
    }

    internal static T Found<T>(T item, bool throwIfNotFound, string nameOrId) where T : class =>
        item != null || !throwIfNotFound ? item : throw new ArgumentException($"Cannot find '{nameOrId}'");

    public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false) =>
        Found(maps.Find(m => InputSystem.Same(m.name, nameOrId)), throwIfNotFound, nameOrId);

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) => Found(
        maps.SelectMany(m => m.actionList).FirstOrDefault(a => InputSystem.Same(a.name, actionNameOrId) || InputSystem.Same(a.actionMap.name + "/" + a.name, actionNameOrId)),
        throwIfNotFound, actionNameOrId);

    public void Enable() => maps.ForEach(m => m.Enable());
    public void Disable() => maps.ForEach(m => m.Disable());
}

public sealed class InputActionMap
{
    internal readonly List<InputAction> actionList = new();

    public string name { get; internal set; }
    public InputActionAsset asset { get; internal set; }
    public bool enabled => actionList.Any(a => a.enabled);

    public InputAction this[string actionNameOrId] => FindAction(actionNameOrId) ?? throw new KeyNotFoundException(actionNameOrId);

    public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false) =>
        InputActionAsset.Found(actionList.Find(a => InputSystem.Same(a.name, actionNameOrId)), throwIfNotFound, actionNameOrId);

    public void Enable() => actionList.ForEach(a => a.Enable());
    public void Disable() => actionList.ForEach(a => a.Disable());
}

public sealed class InputAction
{
    internal InputBinding[] bindingList;
    Vector2 value;
    bool isVector;
    InputActionPhase phase;

    public string name { get; internal set; }
    public InputActionType type { get; internal set; }
    public string expectedControlType { get; internal set; }
    public InputActionMap actionMap { get; internal set; }
    public ReadOnlyArray<InputBinding> bindings => new(bindingList);
    public bool enabled { get; private set; }

    public event Action<CallbackContext> started, performed, canceled;

    /// <summary>
    /// A type that does not match the action's value (say ReadValue&lt;float&gt; while a Vector2 is
    /// held) gives default in this stub, unlike Unity, which throws InvalidOperationException for
    /// the mismatch.
    /// </summary>
    public TValue ReadValue<TValue>() where TValue : struct => Boxed is TValue v ? v : default;

    object Boxed => isVector ? value : value.x;

    /// <summary>Button actions start from the controls' present state, value actions from zero.</summary>
    public void Enable()
    {
        if (enabled) return;
        enabled = true;
        phase = InputActionPhase.Waiting;
        value = Vector2.zero;
        if (type == InputActionType.Button) (value, isVector) = Sample();
        InputSystem.enabledActions.Add(this);
    }

    public void Disable() => Stop(true);

    void Stop(bool cancel)
    {
        if (!enabled) return;
        enabled = false;
        InputSystem.enabledActions.Remove(this);
        if (cancel && phase is InputActionPhase.Started or InputActionPhase.Performed)
        {
            value = Vector2.zero;
            Fire(canceled, InputActionPhase.Canceled);
        }
        phase = InputActionPhase.Disabled;
    }

    internal IEnumerable<InputDevice> HeardDevices => (IEnumerable<InputDevice>)actionMap.asset.devices ?? InputSystem.devices;

    /// <summary>The strongest value among the bindings on the devices the asset hears.</summary>
    (Vector2 value, bool vector) Sample()
    {
        List<InputDevice> heard = HeardDevices.ToList();
        return Enumerable.Range(0, bindingList.Length).Where(i => !bindingList[i].isPartOfComposite)
            .SelectMany(i => bindingList[i].isComposite ? new[] { Composite(i, heard) } : InputSystem.Resolve(bindingList[i].effectivePath, heard).Select(Read))
            .Where(c => c.value.magnitude > 0f).DefaultIfEmpty((value: Vector2.zero, vector: expectedControlType == "Vector2")).MaxBy(c => c.value.magnitude);
    }

    static (Vector2 value, bool vector) Read(InputControl control) =>
        control.Value is Vector2 v ? (v, true) : (new Vector2((float)control.Value, 0f), false);

    /// <summary>A 2DVector composite: (right - left, up - down), normalized as Unity's default mode.</summary>
    (Vector2 value, bool vector) Composite(int index, List<InputDevice> heard)
    {
        var parts = bindingList.Skip(index + 1).TakeWhile(b => b.isPartOfComposite).SelectMany(b => InputSystem.Resolve(b.effectivePath, heard)
            .Select(c => (name: b.name?.ToLowerInvariant(), value: c.Value is float f ? f : 0f))).ToList();
        float Part(string name) => parts.Where(p => p.name == name).Select(p => p.value).Append(0f).Max();
        return (new Vector2(Part("right") - Part("left"), Part("up") - Part("down")).normalized, true);
    }

    /// <summary>
    /// A button counts as pressed once the magnitude reaches 0.5 (0.5 × 0.5 = 0.25 squared),
    /// Unity's default press point. It is released below that same point here, whereas Unity
    /// releases at a lower threshold (0.75 of the press point by default). A value action is active
    /// at any nonzero value.
    /// </summary>
    bool Active(Vector2 v) => type == InputActionType.Button ? v.x * v.x + v.y * v.y >= 0.25f : v.x != 0f || v.y != 0f;

    /// <summary>Started and performed on press (leaving zero), performed on each change (Value only), canceled on release.</summary>
    internal void Evaluate()
    {
        if (actionMap.asset == null)
        {
            Stop(false); // the asset was destroyed (PlayerControls.Dispose): it goes quiet
            return;
        }
        Vector2 old = value;
        (value, isVector) = Sample();
        bool active = Active(value), wasActive = Active(old);
        if (active && !wasActive) Fire(started, InputActionPhase.Started);
        if (active && (!wasActive || type == InputActionType.Value && (old.x != value.x || old.y != value.y))) Fire(performed, InputActionPhase.Performed);
        else if (!active && wasActive)
        {
            Fire(canceled, InputActionPhase.Canceled);
            phase = InputActionPhase.Waiting;
        }
    }

    void Fire(Action<CallbackContext> callback, InputActionPhase newPhase)
    {
        phase = newPhase;
        callback?.Invoke(new CallbackContext { phase = newPhase, value = Boxed });
    }

    public struct CallbackContext
    {
        internal object value;

        public InputActionPhase phase { get; internal set; }
        public bool started => phase == InputActionPhase.Started;
        public bool performed => phase == InputActionPhase.Performed;
        public bool canceled => phase == InputActionPhase.Canceled;

        /// <summary>
        /// A mismatched TValue gives default in this stub, where Unity throws
        /// InvalidOperationException.
        /// </summary>
        public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
    }
}

public static class InputActionRebindingExtensions
{
    /// <summary>The control's display name ("Space"); composites are not shown here.</summary>
    public static string GetBindingDisplayString(this InputAction action, int bindingIndex)
    {
        string path = action.bindingList[bindingIndex].effectivePath ?? "";
        return InputSystem.Resolve(path).FirstOrDefault()?.displayName ?? path.Split('/').Last();
    }

    /// <summary>The next button pressed on a device the action hears overrides the binding; for a Vector2 action's
    /// own binding (not a composite's part), the next 2D control moved from zero.</summary>
    public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex) => new() { action = action, bindingIndex = bindingIndex };

    public sealed class RebindingOperation : IDisposable
    {
        internal int bindingIndex;
        string cancelPath;
        Action<RebindingOperation> onComplete, onCancel;

        public InputAction action { get; internal set; }

        RebindingOperation With(Action change)
        {
            change();
            return this;
        }

        public RebindingOperation WithCancelingThrough(string binding) => With(() => cancelPath = binding);
        public RebindingOperation OnComplete(Action<RebindingOperation> callback) => With(() => onComplete = callback);
        public RebindingOperation OnCancel(Action<RebindingOperation> callback) => With(() => onCancel = callback);
        /// <summary>
        /// Unity throws if the action is still enabled when a rebinding starts; this stub makes no
        /// such check and simply queues the operation.
        /// </summary>
        public RebindingOperation Start() => With(() => InputSystem.rebinds.Add(this));
        public void Dispose() => InputSystem.rebinds.Remove(this);

        static bool Matches(string path, InputControl control) =>
            InputSystem.Resolve(path).Any(c => c == control || c == control.parent || c == control.device);

        internal void OnPress(List<InputControl> used)
        {
            bool vector = action.expectedControlType == "Vector2" && !action.bindingList[bindingIndex].isPartOfComposite;
            InputControl control = used.FirstOrDefault(c => Matches(cancelPath, c) || action.HeardDevices.Contains(c.device) && c is Vector2Control == vector);
            if (control == null) return;
            InputSystem.rebinds.Remove(this);
            if (Matches(cancelPath, control))
            {
                onCancel?.Invoke(this);
                return;
            }
            action.bindingList[bindingIndex].overridePath = control.path;
            onComplete?.Invoke(this);
        }
    }
}
