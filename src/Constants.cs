/*
 * Holds the fixed game data as constants and static tables keyed by prop or sector id, read by
 * Game and the scene. It covers tick rate, sector names and colours, placement spacing and costs,
 * the removable parts of multi-part props, slot-crafter recipes and the item maker's limits.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The game's fixed data.</summary>
public static class Constants {
    public const int ticksPerSecond = 60;

    public static readonly string[] sectorNames = { "hub", "mines", "reactor" };

    /// <summary>
    /// Only Hub and Mines have entries, so an indexer lookup for any other sector throws
    /// KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<SectorId, Color> sectorColors = new Dictionary<SectorId, Color> {
        { SectorId.Hub, new Color(0.2f, 0.6f, 1f) },
        { SectorId.Mines, new Color(1f, 0.6f, 0.1f) },
    };

    public static readonly Dictionary<PropPrototypeId, PropPlacementSettings> propPlacementSettings = new Dictionary<PropPrototypeId, PropPlacementSettings> {
        { PropPrototypeId.PlaceableLamp, new PropPlacementSettings { prototypeId = PropPrototypeId.PlaceableLamp, minDistanceToSameKind = 2f } },
    };

    public static readonly Dictionary<PropPrototypeId, (InventoryItemPrototypeId, int)[]> propCosts = new Dictionary<PropPrototypeId, (InventoryItemPrototypeId, int)[]> {
        { PropPrototypeId.PlaceableLamp, new[] { (InventoryItemPrototypeId.LightUnit, 1) } },
    };

    /// <summary>
    /// Array order is the part index: Game.apply reads entry CollectPartData.partIndex, so casing
    /// is 0 and coil is 1.
    /// </summary>
    public static readonly Dictionary<PropPrototypeId, CollectablePartData[]> multiPartCollectableMap = new Dictionary<PropPrototypeId, CollectablePartData[]> {
        { PropPrototypeId.ScrapHeap, new[] {
            new CollectablePartData { name = "casing", requiredResearchId = ResearchId.Disassembly, neededItem = InventoryItemPrototypeId.None, refund = new[] { (InventoryItemPrototypeId.Scrap, 2) } },
            new CollectablePartData { name = "coil", requiredResearchId = ResearchId.Base, neededItem = InventoryItemPrototypeId.Wire, refund = new[] { (InventoryItemPrototypeId.Scrap, 3) } },
        } },
    };

    /// <summary>
    /// Extractor has no inputs and yields 3 Obtainium per 3 s craft; Assembler turns 2 Scrap into 1
    /// Socket in 2 s.
    /// </summary>
    public static readonly Dictionary<PropPrototypeId, SlotCrafterRecipe> slotCrafterRecipes = new Dictionary<PropPrototypeId, SlotCrafterRecipe> {
        { PropPrototypeId.Assembler, new SlotCrafterRecipe { inputs = new[] { (InventoryItemPrototypeId.Scrap, 2) }, outputId = InventoryItemPrototypeId.Socket, outputAmount = 1, craftTime = 2f } },
        { PropPrototypeId.Extractor, new SlotCrafterRecipe { inputs = new (InventoryItemPrototypeId, int)[0], outputId = InventoryItemPrototypeId.Obtainium, outputAmount = 3, craftTime = 3f } },
    };

    // The item maker (vending machine) turns one Obtainium into one LightUnit a second.
    public const int makerMaxInput = 10;
    /// <summary>
    /// Also the capacity the scene gives both output slots, and the step count of the output stack.
    /// </summary>
    public const int makerOutputCapacity = 5;
    public const int makerTicksPerItem = ticksPerSecond;
    public const InventoryItemPrototypeId makerOutputItem = InventoryItemPrototypeId.LightUnit;
}
