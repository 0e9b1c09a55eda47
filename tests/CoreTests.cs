/*
 * Each test builds a fresh scene with SceneBuilder.Build and drives it through the Scene helpers
 * (Look, Press, Hold, Wait) or raw EngineHost key calls. It then reads back what the player would
 * see: HUD prompt and tooltip text, the hand animator's Gesture and Progress parameters, the
 * controller's raycast hits, renderer and property-block state, and texture mipmap settings. Two
 * small components, Button and Sign, give the tests targets whose interaction and tooltip calls
 * they fix or count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class CoreTests {
    /// <summary>Something to aim at: a click verb and a secondary hold.</summary>
    class Button : MonoBehaviour, IInteractable {
        /// <summary>
        /// Always enabled with no error text, so the left prompt reads "Poke" with nothing in the
        /// error label.
        /// </summary>
        public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage) {
            (text, actionEnabled, errorMessage) = ("Poke", true, "");
        }
        public void Interact(InteractionMode interactionMode) { }
        public bool IsInteractable(InteractionMode interactionMode) => true;
        public GameObject GetGameObject() => gameObject;
        public float secondaryInteractionTime() => 1f;
        public string GetSecondaryVerb() => "Twist";
    }

    class Sign : MonoBehaviour, TooltipProvider {
        /// <summary>
        /// The counters let the tooltip test tell a fresh build (createTooltips) from an in-place
        /// refresh (updateTooltips).
        /// </summary>
        public int created, updated;
        public List<VisualElement> createTooltips(TooltipRequestTags requestedTags) {
            created++;
            return new List<VisualElement> { new Label("A sign") };
        }
        public void updateTooltips(TooltipRequestTags requestedTags) => updated++;
    }

    /// <summary>
    /// The BoxCollider keeps its default unit size, so the object is a 1 m cube centred on the
    /// given position, which Look and the controller's raycast can hit.
    /// </summary>
    static GameObject Box(string name, Vector3 position) {
        var box = new GameObject(name);
        box.AddComponent<BoxCollider>();
        box.transform.position = position;
        return box;
    }

    /// <summary>
    /// The name is hashed with the same function as Animator.StringToHash, so this reads whatever
    /// was set under the "Gesture" ID. A parameter that was never set reads 0.
    /// </summary>
    static HandGesture Gesture(Scene s) => (HandGesture)s.hands.animator.GetInteger("Gesture");
    static float Progress(Scene s) => s.hands.animator.GetFloat("Progress");

    [Fact]
    public void StartsInInteractionModeWithEmptyPromptsAndLoweredHands() {
        Scene s = SceneBuilder.Build();
        Assert.Equal("Interaction mode", s.hud.modeText.text);
        Assert.Equal("", s.hud.leftPrompt.text);
        Assert.Equal("", s.hud.rightPrompt.text);
        Assert.Equal(HandGesture.Lowered, Gesture(s));
    }

    [Fact]
    public void NumberKeysSwitchUnlockedModesAndDeactivationClearsPrompts() {
        Scene s = SceneBuilder.Build();
        // Placed 3 m out along -x at height 1.6, the distance the reach check near the end of the
        // test relies on.
        Box("Button", new Vector3(-3f, 1.6f, 0f)).AddComponent<Button>();
        s.Look("Button");
        Assert.Equal("Poke", s.hud.leftPrompt.text);
        Assert.Equal("Twist", s.hud.rightPrompt.text);
        Assert.Equal(HandGesture.Press, Gesture(s));
        // Switching to the scene's InputSlot must clear the "Twist" that the button left in the
        // right prompt.
        s.Look("InputSlot");
        Assert.Equal("", s.hud.rightPrompt.text);
        s.Look("Button");

        // While the disintegrator research is unlocked, key "2" switches modes and the mode label
        // follows. Key "1" returns to interaction mode.
        s.Press("2");
        Assert.IsType<DisintegratorTool>(s.selector.CurrentMode);
        Assert.Equal("Disintegrator mode", s.hud.modeText.text);
        Assert.Equal("", s.hud.rightPrompt.text);
        s.Press("1");
        Assert.Equal("Interaction mode", s.hud.modeText.text);

        // Locking the research turns the same key press into a no-op, so the current mode stays
        // FingerInteraction.
        s.game.world.data.researchData.setUnlocked(ResearchId.DisintegrationTool, false);
        s.Press("2");
        Assert.IsType<FingerInteraction>(s.selector.CurrentMode);

        // The button is 3 m away: a 2 m reach everywhere loses it.
        InteractionMode.interactDistanceGlobalOverride = 2f;
        // The extra frames let the controller recast with the new 2 m reach. That reach misses the
        // button at 3 m, so the left prompt empties.
        s.Wait(0.1f);
        Assert.Equal("", s.hud.leftPrompt.text);
        // The override also shows through a mode's interactDistance, here that of the
        // disintegrator component on the player.
        Assert.Equal(2f, s.player.GetComponent<DisintegratorTool>().interactDistance);
    }

    [Fact]
    public void TooltipsAreBuiltOncePerTargetThenUpdatedUntilMarkedDirty() {
        Scene s = SceneBuilder.Build();
        Sign sign = Box("Sign", new Vector3(-3f, 1.6f, 0f)).AddComponent<Sign>();
        // Waiting 0.1 s runs several frames: the first builds the tooltip once, and later frames
        // only call updateTooltips.
        s.Look("Sign");
        s.Wait(0.1f);
        Assert.Equal(1, sign.created);
        Assert.True(sign.updated > 0);
        Assert.Contains("tooltips: A sign", s.Screen());
        // Marking the tooltips dirty forces a rebuild on the next frame, so created goes from 1 to
        // 2.
        s.hud.MarkTooltipDirty();
        s.Wait(Scene.FrameTime);
        Assert.Equal(2, sign.created);
        // Nothing stands at x = +3, so with no target the tooltip container is emptied.
        s.Look(new Vector3(3f, 1.6f, 0f));
        Assert.Equal(0, s.hud.tooltips.childCount);
    }

    [Fact]
    public void HitsComeNearestFirst() {
        Scene s = SceneBuilder.Build();
        // Both boxes lie on the ray toward x = -20, with Far created before Near. RaycastNonAlloc
        // returns hits in creation order, so Near at index 0 (4 m against 8 m) shows the
        // controller sorts its hits by distance. A count of 2 means nothing else lies on that
        // line.
        Box("Far", new Vector3(-8f, 1.6f, 0f));
        Box("Near", new Vector3(-4f, 1.6f, 0f));
        s.Look(new Vector3(-20f, 1.6f, 0f));
        Assert.Equal(2, s.controller.raycastHitsCount);
        Assert.Equal("Near", s.controller.raycastHits[0].transform.name);
        Assert.Equal("Far", s.controller.raycastHits[1].transform.name);
    }

    [Fact]
    public void TapPulsesThenTheModeGestureReturns() {
        Scene s = SceneBuilder.Build();
        // Each of the next 10 frames must still show Press, and Progress has to peak above 0.95
        // within them.
        s.hands.PlayInteract(HandGesture.Press);
        float peak = 0f;
        for (int i = 0; i < 10; i++) {
            s.Wait(Scene.FrameTime);
            Assert.Equal(HandGesture.Press, Gesture(s));
            peak = Mathf.Max(peak, Progress(s));
        }
        Assert.True(peak > 0.95f);
        // Half a second later the tap is over: the gesture is back to Lowered and Progress has
        // fallen under 0.05.
        s.Wait(0.5f);
        Assert.Equal(HandGesture.Lowered, Gesture(s));
        Assert.True(Progress(s) < 0.05f);
    }

    [Fact]
    public void RenderersHideAfterHalfASecondLowered() {
        Scene s = SceneBuilder.Build();
        // Checks at 0.4 s and 0.6 s bracket the half-second of lowered hands after which the main
        // mesh renderer is disabled.
        s.Wait(0.4f);
        Assert.True(s.hands.mainMesh.enabled);
        s.Wait(0.2f);
        Assert.False(s.hands.mainMesh.enabled);
    }

    [Fact]
    public void F8SwapsMeshesAndF7HalvesTexturesOnlyWithTheGroup() {
        Scene s = SceneBuilder.Build();
        // F8 activates the legacy mesh, deactivates the main one and repoints glove at the legacy
        // renderer, so glove effects follow the visible mesh.
        s.Press("f8");
        Assert.True(s.hands.legacyMesh.gameObject.activeSelf);
        Assert.False(s.hands.mainMesh.gameObject.activeSelf);
        Assert.Same(s.hands.legacyMesh, s.hands.glove);

        // Each F7 press flips the "ViewModel" group's mip bias between 1 and 0.
        s.Press("f7");
        Assert.Equal(1, QualitySettings.GetTextureMipmapLimitSettings("ViewModel").limitBias);
        s.Press("f7");
        Assert.Equal(0, QualitySettings.GetTextureMipmapLimitSettings("ViewModel").limitBias);

        // Without the group the call changes nothing, so F7 later still turns half-res on.
        EngineHost.Reset();
        // A bare camera and hands are built before the texture group is declared, so the
        // component's SetHalfResTextures(true) call meets a missing group.
        var camera = new GameObject("Camera");
        var hands = new GameObject("Hands");
        hands.transform.SetParent(camera.transform, false);
        hands.AddComponent<ViewModelHands>().SetHalfResTextures(true);
        EngineHost.DeclareTextureGroup("ViewModel");
        EngineHost.Press(KeyCode.F7);
        EngineHost.RunFrame(Scene.FrameTime);
        Assert.Equal(1, QualitySettings.GetTextureMipmapLimitSettings("ViewModel").limitBias);
    }

    [Fact]
    public void PipeCutPointsAndFlashesTheGlove() {
        Scene s = SceneBuilder.Build();
        // At 0.25 s the gesture is Point and the glove's emission colour differs from the resting
        // emissionColor. By 0.75 s the colour has returned to rest.
        s.hands.PlayEffect(HandEffect.PipeCut);
        s.Wait(0.25f);
        Assert.Equal(HandGesture.Point, Gesture(s));
        Assert.NotEqual(s.hands.emissionColor, GloveEmission(s));
        s.Wait(0.5f);
        Assert.Equal(s.hands.emissionColor, GloveEmission(s));
    }

    /// <summary>
    /// Reads material 0's property block. GetPropertyBlock clears the destination first, so a
    /// colour that was never set reads as default, all zeros.
    /// </summary>
    static Color GloveEmission(Scene s) {
        var block = new MaterialPropertyBlock();
        s.hands.glove.GetPropertyBlock(block, 0);
        return block.GetColor("_EmissionColor");
    }

    [Fact]
    public void CatalogFirstEntryWinsAndMissingItemsGetTheFallbackCube() {
        Scene s = SceneBuilder.Build();
        // Two entries share Scrap, and GetPrefab returning the first object shows that lookups
        // take the earliest match. Wire, which has no entry, gives null.
        var first = new GameObject("First");
        HandItemCatalog catalog = s.hands.itemCatalog;
        catalog.entries = new List<HandItemCatalog.Entry> {
            new HandItemCatalog.Entry { item = InventoryItemPrototypeId.Scrap, prefab = first },
            new HandItemCatalog.Entry { item = InventoryItemPrototypeId.Scrap, prefab = new GameObject("Second") },
        };
        Assert.Same(first, catalog.GetPrefab(InventoryItemPrototypeId.Scrap));
        Assert.Null(catalog.GetPrefab(InventoryItemPrototypeId.Wire));

        // Holding Wire, which has no catalog prefab, still puts a child named HeldItem_Wire under
        // the palm anchor, and that child carries a MeshRenderer as the fallback cube.
        s.hands.UpdateHeld(HandGesture.PutItem, true, InventoryItemPrototypeId.Wire, true, null, 0f, true);
        Transform held = s.hands.palmAnchor.Find("HeldItem_Wire");
        Assert.NotNull(held.GetComponent<MeshRenderer>());
    }
}
