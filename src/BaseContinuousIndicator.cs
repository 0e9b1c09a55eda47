using UnityEngine;

/// <summary>Shows a fill fraction as its object's height (localScale.y).</summary>
public class BaseContinuousIndicator : MonoBehaviour {
    public float state;

    public void SetState(float fraction) {
        state = fraction;
        Vector3 scale = transform.localScale;
        scale.y = fraction;
        transform.localScale = scale;
    }
}
