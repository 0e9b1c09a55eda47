using UnityEngine;

/// <summary>Something the recycle mode can take apart.</summary>
public interface IDisintegrate {
    public GameObject GetGameObject();

    public bool CanBeDisintegrated(InteractionMode interactionMode);

    public void Disintegrate(InteractionMode interactionMode);
}
