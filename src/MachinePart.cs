using UnityEngine;

/// <summary>A part of a prop's object; its PropBehaviour sets owner and drives the visualization.</summary>
public class MachinePart : MonoBehaviour {
    public GameObject owner;

    public virtual void resetVisualization() {
    }

    public virtual void updateVisualization() {
    }

    public virtual void PrepareForPool() {
    }
}
