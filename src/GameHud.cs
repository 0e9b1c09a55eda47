/*
 * Builds the HUD's UI Toolkit tree in Awake and offers setters for the mode text, click prompts
 * and crosshair. Each Update refreshes the access-server list from the world, then picks the
 * tooltips. A mode's override is used if it gives one. Otherwise the tooltips come from the
 * TooltipProvider on the nearest ray hit within range. Until a mode is current, tooltips are left
 * untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The in-game HUD: mode name, click prompts, crosshair, the tooltips of what the cursor rests on
/// and the access-server list.
/// </summary>
public class GameHud : MonoBehaviour {
    public VisualElement root, tooltips;
    public Label modeText, leftPrompt, leftPromptError, rightPrompt, rightPromptError, crosshair;
    public AccessServerProgressListElement accessList;
    public float crosshairProgress;

    private bool _tooltipsHidden, _tooltipDirty;
    private float _tooltipDistance;
    private TooltipProvider _tooltipTarget;
    private InteractionModeSelector _selector;

    void Awake() {
        root = new VisualElement { name = "hud" };
        modeText = AddLabel("mode-text");
        (leftPrompt, leftPromptError) = (AddLabel("left-prompt"), AddLabel("left-prompt-error"));
        (rightPrompt, rightPromptError) = (AddLabel("right-prompt"), AddLabel("right-prompt-error"));
        crosshair = AddLabel("crosshair");
        root.Add(tooltips = new VisualElement { name = "tooltips" });
        root.Add(accessList = new AccessServerProgressListElement());
    }

    Label AddLabel(string name) {
        var label = new Label { name = name };
        root.Add(label);
        return label;
    }

    void Start() {
        // Looked up in Start, after every Awake, so a selector added to the player is already
        // there.
        _selector = FindObjectOfType<InteractionModeSelector>();
    }

    public void ChangeModeText(string text) {
        modeText.text = text;
    }

    public void ChangeLeftClickPrompt(string text, bool enabled, string error, bool holdable) {
        SetPrompt(leftPrompt, leftPromptError, text, enabled, error, holdable);
    }

    public void ChangeRightClickPrompt(string text, bool enabled, string error, bool holdable) {
        SetPrompt(rightPrompt, rightPromptError, text, enabled, error, holdable);
    }

    static void SetPrompt(Label prompt, Label errorLabel, string text, bool enabled, string error, bool holdable) {
        prompt.text = text;
        // State goes into classes, "disabled" when not enabled and "holdable", which Scene.Screen
        // reads back.
        prompt.EnableInClassList("disabled", !enabled);
        prompt.EnableInClassList("holdable", holdable);
        errorLabel.text = error;
    }

    public void SetCrosshairStyle(CrosshairStyle style) {
        // Every style's class is switched, on only for the chosen one, so exactly one
        // crosshair-<style> class stays set.
        foreach (CrosshairStyle s in Enum.GetValues(typeof(CrosshairStyle))) {
            crosshair.EnableInClassList("crosshair-" + s.ToString().ToLower(), s == style);
        }
    }

    /// <summary>Hold progress from 0 to 1, shown as a percentage on the crosshair.</summary>
    public void SetCrosshairProgress(float progress) {
        crosshairProgress = progress;
        // Rounded to a whole percent: 0.456 shows "46%", 1 shows "100%".
        crosshair.text = Mathf.RoundToInt(progress * 100f) + "%";
    }

    public void ClearCrosshairProgress() {
        crosshairProgress = 0f;
        crosshair.text = "";
    }

    /// <summary>Tooltips show for targets within distance, unless hidden.</summary>
    public void SetTooltipValues(bool hidden, float distance) {
        _tooltipsHidden = hidden;
        _tooltipDistance = distance;
    }

    /// <summary>The current target's tooltips are built again at the HUD's next tooltip update: this frame's, when the provider's own update marks them.</summary>
    public void MarkTooltipDirty() {
        // Only sets a flag; Update rebuilds the tooltips and clears it.
        _tooltipDirty = true;
    }

    public void ClearTooltip() {
        tooltips.Clear();
        _tooltipTarget = null;
    }

    void Update() {
        // Runs before the mode check, so the access list updates even with no selector or mode.
        accessList.UpdateElement(PiperMain.p.game.world);
        accessList.SetVisible(accessList.HasDiscoveredAnySector);
        InteractionMode mode = _selector != null ? _selector.CurrentMode : null;
        if (mode == null) {
            return;
        }
        // An override replaces the target's tooltips and leaves no target, so the next provider is
        // rebuilt in full.
        if (mode.TryOverrideTooltips(out List<VisualElement> overrides)) {
            ShowTooltips(overrides, null);
            return;
        }
        FirstPersonController player = PiperMain.p.game.playerObject;
        TooltipProvider provider = null;
        // Only the nearest hit counts, since the controller sorts hits nearest first; a nearer
        // collider without a provider hides the tooltips.
        if (!_tooltipsHidden && player.raycastHitsCount > 0 && player.raycastHits[0].distance <= _tooltipDistance) {
            provider = player.raycastHits[0].collider.GetComponent<TooltipProvider>();
        }
        // Brought up to date while the target stays; built anew when it changes or was marked dirty,
        // also by this update.
        if (provider == null) {
            ClearTooltip();
            return;
        }
        // Same target: its existing elements are updated in place.
        if (provider == _tooltipTarget) {
            provider.updateTooltips(mode.RequestedTooltipTags);
        }
        // Rebuilt from createTooltips with the mode's requested tags, and the dirty flag is
        // cleared.
        if (provider != _tooltipTarget || _tooltipDirty) {
            ShowTooltips(provider.createTooltips(mode.RequestedTooltipTags), provider);
            _tooltipDirty = false;
        }
    }

    void ShowTooltips(List<VisualElement> elements, TooltipProvider target) {
        tooltips.Clear();
        elements.ForEach(tooltips.Add);
        _tooltipTarget = target;
    }
}
