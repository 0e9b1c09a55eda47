/*
 * Each test builds a fresh scene with SceneBuilder, drives it through key presses and look
 * targets, then checks the spawned props, the LightUnit count and the HUD prompts. The inventory
 * starts with three units, each placed lamp costs one, and recycling adds one back. The distance
 * rule is also checked on its own through PropPlacementDistanceVisuals.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlacementTests {
    /// <summary>
    /// Spot and NearSpot are about 1.41 m apart, under the 2 m minimum, so NearSpot is refused once
    /// a lamp stands at Spot.
    /// </summary>
    static readonly Vector3 Spot = new Vector3(0f, 0f, -4f);
    static readonly Vector3 NearSpot = new Vector3(1f, 0f, -3f);
    /// <summary>
    /// Looking at Sky is expected to clear the prompt and hide the marker.
    /// </summary>
    static readonly Vector3 Sky = new Vector3(0f, 5f, -1f);

    static List<PlaceableLampBehavior> Lamps(Scene s) => s.game.propObjects.Values.OfType<PlaceableLampBehavior>().ToList();
    static int Units(Scene s) => s.game.world.data.inventory.getCount(InventoryItemPrototypeId.LightUnit);
    /// <summary>
    /// The 1e-3 tolerance absorbs float error from raycasts and rotations.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    [Fact]
    public void LightModePlacesALampAlignedToTheSurfaceAndRightClickRecyclesIt() {
        Scene s = SceneBuilder.Build();
        var wall = new GameObject("Wall");
        wall.AddComponent<BoxCollider>();
        // The wall is centred at x = -3 with a width of 0.2, so its +x face is at x = -2.9, the
        // point looked at next.
        wall.transform.position = new Vector3(-3f, 1f, -3f);
        wall.transform.localScale = new Vector3(0.2f, 2f, 4f);
        s.Press("3");
        s.Look(new Vector3(-2.9f, 1f, -3f));
        Assert.Equal("Place Light", s.hud.leftPrompt.text);
        s.Press("lmb");
        PlaceableLampBehavior lamp = Assert.Single(Lamps(s));
        // One of the three starting units is spent here, and the right-click recycle below returns
        // it.
        Assert.Equal(2, Units(s));
        Near(new Vector3(-2.9f, 1f, -3f), lamp.transform.position);
        // The lamp's local up is rotated onto the face normal, which is +x for this face.
        Near(Vector3.right, lamp.transform.rotation * Vector3.up);

        s.Look("PlaceableLamp");
        Assert.Equal("Remove Lamp", s.hud.rightPrompt.text);
        s.Press("rmb");
        Assert.Empty(Lamps(s));
        Assert.Equal(3, Units(s));
    }

    [Fact]
    public void DistancePlacerRefusesSpotsNearItsKindWithAMarkerAndCleansUp() {
        Scene s = SceneBuilder.Build();
        s.Press("4");
        s.Look(Spot);
        Assert.Equal("Place PlaceableLamp", s.hud.leftPrompt.text);
        s.Press("lmb");
        Near(Spot, Assert.Single(Lamps(s)).transform.position);
        Assert.Equal(2, Units(s));

        s.Look(NearSpot);
        Transform marker = s.player.transform.Find("PlacementDistanceMarker");
        Assert.True(marker.gameObject.activeSelf);
        Near(NearSpot, marker.position);
        // A scale of 4 is the diameter of the 2 m minimum radius.
        Assert.Equal(4f, marker.localScale.x);
        Assert.True(s.hud.leftPrompt.ClassListContains("disabled"));
        Assert.Equal("Too close to another PlaceableLamp (min 2 m)", s.hud.leftPromptError.text);
        s.Press("lmb");
        Assert.Single(Lamps(s));

        s.Look(Sky);
        Assert.False(marker.gameObject.activeSelf);
        Assert.Equal("", s.hud.leftPrompt.text);
        s.Look(NearSpot);
        s.Press("1");
        // Switching to mode 1 hides the marker even while still aimed at a refused spot.
        Assert.False(marker.gameObject.activeSelf);

        // The assembler has no placement rule: it goes right beside the lamp, with no marker.
        s.player.GetComponent<DistanceBasedOPI>().currentlyPlacing = PropPrototypeId.Assembler;
        s.Press("4");
        s.Look(NearSpot);
        Assert.False(s.hud.leftPrompt.ClassListContains("disabled"));
        s.Press("lmb");
        Assert.Contains(s.game.propObjects.Values, b => b.PropPrototypeId == PropPrototypeId.Assembler && (b.transform.position - NearSpot).magnitude < 1e-3f);
        Assert.False(marker.gameObject.activeSelf);
    }

    [Fact]
    public void RecycleModeHighlightsALampAndRecyclesItOnAClick() {
        Scene s = SceneBuilder.Build();
        // spawnProp spends no units, so recycling this lamp raises the count from 3 to 4.
        var lamp = (PlaceableLampBehavior)s.game.spawnProp(PropPrototypeId.PlaceableLamp, Spot, Quaternion.identity);
        s.Press("2");
        s.Look("PlaceableLamp");
        Assert.True(lamp.highlighted);
        Assert.Equal("Recycle", s.hud.leftPrompt.text);
        s.Press("lmb");
        Assert.Empty(Lamps(s));
        Assert.Equal(4, Units(s));
        Assert.Equal("", s.hud.leftPrompt.text);
    }

    [Fact]
    public void PlacerHandsHoldAnInertMiniatureOfTheProp() {
        Scene s = SceneBuilder.Build();
        s.Press("4");
        s.Look(Spot);
        Assert.Equal(HandGesture.Place, (HandGesture)s.hands.animator.GetInteger("Gesture"));
        Transform miniature = s.hands.palmAnchor.Find("HeldMiniature");
        // With no colliders on the miniature, the controller's raycast passes through it to the
        // floor, as the next checks confirm.
        Assert.Empty(miniature.GetComponentsInChildren<Collider>(true));
        Assert.False(miniature.GetComponent<PlaceableLampBehavior>().isBound);
        Assert.Equal("Floor", s.controller.raycastHits[0].transform.name);
        s.hands.PlayInteract(HandGesture.Press);
        s.Wait(Scene.FrameTime);
        // Playing the press gesture drops the held miniature within one frame.
        Assert.Equal(0, s.hands.palmAnchor.childCount);
    }

    [Fact]
    public void ClicksWithoutTheCostPlaceNothingInEitherPlacer() {
        Scene s = SceneBuilder.Build();
        // All three units are taken, so neither placer can pay the cost.
        s.game.world.data.inventory.take(InventoryItemPrototypeId.LightUnit, 3);
        s.Look(Spot);
        foreach (string mode in new[] { "3", "4" }) {
            s.Press(mode);
            s.Press("lmb");
        }
        Assert.Empty(Lamps(s));
        Assert.Equal(0, Units(s));
    }

    [Fact]
    public void DistanceRuleCountsOnlyLivePropsOfItsKindStrictlyCloser() {
        Scene s = SceneBuilder.Build();
        PropPlacementSettings rule = Constants.propPlacementSettings[PropPrototypeId.PlaceableLamp];
        var visuals = new PropPlacementDistanceVisuals();
        PropBehaviour lamp = s.game.spawnProp(PropPrototypeId.PlaceableLamp, Spot, Quaternion.identity);
        // At 1.9 m the lamp is refused, but at exactly 2 m it is allowed, so only props strictly
        // closer than the minimum block placement.
        Assert.False(visuals.IsPlacementAllowed(new Vector3(1.9f, 0f, -4f), rule, out _));
        Assert.True(visuals.IsPlacementAllowed(new Vector3(2f, 0f, -4f), rule, out _));
        // Default settings apply no distance limit, even on top of the existing lamp.
        Assert.True(visuals.IsPlacementAllowed(Spot, default, out _));
        // The vending machine stands here; it is not a lamp.
        Assert.True(visuals.IsPlacementAllowed(new Vector3(-2.4f, 0f, 4f), rule, out _));
        s.game.removeProp(lamp.propHandle.index);
        // Once removed, the lamp no longer counts, so its own spot is free again.
        Assert.True(visuals.IsPlacementAllowed(Spot, rule, out _));
    }
}
