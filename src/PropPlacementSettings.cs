/// <summary>Placement rule of a prop kind; the default (distance 0) means no rule.</summary>
public struct PropPlacementSettings {
    /// <summary>The kind the rule applies to, whose other props are kept at the distance.</summary>
    public PropPrototypeId prototypeId;
    public float minDistanceToSameKind;
}
