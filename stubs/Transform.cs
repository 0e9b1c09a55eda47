// Stand-in for Unity's UnityEngine.Transform (the engine can't be had here): the hierarchy and local/world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component {
    internal Transform _parent;
    internal List<Transform> children = new();

    internal Transform() { }

    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value, true); }
    public void SetParent(Transform parent, bool worldPositionStays) {
        if (ReferenceEquals(parent, _parent)) return;
        for (var t = parent; t is not null; t = t._parent)
            if (t == this) { Debug.LogError("SetParent: a transform can't become its own descendant."); return; }
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        bool was = gameObject.activeInHierarchy;
        AttachTo(parent);
        if (worldPositionStays) {
            position = pos;
            rotation = rot;
            localScale = parent is null ? scale : Div(scale, parent.lossyScale);
        }
        bool now = gameObject.activeInHierarchy;
        if (was != now) gameObject.SetTreeActive(now);
    }
    // Re-links without touching local values or sending messages.
    internal void AttachTo(Transform parent) {
        _parent?.children.Remove(this);
        _parent = parent;
        parent?.children.Add(this);
    }

    public Vector3 position {
        get => _parent is null ? localPosition : _parent.TransformPoint(localPosition);
        set => localPosition = _parent is null ? value : _parent.InverseTransformPoint(value);
    }
    public Quaternion rotation {
        get => _parent is null ? localRotation : _parent.rotation * localRotation;
        set => localRotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
    }
    /// <summary>
    /// Component-wise product of the local scales up the chain. Unity's lossyScale also accounts
    /// for parent rotations, which change it when a rotated parent is scaled non-uniformly.
    /// </summary>
    public Vector3 lossyScale => _parent is null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
    public Vector3 forward => rotation * Vector3.forward;

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    // A direct child by name, else null.
    public Transform Find(string name) => children.Find(c => c.name == name);

    public Vector3 TransformPoint(Vector3 point) {
        var p = localPosition + localRotation * Vector3.Scale(localScale, point);
        return _parent is null ? p : _parent.TransformPoint(p);
    }
    public Vector3 InverseTransformPoint(Vector3 point) {
        if (_parent is not null) point = _parent.InverseTransformPoint(point);
        return Div(Quaternion.Inverse(localRotation) * (point - localPosition), localScale);
    }

    internal static Vector3 Abs(Vector3 v) => new(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    internal static Vector3 Div(Vector3 a, Vector3 b) =>
        new(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
}
