// Host side of the stand-in, NOT a Unity API: what Unity's player loop and input devices would do, driven by the program or test (run a frame, press keys, declare texture groups, reset the scene).
using DG.Tweening;
using UnityEngine.UIElements;

namespace UnityEngine;

public static class EngineHost {
    // One frame: Start (once) then Update on live behaviours in creation order, tweens, due UI
    // schedule items, LateUpdate; then this frame's key-downs are cleared.
    public static void RunFrame(float deltaTime) {
        Time.deltaTime = deltaTime;
        Time.t += deltaTime;
        Time.ut += deltaTime;
        Time.frameCount++;
        var live = Scene.components.FindAll(c => c is MonoBehaviour); // a snapshot
        foreach (Behaviour b in live)
            if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Object.SendMessageTo(b, "Start"); }
        foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled) Object.SendMessageTo(b, "Update");
        DOTween.Update(deltaTime);
        ScheduledItem.RunDue();
        foreach (Behaviour b in live) if (b.started && b.isActiveAndEnabled) Object.SendMessageTo(b, "LateUpdate");
        Input.down.Clear();
    }

    // The key (or mouse button, KeyCode.Mouse0 + n) is held, and down for the coming frame.
    public static void Press(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
    public static void Release(KeyCode key) => Input.held.Remove(key);

    public static void DeclareTextureGroup(string name) => TextureMipmapLimitGroups.groups.TryAdd(name, default);

    // Destroys every scene object (OnDisable is sent) and clears input, tweens, the UI schedule,
    // texture groups and time, so a fresh scene can be built in the same process.
    public static void Reset() {
        try {
            foreach (var go in Scene.objects.ToArray()) if (go.transform.parent is null) Object.Destroy(go);
        } finally {
            foreach (var go in Scene.objects) go.destroyed = true;
            foreach (var c in Scene.components) c.destroyed = true;
            Scene.objects.Clear();
            Scene.components.Clear();
            Scene.suspend = 0;
            Input.held.Clear();
            Input.down.Clear();
            DOTween.tweens.Clear();
            ScheduledItem.pending.Clear();
            TextureMipmapLimitGroups.groups.Clear();
            Time.t = Time.ut = 0;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
        }
    }
}
