/// <summary>Names a prop in an input action by its slab index.</summary>
public struct PropNetworkIdentifier {
    public int index;

    public PropNetworkIdentifier(PropBehaviour behaviour) {
        index = behaviour.propHandle.index;
    }
}
