/// <summary>
/// Prop kinds; Prop.prototypeId holds one, and World.step chooses the simulation by it.
/// </summary>
public enum PropPrototypeId {
    AccessServer,
    PlaceableLamp,
    VendingMachine,
    Assembler,
    Extractor,
    ScrapHeap,
}
