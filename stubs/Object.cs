// Stand-in for Unity's UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject (the engine can't be had here): the scene registry, component lookup, Unity's messages by reflection, cloning and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

// The live scene: every GameObject and component, in creation order.
internal static class Scene {
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    internal static int suspend; // > 0 while a clone is built: no messages yet
}

public class Object {
    const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static int nextId;
    static readonly Assembly Own = typeof(Object).Assembly, Core = typeof(object).Assembly;
    static readonly Type[] Stops = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(ScriptableObject), typeof(Object), typeof(object) };
    static readonly Dictionary<(Type, string), MethodInfo> messages = new();
    internal bool destroyed;
    readonly int id = ++nextId;

    public virtual string name { get; set; } = "";
    public override string ToString() => $"{name} ({GetType().FullName})";
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => id;

    // A destroyed object compares equal to null.
    static bool Alive(Object o) => o is not null && !o.destroyed;
    public static implicit operator bool(Object o) => Alive(o);
    public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Immediate here: a GameObject leaves the scene with its children, a component its object.
    public static void Destroy(Object obj) {
        // Unity sends OnDestroy to each destroyed component, but this stub sends only OnDisable
        // (through Deactivate) and never OnDestroy.
        if (!Alive(obj)) return;
        if (obj is GameObject go) go.DestroyTree();
        else if (obj is Transform) Debug.LogError("Can't destroy a Transform; destroy its GameObject instead.");
        else if (obj is Component c) c.Detach();
        else obj.destroyed = true;
    }
    public static void DestroyImmediate(Object obj) => Destroy(obj);

    // The first component of type T (interfaces too) on an object active in the hierarchy.
    public static T FindObjectOfType<T>() {
        foreach (var c in Scene.components) if (c is T t && c.gameObject.activeInHierarchy) return t;
        return default;
    }
    public static T FindAnyObjectByType<T>() => FindObjectOfType<T>();

    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object {
        if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        // Unity also instantiates ScriptableObjects and other assets, but here any Object that is
        // neither a GameObject nor a component throws.
        var src = (original as Component)?.gameObject ?? original as GameObject
            ?? throw new NotSupportedException("This stand-in clones GameObjects and components only.");
        var map = new Dictionary<Object, Object>();
        var pairs = new List<(Component, Component)>();
        GameObject root;
        Scene.suspend++;
        try {
            root = CloneTree(src, map, pairs);
            foreach (var (from, to) in pairs) {
                if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
                CopyFields(from, to, map, 0);
                InitSerializable(to);
            }
        } finally { Scene.suspend--; }
        root.name = src.name + "(Clone)";
        Transform rt = root.transform, st = src.transform;
        rt.AttachTo(parent);
        if (parent is null || worldPositionStays) {
            rt.position = st.position;
            rt.rotation = st.rotation;
            if (parent is not null) rt.localScale = Transform.Div(st.lossyScale, parent.lossyScale);
        }
        if (root.activeInHierarchy) root.SetTreeActive(true);
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs) {
        var go = new GameObject(src.name) { layer = src.layer, active = src.active };
        Transform t = go.transform, st = src.transform;
        (map[src], map[st]) = (go, t);
        (t.localPosition, t.localRotation, t.localScale) = (st.localPosition, st.localRotation, st.localScale);
        foreach (var c in src.comps) {
            if (c is Transform) continue;
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            go.Attach(n);
            map[c] = n;
            pairs.Add((c, n));
        }
        foreach (var child in st.children) CloneTree(child.gameObject, map, pairs).transform.AttachTo(t);
        return go;
    }

    // Fields Unity would serialize: public or [SerializeField] ones of the class chain; for the
    // stand-in's own components all fields, as their state lives in private fields.
    static IEnumerable<FieldInfo> SerializedFields(Type type) {
        for (var t = type; t != null && Array.IndexOf(Stops, t) < 0; t = t.BaseType)
            foreach (var f in t.GetFields(Declared))
                if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                    && (t.Assembly == Own || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
    }

    static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth) {
        foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
    }

    // A [Serializable] class of the program's own (or a List<T>) that Unity's serializer would fill in.
    static bool IsPlainSerializable(Type t) =>
        t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t)
        && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null
        && (t.Assembly != Core || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

    // Unity's serializer never leaves a serialized [Serializable] class, list or array null.
    internal static void InitSerializable(object o) {
        foreach (var f in SerializedFields(o.GetType())) {
            if (f.DeclaringType.Assembly == Own || f.GetValue(o) != null) continue;
            if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            else if (IsPlainSerializable(f.FieldType)) f.SetValue(o, Activator.CreateInstance(f.FieldType));
        }
    }

    // A field value for a clone: Objects inside the cloned hierarchy are re-pointed to their
    // copies (also in arrays and lists); [Serializable] classes are copied deeply.
    static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
        switch (v) {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var c) ? c : o;
            case Array a when a.Rank == 1:
                var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                return arr;
            case IList l when v.GetType().IsGenericType:
                var list = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) list.Add(CopyValue(e, map, depth));
                return list;
        }
        var t = v.GetType();
        // A value of a type Unity doesn't serialize, such as a Dictionary, is passed over as the
        // same reference, so original and clone share one instance. In Unity the clone would keep
        // what its own field initializer made.
        if (depth >= 10 || t.Assembly == Core || !IsPlainSerializable(t)) return v;
        var copy = Activator.CreateInstance(t);
        CopyFields(v, copy, map, depth + 1);
        return copy;
    }

    // Calls a Unity message (private or public, no parameters), the most derived one.
    internal static void SendMessageTo(object target, string message) {
        var key = (target.GetType(), message);
        if (!messages.TryGetValue(key, out var m)) {
            for (var t = key.Item1; m == null && t != null && t.Assembly != Own; t = t.BaseType)
                m = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
            messages[key] = m;
        }
        // Unity runs a message such as Start that returns IEnumerator as a coroutine, but here the
        // returned enumerator is dropped, so none of that method's body runs.
        m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}

