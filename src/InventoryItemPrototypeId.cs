/// <summary>
/// Item kinds; each one keys InventoryItemPrototypes for its display name and color.
/// </summary>
public enum InventoryItemPrototypeId {
    None,
    LightUnit,
    Socket,
    Obtainium,
    Scrap,
    Wire,
}
