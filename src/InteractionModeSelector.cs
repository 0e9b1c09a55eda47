using UnityEngine;

/// <summary>
/// Switches the player's interaction modes with the number keys and runs the current one.
/// </summary>
public class InteractionModeSelector : MonoBehaviour {
    public bool interactionActive = true;
    public InteractionMode CurrentMode { get; private set; }

    private InteractionMode[] _modes;

    void Start() {
        _modes = GetComponents<InteractionMode>();
        GameHud hud = FindObjectOfType<GameHud>();
        foreach (InteractionMode mode in _modes) {
            mode.SetupMode(hud.root);
        }
        CurrentMode = GetComponent<FingerInteraction>();
        CurrentMode.ActivateMode();
    }

    void Update() {
        // Key N picks the Nth mode; a locked mode or the current one is ignored.
        for (int i = 0; i < _modes.Length && i < 9; i++) {
            if (Input.GetKeyDown(KeyCode.Alpha1 + i) && _modes[i] != CurrentMode && _modes[i].IsUnlocked()) {
                CurrentMode.DeactivateMode();
                CurrentMode = _modes[i];
                CurrentMode.ActivateMode();
            }
        }
        if (interactionActive) {
            CurrentMode.ModeUpdate();
        }
    }
}
