using UnityEngine;

/// <summary>A placed lamp: the recycle tool removes it and refunds its cost.</summary>
public class PlaceableLampBehavior : PropBehaviour, IDisintegrate, IGetHighlighted {
    /// <summary>Whether a mode highlights the lamp now.</summary>
    public bool highlighted;

    public GameObject GetGameObject() {
        return gameObject;
    }

    public bool CanBeDisintegrated(InteractionMode interactionMode) {
        return true;
    }

    public void Disintegrate(InteractionMode interactionMode) {
        PiperMain.p.game.removeProp(propHandle.index);
        PiperMain.p.game.world.data.inventory.addAll(Constants.propCosts[PropPrototypeId]);
    }

    public void HighlightOn() {
        highlighted = true;
    }

    public void HighlightOff() {
        highlighted = false;
    }
}
