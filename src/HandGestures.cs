using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders hits nearest first by distance only; hits at equal distance compare as equal, so a sort
/// may leave them in any order.
/// </summary>
public class RaycastHitComparer : IComparer<RaycastHit> {
    public int Compare(RaycastHit x, RaycastHit y) {
        return x.distance.CompareTo(y.distance);
    }
}

/// <summary>
/// Wraps a value type in a reference so several holders can share and change one copy.
/// </summary>
public class BoxStruct<T> where T : struct {
    public T v;

    public BoxStruct(T v) {
        this.v = v;
    }
}

/// <summary>Decides which hand gesture is shown from what an interactable can actually do.</summary>
public static class HandGestures {
    /// <summary>
    /// Usable only when there is a verb, it can be performed and nothing blocks it; a non-empty
    /// blocker wins even if canPerform is true.
    /// </summary>
    public static bool HasUsableInteraction(IInteractable interactable) {
        interactable.GetPrimaryVerb(out string verb, out bool canPerform, out string blocker);
        return !string.IsNullOrEmpty(verb) && canPerform && string.IsNullOrEmpty(blocker);
    }

    /// <summary>Drops the gesture when the interaction is disabled or unusable right now, so the hand
    /// lowers like it does for anything else that can't be used; it raises again once the object becomes
    /// usable.</summary>
    public static HandGesture IfUsable(IInteractable interactable, HandGesture gesture)
        => HasUsableInteraction(interactable) ? gesture : HandGesture.Lowered;

    /// <summary>Tapping vs hovering: whether the gesture means "we have something in hand" (the pose
    /// grows into an animated 3D miniature of the item).</summary>
    public static bool ShowsHeldItem(HandGesture gesture) => gesture switch {
        HandGesture.Upgrade or HandGesture.DoorHack or HandGesture.PutItem => true,
        _ => false,
    };

    /// <summary>Whether the local player holds at least <paramref name="amount"/> of <paramref name="item"/>.</summary>
    public static bool HasItem(InventoryItemPrototypeId item, int amount = 1)
        => PiperMain.p.game.world.data.inventory.getCount(item) >= amount;
}

/// <summary>Which 3D stand-in each inventory item uses in the hand. Items with no entry fall back to a
/// coloured cube.</summary>
[CreateAssetMenu(menuName = "Piperspace/Hand Item Catalog")]
public class HandItemCatalog : ScriptableObject {
    [System.Serializable]
    public struct Entry {
        public InventoryItemPrototypeId item;
        public GameObject prefab;
    }

    public List<Entry> entries = new List<Entry>();
    [Tooltip("Replaces every material of the held item when the player doesn't have it.")]
    public Material unavailableMaterial;
    [Tooltip("Lit material for the placeholder cube shown for items with no prefab; tinted with the item colour.")]
    public Material fallbackMaterial;
    public float fallbackSize = 0.045f;

    /// <summary>
    /// Linear search; with duplicate entries for one item the first wins, and null means the caller
    /// builds the fallback cube.
    /// </summary>
    public GameObject GetPrefab(InventoryItemPrototypeId item) {
        foreach (Entry e in entries)
            if (e.item == item)
                return e.prefab;
        return null;
    }
}
