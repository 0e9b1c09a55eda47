/*
 * Defines what an object must provide to be used in the interaction modes: a primary verb, an
 * interaction, an interactable check and its GameObject. Default members supply the optional
 * parts. These defaults make objects highlightable only in FingerInteraction, make actions
 * instant, give no secondary action and make the visual hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using static Utils;

public interface IInteractable
{
    public bool IsHighlightable(InteractionMode interactionMode)
    {
        return interactionMode is FingerInteraction;
    }
    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage);

    public void Interact(InteractionMode interactionMode);

    public bool IsInteractable(InteractionMode interactionMode);

    public GameObject GetGameObject();

    /// <summary>
    /// A result of 0 makes FingerInteraction act on a click. A positive value is the number of
    /// seconds the button must be held.
    /// </summary>
    public float interactionTime()
    {
        return 0f;
    }

    /// <summary>
    /// Only a positive value enables the right-button hold in FingerInteraction.
    /// </summary>
    public float secondaryInteractionTime()
    {
        return 0f;
    }

    public string GetSecondaryVerb()
    {
        return "";
    }

    public void InteractSecondary(InteractionMode interactionMode)
    {

    }

    public CrosshairStyle GetCrosshairStyle()
    {
        return CrosshairStyle.Interact; 
    }

    public HandGesture GetHandGesture()
    {
        // The hand gesture follows the crosshair style. Any style not listed maps to Press before
        // IfUsable is applied.
        HandGesture baseGesture = GetCrosshairStyle() switch
        {
            CrosshairStyle.Collecting => HandGesture.Collect,
            CrosshairStyle.DeconstructHold => HandGesture.Disassemble,
            CrosshairStyle.AddPart => HandGesture.Upgrade,
            _ => HandGesture.Press,
        };
        return HandGestures.IfUsable(this, baseGesture);
    }

    public bool TryGetHandItem(out InventoryItemPrototypeId item, out bool available)
    {
        item = InventoryItemPrototypeId.None;
        available = false;
        return false;
    }

    /// <summary>
    /// StartVisuals, UpdateVisuals and EndVisuals are called at the start, on each frame and at the
    /// end of a primary hold. ResetVisuals is called when a hold is abandoned.
    /// </summary>
    public void StartVisuals()
    {

    }

    public void UpdateVisuals()
    {

    }

    public void EndVisuals()
    {

    }

    public void ResetVisuals()
    {
        
    }

    public bool IsBeingInteractedWith()
    {
        return false;
    }
}
