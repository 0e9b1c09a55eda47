/*
 * Scenario tests for the scene's machines, each on a fresh SceneBuilder scene: the item maker's
 * input and output slots, removable parts, the slot crafter and extractor, the access server
 * socket, and the access-list and access-need HUD elements. The tests act as a player would (Look,
 * Press, Hold, Wait or raw EngineHost key calls). They then check inventory counts, the HUD's left
 * prompt, tooltip text, the hand gesture, and prop state read straight from world data. The
 * helpers find scene objects by name, so the tests depend on the names SceneBuilder gives them.
 * The class is unsafe because P hands back raw Prop pointers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public unsafe class MachineTests {
    static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    /// <summary>
    /// Pointer into the prop's data through its handle. Reads see live world state, and writes, as
    /// in the capacity test, change that state directly.
    /// </summary>
    static Prop* P(string name) => Get<PropBehaviour>(name).propHandle.p;
    static int Count(Scene s, InventoryItemPrototypeId item) => s.game.world.data.inventory.getCount(item);
    static HandGesture Gesture(Scene s) => (HandGesture)s.hands.animator.GetInteger("Gesture");
    /// <summary>
    /// Joins, with "; ", the text of every Label that is a direct child of a tooltip, across all
    /// tooltips. Labels nested deeper are not included.
    /// </summary>
    static string Tips(Scene s) => string.Join("; ", s.hud.tooltips.Children().SelectMany(t => t.Children()).OfType<Label>().Select(l => l.text));

    /// <summary>
    /// An enabled prompt is one without the "disabled" class. The error argument defaults to empty,
    /// so each call also checks that no error text shows unless one is passed.
    /// </summary>
    static void AssertPrompt(Scene s, string text, bool enabled, string error = "") {
        Assert.Equal(text, s.hud.leftPrompt.text);
        Assert.Equal(!enabled, s.hud.leftPrompt.ClassListContains("disabled"));
        Assert.Equal(error, s.hud.leftPromptError.text);
    }

    [Fact]
    public void ClickInsertsTheLesserOfFreeSpaceAndHeldIntoTheInputSlot() {
        Scene s = SceneBuilder.Build();
        // The player starts holding 5 Obtainium and the slot has room for at least as many, so the
        // prompt offers min(5 held, free space) = 5, leaving 0 in the inventory.
        s.Look("InputSlot");
        AssertPrompt(s, "Insert Obtainium x5", true);
        Assert.Equal(HandGesture.PutItem, Gesture(s));
        s.Press("lmb");
        Assert.Equal(0, Count(s, InventoryItemPrototypeId.Obtainium));
        Assert.Equal(5, P("VendingMachine")->data.itemMaker.inputCount);
        Assert.False(GameObject.Find("InputSlot").transform.Find("5").gameObject.activeSelf);
        Assert.Equal(5, Get<BaseStepIndicator>("10").state);

        // With 20 held and 5 free places left in the slot, free space is the lesser: 5 go in, 15
        // stay in the inventory, and the full slot turns the prompt disabled, without a count.
        s.game.world.data.inventory.add(InventoryItemPrototypeId.Obtainium, 20);
        s.Wait(0.05f);
        AssertPrompt(s, "Insert Obtainium x5", true);
        s.Press("lmb");
        s.Wait(0.05f);
        AssertPrompt(s, "Insert Obtainium", false);
        Assert.Equal(15, Count(s, InventoryItemPrototypeId.Obtainium));
        // SetSlotMaxSize refreshes the indicators at once: child "5", hidden after the first
        // insert, is active straight after the call.
        Get<StackInputSlot>("InputSlot").SetSlotMaxSize(8);
        Assert.True(GameObject.Find("InputSlot").transform.Find("5").gameObject.activeSelf);
    }

    [Fact]
    public void HoldRemovesAPartAndAnEarlyLookAwayCancelsIt() {
        Scene s = SceneBuilder.Build();
        s.Look("Casing");
        // Casing stays locked behind research. The Coil is unlocked but costs one Wire, so taking
        // the only Wire disables its prompt and shows the item error.
        AssertPrompt(s, "Remove", false, "Requires research Disassembly");
        s.game.world.data.inventory.take(InventoryItemPrototypeId.Wire, 1);
        s.Look("Coil");
        AssertPrompt(s, "Remove", false, "Need 1x Wire");
        // Returning the Wire and waiting a frame re-enables the prompt and marks it holdable.
        s.game.world.data.inventory.add(InventoryItemPrototypeId.Wire, 1);
        s.Wait(0.05f);
        Assert.True(s.hud.leftPrompt.ClassListContains("holdable"));

        SourceRemovablePart coil = Get<SourceRemovablePart>("Coil");
        // A raw key press instead of s.Hold keeps the button down while the test looks away
        // mid-hold.
        EngineHost.Press(KeyCode.Mouse0);
        s.Wait(0.1f);
        // After 0.1 s the crosshair shows partial progress and the part's particles run, while the
        // tooltip stays hidden during the hold.
        Assert.InRange(s.hud.crosshairProgress, 0.2f, 0.6f);
        Assert.True(coil.takenSystem.isPlaying);
        Assert.Equal(Visibility.Hidden, s.hud.tooltips[0].style.visibility);
        // Looking away cancels the hold: progress drops to 0 and the particle system stops with
        // its emission rate back at 0.
        s.Look("Casing");
        Assert.Equal(0f, s.hud.crosshairProgress);
        Assert.False(coil.takenSystem.isPlaying);
        Assert.Equal(0f, coil.takenSystem.emission.rateOverTime.constant);
        // Released before the next step so that the following Hold starts a fresh press.
        EngineHost.Release(KeyCode.Mouse0);

        s.Look("Coil");
        // A 0.3 s hold completes: the coil hides, Scrap rises to 7 and the Wire is spent. A second
        // later the particles have stopped.
        s.Hold("lmb", 0.3f);
        Assert.False(coil.gameObject.activeSelf);
        Assert.Equal(7, Count(s, InventoryItemPrototypeId.Scrap));
        Assert.Equal(0, Count(s, InventoryItemPrototypeId.Wire));
        s.Wait(1f);
        Assert.False(coil.takenSystem.isPlaying);
    }

    [Fact]
    public void PartCollectedWithoutALocalTakePlaysTheRemoteRamp() {
        Scene s = SceneBuilder.Build();
        SourceRemovablePart casing = Get<SourceRemovablePart>("Casing");
        // The collect action for part 0 of the ScrapHeap goes straight into the input queue, with
        // no local hold beforehand.
        s.game.inputActionManager.add(new CollectPartData { prop = new PropNetworkIdentifier(Get<PropBehaviour>("ScrapHeap")), partIndex = 0 });
        // At 0.15 s the casing is gone and its particles run at a rate between 100 and 900,
        // part-way through the ramp. By 0.3 s they have stopped.
        s.Wait(0.15f);
        Assert.False(casing.gameObject.activeSelf);
        Assert.True(casing.takenSystem.isPlaying);
        Assert.InRange(casing.takenSystem.emission.rateOverTime.constant, 100f, 900f);
        Assert.Equal(6, Count(s, InventoryItemPrototypeId.Scrap));
        s.Wait(0.15f);
        Assert.False(casing.takenSystem.isPlaying);
    }

    [Fact]
    public void SlotCrafterPutsTakesBackCraftsAndSuperfills() {
        Scene s = SceneBuilder.Build();
        // The player starts with 4 Scrap: putting 2 leaves 2, taking them back restores 4, and
        // putting them again starts the 2 s recipe, which the 2.1 s wait completes.
        s.Look("AssemblerSlot0");
        s.Wait(0.05f);
        AssertPrompt(s, "Put 2 Scrap", true);
        // Aiming at the slot shows the put gesture with a Scrap model as the palm anchor's first
        // child, and a valid hologram.
        Assert.Equal((HandGesture.PutItem, "HeldItem_Scrap"), (Gesture(s), s.hands.palmAnchor.GetChild(0).name));
        Assert.True(Get<HologramObject>("AssemblerSlot0Hologram").ok);
        Assert.Equal("Recipe; 2x Scrap; Makes 1x Socket in 2 s", Tips(s));
        // Child 1 of the first tooltip is the "2x Scrap" requirement line, marked correct while
        // the player holds enough.
        Assert.True(s.hud.tooltips[0][1].ClassListContains("correct"));

        s.Press("lmb");
        s.Wait(0.05f);
        Assert.Equal(2, Count(s, InventoryItemPrototypeId.Scrap));
        AssertPrompt(s, "Take 2 Scrap", true);
        Assert.Equal("Scrap", Tips(s));
        s.Press("lmb");
        Assert.Equal(4, Count(s, InventoryItemPrototypeId.Scrap));
        s.Press("lmb");
        s.Wait(2.1f);
        AssertPrompt(s, "Take 1 Socket", true);
        Assert.Equal("Socket", Tips(s));
        Assert.True(GameObject.Find("AssemblerSlot0").transform.Find("Output").gameObject.activeSelf);
        // Ending with 2 Sockets means one Socket was already held before this take.
        s.Press("lmb");
        Assert.Equal(2, Count(s, InventoryItemPrototypeId.Socket));

        // With Scrap at 0, the second slot's put is disabled, its hologram turns invalid, and a
        // frame later the requirement line is marked incorrect.
        s.game.world.data.inventory.take(InventoryItemPrototypeId.Scrap, 2);
        s.Look("AssemblerSlot1");
        AssertPrompt(s, "Put 2 Scrap", false, "Missing required items");
        Assert.False(Get<HologramObject>("AssemblerSlot1Hologram").ok);
        s.Wait(0.05f);
        Assert.True(s.hud.tooltips[0][1].ClassListContains("incorrect"));

        // Holding Shift with 4 Scrap turns the action into Superfill, which fills both slots:
        // inputMask 3 has bits 0 and 1 set, and the inventory ends at 0.
        s.game.world.data.inventory.add(InventoryItemPrototypeId.Scrap, 4);
        EngineHost.Press(KeyCode.LeftShift);
        s.Look("AssemblerSlot1");
        AssertPrompt(s, "Superfill", true);
        s.Press("lmb");
        EngineHost.Release(KeyCode.LeftShift);
        Assert.Equal(3, P("Assembler")->data.slotCrafter.inputMask);
        Assert.Equal(0, Count(s, InventoryItemPrototypeId.Scrap));

        s.Look("ExtractorSlot0");
        // The extractor slot needs only a Start. During the craft its prompt reads a disabled
        // "Crafting" with lowered hands, and 3 s later it offers 3 Obtainium.
        AssertPrompt(s, "Start", true);
        s.Press("lmb");
        s.Wait(0.5f);
        AssertPrompt(s, "Crafting", false);
        Assert.Equal(HandGesture.Lowered, Gesture(s));
        s.Wait(3f);
        AssertPrompt(s, "Take 3 Obtainium", true);
    }

    [Fact]
    public void SocketHoldUpgradesAndShowsTheSectorInTheAccessList() {
        Scene s = SceneBuilder.Build();
        // The access list starts hidden and only shows once the socket upgrade has landed.
        Assert.Equal(DisplayStyle.None, s.hud.accessList.style.display);
        s.Look("Socket");
        AssertPrompt(s, "Add Socket", true);
        // A 1.05 s hold installs the held Socket in upgrade slot 0 of the AccessServer, spends it
        // and shows the access list.
        s.Hold("lmb", 1.05f);
        Assert.True(P("AccessServer")->getUpgraded(0));
        Assert.Equal(0, Count(s, InventoryItemPrototypeId.Socket));
        Assert.Equal(DisplayStyle.Flex, s.hud.accessList.style.display);
        // IsInteractable is called with a null mode, and the filled socket refuses it. A second
        // later its prompt is disabled for lack of a Socket.
        Assert.False(Get<SourceSocketPart>("Socket").IsInteractable(null));
        s.Wait(1f);
        AssertPrompt(s, "Add Socket", false, "Need 1x Socket");
        Assert.Equal(HandGesture.Lowered, Gesture(s));
        Assert.False(s.hud.accessList.ClassListContains("offscreen"));
        Assert.Contains("access: Mines; Level 2; 1:27; !", s.Screen());
        // The upgrade marker hides when the hold visuals reset on looking away.
        s.Look("Coil");
        // Looking at the Coil ends the socket's hold visuals, so no object named SocketMarker can
        // be found.
        Assert.Null(GameObject.Find("SocketMarker"));
    }

    [Fact]
    public void AccessListPreviewResetAndToggle() {
        Scene s = SceneBuilder.Build();
        var list = new AccessServerProgressListElement();
        // The preview fills the list with sample entries and shows it while still offscreen. After
        // 0.1 s of frames, the offscreen class is gone.
        list.SetPreview();
        Assert.Equal(DisplayStyle.Flex, list.style.display);
        Assert.True(list.ClassListContains("offscreen"));
        Assert.Equal("Level 2", list[1].Q<Label>("level").text);
        Assert.Equal("!", list[0].Q<Label>("gates").text);
        s.Wait(0.1f);
        Assert.False(list.ClassListContains("offscreen"));
        // Resetting for a respawn hides the list and each entry and clears the entry labels. The
        // debug toggle then shows the list again.
        list.ResetForRespawn();
        Assert.Equal(DisplayStyle.None, list.style.display);
        Assert.Equal(DisplayStyle.None, list[0].style.display);
        Assert.Equal("", list[0].Q<Label>("level").text);
        list.DebugToggleVisible();
        Assert.Equal(DisplayStyle.Flex, list.style.display);
    }

    [Fact]
    public void MakerStopsAtCapacityAndOutputSlotsEmptyIntoTheInventory() {
        Scene s = SceneBuilder.Build();
        // Writing through the pointer loads the maker with 10 inputs without any player action.
        P("VendingMachine")->data.itemMaker.inputCount = 10;
        // Within 7 s the maker converts inputs until its output holds 5, then stops with 5 inputs
        // left.
        s.Wait(7f);
        Assert.Equal((5, 5), (P("VendingMachine")->data.itemMaker.inputCount, P("VendingMachine")->data.itemMaker.outputCount));
        StackOutputSlotContinuous continuous = Get<StackOutputSlotContinuous>("ContinuousSlot");
        // The stack indicator shows the 5 items, and the continuous fill's y scale is 1, its full
        // height.
        Assert.Equal(5, Get<StackingIndicator>("OutputStack").state);
        Assert.Equal(1f, Get<BaseContinuousIndicator>("ContinuousFill").transform.localScale.y);

        s.Look("OutputSlot");
        AssertPrompt(s, "Take Light Unit x5", true);
        // Taking the 5 raises Light Units from 3 to 8. The emptied slot disables its collider and
        // the prompt goes blank.
        s.Press("lmb");
        Assert.Equal(8, Count(s, InventoryItemPrototypeId.LightUnit));
        Assert.False(Get<Collider>("OutputSlot").enabled);
        AssertPrompt(s, "", true);

        // 2.05 s later the continuous slot's indicator reads 0.4. Collecting from it plays a burst
        // of 20 particles, adds 2 Light Units and turns its collider off.
        s.Wait(2.05f);
        Assert.Equal(0.4f, continuous.itemAmountContinuousIndicator.state);
        s.Look("ContinuousSlot");
        s.Press("lmb");
        Assert.Equal(20, continuous.collectedSystem.emission.GetBurst(0).count);
        Assert.Equal(10, Count(s, InventoryItemPrototypeId.LightUnit));
        Assert.False(Get<Collider>("ContinuousSlot").enabled);

        s.Wait(1.05f);
        // A frame after ClearToInventory, the count is 11 and the continuous slot's amount is 0.
        Get<StackOutputSlot>("OutputSlot").ClearToInventory();
        s.Wait(0.05f);
        Assert.Equal((11, 0), (Count(s, InventoryItemPrototypeId.LightUnit), continuous.amount));
    }

    [Fact]
    public void InputSlotOnAnotherPropFailsItsAssert() {
        SceneBuilder.Build();
        // A slot on a new object whose owner is the Assembler, a different prop. Asking it for a
        // verb throws InvalidOperationException.
        StackInputSlot slot = new GameObject("Stray").AddComponent<StackInputSlot>();
        slot.owner = GameObject.Find("Assembler");
        Assert.Throws<InvalidOperationException>(() => slot.GetPrimaryVerb(out _, out _, out _));
    }

    [Fact]
    public void AccessNeedShowsSectorLetterLevelTintAndStatus() {
        SceneBuilder.Build();
        var need = new AccessNeedElement();
        PulseIcon hex = need.Q<PulseIcon>();
        // Mines at level 3 labels the hex "M3" and tints it with the sector's colour from
        // Constants.sectorColors. Reactor at level 1 tints it gray.
        need.SetAccess(SectorId.Mines, 3);
        Assert.Equal("M3", hex.IconElement.Q<Label>().text);
        Assert.Equal(Constants.sectorColors[SectorId.Mines], hex.Tint);
        need.SetAccess(SectorId.Reactor, 1);
        Assert.Equal(Color.gray, hex.Tint);
        // A failing status marks both the element and its status label incorrect. A passing one
        // marks the element correct and removes incorrect from the label.
        need.SetStatus("Locked", false);
        Assert.True(need.ClassListContains("incorrect") && need.Q<Label>("status").ClassListContains("incorrect"));
        need.SetStatus("Open", true);
        Assert.True(need.ClassListContains("correct") && !need.Q<Label>("status").ClassListContains("incorrect"));
    }
}
