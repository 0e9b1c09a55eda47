/*
 * Holds the game state and moves it forward. Props live in a pinned, fixed-size array of Prop
 * structs, so PropHandle pointers stay valid, and spawnProp, removeProp and step read and write
 * those structs in place. Each step raises the tick, then moves finished crafter slots from input
 * to output and lets vending machines turn input into output. The inventory, the research set and
 * the per-sector level arrays are plain managed data that other code reads and changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's state: props in pinned slab storage, the tick, the inventory, research and the
/// access levels of each sector. step() runs one tick of the machines' simulation.
/// </summary>
public unsafe class World {
    public PropTable props = new PropTable();
    public WorldData data = new WorldData();

    /// <summary>
    /// Indexed by the SectorId value, so the arrays follow Constants.sectorNames in length and
    /// order.
    /// </summary>
    private readonly int[] _sectorAccessLevels = new int[Constants.sectorNames.Length];
    private readonly int[] _highestOpenedDoorAccessLevels = new int[Constants.sectorNames.Length];

    public int getSectorAccessLevel(SectorId sector) {
        return _sectorAccessLevels[(sbyte)sector];
    }

    public void setSectorAccessLevel(SectorId sector, int level) {
        _sectorAccessLevels[(sbyte)sector] = level;
    }

    public int getHighestOpenedDoorAccessLevel(SectorId sector) {
        return _highestOpenedDoorAccessLevels[(sbyte)sector];
    }

    public void setHighestOpenedDoorAccessLevel(SectorId sector, int level) {
        _highestOpenedDoorAccessLevels[(sbyte)sector] = level;
    }

    /// <summary>Takes a free slab and fills in the prototype's starting data.</summary>
    public PropHandle spawnProp(PropPrototypeId prototypeId, Vector3 position, Quaternion rotation) {
        // Either a freed slab being reused or the next unused one.
        int index = props.slabs.allocate();
        Prop* p = props.slabs.get(index);
        *p = default;
        // Set after the slab is zeroed, since zeroing wipes the flag along with any data a
        // previous prop left.
        p->slabHeader.allocated = true;
        p->prototypeId = prototypeId;
        p->position = position;
        p->rotation = rotation;
        // Only vending machines get starting limits; every other kind keeps zeroed data.
        if (prototypeId == PropPrototypeId.VendingMachine) {
            p->data.itemMaker.maxInput = Constants.makerMaxInput;
            p->data.itemMaker.outputCapacity = Constants.makerOutputCapacity;
        }
        return new PropHandle { index = index, p = p };
    }

    public void removeProp(int index) {
        // Frees the slab by clearing the flag alone: step skips it, allocate hands it out again,
        // and spawnProp zeroes it then.
        props.slabs.get(index)->slabHeader.allocated = false;
    }

    /// <summary>One tick: crafter slots finish, item makers turn input into output.</summary>
    public void step() {
        // The tick rises before the checks, so a slot whose doneTick equals the new tick finishes
        // in this same step.
        data.currentTick++;
        for (int i = 0; i < props.slabs.size; i++) {
            Prop* p = props.slabs.get(i);
            if (!p->slabHeader.allocated) {
                continue;
            }
            // Any prop kind with a recipe in Constants.slotCrafterRecipes has its slots checked.
            if (Constants.slotCrafterRecipes.ContainsKey(p->prototypeId)) {
                for (int slot = 0; slot < Prop.SlotCrafterData.MaxSlots; slot++) {
                    // A slot with doneTick 220 turns from input to output in the step that brings
                    // the tick to 220.
                    if (p->data.slotCrafter.getInput(slot) && data.currentTick >= p->data.slotCrafter.doneTick[slot]) {
                        p->data.slotCrafter.setInput(slot, false);
                        p->data.slotCrafter.setOutput(slot, true);
                    }
                }
            }
            if (p->prototypeId == PropPrototypeId.VendingMachine) {
                ref Prop.ItemMakerData maker = ref p->data.itemMaker;
                // The maker stops while its output is full.
                if (maker.inputCount > 0 && maker.outputCount < maker.outputCapacity && ++maker.progress >= Constants.makerTicksPerItem) {
                    maker.progress = 0;
                    maker.inputCount--;
                    maker.outputCount++;
                }
            }
        }
    }

    public class WorldData {
        public ulong currentTick;
        public Inventory inventory = new Inventory();
        public ResearchData researchData = new ResearchData();
    }

    /// <summary>
    /// Counts per item kind; an item never added reads as zero.
    /// </summary>
    public class Inventory {
        private readonly Dictionary<InventoryItemPrototypeId, int> _counts = new Dictionary<InventoryItemPrototypeId, int>();

        public int getCount(InventoryItemPrototypeId item) {
            return _counts.TryGetValue(item, out int count) ? count : 0;
        }

        public void add(InventoryItemPrototypeId item, int amount) {
            _counts[item] = getCount(item) + amount;
        }

        /// <summary>Takes the amount only when all of it is there.</summary>
        public bool take(InventoryItemPrototypeId item, int amount) {
            // Refuses without any change when short: holding 3 and taking 5 returns false and
            // leaves 3.
            if (getCount(item) < amount) {
                return false;
            }
            _counts[item] = getCount(item) - amount;
            return true;
        }

        public void addAll((InventoryItemPrototypeId, int)[] items) {
            foreach ((InventoryItemPrototypeId item, int count) in items) {
                add(item, count);
            }
        }

        /// <summary>Takes every (item, count) only when all of them are there.</summary>
        public bool takeAll((InventoryItemPrototypeId, int)[] items) {
            // Checks every count before taking any, so a missing input leaves the inventory
            // untouched.
            foreach ((InventoryItemPrototypeId item, int count) in items) {
                if (getCount(item) < count) {
                    return false;
                }
            }
            foreach ((InventoryItemPrototypeId item, int count) in items) {
                take(item, count);
            }
            return true;
        }

        public IEnumerable<KeyValuePair<InventoryItemPrototypeId, int>> all() {
            // Returns the live dictionary, so later changes show through, and items taken down to
            // zero stay listed with 0.
            return _counts;
        }
    }

    public class ResearchData {
        /// <summary>
        /// Holds only the unlocked ids; setting an id twice changes nothing.
        /// </summary>
        private readonly HashSet<ResearchId> _unlocked = new HashSet<ResearchId>();

        public bool getUnlocked(ResearchId id) {
            return _unlocked.Contains(id);
        }

        public void setUnlocked(ResearchId id, bool unlocked) {
            if (unlocked) {
                _unlocked.Add(id);
            } else {
                _unlocked.Remove(id);
            }
        }
    }

    public class PropTable {
        public Slabs slabs = new Slabs();
    }

    /// <summary>Fixed, pinned storage, so a Prop* stays valid for the world's life.</summary>
    public class Slabs {
        public const int Capacity = 256;
        /// <summary>
        /// Pinned, so the array never moves and pointers returned by get stay valid; it holds at
        /// most 256 props.
        /// </summary>
        private readonly Prop[] _items = GC.AllocateArray<Prop>(Capacity, pinned: true);

        /// <summary>Slabs in use so far, allocated or freed.</summary>
        public int size;

        public Prop* get(int index) {
            // The pointer is still valid after the fixed block ends only because the array is
            // pinned. An index of 256 or more throws.
            fixed (Prop* p = &_items[index]) {
                return p;
            }
        }

        public int allocate() {
            // Reuses the lowest freed slab below size first: after removing slab 2 of 5, the next
            // allocate returns 2.
            for (int i = 0; i < size; i++) {
                if (!_items[i].slabHeader.allocated) {
                    return i;
                }
            }
            // Throws InvalidOperationException when all 256 slabs are in use and none has been
            // freed.
            SUtil.ReleaseAssert(size < Capacity, "prop slabs full");
            return size++;
        }
    }
}
