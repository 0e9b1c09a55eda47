/// <summary>Sets an upgrade slot of a prop; upgrading spends one Socket.</summary>
public class SetPropUpgradeSlotData {
    public PropNetworkIdentifier prop;
    public int index;
    public bool upgraded;
}
