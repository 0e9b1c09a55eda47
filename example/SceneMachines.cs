/*
 * Registers a prefab for each of the five machine kinds under the inactive prefab holder, then
 * spawns one of each through Game.spawnProp, 1.2 m apart along x. Afterwards it seeds world state:
 * the access server's prop data, the Mines access levels and a starting inventory. Each prefab is
 * a root carrying the prop behaviour with its prototype id, plus child boxes for the parts the
 * player can aim at. Prefabs must be registered before spawning, since spawnProp looks them up by
 * id.
 */
using UnityEngine;

/// <summary>
/// The machines: a vending machine, two slot crafters, a scrap heap of removable parts and an access
/// server, in a row at z = 4 within reach. Each interactable is a small box at its own height and x,
/// so no line of sight from the camera crosses another.
/// </summary>
public static partial class SceneBuilder {
    static partial void BuildMachines(Scene scene) {
        Game game = scene.game;
        game.propPrefabs[PropPrototypeId.VendingMachine] = BuildVendingMachine(scene.prefabs);
        game.propPrefabs[PropPrototypeId.Assembler] = BuildSlotCrafter(scene.prefabs, "Assembler");
        game.propPrefabs[PropPrototypeId.Extractor] = BuildSlotCrafter(scene.prefabs, "Extractor");
        game.propPrefabs[PropPrototypeId.ScrapHeap] = BuildScrapHeap(scene.prefabs);
        game.propPrefabs[PropPrototypeId.AccessServer] = BuildAccessServer(scene.prefabs);

        game.spawnProp(PropPrototypeId.VendingMachine, new Vector3(-2.4f, 0f, 4f), Quaternion.identity);
        game.spawnProp(PropPrototypeId.Assembler, new Vector3(-1.2f, 0f, 4f), Quaternion.identity);
        game.spawnProp(PropPrototypeId.Extractor, new Vector3(0f, 0f, 4f), Quaternion.identity);
        game.spawnProp(PropPrototypeId.ScrapHeap, new Vector3(1.2f, 0f, 4f), Quaternion.identity);
        // Only the server's handle is kept, because its prop data is written directly just below.
        PropHandle server = game.spawnProp(PropPrototypeId.AccessServer, new Vector3(2.4f, 0f, 4f), Quaternion.identity).propHandle;
        unsafe {
            // The next level-up is 90 seconds away: 90 × 60 = 5400 ticks past the current tick.
            server.p->data.accessServer = new Prop.AccessServerData { sector = SectorId.Mines, nextLevelUpTick = game.world.data.currentTick + 90 * Constants.ticksPerSecond, lastEffort = 3 };
        }
        game.world.setSectorAccessLevel(SectorId.Mines, 2);
        game.world.setHighestOpenedDoorAccessLevel(SectorId.Mines, 1);

        // Starting stock: 5 Obtainium can feed the vending machine, 4 Scrap covers two Assembler
        // crafts at 2 each, the Socket pays for an upgrade slot and the Wire pays for the coil
        // part.
        World.Inventory inventory = game.world.data.inventory;
        inventory.add(InventoryItemPrototypeId.Obtainium, 5);
        inventory.add(InventoryItemPrototypeId.Scrap, 4);
        inventory.add(InventoryItemPrototypeId.Socket, 1);
        inventory.add(InventoryItemPrototypeId.Wire, 1);
    }

    static GameObject BuildVendingMachine(Transform prefabs) {
        GameObject machine = Child(prefabs, "VendingMachine", Vector3.zero);
        machine.AddComponent<ItemMakerBehaviour>().PropPrototypeId = PropPrototypeId.VendingMachine;

        // Every child of the input slot is a step indicator named by its capacity.
        GameObject input = Box(machine.transform, "InputSlot", new Vector3(0f, 2f, 0f));
        input.AddComponent<StackInputSlot>();
        // Two indicators, with 5 and 10 steps; 10 matches Constants.makerMaxInput.
        Steps<BaseStepIndicator>(input.transform, "5", 5);
        Steps<BaseStepIndicator>(input.transform, "10", 10);

        GameObject output = Box(machine.transform, "OutputSlot", new Vector3(0f, 1.6f, 0f));
        StackOutputSlot slot = output.AddComponent<StackOutputSlot>();
        slot.containedItem = InventoryItemPrototypeId.LightUnit;
        slot.maxAmount = Constants.makerOutputCapacity;
        // The output stack gets one hidden child per unit of capacity, 5 here, through Steps.
        slot.itemAmountIndicator = Steps<StackingIndicator>(output.transform, "OutputStack", Constants.makerOutputCapacity);

        GameObject continuous = Box(machine.transform, "ContinuousSlot", new Vector3(0f, 1.2f, 0f));
        StackOutputSlotContinuous continuousSlot = continuous.AddComponent<StackOutputSlotContinuous>();
        continuousSlot.containedItem = InventoryItemPrototypeId.LightUnit;
        continuousSlot.maxAmount = Constants.makerOutputCapacity;
        // The particle effect and fill gauge are plain children at the slot's centre, not boxes,
        // so they add no colliders to the ray.
        continuousSlot.collectedSystem = Child(continuous.transform, "ContinuousFx", Vector3.zero).AddComponent<ParticleSystem>();
        continuousSlot.itemAmountContinuousIndicator = Child(continuous.transform, "ContinuousFill", Vector3.zero).AddComponent<BaseContinuousIndicator>();
        return machine;
    }

