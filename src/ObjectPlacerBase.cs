using UnityEngine;

/// <summary>
/// Base of the prop placers: checks the surface at the cursor each frame and, on a primary click
/// at a valid and allowed spot, queues the placement of currentlyPlacing with its cost.
/// </summary>
public abstract class ObjectPlacerBase : InteractionMode {
    public PropPrototypeId currentlyPlacing;

    public override HandGesture ViewModelGesture => HandGesture.Place;

    /// <summary>The prefab being placed, or null when the scene has none for it.</summary>
    public override GameObject ViewModelMiniature =>
        PiperMain.p.game.propPrefabs.TryGetValue(currentlyPlacing, out GameObject prefab) ? prefab : null;

    public override bool ModeUpdate() {
        Utils.PlacementInfo placement = Utils.GetAttachSurfaceAtCursor(interactDistance);
        OnPlacementUpdate(placement);
        if (!placement.valid) {
            gameHud.ChangeLeftClickPrompt("", true, "", false);
            return false;
        }
        // A refused spot keeps the prompt, disabled, with the reason as its error.
        bool allowed = IsPlacementAllowed(placement, out string reason);
        gameHud.ChangeLeftClickPrompt("Place " + currentlyPlacing, allowed, reason, false);
        if (allowed && PiperMain.p.input.GetPrimaryActionDown()) {
            PiperMain.p.game.inputActionManager.add(new PlacePropWithCostData {
                propPrototypeId = currentlyPlacing,
                position = placement.position,
                eulerRotation = Utils.alignObjectToSurface(placement.normal)
            });
            return true;
        }
        return false;
    }

    public override void DeactivateMode() {
        OnDeactivateCleanup();
        base.DeactivateMode();
    }

    /// <summary>Called each frame with the placement at the cursor, valid or not.</summary>
    protected virtual void OnPlacementUpdate(Utils.PlacementInfo placement) {
    }

    /// <summary>Asked only for a valid placement; the reason is shown when it refuses.</summary>
    protected virtual bool IsPlacementAllowed(Utils.PlacementInfo placement, out string reason) {
        reason = "";
        return true;
    }

    protected virtual void OnDeactivateCleanup() {
    }
}
