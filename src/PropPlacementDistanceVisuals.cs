using UnityEngine;

/// <summary>
/// Shows a placement rule's radius as a flat marker at the spot and refuses spots too close to
/// another prop of the same kind.
/// </summary>
[System.Serializable]
public class PropPlacementDistanceVisuals {
    private GameObject _marker;

    public void Initialize(Transform parent) {
        // No collider, so the player's ray never hits the marker.
        _marker = new GameObject("PlacementDistanceMarker");
        _marker.AddComponent<MeshRenderer>();
        _marker.transform.SetParent(parent, false);
        _marker.SetActive(false);
    }

    public void Update(Vector3 position, Vector3 normal, PropPlacementSettings settings) {
        float radius = settings.minDistanceToSameKind;
        // With no rule there is nothing to show.
        if (radius <= 0f) {
            Cleanup();
            return;
        }
        _marker.SetActive(true);
        _marker.transform.position = position;
        _marker.transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);
        _marker.transform.localScale = new Vector3(radius * 2f, 0.01f, radius * 2f);
    }

    public void Cleanup() {
        _marker.SetActive(false);
    }

    public unsafe bool IsPlacementAllowed(Vector3 position, PropPlacementSettings settings, out string reason) {
        reason = "";
        World world = PiperMain.p.game.world;
        for (int i = 0; i < world.props.slabs.size; i++) {
            Prop* p = world.props.slabs.get(i);
            if (p->slabHeader.allocated && p->prototypeId == settings.prototypeId &&
                Vector3.Distance(p->position, position) < settings.minDistanceToSameKind) {
                reason = $"Too close to another {settings.prototypeId} (min {settings.minDistanceToSameKind} m)";
                return false;
            }
        }
        return true;
    }
}
