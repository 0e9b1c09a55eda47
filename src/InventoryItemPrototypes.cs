/*
 * Maps every item kind to a display name and a color through one shared instance. Tooltips read an
 * item's name by indexing that instance with its id.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Display data of every inventory item.</summary>
public class InventoryItemPrototypes {
    /// <summary>
    /// Created once, when the type is first used; ItemInfoTooltip, PropRefundInfoTooltip and
    /// RecipeInfoTooltip read names through it.
    /// </summary>
    public static InventoryItemPrototypes instance = new InventoryItemPrototypes();

    /// <summary>
    /// Has one entry per InventoryItemPrototypeId value. The indexer throws KeyNotFoundException
    /// for any id without an entry here.
    /// </summary>
    private readonly Dictionary<InventoryItemPrototypeId, Prototype> _prototypes = new Dictionary<InventoryItemPrototypeId, Prototype> {
        { InventoryItemPrototypeId.None, new Prototype("Nothing", Color.clear) },
        { InventoryItemPrototypeId.LightUnit, new Prototype("Light Unit", Color.yellow) },
        { InventoryItemPrototypeId.Socket, new Prototype("Socket", Color.cyan) },
        { InventoryItemPrototypeId.Obtainium, new Prototype("Obtainium", Color.magenta) },
        { InventoryItemPrototypeId.Scrap, new Prototype("Scrap", Color.gray) },
        { InventoryItemPrototypeId.Wire, new Prototype("Wire", Color.red) },
    };

    public Prototype this[InventoryItemPrototypeId id] => _prototypes[id];

    public class Prototype {
        public readonly string name;
        public readonly Color color;

        public Prototype(string name, Color color) {
            this.name = name;
            this.color = color;
        }
    }
}
