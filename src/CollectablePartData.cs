/// <summary>A removable part of a multi-part prop: what gates it and what it gives back.</summary>
public class CollectablePartData {
    public string name;
    public ResearchId requiredResearchId;
    public InventoryItemPrototypeId neededItem;
    public (InventoryItemPrototypeId, int)[] refund;
}
