using UnityEngine;

/// <summary>
/// Placement: the light placer and the distance placer (keys 3 and 4), the lamp prefab and a few
/// light units. The floor behind the player (z &lt; -2) is free for lamps.
/// </summary>
public static partial class SceneBuilder {
    static partial void BuildPlacement(Scene scene) {
        scene.player.AddComponent<LightPlacerInteraction>();
        scene.player.AddComponent<DistanceBasedOPI>().currentlyPlacing = PropPrototypeId.PlaceableLamp;

        // A 0.3 m lamp standing on its pivot.
        var lamp = new GameObject("PlaceableLamp");
        lamp.transform.SetParent(scene.prefabs, false);
        lamp.AddComponent<PlaceableLampBehavior>().PropPrototypeId = PropPrototypeId.PlaceableLamp;
        BoxCollider collider = lamp.AddComponent<BoxCollider>();
        collider.center = new Vector3(0f, 0.15f, 0f);
        collider.size = new Vector3(0.3f, 0.3f, 0.3f);
        lamp.AddComponent<MeshRenderer>();
        scene.game.propPrefabs[PropPrototypeId.PlaceableLamp] = lamp;

        scene.game.world.data.inventory.add(InventoryItemPrototypeId.LightUnit, 3);
    }
}
