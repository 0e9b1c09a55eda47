/*
 * Base for the player's tool modes, attached as Unity components. SetupMode must run first,
 * because it stores the HUD reference that the other methods use. It also disables the component.
 * ActivateMode enables the mode and sets the HUD mode text; DeactivateMode clears the prompts and
 * progress and disables it again. ModeUpdate and UpdateHighlight are the per-frame hooks that
 * subclasses fill in, and ChangeHighlight tracks the single highlighted object.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

public abstract class InteractionMode : MonoBehaviour {
    /// <summary>
    /// This attribute lets Unity load values saved under the name interactDistance into this field.
    /// </summary>
    [FormerlySerializedAs("interactDistance")]
    public float _interactDistance = 5f;
    /// <summary>
    /// NaN means "no override". Any other value replaces the reach of every mode. For example,
    /// setting it to 10 makes interactDistance return 10 even where _interactDistance is 5.
    /// </summary>
    public static float interactDistanceGlobalOverride = float.NaN;
    public float interactDistance
    {
        get
        {
            if (!float.IsNaN(interactDistanceGlobalOverride))
            {
                return interactDistanceGlobalOverride;
            }
            return _interactDistance;
        }
    }

    public abstract ResearchId requiredResearch { get; }

    public string uiID { get { return GetUIID(); } }

    public string englishModeName { get { return GetEnglishName(); } }

    protected VisualElement uiRoot;
    protected GameHud gameHud;

    public bool cameFromSuperTool;

    public virtual string GetUIID() {
        return "default-mode";
    }
    public virtual string GetEnglishName() {
        return "Default Interaction mode";
    }

    public virtual void SetupMode(VisualElement root) {
        uiRoot = root;
        gameHud = FindObjectOfType<GameHud>();
        // The mode starts disabled, so Unity does not run its component callbacks until
        // ActivateMode sets enabled to true.
        enabled = false;
    }

    public virtual void ActivateMode() {
        gameHud.ChangeModeText(englishModeName);

        enabled = true;
        // The HUD tooltip values use the effective reach, which includes any global override.
        gameHud.SetTooltipValues(false, interactDistance);
    }

    public virtual void DeactivateMode() {
        gameHud.ChangeModeText("");

        gameHud.ChangeLeftClickPrompt("", true, "", false);
        gameHud.ChangeRightClickPrompt("", true, "", false);
        gameHud.ClearCrosshairProgress();
        enabled = false;

        // Deactivation always clears cameFromSuperTool, so the flag covers only one activation.
        cameFromSuperTool = false;
    }
    public virtual void UpdateHighlight() {
        
    }
    public virtual bool ModeUpdate() {
        return false;
    }
    public virtual bool ObjectOfInterestUnderCursor()
    {
        return false;
    }
    public virtual bool TryOverrideTooltips(out System.Collections.Generic.List<VisualElement> tooltips)
    {
        tooltips = null;
        return false;
    }
    public virtual TooltipRequestTags RequestedTooltipTags => TooltipRequestTags.Normal;

    public virtual HandGesture ViewModelGesture => HandGesture.Tool;

    /// <summary>
    /// This reads the HUD's crosshair progress, so a hold in progress drives the view model. It
    /// returns 0 before SetupMode has found the HUD.
    /// </summary>
    public virtual float ViewModelHoldProgress => gameHud != null ? gameHud.crosshairProgress : 0f;

    public virtual bool ViewModelDestructive => false;

    public virtual bool TryGetViewModelItem(out InventoryItemPrototypeId item, out bool available)
    {
        item = InventoryItemPrototypeId.None;
        available = false;
        return false;
    }

    public virtual GameObject ViewModelMiniature => null;

    public virtual bool IsUnlocked() {
        return PiperMain.p.game.world.data.researchData.getUnlocked(requiredResearch);
    }

    /// <summary>
    /// When the highlight leaves an interactable that needs a hold, its hold visuals are reset, so
    /// a partial hold does not stay visible.
    /// </summary>
    protected void ChangeHighlight(GameObject newHighlight = null)
    {
        if (_highlighted != null)
        {
            IGetHighlighted comp = _highlighted.GetComponent<IGetHighlighted>();

            comp?.HighlightOff();

            IInteractable interactable = _highlighted.GetComponent<IInteractable>();
            if(interactable != null && interactable.interactionTime() > 0)
            {
                interactable.ResetVisuals();
            }
        }
        _highlighted = newHighlight;
        if (_highlighted != null)
        {
            IGetHighlighted comp = _highlighted.GetComponent<IGetHighlighted>();

            comp?.HighlightOn();
        }
    }

    protected GameObject _highlighted;
}
