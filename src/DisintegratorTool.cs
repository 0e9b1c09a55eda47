/*
 * Lets the player recycle objects by clicking them. Each frame, ModeUpdate refreshes the highlight
 * from the player's nearest raycast hit, keeping it only when the hit collider carries an
 * IDisintegrate component within reach. On a primary press over an object whose CanBeDisintegrated
 * accepts this mode, it disintegrates that object; otherwise it updates the left-click prompt. The
 * highlighted GameObject is the state that links these steps.
 */
using UnityEngine;

public class DisintegratorTool : InteractionMode
{
    public override ResearchId requiredResearch => ResearchId.DisintegrationTool;
    public override string GetUIID()
    {
        return "disintegrator-mode";
    }

    public override string GetEnglishName()
    {
        return "Disintegrator mode";
    }

    /// <summary>
    /// Turns the outline off on the old target and on for the new one, through IGetHighlighted if
    /// that component exists. Calling it with no argument clears the highlight.
    /// </summary>
    protected void ChangeHighlight(GameObject newHighlight = null)
    {
        if (_highlighted != null)
        {
            IGetHighlighted comp = _highlighted.GetComponent<IGetHighlighted>();

            comp?.HighlightOff();
        }
        _highlighted = newHighlight;
        if (_highlighted != null)
        {
            IGetHighlighted comp = _highlighted.GetComponent<IGetHighlighted>();

            comp?.HighlightOn();
        }
    }

    public override void UpdateHighlight()
    {
        FirstPersonController playerObject = PiperMain.p.game.playerObject;
        // Only the first raycast hit counts, and only if it lies within interactDistance.
        if (playerObject.raycastHitsCount > 0 && playerObject.raycastHits[0].distance <= interactDistance)
        {
            RaycastHit hit = playerObject.raycastHits[0];

            IDisintegrate interactable = hit.collider.GetComponent<IDisintegrate>();
            if (interactable != null)
            {
                // The highlight changes only when the target differs, so HighlightOn is not called
                // again every frame for the same object.
                if (_highlighted == null ||
                    _highlighted != interactable.GetGameObject())
                {
                    // The highlight goes on the object returned by GetGameObject, which need not
                    // be the object that owns the hit collider.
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

    public override bool ModeUpdate()
    {
        UpdateHighlight();

        // The press-down check means one click disintegrates at most one object. The method
        // returns true only on the frame when an object is disintegrated.
        if (PiperMain.p.input.GetPrimaryActionDown() && _highlighted &&
            _highlighted.GetComponent<IDisintegrate>() != null &&
            _highlighted.GetComponent<IDisintegrate>().CanBeDisintegrated(this))
        {
            DisintegrateHighlighted();
            return true;
        }
        else
        {
            UpdateInteractionUI();
            return false;
        }
    }

    protected void UpdateInteractionUI()
    {
        if (_highlighted != null && _highlighted.GetComponent<IDisintegrate>() != null)
        {
            IDisintegrate interactable = _highlighted.GetComponent<IDisintegrate>();
            if (interactable != null)
            {
                // The "Recycle" prompt is shown for any disintegratable target, but it is disabled
                // when CanBeDisintegrated refuses this mode.
                gameHud.ChangeLeftClickPrompt("Recycle", interactable.CanBeDisintegrated(this), "", false);
            }
        }
        else
        {
            gameHud.ChangeLeftClickPrompt("", true, "", false);
        }
    }

    protected void DisintegrateHighlighted()
    {
        // The highlight is cleared after disintegrating, so the next frame's UpdateHighlight picks
        // a new target from a fresh raycast.
        _highlighted.GetComponent<IDisintegrate>().Disintegrate(this);
        ChangeHighlight();
    }
}
