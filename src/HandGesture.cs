/// <summary>
/// The poses the first-person hand can take; ObjectPlacerBase shows Place while placing.
/// </summary>
public enum HandGesture {
    Lowered,
    Tool,
    Press,
    Collect,
    Disassemble,
    Upgrade,
    DoorHack,
    PutItem,
    Place,
    Point,
}
