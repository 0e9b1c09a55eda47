using DG.Tweening;
using UnityEngine;

/// <summary>The particle effect of a part being taken, for takes seen from elsewhere.</summary>
public static class PartTakenEffect {
    /// <summary>Seconds after a local interaction in which a take counts as the local player's.</summary>
    private const float LocalTakeWindow = 1f;

    public static bool IsLocalTake(float lastLocalInteractTime) {
        return Time.unscaledTime - lastLocalInteractTime < LocalTakeWindow;
    }

    public static void Cancel(ref Tween tween, ParticleSystem system, int particles) {
        tween.Kill();
        tween = null;
        system.Stop();
        var emission = system.emission;
        emission.rateOverTime = 0;
    }

    /// <summary>
    /// The emission ramp of a local hold: 0 to particles per second over duration, then the burst
    /// and stop of a finished hold.
    /// </summary>
    public static Tween PlayRemote(ParticleSystem system, float duration, int particles, Ease ease) {
        system.Play();
        return DOTween.To(x => {
            var emission = system.emission;
            emission.rateOverTime = x < 1f ? x * particles : 0f;
            if (x >= 1f) {
                system.TriggerSubEmitter(0);
                system.Stop();
            }
        }, 0, 1, duration).SetEase(ease).Play();
    }
}
