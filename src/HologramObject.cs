using UnityEngine;

/// <summary>The see-through highlight of a part: shown while aimed at, green (ok) or red.</summary>
public class HologramObject : MonoBehaviour {
    public bool visible;
    public bool ok;

    public void HologramVisibility(bool visible) {
        this.visible = visible;
        gameObject.SetActive(visible);
    }

    public void SetState(bool ok) {
        this.ok = ok;
    }
}
