using UnityEngine;

/// <summary>An on/off light: its children are active while on.</summary>
public class BaseIndicator : MonoBehaviour {
    public bool state;

    public void SetState(bool on) {
        state = on;
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(on);
        }
    }
}
