/*
 * Creates the whole test scene in a fixed order: engine reset, the main object with game and HUD,
 * an inactive prefab holder, a floor, and the player with its camera and view-model hands. The
 * machines and placement parts come next, and one frame runs at the end. The hands are configured
 * while inactive. Partial methods let the other parts of this class add their content to the same
 * scene before that first frame.
 */
using UnityEngine;

/// <summary>
/// Builds the game's scene as the editor would: the main object, the floor, the player with its modes
/// and hands; the machines and placement parts add their own.
/// </summary>
public static partial class SceneBuilder {
    public static Scene Build() {
        EngineHost.Reset();
        InteractionMode.interactDistanceGlobalOverride = float.NaN;
        EngineHost.DeclareTextureGroup(ViewModelHands.TextureGroup);
        var scene = new Scene();

        // Created first, so PiperMain's Awake and Update run before the others'.
        var main = new GameObject("Main");
        scene.main = main.AddComponent<PiperMain>();
        scene.hud = main.AddComponent<GameHud>();
        World.ResearchData research = scene.game.world.data.researchData;
        research.setUnlocked(ResearchId.Base, true);
        research.setUnlocked(ResearchId.Lights, true);
        research.setUnlocked(ResearchId.DisintegrationTool, true);

        var prefabs = new GameObject("Prefabs");
        // Inactive, so prefabs parented here stay dormant until Game.spawnProp instantiates and
        // activates a copy.
        prefabs.SetActive(false);
        scene.prefabs = prefabs.transform;

        scene.floor = new GameObject("Floor");
        scene.floor.AddComponent<BoxCollider>();
        // A 100 x 1 x 100 box centred at y = -0.5 puts its top face at y = 0, where props stand.
        scene.floor.transform.position = new Vector3(0f, -0.5f, 0f);
        scene.floor.transform.localScale = new Vector3(100f, 1f, 100f);

        scene.player = new GameObject("Player");
        scene.controller = scene.player.AddComponent<FirstPersonController>();
        scene.selector = scene.player.AddComponent<InteractionModeSelector>();
        scene.player.AddComponent<FingerInteraction>();
        scene.player.AddComponent<DisintegratorTool>();
        scene.cameraTransform = new GameObject("Camera").transform;
        scene.cameraTransform.SetParent(scene.player.transform, false);
        // Eye height is 1.6 m above the player's origin; FirstPersonController casts its ray from
        // this transform.
        scene.cameraTransform.localPosition = new Vector3(0f, 1.6f, 0f);
        scene.controller.cameraTransform = scene.cameraTransform;
        scene.hands = BuildHands(scene.cameraTransform);

        BuildMachines(scene);
        BuildPlacement(scene);
        EngineHost.RunFrame(Scene.FrameTime);
        return scene;
    }

    static partial void BuildMachines(Scene scene);
    static partial void BuildPlacement(Scene scene);

    /// <summary>The view model: fields are set while inactive, as a prefab's are before Awake.</summary>
    static ViewModelHands BuildHands(Transform camera) {
        var handsObject = new GameObject("Hands");
        // Activated again only at the end, after the animator, palm, both gloves and item catalog
        // are in place.
        handsObject.SetActive(false);
        handsObject.transform.SetParent(camera, false);
        ViewModelHands hands = handsObject.AddComponent<ViewModelHands>();
        hands.animator = handsObject.AddComponent<Animator>();
        hands.palmAnchor = new GameObject("Palm").transform;
        hands.palmAnchor.SetParent(handsObject.transform, false);
        hands.mainMesh = AddGlove(handsObject.transform, "GloveMain");
        hands.legacyMesh = AddGlove(handsObject.transform, "GloveLegacy");
        // Only the main glove starts visible; Scene.Screen reports mesh=legacy when this one is
        // active.
        hands.legacyMesh.gameObject.SetActive(false);
        hands.glove = hands.mainMesh;
        hands.gloveEmissionMaterialIndex = 0;
        hands.itemCatalog = ScriptableObject.CreateInstance<HandItemCatalog>();
        handsObject.SetActive(true);
        return hands;
    }

    static SkinnedMeshRenderer AddGlove(Transform parent, string name) {
        var glove = new GameObject(name);
        glove.transform.SetParent(parent, false);
        // Each glove gets its own material with emission enabled; gloveEmissionMaterialIndex 0
        // points at this single slot.
        var material = new Material(Shader.Find("Standard"));
        material.EnableKeyword("_EMISSION");
        SkinnedMeshRenderer renderer = glove.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMaterials = new[] { material };
        return renderer;
    }
}
