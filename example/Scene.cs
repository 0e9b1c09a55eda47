using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// The built scene and the host's actions on it: aim the camera, press and hold keys, let time pass,
/// and read what the screen would show.
/// </summary>
public class Scene {
    public const float FrameTime = 1f / 60f;

    public PiperMain main;
    public GameHud hud;
    public GameObject player;
    public FirstPersonController controller;
    public InteractionModeSelector selector;
    public Transform cameraTransform;
    public ViewModelHands hands;
    /// <summary>Inactive holder of the prefabs.</summary>
    public Transform prefabs;
    public GameObject floor;
    public Game game => main.game;

    /// <summary>Turns the camera to the named active object (spawned props and their children too).</summary>
    public void Look(string objectName) {
        GameObject target = GameObject.Find(objectName) ?? throw new ArgumentException($"no object named '{objectName}'");
        Look(target.transform.position);
    }

    public void Look(Vector3 point) {
        cameraTransform.rotation = Quaternion.LookRotation(point - cameraTransform.position);
        // The HUD updates before the player casts its ray, so it shows the new target a frame later.
        Frames(2);
    }

    /// <summary>Key down for one frame, then up for one frame.</summary>
    public void Press(string key) {
        Hold(key, FrameTime);
    }

    /// <summary>Keys joined by '+' (shift+lmb) are held together; beforeRelease runs while they are still down.</summary>
    public void Hold(string key, float seconds, Action beforeRelease = null) {
        KeyCode[] codes = key.ToLowerInvariant().Split('+').Select(ToKeyCode).ToArray();
        foreach (KeyCode code in codes) {
            EngineHost.Press(code);
        }
        Wait(seconds);
        beforeRelease?.Invoke();
        foreach (KeyCode code in codes) {
            EngineHost.Release(code);
        }
        Frames(1);
    }

    public void Wait(float seconds) {
        Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)));
    }

    static void Frames(int count) {
        for (int i = 0; i < count; i++) {
            EngineHost.RunFrame(FrameTime);
        }
    }

    static KeyCode ToKeyCode(string key) => key switch {
        "lmb" => KeyCode.Mouse0,
        "rmb" => KeyCode.Mouse1,
        "shift" => KeyCode.LeftShift,
        "f7" => KeyCode.F7,
        "f8" => KeyCode.F8,
        _ when key.Length == 1 && key[0] >= '1' && key[0] <= '9' => KeyCode.Alpha1 + (key[0] - '1'),
        _ => throw new ArgumentException($"unknown key '{key}'"),
    };

    /// <summary>What the screen shows, on a few lines.</summary>
    public string Screen() {
        var lines = new List<string> {
            $"mode: {hud.modeText.text} | crosshair: {hud.crosshairProgress:0.00}",
            $"left: {Prompt(hud.leftPrompt, hud.leftPromptError)} | right: {Prompt(hud.rightPrompt, hud.rightPromptError)}",
            $"tooltips: {string.Join("; ", Texts(hud.tooltips))}".TrimEnd(),
        };
        if (hud.accessList.style.display == DisplayStyle.Flex) {
            lines.Add($"access: {string.Join("; ", Texts(hud.accessList))}");
        }
        string inventory = string.Join(", ", game.world.data.inventory.all().Where(e => e.Value != 0).Select(e => $"{InventoryItemPrototypes.instance[e.Key].name} x{e.Value}"));
        string held = hands.palmAnchor.childCount > 0 ? hands.palmAnchor.GetChild(0).name : "none";
        string mesh = hands.legacyMesh.gameObject.activeSelf ? "legacy" : "main";
        string shown = hands.glove != null && hands.glove.enabled ? "yes" : "no";
        lines.Add($"inventory: {inventory} | hands: gesture={(HandGesture)hands.animator.GetInteger("Gesture")} held={held} mesh={mesh} shown={shown}");
        return string.Join("\n", lines);
    }

    static string Prompt(Label prompt, Label error) {
        string state = prompt.ClassListContains("disabled") ? "disabled" : "enabled";
        string hold = prompt.ClassListContains("holdable") ? "yes" : "no";
        return $"[{prompt.text}] {state} error='{error.text}' hold={hold}";
    }

    /// <summary>The texts of the labels in and below an element, in order.</summary>
    static IEnumerable<string> Texts(VisualElement element) {
        var own = element is Label label && !string.IsNullOrEmpty(label.text) ? new[] { label.text } : new string[0];
        return own.Concat(element.Children().SelectMany(Texts));
    }
}