    static GameObject BuildSlotCrafter(Transform prefabs, string name) {
        GameObject crafter = Child(prefabs, name, Vector3.zero);
        // The prototype id is parsed from the name, so the name must be a PropPrototypeId member
        // such as "Assembler"; any other name throws.
        crafter.AddComponent<SlotCrafterBehavior>().PropPrototypeId = System.Enum.Parse<PropPrototypeId>(name);
        for (int i = 0; i < 2; i++) {
            // Two slots stacked 0.5 m apart: slot 0 at y = 1.8, slot 1 at y = 1.3.
            GameObject slotObject = Box(crafter.transform, name + "Slot" + i, new Vector3(0f, 1.8f - 0.5f * i, 0f));
            SlotCrafterSlot slot = slotObject.AddComponent<SlotCrafterSlot>();
            slot._editorOnlySlotIndex = i;
            Child(slotObject.transform, "Input", Vector3.zero);
            Child(slotObject.transform, "Output", Vector3.zero);
            slot.hologram = Child(slotObject.transform, slotObject.name + "Hologram", Vector3.zero).AddComponent<HologramObject>();
        }
        return crafter;
    }

    static GameObject BuildScrapHeap(Transform prefabs) {
        GameObject heap = Child(prefabs, "ScrapHeap", Vector3.zero);
        heap.AddComponent<PropBehaviour>().PropPrototypeId = PropPrototypeId.ScrapHeap;
        string[] names = { "Casing", "Coil" };
        for (int i = 0; i < names.Length; i++) {
            // Same heights as the crafter slots: Casing at 1.8, Coil at 1.3.
            GameObject partObject = Box(heap.transform, names[i], new Vector3(0f, 1.8f - 0.5f * i, 0f));
            SourceRemovablePart part = partObject.AddComponent<SourceRemovablePart>();
            // partIndex indexes Constants.multiPartCollectableMap[ScrapHeap], so Casing is entry 0
            // and Coil entry 1, and Game.apply reads their gates and refunds from there.
            part.partIndex = i;
            part.highlightObject = Hologram(partObject.transform, names[i] + "Hologram");
            // Beside the part, so the effect still shows once the part hides.
            part.takenSystem = Child(heap.transform, names[i] + "Fx", partObject.transform.localPosition).AddComponent<ParticleSystem>();
        }
        return heap;
    }

    static GameObject BuildAccessServer(Transform prefabs) {
        GameObject server = Child(prefabs, "AccessServer", Vector3.zero);
        server.AddComponent<PropBehaviour>().PropPrototypeId = PropPrototypeId.AccessServer;
        GameObject socketObject = Box(server.transform, "Socket", new Vector3(0f, 1.6f, 0f));
        SourceSocketPart socket = socketObject.AddComponent<SourceSocketPart>();
        socket.outputIndex = 0;
        socket.highlight = Hologram(socketObject.transform, "SocketHologram");
        socket.addSystem = Child(socketObject.transform, "SocketFx", Vector3.zero).AddComponent<ParticleSystem>();
        Child(socketObject.transform, "SocketMarker", Vector3.zero).AddComponent<UpgradeTTP>();
        return server;
    }

    /// <summary>
    /// Parents without keeping world position, so the given localPosition is relative to the
    /// parent.
    /// </summary>
    static GameObject Child(Transform parent, string name, Vector3 localPosition) {
        var child = new GameObject(name);
        child.transform.SetParent(parent, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    /// <summary>An interactable part: a 0.3 m box collider.</summary>
    static GameObject Box(Transform parent, string name, Vector3 localPosition) {
        GameObject box = Child(parent, name, localPosition);
        // Scaled to 0.3 m; a BoxCollider added without a mesh has unit size, so the collider
        // follows the scale.
        box.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        box.AddComponent<BoxCollider>();
        return box;
    }

    /// <summary>A hologram, hidden until its part is aimed at.</summary>
    static HologramObject Hologram(Transform parent, string name) {
        GameObject hologram = Child(parent, name, Vector3.zero);
        // Deactivated before the component is added, so its Awake does not run yet.
        hologram.SetActive(false);
        return hologram.AddComponent<HologramObject>();
    }

    /// <summary>A step indicator with one child a step.</summary>
    static T Steps<T>(Transform parent, string name, int steps) where T : BaseStepIndicator {
        GameObject indicator = Child(parent, name, Vector3.zero);
        for (int i = 0; i < steps; i++) {
            // Each step starts inactive, so the indicator shows zero until SetState is called.
            Child(indicator.transform, name + "Step" + i, Vector3.zero).SetActive(false);
        }
        return indicator.AddComponent<T>();
    }
}
