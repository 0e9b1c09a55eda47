using UnityEngine;

/// <summary>The player's buttons: primary is the left mouse button, secondary the right, modifier left shift.</summary>
public class GameInput {
    public bool GetPrimaryAction() {
        return Input.GetMouseButton(0);
    }

    public bool GetPrimaryActionDown() {
        return Input.GetMouseButtonDown(0);
    }

    public bool GetSecondaryAction() {
        return Input.GetMouseButton(1);
    }

    public bool GetSecondaryActionDown() {
        return Input.GetMouseButtonDown(1);
    }

    public bool GetModifier() {
        return Input.GetKey(KeyCode.LeftShift);
    }
}
