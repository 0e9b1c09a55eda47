// Stand-in for Unity's Time, Input and KeyCode (the engine can't be had here): time and keys come from the host (EngineHost.RunFrame, Press, Release).
using System.Collections.Generic;

namespace UnityEngine;

public static class Time {
    internal static double t, ut;
    public static float deltaTime { get; internal set; }
    public static float time => (float)t;
    public static float unscaledTime => (float)ut;
    public static int frameCount { get; internal set; }
}

public enum KeyCode {
    Alpha1 = 49, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    F7 = 288, F8,
    LeftShift = 304,
    Mouse0 = 323, Mouse1,
}

// Held keys, plus the keys that went down since the last frame ended.
public static class Input {
    internal static readonly HashSet<KeyCode> held = new(), down = new();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
    public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
}
