// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour (lifecycle state, enabled, coroutines,
// print) and ScriptableObject. Leaves out tags, Invoke and ScriptableObject messages.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
}

public class Behaviour : Component
{
    internal bool enabledField = true;

    public bool enabled
    {
        get => enabledField;
        set
        {
            if (enabledField != value) { enabledField = value; (this as MonoBehaviour)?.Sync(); }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, live, started, dead;
    internal readonly List<Coroutine> routines = new();

    /// <summary>Brings the messages up to date: Awake when first active in hierarchy, OnEnable/OnDisable as active and enabled change.</summary>
    internal void Sync()
    {
        if (EngineLoop.loading || dead || destroyed || gameObject.destroying) return;
        if (!awoken && gameObject.activeInHierarchy)
        {
            awoken = true;
            EngineLoop.Send(this, "Awake");
        }
        Switch(awoken && enabled && !destroyed && gameObject.activeInHierarchy);
        if (!gameObject.activeInHierarchy) StopAllCoroutines();
    }

    void Switch(bool on) { if (on != live) { live = on; EngineLoop.Send(this, on ? "OnEnable" : "OnDisable"); } }

    internal void Kill()
    {
        if (dead) return;
        dead = true;
        Switch(false);
        StopAllCoroutines();
        if (awoken) EngineLoop.Send(this, "OnDestroy");
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (!gameObject.activeInHierarchy)
        {
            // Unity reports this as an error in the console, through Debug.LogError; this stub
            // writes it as an ordinary Debug.Log message.
            Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        return new Coroutine(this, routine);
    }

    public void StopCoroutine(IEnumerator routine) => routines.Find(c => c.root == routine)?.Stop();
    public void StopAllCoroutines() => routines.ToList().ForEach(c => c.Stop());
    public static void print(object message) => Debug.Log(message);
}

public class ScriptableObject : Object
{
    public static T CreateInstance<T>() where T : ScriptableObject => (T)New(typeof(T));
}
