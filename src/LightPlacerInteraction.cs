using UnityEngine;

/// <summary>
/// Lets the player place lamps on surfaces and remove existing ones. ModeUpdate finds an attach
/// surface within reach and checks whether the nearest hit belongs to a PlaceableLampBehavior,
/// which sets the two prompts. A primary press queues a lamp placement, and a secondary press
/// disintegrates the lamp.
/// </summary>
public class LightPlacerInteraction : InteractionMode
{
    public override ResearchId requiredResearch => ResearchId.Lights;

    public override string GetUIID()
    {
        return "light-mode";
    }

    public override string GetEnglishName()
    {
        return "Spawn Light mode";
    }

    public override HandGesture ViewModelGesture => HandGesture.Place;

    public override bool ModeUpdate()
    {
        Utils.PlacementInfo placementInfo = Utils.GetAttachSurfaceAtCursor(interactDistance);

        PlaceableLampBehavior behavior = null;

        gameHud.ChangeLeftClickPrompt(placementInfo.valid ? "Place Light" : "", true, "", false);

        // The lamp under the cursor is found from the nearest raycast hit, separately from the
        // surface used for placement.
        if (PiperMain.p.game.playerObject.raycastHitsCount > 0 && PiperMain.p.game.playerObject.raycastHits[0].distance <= interactDistance)
        {
            behavior = Utils.getPropBehaviour<PlaceableLampBehavior>(PiperMain.p.game.playerObject.raycastHits[0].transform);
        }
        gameHud.ChangeRightClickPrompt(behavior != null ? "Remove Lamp" : "", true, "", false);

        // Placement needs a valid surface and at least one LightUnit in the inventory. When stock
        // is zero the prompt still shows, but a click does nothing.
        if (PiperMain.p.input.GetPrimaryActionDown() && placementInfo.valid && PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.LightUnit) > 0)
        {
            // The placement is queued as an input action, not spawned here. The position and a
            // rotation aligned to the surface normal come from the cursor hit.
            PiperMain.p.game.inputActionManager.add(new PlacePropWithCostData
                {
                    propPrototypeId = PropPrototypeId.PlaceableLamp,
                    position = placementInfo.position,
                    eulerRotation = Utils.alignObjectToSurface(placementInfo.normal)
                });
            return true;
        }

        // This is checked after the primary action, so on a frame where a placement is queued, a
        // secondary press is ignored.
        if (PiperMain.p.input.GetSecondaryActionDown() && behavior != null)
        {
            behavior.GetComponent<IDisintegrate>().Disintegrate(this);
            return true;
        }

        // Returns true only on a frame when a placement is queued or a lamp is removed.
        return false;
    }
}
