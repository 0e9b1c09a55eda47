/*
 * Places props while showing visuals that depend on distance, and gives those visuals the final
 * say on where a prop may go. On activation it looks up the PropPlacementSettings for
 * currentlyPlacing. Each placement update then either redraws the visuals at the surface point or
 * clears them when the placement is invalid.
 */
using UnityEngine;

public class DistanceBasedOPI : ObjectPlacerBase
{
    public PropPlacementDistanceVisuals distanceVisuals;

    private PropPlacementSettings _settings;

    public override ResearchId requiredResearch => ResearchId.Base;
    public override string GetUIID()
    {
        return "distance-placer-mode";
    }

    public override string GetEnglishName()
    {
        return "Distance-Based Placer mode";
    }
    void Awake()
    {
        distanceVisuals.Initialize(transform);
    }
    public override void ActivateMode()
    {
        // This runs before base.ActivateMode so that _settings is ready for the first placement
        // update. If no entry exists, TryGetValue leaves _settings at its default value.
        Constants.propPlacementSettings.TryGetValue(currentlyPlacing, out _settings);
        base.ActivateMode();
    }
    protected override void OnPlacementUpdate(Utils.PlacementInfo placement)
    {
        if (!placement.valid)
        {
            distanceVisuals.Cleanup();
            return;
        }
        distanceVisuals.Update(placement.position, placement.normal, _settings);
    }
    protected override bool IsPlacementAllowed(Utils.PlacementInfo placement, out string reason)
    {
        // The visuals object decides whether a placement is allowed, and it fills reason for the
        // caller to show.
        return distanceVisuals.IsPlacementAllowed(placement.position, _settings, out reason);
    }
    protected override void OnDeactivateCleanup()
    {
        distanceVisuals.Cleanup();
    }
}
