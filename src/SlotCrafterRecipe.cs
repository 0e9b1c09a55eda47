/// <summary>
/// Inputs, output item and amount, and the seconds a slot crafts.
/// </summary>
public class SlotCrafterRecipe {
    public (InventoryItemPrototypeId, int)[] inputs;
    public InventoryItemPrototypeId outputId;
    public int outputAmount;
    public float craftTime;

    public bool HasInput => inputs.Length > 0;
}
