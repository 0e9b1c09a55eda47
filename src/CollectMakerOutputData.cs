/// <summary>Moves an item maker's output into the inventory.</summary>
public class CollectMakerOutputData {
    public PropNetworkIdentifier prop;
}