public enum PrimitiveType { Cube }

public sealed class GameObject : Object {
    static Material defaultMaterial;
    internal readonly List<Component> comps = new();
    internal bool active = true;

    public Transform transform { get; }
    public int layer { get; set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

    public GameObject(string name) {
        this.name = name;
        Scene.objects.Add(this);
        Attach(transform = new Transform());
    }

    // The first active object with that name, else null.
    public static GameObject Find(string name) => Scene.objects.Find(o => o.name == name && o.activeInHierarchy);

    // Every primitive is a box here: a MeshRenderer with the default material and a BoxCollider.
    public static GameObject CreatePrimitive(PrimitiveType type) {
        var go = new GameObject(type.ToString());
        // Unity's primitive also gets a MeshFilter holding the cube mesh, but this stub adds no
        // mesh component.
        go.AddComponent<MeshRenderer>().sharedMaterial = defaultMaterial ??= new Material(Shader.Find("Standard")) { name = "Default-Material" };
        go.AddComponent<BoxCollider>();
        return go;
    }

    public void SetActive(bool value) {
        if (active == value || destroyed) return;
        bool was = activeInHierarchy;
        active = value;
        if (was != activeInHierarchy) SetTreeActive(!was);
    }

    // Sends Awake/OnEnable, or OnDisable, through this object and its self-active descendants.
    internal void SetTreeActive(bool now) {
        foreach (var c in comps.ToArray())
            if (c is Behaviour b && !b.destroyed && activeInHierarchy == now) { if (now) b.Activate(); else b.Deactivate(); }
        foreach (var t in transform.children.ToArray()) if (t.gameObject.active) t.gameObject.SetTreeActive(now);
    }

    internal void Attach(Component c) {
        c.gameObject = this;
        comps.Add(c);
        Scene.components.Add(c);
        if (Scene.suspend > 0) return;
        InitSerializable(c);
        if (c is Behaviour b && activeInHierarchy) b.Activate();
    }

    public T AddComponent<T>() where T : Component {
        var c = (T)Activator.CreateInstance(typeof(T), true);
        Attach(c);
        return c;
    }

    internal void DestroyTree() {
        bool was = activeInHierarchy;
        destroyed = true; // inactive from here on, so OnDisable goes through the tree
        if (was) SetTreeActive(false);
        transform.AttachTo(null);
        MarkDestroyed();
        Scene.objects.RemoveAll(o => o.destroyed);
        Scene.components.RemoveAll(c => c.destroyed);
    }
    void MarkDestroyed() {
        destroyed = true;
        foreach (var c in comps) c.destroyed = true;
        foreach (var t in transform.children) t.gameObject.MarkDestroyed();
    }

    public T GetComponent<T>() {
        foreach (var c in comps) if (c is T t) return t;
        return default;
    }
    public T[] GetComponents<T>() {
        var list = new List<T>();
        foreach (var c in comps) if (c is T t) list.Add(t);
        return list.ToArray();
    }
    public T GetComponentInChildren<T>(bool includeInactive) {
        var all = GetComponentsInChildren<T>(includeInactive);
        return all.Length > 0 ? all[0] : default;
    }
    // Self first, then descendants depth first.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
        var list = new List<T>();
        Collect(list, includeInactive);
        return list.ToArray();
    }
    void Collect<T>(List<T> list, bool includeInactive) {
        if (!includeInactive && !activeInHierarchy) return;
        foreach (var c in comps) if (c is T t) list.Add(t);
        foreach (var child in transform.children) child.gameObject.Collect(list, includeInactive);
    }
    public T GetComponentInParent<T>(bool includeInactive = false) {
        for (var t = transform; t is not null; t = t.parent)
            if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.GetComponent<T>() is T c) return c;
        return default;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject?.name; set => gameObject.name = value; }

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
    public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);

    internal void Detach() {
        (this as Behaviour)?.Deactivate();
        destroyed = true;
        gameObject.comps.Remove(this);
        Scene.components.Remove(this);
    }
}

public class Behaviour : Component {
    internal bool _enabled = true, awoken, enableSent, started;

    public bool enabled {
        get => _enabled;
        set {
            if (_enabled == value) return;
            _enabled = value;
            if (!value) Deactivate();
            else if (awoken && !destroyed && gameObject.activeInHierarchy) Enable();
        }
    }
    public bool isActiveAndEnabled => _enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;

    internal void Activate() {
        if (!awoken) { awoken = true; SendMessageTo(this, "Awake"); }
        if (_enabled && !destroyed && gameObject.activeInHierarchy) Enable();
    }
    void Enable() {
        if (enableSent) return;
        enableSent = true;
        SendMessageTo(this, "OnEnable");
    }
    internal void Deactivate() {
        if (!enableSent) return;
        enableSent = false;
        SendMessageTo(this, "OnDisable");
    }
}

public class MonoBehaviour : Behaviour { }

public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject {
        // Unity's CreateInstance sends Awake and then OnEnable to the new object, but this stub
        // sends neither and only fills null serialized arrays, lists and [Serializable] fields.
        var so = (T)Activator.CreateInstance(typeof(T), true);
        InitSerializable(so);
        return so;
    }
}
