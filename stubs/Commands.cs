// Stand-in for the Unity player's devices, pointer and screen: runs typed commands (DESIGN.md's
// command table) and prints the scene as text. Leaves out raycasts (elements are found by name) and pixels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.UI;
using Devices = UnityEngine.InputSystem.InputSystem;

namespace UnityEngine;

/// <summary>
/// wait N | press/hold/release DEVICE/CONTROL | move DEVICE/CONTROL X Y | click NAME | hover NAME |
/// set NAME VALUE (or R G B) | look [NAME]. Blank lines are skipped.
/// </summary>
public static class Commands
{
    static GameObject hovered;

    public static void RunAll(TextReader input)
    {
        while (!EngineLoop.QuitRequested && input.ReadLine() is string line) Run(line);
    }

    /// <summary>Runs one command line; prints an error and returns false if it cannot.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string rest = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
        return words[0] switch
        {
            "wait" => words.Length == 2 && int.TryParse(words[1], out int frames) ? Frames(frames) : Error("usage: wait N"),
            "press" or "hold" or "release" => Button(words[0], rest),
            "move" => Move(words),
            "click" => WithActive(rest, Click),
            "hover" => WithActive(rest, PointerTo),
            "set" => Set(words),
            "look" => Look(rest),
            _ => Error($"unknown command '{words[0]}' (wait, press, hold, release, move, click, hover, set, look)")
        };
    }

    static bool Error(string message)
    {
        Console.WriteLine("error: " + message);
        return false;
    }

    static bool Frames(int count)
    {
        for (int i = 0; i < count && !EngineLoop.QuitRequested; i++) EngineLoop.RunFrame();
        return true;
    }

    static InputControl Control(string path) => Devices.Resolve("/" + path).FirstOrDefault(c => c is not InputDevice);

    static bool Queue(InputControl control, Vector2 value, int frames = 1)
    {
        Devices.QueueValue(control, value);
        return Frames(frames);
    }

    /// <summary>press: down, a frame, up, a frame. hold / release: down / up, then a frame.</summary>
    static bool Button(string command, string path) => Control(path) is AxisControl control
        ? Queue(control, new Vector2(command == "release" ? 0f : 1f, 0f)) && (command != "press" || Queue(control, Vector2.zero))
        : Error($"'{path}' is not a button of Keyboard, Mouse, Gamepad or Gamepad1 (e.g. Keyboard/space)");

    /// <summary>The control takes the value for one frame.</summary>
    static bool Move(string[] words)
    {
        if (words.Length != 4 || !TryFloat(words[2], out float x) || !TryFloat(words[3], out float y)) return Error("usage: move DEVICE/CONTROL X Y");
        if (Control(words[1]) is not Vector2Control control) return Error($"'{words[1]}' is not a 2D control (e.g. Mouse/delta, Mouse/scroll, Gamepad/leftStick)");
        return Queue(control, new Vector2(x, y)) && Queue(control, Vector2.zero, 0);
    }

    static bool TryFloat(string text, out float value) => float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    static List<GameObject> Roots => GameObject.All.Where(g => g.transform.parent == null).ToList();

    static IEnumerable<GameObject> Hierarchy(Transform transform, bool activeOnly) => activeOnly && !transform.gameObject.activeSelf ? []
        : Enumerable.Range(0, transform.childCount).SelectMany(i => Hierarchy(transform.GetChild(i), activeOnly)).Prepend(transform.gameObject);

    /// <summary>The first object of that name in hierarchy order (roots in creation order).</summary>
    static GameObject Find(string name, bool activeOnly) => Roots.SelectMany(root => Hierarchy(root.transform, activeOnly)).FirstOrDefault(g => g.name == name);

    static bool WithActive(string name, Action<GameObject> act)
    {
        GameObject target = Find(name, true);
        if (target == null) return Error($"no active object named '{name}'");
        act(target);
        return Frames(1);
    }

    static T[] Handlers<T>(GameObject gameObject) =>
        gameObject.GetComponents<Component>().Where(c => c != null && c is not Behaviour { enabled: false }).OfType<T>().ToArray();

    static IEnumerable<GameObject> Chain(GameObject gameObject)
    {
        for (Transform t = gameObject != null ? gameObject.transform : null; t != null; t = t.parent) yield return t.gameObject;
    }

    /// <summary>Exit from the old element and its parents, enter the new one and its parents (those not shared).</summary>
    static void PointerTo(GameObject target)
    {
        List<GameObject> from = Chain(hovered).ToList(), to = Chain(target).ToList();
        PointerEventData data = new(null);
        foreach (GameObject left in from.Except(to)) Array.ForEach(Handlers<IPointerExitHandler>(left), h => h.OnPointerExit(data));
        foreach (GameObject entered in to.Except(from)) Array.ForEach(Handlers<IPointerEnterHandler>(entered), h => h.OnPointerEnter(data));
        hovered = target;
    }

    /// <summary>Pointer down, sent to the first object from the target up that handles it (the game's buttons act on down).</summary>
    static void Click(GameObject target)
    {
        PointerTo(target);
        PointerEventData data = new(null);
        Array.ForEach(Chain(target).Select(Handlers<IPointerDownHandler>).FirstOrDefault(h => h.Length > 0) ?? [], h => h.OnPointerDown(data));
    }

    /// <summary>NAME VALUE: a Slider or TMP_Dropdown; NAME R G B: the three Sliders below a colour picker.</summary>
    static bool Set(string[] words)
    {
        foreach (int count in new[] { 3, 1 })
        {
            float[] values = new float[count];
            GameObject target = words.Length >= count + 2 && Enumerable.Range(0, count).All(i => TryFloat(words[^(count - i)], out values[i]))
                ? Find(string.Join(" ", words[1..^count]), true) : null;
            if (target == null) continue;
            if (count == 3)
            {
                Slider[] sliders = Hierarchy(target.transform, false).Skip(1).Select(g => g.GetComponent<Slider>()).Where(s => s != null).ToArray();
                if (sliders.Length < 3) return Error($"'{target.name}' has no three sliders below it");
                for (int i = 0; i < 3; i++) sliders[i].value = values[i];
            }
            else if (target.TryGetComponent(out Slider slider)) slider.value = values[0];
            else if (target.TryGetComponent(out TMP_Dropdown dropdown)) dropdown.value = (int)values[0];
            else return Error($"'{target.name}' has no Slider or TMP_Dropdown");
            return Frames(1);
        }
        return Error("usage: set NAME VALUE or set NAME R G B, with NAME an active object");
    }

    static bool Look(string name)
    {
        GameObject target = name == null ? null : Find(name, true) ?? Find(name, false);
        if (name != null && target == null) return Error($"no object named '{name}'");
        if (name == null) Console.WriteLine($"Screen {Screen.width} x {Screen.height} {Screen.fullScreenMode}");
        foreach (GameObject root in target != null ? [target] : Roots.Where(g => g.activeSelf)) Print(root, 0);
        return true;
    }

    static string F(float value) => value.ToString("F2", CultureInfo.InvariantCulture);
    static string Numbers(params float[] values) => $"({string.Join(", ", values.Select(F))})";
    static string F(Vector3 v) => Numbers(v.x, v.y, v.z);

    static void Print(GameObject gameObject, int depth)
    {
        string line = new string(' ', depth * 2) + gameObject.name + " " + F(gameObject.transform.position) + (gameObject.activeInHierarchy ? "" : " inactive");
        if (gameObject.TryGetComponent(out Camera camera)) line += " camera rect " + Numbers(camera.rect.x, camera.rect.y, camera.rect.width, camera.rect.height);
        if (gameObject.TryGetComponent(out LineRenderer lineRenderer) && lineRenderer.enabled) line += $" line [{string.Join(" ", Enumerable.Range(0, lineRenderer.positionCount).Select(i => F(lineRenderer.GetPosition(i))))}]";
        // A mesh drawn with overlays (several materials, as an outline adds) lists them.
        if (gameObject.TryGetComponent(out MeshRenderer meshRenderer) && meshRenderer.sharedMaterials.Length > 1) line += $" materials [{string.Join(", ", meshRenderer.sharedMaterials.Select(m => m?.name))}]";
        if (gameObject.TryGetComponent(out Graphic graphic)) line += " colour " + Numbers(graphic.color.r, graphic.color.g, graphic.color.b, graphic.color.a);
        if (gameObject.TryGetComponent(out TMP_Text text)) line += $" text \"{text.text}\"";
        if (gameObject.TryGetComponent(out Slider slider)) line += " value " + F(slider.value);
        Console.WriteLine(line);
        foreach (GameObject child in Enumerable.Range(0, gameObject.transform.childCount).Select(i => gameObject.transform.GetChild(i).gameObject).Where(c => c.activeSelf).ToList())
        {
            Print(child, depth + 1);
        }
    }
}
