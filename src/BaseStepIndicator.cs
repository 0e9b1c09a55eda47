using UnityEngine;

/// <summary>Shows a count by activating its first N children.</summary>
public class BaseStepIndicator : MonoBehaviour {
    public int state;

    public void SetState(int count) {
        state = count;
        for (int i = 0; i < transform.childCount; i++) {
            transform.GetChild(i).gameObject.SetActive(i < count);
        }
    }
}
