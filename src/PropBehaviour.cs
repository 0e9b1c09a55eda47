using UnityEngine;

/// <summary>
/// The object of a prop. The Game binds it to its prop when it spawns it; an unbound copy, such as a
/// hand-held miniature, does nothing.
/// </summary>
public class PropBehaviour : MonoBehaviour {
    public PropPrototypeId PropPrototypeId;
    public PropHandle propHandle;

    private MachinePart[] _parts;

    public unsafe bool isBound => propHandle.p != null;

    public virtual void Bind(PropHandle handle) {
        propHandle = handle;
        _parts = GetComponentsInChildren<MachinePart>(true);
        foreach (MachinePart part in _parts) {
            part.owner = gameObject;
        }
        foreach (MachinePart part in _parts) {
            part.resetVisualization();
        }
    }

    protected virtual void Update() {
        if (!isBound) {
            return;
        }
        foreach (MachinePart part in _parts) {
            part.updateVisualization();
        }
    }

    public virtual void PrepareForPool() {
        if (_parts == null) {
            return;
        }
        foreach (MachinePart part in _parts) {
            part.PrepareForPool();
        }
    }
}
