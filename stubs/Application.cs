// Stand-in for UnityEngine's Application, Screen, Cursor, Debug and Resources: Quit ends the host,
// the screen starts at 1920 x 1080 full-screen window, logs go to standard output, and Resources
// serves what the host registered (stand-in extra: Resources.Add). Leaves out platform, paths,
// displays and asynchronous loading.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public static class Application
{
    public static void Quit() => EngineLoop.QuitRequested = true;
}

public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }

public static class Screen
{
    public static int width { get; private set; } = 1920;
    public static int height { get; private set; } = 1080;
    public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

    public static void SetResolution(int width, int height, FullScreenMode fullscreenMode) => (Screen.width, Screen.height, fullScreenMode) = (width, height, fullscreenMode);
}

public enum CursorLockMode { None, Locked, Confined }

public static class Cursor
{
    public static CursorLockMode lockState { get; set; }
    public static bool visible { get; set; } = true;
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Resources
{
    static readonly Dictionary<string, Object> assets = new();

    public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out Object obj) ? obj as T : null;
    /// <summary>Stand-in extra: registers what Load returns for the path.</summary>
    public static void Add(string path, Object obj) => assets[path] = obj;
}
