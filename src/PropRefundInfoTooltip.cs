using UnityEngine.UIElements;

/// <summary>A removable part: its name and what removing it gives back.</summary>
public class PropRefundInfoTooltip : VisualElement {
    public static PropRefundInfoTooltip CreateForPart(string name, CollectablePartData partData) {
        var tooltip = new PropRefundInfoTooltip();
        tooltip.Add(new Label { text = name });
        foreach ((InventoryItemPrototypeId item, int count) in partData.refund) {
            tooltip.Add(new Label { text = $"Refund {count}x {InventoryItemPrototypes.instance[item].name}" });
        }
        return tooltip;
    }
}
