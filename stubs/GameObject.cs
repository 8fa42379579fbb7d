// Stand-in for UnityEngine.GameObject: components, activation with Awake/OnEnable/OnDisable, lookups
// and SendMessage. Leaves out tags, scenes and SendMessageOptions. Stand-in extra: GameObject.All.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public sealed class GameObject : Object
{
    internal static readonly List<GameObject> all = new();
    internal readonly List<Component> components = new();
    bool active = true;
    internal bool destroying;

    /// <summary>It gets a RectTransform, not a Transform, if typeof(RectTransform) is among the types.</summary>
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
        transform.gameObject = this;
        this.components.Add(transform);
        all.Add(this);
        foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
    }

    /// <summary>Stand-in extra: every live GameObject, in creation order.</summary>
    public static GameObject[] All => all.Where(g => !g.destroyed).ToArray();

    public Transform transform { get; internal set; }
    public int layer { get; set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active != value) { active = value; Refresh(); }
    }

    /// <summary>Sends Awake/OnEnable/OnDisable to the behaviours of this object and its children whose state changed.</summary>
    internal void Refresh()
    {
        if (destroyed || destroying) return;
        Sync();
        foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
    }

    internal void Sync() => Array.ForEach(components.OfType<MonoBehaviour>().ToArray(), m => m.Sync());

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        Component c = Attach((Component)New(type));
        (c as MonoBehaviour)?.Sync();
        return c;
    }

    internal Component Attach(Component c)
    {
        c.gameObject = this;
        components.Add(c);
        if (c is MonoBehaviour m) EngineLoop.behaviours.Add(m);
        return c;
    }

    internal void RemoveComponent(Component c)
    {
        if (c is Transform) return;
        (c as MonoBehaviour)?.Kill();
        components.Remove(c);
        c.destroyed = true;
    }

    internal void DestroyNow()
    {
        if (destroying) return;
        var tree = GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();
        tree.ForEach(g => g.destroying = true);
        foreach (MonoBehaviour m in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray()) m.Kill();
        transform.Attach(null);
        foreach (Object o in tree.SelectMany(g => g.components.Prepend<Object>(g))) o.destroyed = true;
    }

    /// <summary>Builds the copy's objects and components (fields not yet copied), recording original to copy in map.</summary>
    internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
    {
        var go = new GameObject(src.name, src.transform.GetType()) { active = src.active, layer = src.layer };
        map[src] = go;
        map[src.transform] = go.transform;
        (go.transform.lp, go.transform.lr, go.transform.ls) = (src.transform.lp, src.transform.lr, src.transform.ls);
        foreach (Component c in src.components.Where(c => c is not Transform)) map[c] = go.Attach((Component)New(c.GetType()));
        foreach (Transform child in src.transform.children) CloneTree(child.gameObject, map).transform.Attach(go.transform);
        return go;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    /// <summary>Depth first; the object itself is always searched, children only if active unless includeInactive.</summary>
    public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();

    IEnumerable<T> InChildren<T>(bool includeInactive) => components.OfType<T>().Concat(transform.children
        .Where(c => includeInactive || c.gameObject.activeInHierarchy).SelectMany(c => c.gameObject.InChildren<T>(includeInactive)));

    public T GetComponentInParent<T>(bool includeInactive = false)
    {
        for (Transform t = transform; t is not null; t = t.parent)
            if ((t == transform || includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.GetComponent<T>() is T found) return found;
        return default;
    }

    /// <summary>Calls the method of that name (with the argument, or without if it takes none) on every MonoBehaviour.</summary>
    public void SendMessage(string methodName, object value)
    {
        foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray()) if (!m.destroyed) EngineLoop.Send(m, methodName, value);
    }
}
