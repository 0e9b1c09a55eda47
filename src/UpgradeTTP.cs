using UnityEngine;

/// <summary>Marks the object that shows an upgrade can still be added.</summary>
public class UpgradeTTP : MonoBehaviour {
}
