using UnityEngine;

/// <summary>Places a prop after taking its cost (Constants.propCosts) from the inventory.</summary>
public class PlacePropWithCostData {
    public PropPrototypeId propPrototypeId;
    public Vector3 position;
    public Vector3 eulerRotation;
}
