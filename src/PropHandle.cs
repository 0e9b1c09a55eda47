/// <summary>A bound prop: its slab index and a pointer into the world's pinned storage.</summary>
public unsafe struct PropHandle {
    public int index;
    public Prop* p;
}
