/*
 * Drives the first-person hands each frame from the active interaction mode and from short taps
 * started by PlayInteract or PlayEffect. Update picks a gesture, hold progress, an optional held
 * item or placement miniature, and a destructive flag. A running tap overrides the mode's gesture
 * and item for the length of its pulse. The resulting progress feeds the Animator, UpdateHeld
 * rebuilds the palm object whenever its identity key changes, and UpdateGloveEmission blends the
 * glove glow through a material property block. LateUpdate then offsets the transform from its
 * rest pose with turn sway, walking bob and breathing.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>First-person view model hands: plays interaction gestures, shows the held item or a
/// miniature of the object being placed, tints the glove emission and sways and bobs with the camera.</summary>
public class ViewModelHands : MonoBehaviour {
    static readonly int GestureParam = Animator.StringToHash("Gesture");
    static readonly int ProgressParam = Animator.StringToHash("Progress");
    static readonly int EmissionColorId = Shader.PropertyToID("_EmissionColor");
    static readonly int BaseColorId = Shader.PropertyToID("_BaseColor");
    public const string TextureGroup = "ViewModel"; // must exist as a texture mipmap limit group for half-res to work

    public static ViewModelHands local { get; private set; }

    public Animator animator;

    /// <summary>
    /// Seconds for the tap pulse to climb from 0 to 1 and then fall back to 0.
    /// </summary>
    [Header("Interact tap")] public float tapRiseTime = 0.08f; public float tapFallTime = 0.25f;
    [Header("Hold")] public float progressSmoothTime = 0.05f;
    [Header("Held item")] public HandItemCatalog itemCatalog;
    [Tooltip("Child of the right hand bone at the palm centre, +Y out of the palm.")]
    public Transform palmAnchor;
    [Header("Visibility")] public float hideAfterLoweredSeconds = 0.5f;
    /// <summary>
    /// Hover heights are local Y offsets above the palm anchor for the open and fully closed pose;
    /// closedScale is the size factor at full progress.
    /// </summary>
    public float hoverHeight = 0.1f, closedHoverHeight = 0.03f, closedScale = 0.35f;
    public float miniatureSize = 0.09f; // longest axis of a placed-object miniature
    public float spinDegreesPerSecond = 40f;
    [Header("Pipe effects")] public ParticleSystem pipePlacedParticles;
    public float cutFlashSeconds = 0.5f;
    [ColorUsage(false, true)] public Color cutFlashColor = new Color(6f, .3f, .2f);
    [Header("Glove emission")]
    [Tooltip("The glove's emission maps are greyscale, so this sets the glow colour.")]
    [ColorUsage(false, true)] public Color emissionColor = new Color(.15f, 1.9f, .6f);
    [Tooltip("Replaces emissionColor while the mode is destructive (Remove mode).")]
    [ColorUsage(false, true)] public Color destructiveEmissionColor = new Color(1.9f, .12f, .08f);
    public float destructiveFadeSeconds = 0.15f;
    [Tooltip("Emission multiplier when a hold interaction reaches full progress.")]
    public float holdEmissionMultiplier = 1.8f;
    public float holdGlowFallSeconds = 0.25f;

    public Renderer glove;
    public int gloveEmissionMaterialIndex;

    [Header("Mesh comparison (temporary)")]
    public SkinnedMeshRenderer mainMesh;
    [Tooltip("Low-poly mesh skinned to the same rig. F8 swaps it with mainMesh in the editor and development builds.")]
    public SkinnedMeshRenderer legacyMesh;
    [Header("Sway and bob")] public float swayPerDegree = 0.0015f; public float maxSway = 0.04f;
    public float swaySmoothTime = 0.12f;
    public float bobAmount = 0.008f, bobFrequency = 1.6f, breatheAmount = 0.003f;

    InteractionModeSelector _selector;
    FirstPersonController _controller;
    Renderer[] _renderers;
    bool _visible = true;
    HandGesture _tapGesture;
    /// <summary>
    /// Tap values captured by StartTap and used unchanged for the whole pulse.
    /// </summary>
    bool _tapHasItem; InventoryItemPrototypeId _tapItem; bool _tapItemAvailable;
    float _tapElapsed; bool _tapping;
    /// <summary>
    /// _loweredTime counts consecutive seconds with a Lowered gesture and is reset by any other
    /// gesture.
    /// </summary>
    float _progress, _progressVelocity, _loweredTime;
    GameObject _held;
    object _heldKey; // (item, available) tuple, or the exact source GameObject for miniatures
    Renderer[] _heldRenderers;
    Renderer[] _miniatureSourceRenderers;
    Vector3 _heldCenter;
    /// <summary>
    /// A negative _flashTime means no cut flash is running.
    /// </summary>
    float _heldBaseScale = 1f, _spin, _flashTime = -1f;
    MaterialPropertyBlock _block;
    float _destructiveWeight, _holdGlow;
    bool _halfResTextures;
    TextureMipmapLimitSettings _authoredTextureLimit;

    void Awake() {
        _selector = GetComponentInParent<InteractionModeSelector>();
        _controller = GetComponentInParent<FirstPersonController>();
        // Captured once, including inactive children, so held objects created later are not in
        // this list and SetVisible does not toggle them.
        _renderers = GetComponentsInChildren<Renderer>(true);
        // Rest pose that LateUpdate offsets from each frame, so sway and bob never build up in the
        // transform.
        _restPosition = transform.localPosition;
        _restRotation = transform.localRotation;
        _block = new MaterialPropertyBlock();
    }
    /// <summary>
    /// The parent pose is captured on enable so that the first LateUpdate measures no turn or
    /// movement against stale values.
    /// </summary>
    void OnEnable() { local = this; _lastParentRotation = transform.parent.rotation; _lastParentPosition = transform.parent.position; }
    /// <summary>
    /// Clears local only if it still points here, and restores the authored texture limit if
    /// half-res was on.
    /// </summary>
    void OnDisable() { if (local == this) local = null; if (_halfResTextures) SetHalfResTextures(false); }
    public void SetHalfResTextures(bool half) {
        // If the group is missing, nothing changes, including the half-res flag.
        if (!TextureMipmapLimitGroups.HasGroup(TextureGroup)) return;
        // Authored settings are saved only on the off-to-on change, so repeated half=true calls
        // never overwrite them with the halved values.
        if (half && !_halfResTextures) _authoredTextureLimit = QualitySettings.GetTextureMipmapLimitSettings(TextureGroup);
        // Offsetting the global limit by 1 drops one mip level, which halves the resolution of
        // textures in the group.
        QualitySettings.SetTextureMipmapLimitSettings(TextureGroup, half ? new TextureMipmapLimitSettings { limitBiasMode = TextureMipmapLimitBiasMode.OffsetGlobalLimit, limitBias = 1 } : _authoredTextureLimit);
        _halfResTextures = half;
    }
    public void PlayInteract(IInteractable interactable) {
        bool hasItem = interactable.TryGetHandItem(out var item, out bool available);
        StartTap(interactable.GetHandGesture(), hasItem, item, available);
    }
    public void PlayInteract(HandGesture gesture) => StartTap(gesture, false, InventoryItemPrototypeId.None, false);
    public void PlayEffect(HandEffect effect) {
        switch (effect) {
            case HandEffect.PipePlaced:
                if (pipePlacedParticles != null) pipePlacedParticles.Play();
                break;
            case HandEffect.PipeCut:
                // A cut plays a Point tap and restarts the glove flash from 0, which
                // UpdateGloveEmission advances until cutFlashSeconds.
                PlayInteract(HandGesture.Point);
                _flashTime = 0f;
                break;
        }
    }
    void StartTap(HandGesture gesture, bool hasItem, InventoryItemPrototypeId item, bool available) {
        // Lowered taps are ignored, so a tap never drops the hand.
        if (gesture == HandGesture.Lowered) return;
        _tapGesture = gesture; _tapHasItem = hasItem; _tapItem = item; _tapItemAvailable = available;
        // If the hand is already more than half raised, the rise is skipped. For example, with
        // _progress 0.8 and tapRiseTime 0.08, _tapElapsed starts at 0.08 and the pulse begins
        // falling from 1.
        _tapElapsed = _progress > 0.5f ? tapRiseTime : 0f;
        _tapping = true;
    }

    /// <summary>F8 swaps which mesh deforms the same rig.</summary>
    public void ShowLegacyMesh(bool legacy) {
        if (mainMesh == null || legacyMesh == null) return;
        // Clears the emission override on the outgoing mesh so it does not keep its last glow.
        if (glove != null) glove.SetPropertyBlock(null, gloveEmissionMaterialIndex);
        mainMesh.gameObject.SetActive(!legacy);
        legacyMesh.gameObject.SetActive(legacy);
        glove = legacy ? legacyMesh : mainMesh;
        // The first material with the _EMISSION keyword gets the glow. If no material has it,
        // glove becomes null and UpdateGloveEmission does nothing.
        gloveEmissionMaterialIndex = System.Array.FindIndex(glove.sharedMaterials, m => m != null && m.IsKeywordEnabled("_EMISSION"));
        if (gloveEmissionMaterialIndex < 0) glove = null;
        _flashTime = -1f;
    }
    void Update() {
        if (Input.GetKeyDown(KeyCode.F8) && legacyMesh != null) ShowLegacyMesh(!legacyMesh.gameObject.activeSelf);
        // F7 toggles half-res textures; the log says 2k when halved and 4k otherwise.
        if (Input.GetKeyDown(KeyCode.F7)) { SetHalfResTextures(!_halfResTextures); Debug.Log($"[ViewModelHands] view model textures {(_halfResTextures ? "2k" : "4k")}"); }

        // Gesture, held item and destructive emission are independent. A scripted camera keeps them lowered.
        HandGesture gesture = HandGesture.Lowered;
        float interactionProgress = 0f;
        bool hasItem = false; InventoryItemPrototypeId item = InventoryItemPrototypeId.None; bool available = false;
        GameObject miniature = null;
        bool destructive = false;
        // With no selector, or with interaction inactive, mode is null and every value stays at
        // its lowered default.
        var mode = _selector != null && _selector.interactionActive ? _selector.CurrentMode : null;
        // A missing controller counts as no scripted camera.
        if (mode != null && (_controller == null || !_controller.scriptedCamera)) {
            gesture = mode.ViewModelGesture;
            destructive = mode.ViewModelDestructive;
            if (gesture != HandGesture.Lowered) {
                interactionProgress = Mathf.Clamp01(mode.ViewModelHoldProgress);
                // An item is only asked of the mode for gestures that show one.
                hasItem = HandGestures.ShowsHeldItem(gesture) && mode.TryGetViewModelItem(out item, out available);
                if (gesture == HandGesture.Place) miniature = mode.ViewModelMiniature;
            }
        }

        // A full triangular pulse gives every tap the same quick down/bite/up motion.
        float tapProgress = 0f;
        if (_tapping) {
            _tapElapsed += Time.deltaTime;
            // With tapRiseTime 0.08 and tapFallTime 0.25, progress is 0.5 at 0.04 s, peaks at 1 at
            // 0.08 s, is 1 - 0.125/0.25 = 0.5 at 0.205 s, and the tap ends after 0.33 s.
            if (_tapElapsed < tapRiseTime) tapProgress = _tapElapsed / tapRiseTime;
            else if (_tapElapsed < tapRiseTime + tapFallTime) tapProgress = 1f - (_tapElapsed - tapRiseTime) / tapFallTime;
            else _tapping = false;
            // While tapping, the tap's gesture and item replace the mode's for the whole pulse; the
            // miniature stays only for a Place tap.
            if (_tapping) { gesture = _tapGesture; hasItem = _tapHasItem; item = _tapItem; available = _tapItemAvailable; if (gesture != HandGesture.Place) miniature = null; }
        }

        // The higher of hold progress and tap pulse wins, so a tap during a hold can only push the
        // pose further.
        float target = Mathf.Max(interactionProgress, tapProgress);
        // During a tap, progress follows the pulse exactly, and the zeroed velocity means
        // smoothing starts from rest once the tap ends.
        if (_tapping) { _progress = target; _progressVelocity = 0f; }
        else _progress = Mathf.SmoothDamp(_progress, target, ref _progressVelocity, progressSmoothTime);
        _loweredTime = gesture == HandGesture.Lowered ? _loweredTime + Time.deltaTime : 0f;
        // Renderers turn off only after the gesture has stayed Lowered for
        // hideAfterLoweredSeconds.
        SetVisible(_loweredTime < hideAfterLoweredSeconds);
        if (animator != null) { animator.SetInteger(GestureParam, (int)gesture); animator.SetFloat(ProgressParam, _progress); }
        _spin += spinDegreesPerSecond * Time.deltaTime;
        // When the hands are hidden or lowered, both the miniature and visibility are passed as
        // off, so UpdateHeld destroys any held object.
        UpdateHeld(gesture, hasItem, item, available, _visible && gesture != HandGesture.Lowered ? miniature : null, _progress, _visible && gesture != HandGesture.Lowered);
        // Emission follows the mode's hold progress only, not the tap pulse.
        UpdateGloveEmission(Time.deltaTime, destructive, interactionProgress);
    }

    public void UpdateHeld(HandGesture gesture, bool hasItem, InventoryItemPrototypeId item, bool available, GameObject miniature, float progress, bool visible) {
        // The key names what belongs in the palm: null for nothing, the source GameObject for a
        // miniature, or an (item, available) tuple for an item. A miniature takes priority over an
        // item.
        object key = null;
        if (visible && palmAnchor != null) {
            if (miniature != null) key = miniature;
            else if (hasItem && HandGestures.ShowsHeldItem(gesture)) key = (item, available);
        }
        // Tuples compare by value, so the same item with the same availability keeps its object;
        // any change destroys it and builds the new one.
        if (!Equals(key, _heldKey)) {
            DestroyHeld(); _heldKey = key;
            if (key is GameObject source) BuildMiniature(source);
            else if (key != null) BuildItem(item, available);
        }
        if (_held == null) return;
        // Keep the miniature's materials in step with its source.
        if (_miniatureSourceRenderers != null)
            for (int i = 0, count = Mathf.Min(_heldRenderers.Length, _miniatureSourceRenderers.Length); i < count; i++) {
                var source = _miniatureSourceRenderers[i];
                // Renderers are paired by index from the clone's and the source's child lists.
                // Only the first material is compared, but on a mismatch every material is copied.
                if (source != null && source.sharedMaterial != _heldRenderers[i].sharedMaterial)
                    _heldRenderers[i].sharedMaterials = source.sharedMaterials;
            }
        // Only item gestures shrink with progress; a Place miniature keeps its full size and hover
        // height.
        float shrink = HandGestures.ShowsHeldItem(gesture) ? progress : 0f;
        // For example, base scale 0.045 with closedScale 0.35 at progress 1 gives 0.01575; at
        // progress 0 the base scale is kept.
        float scale = _heldBaseScale * Mathf.Lerp(1f, closedScale, shrink);
        Quaternion spin = Quaternion.AngleAxis(_spin, Vector3.up);
        _held.transform.localRotation = spin;
        _held.transform.localScale = Vector3.one * scale;
        // Subtracting the spun, scaled bounds centre keeps the object's visual centre, not its
        // pivot, on the spin axis above the palm.
        _held.transform.localPosition = Vector3.up * Mathf.Lerp(hoverHeight, closedHoverHeight, shrink) - spin * (_heldCenter * scale);
    }

    void BuildItem(InventoryItemPrototypeId item, bool available) {
        var prefab = itemCatalog != null ? itemCatalog.GetPrefab(item) : null;
        if (prefab != null) _held = Instantiate(prefab, palmAnchor, false);
        else {
            _held = GameObject.CreatePrimitive(PrimitiveType.Cube);
            DestroySafe(_held.GetComponent<Collider>());
            _held.transform.SetParent(palmAnchor, false);
            var r = _held.GetComponent<Renderer>();
            if (itemCatalog != null && itemCatalog.fallbackMaterial != null) r.sharedMaterial = itemCatalog.fallbackMaterial;
            var b = new MaterialPropertyBlock();
            // The item colour tints the cube through a property block; without the prototype table
            // the tint is white.
            b.SetColor(BaseColorId, InventoryItemPrototypes.instance != null ? InventoryItemPrototypes.instance[item].color : Color.white);
            r.SetPropertyBlock(b);
        }
        _held.name = $"HeldItem_{item}";
        // A prefab keeps its own scale (factor 1), while the fallback cube is scaled to
        // fallbackSize.
        _heldBaseScale = prefab != null ? 1f : (itemCatalog != null ? itemCatalog.fallbackSize : 0.045f);
        PrepareHeld();
        // For unavailable items every material slot is replaced and the property block is cleared,
        // which also removes the fallback cube's tint.
        if (!available && itemCatalog != null && itemCatalog.unavailableMaterial != null)
            foreach (var r in _heldRenderers) {
                var mats = r.sharedMaterials;
                for (int i = 0; i < mats.Length; i++) mats[i] = itemCatalog.unavailableMaterial;
                r.sharedMaterials = mats;
                r.SetPropertyBlock(new MaterialPropertyBlock());
            }
        // Items are placed by their pivot, so no centring offset is used.
        _heldCenter = Vector3.zero;
    }

    void BuildMiniature(GameObject source) {
        // The clone is forced active and reset to the anchor's origin with unit local scale before
        // its bounds are measured.
        _held = Instantiate(source, palmAnchor, false);
        _held.name = "HeldMiniature";
        _held.SetActive(true);
        _held.transform.localPosition = Vector3.zero;
        _held.transform.localRotation = Quaternion.identity;
        _held.transform.localScale = Vector3.one;
        PrepareHeld();
        _miniatureSourceRenderers = source.GetComponentsInChildren<Renderer>(true);
        Bounds bounds = default;
        bool any = false;
        // The world-space bounds of all renderers are merged; with no renderers, scale and centre
        // fall back to 1 and zero.
        foreach (var r in _heldRenderers) if (!any) { bounds = r.bounds; any = true; } else bounds.Encapsulate(r.bounds);
        float largest = any ? Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z) : 1f;
        // Divides miniatureSize by the longest merged bounds axis, for example 0.09 / 3 = 0.03.
        // When that axis is below 1e-4 the scale stays 1.
        _heldBaseScale = largest > 1e-4f ? miniatureSize / largest : 1f;
        // The bounds centre is converted into anchor space; UpdateHeld subtracts it after scaling
        // and spinning.
        _heldCenter = any ? palmAnchor.InverseTransformPoint(bounds.center) : Vector3.zero;
    }

    void PrepareHeld() {
        // Held copies lose their colliders, join this object's layer and cast no shadows. The
        // renderer list is kept for material replacement and syncing.
        foreach (var c in _held.GetComponentsInChildren<Collider>(true)) DestroySafe(c);
        foreach (var t in _held.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = gameObject.layer;
        _heldRenderers = _held.GetComponentsInChildren<Renderer>(true);
        foreach (var r in _heldRenderers) r.shadowCastingMode = ShadowCastingMode.Off;
    }

    void DestroyHeld() {
        if (_held != null) DestroySafe(_held);
        _held = null; _heldRenderers = null; _miniatureSourceRenderers = null;
    }
    /// <summary>
    /// Uses Destroy while playing and DestroyImmediate otherwise, as Unity requires outside play
    /// mode.
    /// </summary>
    static void DestroySafe(Object o) { if (Application.isPlaying) Destroy(o); else DestroyImmediate(o); }

    public void UpdateGloveEmission(float dt, bool destructive, float hold) {
        if (glove == null) return;
        // Fades the destructive weight over destructiveFadeSeconds; the 1e-4 floor prevents
        // division by zero.
        _destructiveWeight = Mathf.MoveTowards(_destructiveWeight, destructive ? 1f : 0f, dt / Mathf.Max(destructiveFadeSeconds, 1e-4f));
        // Hold glow jumps straight up to the hold progress but falls back over holdGlowFallSeconds
        // once progress drops.
        _holdGlow = Mathf.Max(hold, Mathf.MoveTowards(_holdGlow, 0f, dt / Mathf.Max(holdGlowFallSeconds, 1e-4f)));
        // For example, at full hold with multiplier 1.8, the default green emission (0.15, 1.9,
        // 0.6) becomes (0.27, 3.42, 1.08).
        var color = Color.Lerp(emissionColor, destructiveEmissionColor, _destructiveWeight) * Mathf.Lerp(1f, holdEmissionMultiplier, _holdGlow);
        // The cut flash blends towards cutFlashColor along a half sine that peaks at half of
        // cutFlashSeconds, then resets _flashTime to -1.
        if (_flashTime >= 0f) { _flashTime += dt; float t = _flashTime / cutFlashSeconds; if (t < 1f) color = Color.Lerp(color, cutFlashColor, Mathf.Sin(t * Mathf.PI)); else _flashTime = -1f; }
        color.a = 1f;
        if (_block == null) _block = new MaterialPropertyBlock();
        // Cleared each frame so the block overrides only the emission colour, and only on the
        // glove's emission material slot.
        _block.Clear();
        _block.SetColor(EmissionColorId, color);
        glove.SetPropertyBlock(_block, gloveEmissionMaterialIndex);
    }
    Vector2 _sway, _swayVelocity;
    float _bobPhase;
    Quaternion _restRotation, _lastParentRotation;
    Vector3 _restPosition, _lastParentPosition;
    float _bobWeight;

    void LateUpdate() {
        // The floor keeps the speed division finite on a zero-length frame.
        float dt = Mathf.Max(Time.deltaTime, 1e-5f);
        var parent = transform.parent;
        // The change in parent rotation since the last frame; DeltaAngle then maps angles such as
        // 350 degrees to -10.
        Vector3 parentTurn = (Quaternion.Inverse(_lastParentRotation) * parent.rotation).eulerAngles;
        _lastParentRotation = parent.rotation;
        // Yaw drives horizontal sway with its sign flipped and pitch drives vertical sway, both
        // scaled by swayPerDegree.
        var turn = new Vector2(-Mathf.DeltaAngle(0f, parentTurn.y), Mathf.DeltaAngle(0f, parentTurn.x)) * swayPerDegree;
        // Sway decays towards zero while each frame's turn is added, and the total is clamped to
        // maxSway.
        _sway = Vector2.ClampMagnitude(Vector2.SmoothDamp(_sway, Vector2.zero, ref _swayVelocity, swaySmoothTime) + turn, maxSway);
        var move = parent.position - _lastParentPosition;
        _lastParentPosition = parent.position;
        // Horizontal speed in units per second, capped at 10.
        float speed = Mathf.Min(new Vector2(move.x, move.z).magnitude / dt, 10f);
        // Bob weight reaches 1 at 4 units per second and changes by at most 4 per second, so the
        // bob eases in and out.
        _bobWeight = Mathf.MoveTowards(_bobWeight, Mathf.Clamp01(speed / 4f), dt * 4f);
        _bobPhase += dt * bobFrequency * Mathf.PI * 2f * Mathf.Lerp(0.5f, 1f, _bobWeight);
        // Using half the phase, x swings once per cycle while the absolute sine makes y dip twice
        // in that time.
        var bob = new Vector3(Mathf.Cos(_bobPhase * .5f) * .5f, -Mathf.Abs(Mathf.Sin(_bobPhase * .5f)), 0f) * (bobAmount * _bobWeight);
        var breathe = new Vector3(0f, Mathf.Sin(Time.time * 1.3f) * breatheAmount, 0f);
        transform.localPosition = _restPosition + new Vector3(_sway.x, _sway.y, 0f) + bob + breathe;
        // Sway also tilts the hands: a sway.x of 0.04 gives 8 degrees of yaw and 6 degrees of
        // roll.
        transform.localRotation = _restRotation * Quaternion.Euler(_sway.y * -200f, _sway.x * 200f, _sway.x * 150f);
    }

    /// <summary>
    /// Renderers are touched only when visibility actually changes.
    /// </summary>
    void SetVisible(bool visible) { if (visible == _visible) return; _visible = visible; foreach (var r in _renderers) r.enabled = visible; }
}
