// Stand-in for Unity's rendering, animation and particle components (Renderer, Material, Shader, MaterialPropertyBlock, Animator, ParticleSystem, QualitySettings; the engine can't be had here): nothing is drawn, every setting is kept so it can be read back.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine;

public class Renderer : Component {
    Material[] materials = new Material[0];
    [NonSerialized] Dictionary<int, MaterialPropertyBlock> blocks = new(); // -1: the whole renderer

    public bool enabled { get; set; } = true;
    public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    public Material sharedMaterial { get => materials.Length > 0 ? materials[0] : null; set => materials = new[] { value }; }
    public Material[] sharedMaterials { get => (Material[])materials.Clone(); set => materials = value == null ? new Material[0] : (Material[])value.Clone(); }
    // A unit cube at the object's position, scaled by its lossy scale (rotation ignored).
    public Bounds bounds
        => new(transform.position, Transform.Abs(transform.lossyScale));

    public void SetPropertyBlock(MaterialPropertyBlock properties) => SetPropertyBlock(properties, -1);
    public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex) {
        if (properties == null) blocks.Remove(materialIndex);
        else blocks[materialIndex] = properties.Copy();
    }
    public void GetPropertyBlock(MaterialPropertyBlock dest, int materialIndex) {
        dest.Clear();
        if (blocks.TryGetValue(materialIndex, out var b)) dest.CopyFrom(b);
    }
}

public class MeshRenderer : Renderer { }
public class SkinnedMeshRenderer : Renderer { }

public class Shader : Object {
    Shader() { }
    /// <summary>
    /// Any name gives a new Shader here. Unity's Shader.Find returns null when no shader of that
    /// name is loaded.
    /// </summary>
    public static Shader Find(string name) => new Shader { name = name };
    /// <summary>
    /// IDs here are a 32-bit hash of the name, so two names could share one. Unity hands out a
    /// distinct ID for each property name.
    /// </summary>
    public static int PropertyToID(string name) => Hash(name);
    internal static int Hash(string s) { unchecked { uint h = 2166136261; foreach (char c in s) { h ^= c; h *= 16777619; } return (int)h; } }
}

public class Material : Object {
    readonly HashSet<string> keywords = new();
    public Shader shader { get; set; }
    public Material(Shader shader) { this.shader = shader; }
    public void EnableKeyword(string keyword) => keywords.Add(keyword);
    public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
}

public sealed class MaterialPropertyBlock {
    readonly Dictionary<int, Color> colors = new();
    public void SetColor(int id, Color value) => colors[id] = value;
    public Color GetColor(int id) => colors.TryGetValue(id, out var c) ? c : default;
    public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
    public void Clear() => colors.Clear();
    internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
    internal void CopyFrom(MaterialPropertyBlock o) { foreach (var kv in o.colors) colors[kv.Key] = kv.Value; }
}

public class Animator : Behaviour {
    [NonSerialized] Dictionary<int, int> ints = new(); // parameters are runtime state: a clone starts afresh
    [NonSerialized] Dictionary<int, float> floats = new();
    public static int StringToHash(string name) => Shader.Hash(name);
    /// <summary>
    /// Any ID is stored here. Unity's Animator warns about, and ignores, a parameter its controller
    /// doesn't define.
    /// </summary>
    public void SetInteger(int id, int value) => ints[id] = value;
    public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
    public int GetInteger(string name) => GetInteger(StringToHash(name));
    public void SetFloat(int id, float value) => floats[id] = value;
    public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
    public float GetFloat(string name) => GetFloat(StringToHash(name));
}

public class ParticleSystem : Component {
    [NonSerialized] bool playing;
    float rate = 10f;
    Color startColor = Color.white;
    List<Burst> bursts = new();

    public bool isPlaying => playing;
    public void Play() => playing = true;
    public void Stop() => playing = false;
    /// <summary>
    /// Empty here, so nothing is emitted. Unity spawns particles from the given sub-emitter.
    /// </summary>
    public void TriggerSubEmitter(int subEmitterIndex) { }
    public EmissionModule emission => new EmissionModule(this);
    public MainModule main => new MainModule(this);

    // Module structs write through to their system, as in Unity.
    public struct EmissionModule {
        readonly ParticleSystem ps;
        internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
        /// <summary>
        /// Only the constant is kept. Unity keeps the whole curve, its mode and bounds included.
        /// </summary>
        public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value.constant; }
        public void SetBurst(int index, Burst burst) { while (ps.bursts.Count <= index) ps.bursts.Add(default); ps.bursts[index] = burst; }
        public Burst GetBurst(int index) => ps.bursts[index];
    }
    public struct MainModule {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem ps) { this.ps = ps; }
        public MinMaxGradient startColor { get => ps.startColor; set => ps.startColor = value.color; }
    }
    public struct MinMaxCurve {
        public float constant;
        public MinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }
    public struct MinMaxGradient {
        public Color color;
        public MinMaxGradient(Color color) { this.color = color; }
        public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
    }
    public struct Burst {
        public float time;
        public int count;
        public Burst(float time, int count) { this.time = time; this.count = count; }
    }
}

public enum TextureMipmapLimitBiasMode { OffsetGlobalLimit }

public struct TextureMipmapLimitSettings {
    public TextureMipmapLimitBiasMode limitBiasMode;
    public int limitBias;
}

// Only the groups the host declared (EngineHost.DeclareTextureGroup) exist.
public static class TextureMipmapLimitGroups {
    internal static readonly Dictionary<string, TextureMipmapLimitSettings> groups = new();
    public static bool HasGroup(string groupName) => groups.ContainsKey(groupName);
}

public static class QualitySettings {
    public static TextureMipmapLimitSettings GetTextureMipmapLimitSettings(string groupName) {
        if (TextureMipmapLimitGroups.groups.TryGetValue(groupName, out var s)) return s;
        Debug.LogError($"Texture mipmap limit group '{groupName}' does not exist.");
        return default;
    }
    public static void SetTextureMipmapLimitSettings(string groupName, TextureMipmapLimitSettings settings) {
        if (TextureMipmapLimitGroups.HasGroup(groupName)) TextureMipmapLimitGroups.groups[groupName] = settings;
        else Debug.LogError($"Texture mipmap limit group '{groupName}' does not exist.");
    }
}
