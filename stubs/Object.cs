// Stand-in for UnityEngine.Object: names, Unity's null rules, Destroy at the end of the frame,
// Instantiate (a deep copy; references inside the copied hierarchy point at the copy) and
// FindObject(s)OfType. Leaves out instance IDs, hide flags, DestroyImmediate and assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine;

public class Object
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly List<Object> pendingDestroy = new();
    static readonly Dictionary<Type, bool> plainTypes = new();
    static readonly Dictionary<Type, FieldInfo[]> copiedFields = new();
    static readonly Assembly engine = typeof(Object).Assembly, runtime = typeof(object).Assembly;
    /// <summary>Classes whose fields are engine links, not copied.</summary>
    static readonly Type[] linkTypes = { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(Transform) };

    internal bool destroyed;
    public virtual string name { get; set; }

    public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => o is not null && !o.destroyed;

    /// <summary>Destroys the object (a GameObject with its children and components) at the end of the frame.</summary>
    public static void Destroy(Object obj) { if (obj && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

    internal static void DestroyPending()
    {
        while (pendingDestroy.Count > 0)
        {
            Object obj = pendingDestroy[0];
            pendingDestroy.RemoveAt(0);
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.gameObject.RemoveComponent(c);
            else obj.destroyed = true;
        }
        GameObject.all.RemoveAll(g => g.destroyed);
    }

    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

    /// <summary>Components of type T (or GameObjects for T = GameObject) of live objects, in creation order.</summary>
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
        GameObject.all.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
            .SelectMany(g => g.components.Prepend<Object>(g)).OfType<T>().ToArray();

    public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, position, rotation);

    static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
    {
        if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
        var map = new Dictionary<Object, Object>();
        // Only a GameObject or a component can be instantiated here, and any other Object, such as
        // a ScriptableObject, fails on this line; Unity copies those too.
        GameObject source = original as GameObject ?? (original as Component).gameObject;
        GameObject root = GameObject.CloneTree(source, map);
        root.name = source.name + "(Clone)";
        foreach (var pair in map.Where(p => p.Key is Component)) CopyFields(pair.Key, pair.Value, map, 0);
        Transform t = root.transform;
        t.Attach(parent);
        if (position is Vector3 p)
        {
            t.position = p;
            t.rotation = rotation;
        }
        root.Refresh();
        return (T)map[original];
    }

    internal static object New(Type type) =>
        type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);

    /// <summary>Copies what Unity serializes: public fields of serializable types; in stand-in classes every field but engine links.</summary>
    static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        Type type = src.GetType();
        if (!copiedFields.TryGetValue(type, out FieldInfo[] fields))
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != typeof(object); t = t.BaseType) if (!linkTypes.Contains(t)) list.AddRange(t.GetFields(Fields).Where(Serialized));
            copiedFields[type] = fields = list.ToArray();
        }
        foreach (FieldInfo f in fields) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
    }

    /// <summary>
    /// Private fields marked [SerializeField] in game classes are not copied here, because only
    /// public fields pass this check; Unity copies them on Instantiate.
    /// </summary>
    static bool Serialized(FieldInfo f) =>
        !f.IsNotSerialized && (f.DeclaringType.Assembly == engine || f.IsPublic && !f.IsInitOnly && SerializableType(f.FieldType));

    static bool SerializableType(Type t) =>
        t.IsArray ? t.GetArrayRank() == 1 && SerializableType(t.GetElementType())
        : IsList(t) ? SerializableType(t.GetGenericArguments()[0])
        : t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Assembly == engine || typeof(Object).IsAssignableFrom(t)
            || t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != runtime;

    static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

    static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
    {
        switch (value)
        {
            // A null field of a [Serializable] class type stays null in the copy here, while
            // Unity's serializer gives such a field a new instance.
            case null or string:
                return value;
            case Object o:
                return map.TryGetValue(o, out Object copy) ? copy : o;
            case Delegate d:
                return Delegate.Combine(d.GetInvocationList().Select(part => part.Target is Object target && map.TryGetValue(target, out Object copy)
                    ? Delegate.CreateDelegate(part.GetType(), copy, part.Method) : part).ToArray());
            case Array a:
                Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return array;
            case IList items when IsList(value.GetType()):
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in items) list.Add(CopyValue(item, map, depth));
                return list;
        }
        Type t = value.GetType();
        if (Plain(t) || depth > 10 || !Deep(t)) return value;
        object result = t.IsValueType ? value : New(t);
        CopyFields(value, result, map, depth + 1);
        return result;
    }

    /// <summary>[Serializable] types outside the runtime library; a stand-in type also when a base type is.</summary>
    static bool Deep(Type t) => t.Assembly != runtime && (t.IsSerializable || t.Assembly == engine && t.BaseType != null && Deep(t.BaseType));

    /// <summary>Primitives, enums and structs holding only such values: copied as they are.</summary>
    static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t.IsValueType
        && (plainTypes.TryGetValue(t, out bool plain) ? plain : plainTypes[t] = t.GetFields(Fields).All(f => Plain(f.FieldType)));
}
