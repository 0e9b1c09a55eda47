/// <summary>Values run from 0 upward in the order of Constants.sectorNames.</summary>
public enum SectorId : sbyte {
    Hub,
    Mines,
    Reactor,
}
