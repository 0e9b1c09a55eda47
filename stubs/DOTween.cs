// Stand-in for DOTween (DG.Tweening; it can't be had here): float tweens that auto-play, advanced by the host's frame loop with Time.deltaTime.
using System;
using System.Collections.Generic;

namespace DG.Tweening;

public delegate void DOSetter<in T>(T pNewValue);

public enum Ease { InQuad, OutQuad }

/// <summary>
/// Unlike DOTween's tweens, a tween here has no delay, loops, callbacks or time scale: it runs
/// once, advanced by the step the host passes, and leaves the list on the update that completes it.
/// </summary>
public abstract class Tween {
    internal bool active = true, playing = true;
    internal Ease ease = Ease.OutQuad; // DOTween's default
    internal float Elapsed, Duration;

    internal abstract void Apply(float eased, bool end);
    internal void Advance(float dt) {
        if (!active || !playing) return;
        Elapsed = Math.Min(Elapsed + dt, Duration);
        if (Elapsed >= Duration) Complete();
        else Apply(Evaluate(ease, Elapsed / Duration), false);
    }
    internal void Complete() {
        Elapsed = Duration;
        active = false;
        Apply(1f, true);
    }
    static float Evaluate(Ease ease, float t) => ease switch {
        Ease.InQuad => t * t,
        Ease.OutQuad => 1f - (1f - t) * (1f - t),
        _ => t,
    };
}

public class Tweener : Tween {
    readonly DOSetter<float> setter;
    readonly float from, to;
    internal Tweener(DOSetter<float> setter, float from, float to, float duration) {
        this.setter = setter; this.from = from; this.to = to; Duration = duration;
    }
    internal override void Apply(float eased, bool end) => setter(end ? to : from + (to - from) * eased);
}

public static class DOTween {
    internal static readonly List<Tween> tweens = new();
    public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) {
        var t = new Tweener(setter, startValue, endValue, duration);
        tweens.Add(t);
        return t;
    }
    internal static void Update(float dt) {
        foreach (var t in tweens.ToArray()) t.Advance(dt);
        tweens.RemoveAll(t => !t.active);
    }
}

public static class TweenExtensions {
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { if (t != null) t.ease = ease; return t; }
    public static T Play<T>(this T t) where T : Tween { if (t != null) t.playing = true; return t; }
    // Safe on a null or finished tween.
    public static void Kill(this Tween t, bool complete = false) {
        if (t == null || !t.active) return;
        if (complete) t.Complete();
        t.active = false;
        DOTween.tweens.Remove(t);
    }
    public static bool IsActive(this Tween t) => t != null && t.active;
}
