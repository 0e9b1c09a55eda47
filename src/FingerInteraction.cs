/*
 * Handles the default "use" mode for objects that implement IInteractable. Each frame, ModeUpdate
 * refreshes the highlight, then runs the primary action: either instantly on a click, or as a hold
 * timer that advances the crosshair progress until interactionTime passes. After that,
 * UpdateSecondaryHold runs a similar right-button hold, and UpdateInteractionUI refreshes the
 * prompts. The hold target and its elapsed time are kept in fields across frames, and
 * DeactivateMode resets them.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class FingerInteraction : InteractionMode
{
    public LayerMask interactionLayerMask;
    public LayerMask blockingLayerMask;

    public override ResearchId requiredResearch => ResearchId.Base;

    /// <summary>
    /// Seconds the primary button has been held on _holdTarget. It is reset to zero whenever the
    /// hold ends or is cancelled.
    /// </summary>
    private float _holdTime;
    private IInteractable _holdTarget;
    /// <summary>
    /// Seconds the secondary button has been held on _secondaryTarget. It completes the action once
    /// it reaches secondaryInteractionTime.
    /// </summary>
    private float _secondaryTime;
    private IInteractable _secondaryTarget;
    public override string GetUIID()
    {
        return "finger-mode";
    }

    public override string GetEnglishName()
    {
        return "Interaction mode";
    }

    protected void InteractWithHighlighted()
    {
        IInteractable interactableObjectComp = _highlighted.GetComponent<IInteractable>();
        // IsInteractable is checked again here because the object's state may have changed since
        // it was highlighted. If it refuses, nothing happens and the highlight stays.
        if (!interactableObjectComp.IsInteractable(this))
        {
            return;
        }
        ViewModelHands.local?.PlayInteract(interactableObjectComp);
        interactableObjectComp.Interact(this);
        ChangeHighlight();
    }

    protected void UpdateInteractionUI()
    {
        // An object that is already being interacted with gets no prompt, so it falls through to
        // the clearing branch.
        if (_highlighted != null &&
            _highlighted.GetComponent<IInteractable>() != null &&
            !_highlighted.GetComponent<IInteractable>().IsBeingInteractedWith()
            )
        {
            IInteractable interactable = _highlighted.GetComponent<IInteractable>();
            if (interactable != null && interactable.IsHighlightable(this))
            {
                interactable.GetPrimaryVerb(out string text, out bool actionEnabled, out string error);
                // Any positive interactionTime marks the prompt as a hold action, not a click.
                bool holdable = interactable.interactionTime() > 0;
                gameHud.ChangeLeftClickPrompt(text, actionEnabled, error, holdable);
                gameHud.SetCrosshairStyle(interactable.GetCrosshairStyle());
                return;
            }
        }
        {
            // This branch also blanks the right-click prompt that UpdateSecondaryHold set earlier
            // in the same frame.
            gameHud.ChangeLeftClickPrompt("", true, "", false);
            gameHud.ChangeRightClickPrompt("", true, "", false);
            return;
        }
    }

    public override void ActivateMode()
    {
        base.ActivateMode();
        UpdateInteractionUI();
        // The right-click prompt starts blank, because only UpdateSecondaryHold fills it in.
        gameHud.ChangeRightClickPrompt("", true, "", false);
    }

    public override void DeactivateMode()
    {
        // An unfinished hold has its visuals reset, so the object is not left in a partly held
        // state.
        if (_holdTarget != null)
        {
            _holdTarget.ResetVisuals();
            _holdTarget = null;
        }
        _holdTime = 0;
        _secondaryTarget = null;
        _secondaryTime = 0;
        gameHud.ClearCrosshairProgress();
        base.DeactivateMode();
        // This comes after base.DeactivateMode, so HighlightOff and any ResetVisuals on the target
        // still run when the mode closes.
        ChangeHighlight(null);
    }
    public override bool ModeUpdate()
    {
        bool justReleasedHold = false;
        UpdateHighlight();
        // A hold is cancelled if the look target changes, the target stops being interactable, or
        // the primary button is released. justReleasedHold then blocks a new hold from starting on
        // this same frame.
        if (_holdTarget != null && (_highlighted == null || _highlighted.GetComponent<IInteractable>() != _holdTarget || !_holdTarget.IsInteractable(this) || !PiperMain.p.input.GetPrimaryAction())){
            _holdTarget.ResetVisuals();
            gameHud.ClearCrosshairProgress();
            _holdTarget = null;
            _holdTime = 0;
            justReleasedHold = true;
        }

        if (_highlighted != null)
        {
            IInteractable interactableObjectComp = _highlighted.GetComponent<IInteractable>();
            if (interactableObjectComp != null)
            {
                // An interactionTime of 0 means a single click acts at once. A positive value
                // means the button must be held.
                if (interactableObjectComp.interactionTime() == 0)
                {
                    if (interactableObjectComp.IsInteractable(this) && PiperMain.p.input.GetPrimaryActionDown())
                    {
                        interactableObjectComp.EndVisuals();
                        InteractWithHighlighted();
                        ChangeHighlight();
                        // The method returns false on every path, including after an interaction.
                        return false;
                    }
                }
                else
                {
                    // A hold starts only on the press-down frame. Keeping the button down while
                    // moving onto a new target does not start a hold there.
                    if (_holdTarget == null && !justReleasedHold && PiperMain.p.input.GetPrimaryActionDown() && interactableObjectComp.IsInteractable(this))
                    {
                        _holdTarget = interactableObjectComp;
                        _holdTime = 0;
                        interactableObjectComp.StartVisuals();
                    }
                    if (_holdTarget == interactableObjectComp)
                    {
                        _holdTime += Time.deltaTime;
                        // The progress is a fraction of the hold time. For example, with
                        // interactionTime 1.5 and 0.75 s held, the crosshair shows 0.5.
                        gameHud.SetCrosshairProgress(_holdTime / _holdTarget.interactionTime());
                        interactableObjectComp.UpdateVisuals();

                        // The comparison is strict, so the action fires on the first frame when
                        // the held time exceeds interactionTime.
                        if (_holdTime > interactableObjectComp.interactionTime())
                        {
                            interactableObjectComp.EndVisuals();
                            gameHud.ClearCrosshairProgress();
                            InteractWithHighlighted();
                            ChangeHighlight();
                            _holdTarget = null;
                            _holdTime = 0;
                            return false;
                        }
                    }
                }
            }
        }

        UpdateSecondaryHold();
        UpdateInteractionUI();
        return false;
    }

    private void UpdateSecondaryHold()
    {
        IInteractable interactableObjectComp = _highlighted != null ? _highlighted.GetComponent<IInteractable>() : null;
        // A secondary hold is possible only when the target has a positive
        // secondaryInteractionTime and is currently interactable.
        bool secondaryHoldable = interactableObjectComp != null && interactableObjectComp.secondaryInteractionTime() > 0 && interactableObjectComp.IsInteractable(this);
        bool justReleasedSecondary = false;

        // Looking away, losing eligibility or releasing the secondary button cancels the hold and
        // clears the shared crosshair progress.
        if (_secondaryTarget != null &&
            (!secondaryHoldable || interactableObjectComp != _secondaryTarget || !PiperMain.p.input.GetSecondaryAction()))
        {
            _secondaryTarget = null;
            _secondaryTime = 0;
            gameHud.ClearCrosshairProgress();
            justReleasedSecondary = true;
        }

        if (!secondaryHoldable)
        {
            gameHud.ChangeRightClickPrompt("", true, "", false);
            return;
        }

        gameHud.ChangeRightClickPrompt(interactableObjectComp.GetSecondaryVerb(),
            true, "", true);

        // As with the primary hold, a new secondary hold needs a fresh press-down and cannot
        // restart on the frame it was cancelled.
        if (_secondaryTarget == null && !justReleasedSecondary && PiperMain.p.input.GetSecondaryActionDown())
        {
            _secondaryTarget = interactableObjectComp;
            _secondaryTime = 0;
        }

        if (_secondaryTarget != interactableObjectComp)
        {
            return;
        }

        _secondaryTime += Time.deltaTime;
        gameHud.SetCrosshairProgress(_secondaryTime / interactableObjectComp.secondaryInteractionTime());

        // Unlike the primary hold, the secondary one fires once the elapsed time reaches the
        // required time. For example, with a 2 s requirement it fires on the first frame where
        // _secondaryTime is at least 2.
        if (_secondaryTime < interactableObjectComp.secondaryInteractionTime())
        {
            return;
        }

        ViewModelHands.local?.PlayInteract(interactableObjectComp);
        interactableObjectComp.InteractSecondary(this);

        _secondaryTarget = null;
        _secondaryTime = 0;
        gameHud.ClearCrosshairProgress();
        ChangeHighlight();
    }

    public override void UpdateHighlight()
    {
        FirstPersonController playerObject = PiperMain.p.game.playerObject;
        if (playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance <= interactDistance)
        {
            RaycastHit hit = playerObject.raycastHits[0];

            IInteractable interactable = hit.collider.GetComponent<IInteractable>();
            // Objects that refuse IsHighlightable for this mode are treated as if nothing were
            // hit, so they lose any highlight.
            if (interactable != null && interactable.IsHighlightable(this))
            {
                if (_highlighted == null ||
                    _highlighted != interactable.GetGameObject())
                {
                    ChangeHighlight(interactable.GetGameObject());
                }
                return;
            }
            else
            {
                if (_highlighted != null)
                {
                    ChangeHighlight();
                }

                return;
            }
        }
        else
        {
            if (_highlighted != null)
            {
                ChangeHighlight();
            }

            return;
        }
    }
    public override bool ObjectOfInterestUnderCursor()
    {
        FirstPersonController playerObject = PiperMain.p.game.playerObject;
        // Unlike UpdateHighlight, this does not check IsHighlightable. Any IInteractable within
        // reach counts.
        return playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance <= interactDistance && playerObject.raycastHits[0].collider.GetComponent<IInteractable>() != null;
    }

    public override bool IsUnlocked()
    {
        // Overrides the research check, so this mode is always available.
        return true;
    }

    public override HandGesture ViewModelGesture
    {
        get
        {
            // With no highlightable target the hands are lowered. Otherwise the target chooses the
            // gesture.
            IInteractable it = _highlighted != null ? _highlighted.GetComponent<IInteractable>() : null;
            if (it == null || !it.IsHighlightable(this))
                return HandGesture.Lowered;
            return it.GetHandGesture();
        }
    }

    /// <summary>
    /// Outputs None and false unless the highlighted interactable supplies a hand item.
    /// </summary>
    public override bool TryGetViewModelItem(out InventoryItemPrototypeId item, out bool available)
    {
        item = InventoryItemPrototypeId.None;
        available = false;
        IInteractable it = _highlighted != null ? _highlighted.GetComponent<IInteractable>() : null;
        if (it == null)
            return false;
        return it.TryGetHandItem(out item, out available);
    }
}
