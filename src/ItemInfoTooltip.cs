/*
 * Builds a tooltip holding one label: the item's display name from InventoryItemPrototypes.
 */
using UnityEngine.UIElements;

/// <summary>An item's name.</summary>
public class ItemInfoTooltip : VisualElement {
    public static ItemInfoTooltip Create(InventoryItemPrototypeId item) {
        var tooltip = new ItemInfoTooltip();
        tooltip.Add(new Label { text = InventoryItemPrototypes.instance[item].name });
        return tooltip;
    }
}
