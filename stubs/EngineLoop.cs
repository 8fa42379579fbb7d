// Stand-in for Unity's player loop (EngineLoop, a stand-in extra: frames of 1/60 s, messages found by
// name, exceptions printed), Time, coroutines and WaitForSeconds. Leaves out execution order,
// maximumDeltaTime, the other yield instructions and real time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class EngineLoop
{
    /// <summary>Set by Application.Quit.</summary>
    public static bool QuitRequested;
    internal static bool loading;
    internal static readonly List<MonoBehaviour> behaviours = new();
    internal static readonly List<Coroutine> coroutines = new();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new();

    /// <summary>Until EndSceneLoad, AddComponent, SetActive and Instantiate send no Awake/OnEnable.</summary>
    public static void BeginSceneLoad() => loading = true;

    /// <summary>Sends Awake then OnEnable to the behaviours of every active object, in creation order.</summary>
    public static void EndSceneLoad()
    {
        loading = false;
        foreach (GameObject go in GameObject.all.ToArray()) go.Sync();
    }

    public static void RunFrame()
    {
        Time.Advance();
        Guard(InputSystem.InputSystem.Update);
        SendAll("Start");
        while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-9)
        {
            Time.fixedTimeD += Time.fixedDeltaTime;
            Time.inFixedStep = true;
            SendAll("FixedUpdate");
            Guard(() => Physics.Simulate(Time.fixedDeltaTime));
            Time.inFixedStep = false;
        }
        SendAll("Start");
        SendAll("Update");
        foreach (Coroutine c in coroutines.ToArray()) if (c.Ready) c.Step();
        coroutines.RemoveAll(c => c.done);
        SendAll("LateUpdate");
        Object.DestroyPending();
    }

    /// <summary>Sends the message to the live behaviours that have started; "Start" to those that have not (once).</summary>
    static void SendAll(string message)
    {
        bool start = message == "Start";
        behaviours.RemoveAll(b => b.dead || b.destroyed);
        foreach (MonoBehaviour b in behaviours.ToArray().Where(b => b.live && b.started != start))
        {
            b.started = true;
            Send(b, message);
        }
    }

    /// <summary>Calls the method of that name on b if it has one (with value if it takes one argument).</summary>
    internal static object Send(MonoBehaviour b, string message, object value = null)
    {
        if (!methods.TryGetValue((b.GetType(), message), out MethodInfo m))
        {
            for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(f => f.Name == message && f.GetParameters().Length <= 1 && !f.IsGenericMethodDefinition);
            }
            methods[(b.GetType(), message)] = m;
        }
        try { return m?.Invoke(b, m.GetParameters().Length == 1 ? new[] { value } : null); }
        catch (TargetInvocationException e) { Console.WriteLine(e.InnerException); return null; }
    }

    static void Guard(Action action)
    {
        try { action(); }
        catch (Exception e) { Console.WriteLine(e); }
    }
}

public static class Time
{
    const double Frame = 1.0 / 60.0;
    internal static double timeD, fixedTimeD;
    internal static bool inFixedStep;
    static float frameDelta;

    public static float timeScale { get; set; } = 1f;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    /// <summary>The frame's scaled time; fixedDeltaTime inside FixedUpdate, as in Unity.</summary>
    public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
    public static float unscaledDeltaTime { get; private set; }
    public static int frameCount { get; private set; }

    internal static void Advance()
    {
        frameCount++;
        unscaledDeltaTime = (float)Frame;
        frameDelta = (float)(Frame * timeScale);
        timeD += Frame * timeScale;
    }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

/// <summary>Runs at once up to the first yield, then after Update: the next frame, or once WaitForSeconds (scaled time) has passed.</summary>
public sealed class Coroutine
{
    readonly MonoBehaviour owner;
    internal readonly IEnumerator root;
    internal bool done;
    double resumeAt;
    int lastFrame = -1;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        root = routine;
        owner.routines.Add(this);
        EngineLoop.coroutines.Add(this);
        Step();
    }

    /// <summary>Not stepped twice in a frame.</summary>
    internal bool Ready => !done && lastFrame != Time.frameCount && Time.timeD + 1e-6 >= resumeAt;

    internal void Step()
    {
        lastFrame = Time.frameCount;
        bool more;
        try { more = root.MoveNext(); }
        catch (Exception ex) { Console.WriteLine(ex); Stop(); return; }
        if (done) return;
        if (!more) Stop();
        else resumeAt = root.Current is WaitForSeconds wait ? Time.timeD + wait.seconds : 0;
    }

    internal void Stop() { done = true; owner.routines.Remove(this); }
}
