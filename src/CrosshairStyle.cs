/// <summary>
/// Crosshair looks; GameHud turns each into a "crosshair-&lt;name&gt;" class.
/// </summary>
public enum CrosshairStyle {
    Interact,
    Collecting,
    DeconstructHold,
    AddPart,
}
