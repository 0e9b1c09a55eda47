/// <summary>Removes a part of a multi-part prop: spends its needed item and adds its refund.</summary>
public class CollectPartData {
    public PropNetworkIdentifier prop;
    public int partIndex;
}
