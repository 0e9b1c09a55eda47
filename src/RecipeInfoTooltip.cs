/*
 * Builds a tooltip that lists a slot crafter recipe's inputs and its output. Each input label gets
 * the correct or incorrect class, depending on whether HandGestures.HasItem reports that count as
 * held. UpdateHaveStatus can be called again later to refresh those classes on the same labels.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

/// <summary>A slot crafter's recipe: its inputs, marked by whether the inventory holds them, and its output.</summary>
public class RecipeInfoTooltip : VisualElement {
    /// <summary>
    /// Keeps each input label with its item and count, so UpdateHaveStatus can check again without
    /// the recipe.
    /// </summary>
    private readonly List<(Label label, InventoryItemPrototypeId item, int count)> _inputs = new List<(Label, InventoryItemPrototypeId, int)>();

    public static RecipeInfoTooltip Create(SlotCrafterRecipe recipe, PropHandle handle) {
        var tooltip = new RecipeInfoTooltip();
        tooltip.Add(new Label { text = "Recipe" });
        foreach ((InventoryItemPrototypeId item, int count) in recipe.inputs) {
            var label = new Label { text = $"{count}x {InventoryItemPrototypes.instance[item].name}" };
            tooltip.Add(label);
            tooltip._inputs.Add((label, item, count));
        }
        tooltip.Add(new Label { text = $"Makes {recipe.outputAmount}x {InventoryItemPrototypes.instance[recipe.outputId].name} in {recipe.craftTime} s" });
        tooltip.UpdateHaveStatus();
        return tooltip;
    }

    public void UpdateHaveStatus() {
        foreach ((Label label, InventoryItemPrototypeId item, int count) in _inputs) {
            bool have = HandGestures.HasItem(item, count);
            label.EnableInClassList("correct", have);
            label.EnableInClassList("incorrect", !have);
        }
    }
}
