/*
 * Holds one prop's state as a fixed-size unmanaged struct kept in World's slabs, so handles can
 * point at it directly. Upgrades, crafter slot inputs and outputs, and collected parts are each
 * packed one bit per index into a byte through the shared bit and withBit helpers.
 */
using UnityEngine;

/// <summary>
/// One prop's state in the world's slab storage; plain data, so the world can hand out pointers.
/// Only the part of data that matches prototypeId is used.
/// </summary>
public unsafe struct Prop {
    /// <summary>
    /// World.allocate reuses any slab whose allocated is false; removeProp only clears this flag.
    /// </summary>
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public Vector3 position;
    public Quaternion rotation;
    /// <summary>
    /// Bit i set means upgrade slot i is upgraded.
    /// </summary>
    public byte upgradedMask;
    public PropData data;

    public bool getUpgraded(int index) {
        return bit(upgradedMask, index);
    }

    public void setUpgraded(int index, bool upgraded) {
        upgradedMask = withBit(upgradedMask, index, upgraded);
    }

    /// <summary>
    /// Mask 0b0101 with index 2 gives 0b0100, which is nonzero, so true; index 1 gives 0, so false.
    /// </summary>
    private static bool bit(byte mask, int index) {
        return (mask & (1 << index)) != 0;
    }

    /// <summary>
    /// Changes one bit and keeps the rest: mask 0b0101, index 1, true gives 0b0111. An index of 8
    /// or more falls outside the byte: the cast drops that bit, so it reads false and setting it
    /// changes nothing.
    /// </summary>
    private static byte withBit(byte mask, int index, bool value) {
        return (byte)(value ? mask | (1 << index) : mask & ~(1 << index));
    }

    public struct SlabHeader {
        public bool allocated;
    }

    /// <summary>
    /// Every kind's data is present in each prop; spawnProp zeroes all of it.
    /// </summary>
    public struct PropData {
        public AccessServerData accessServer;
        public SlotCrafterData slotCrafter;
        public MultiPartData multiPart;
        public ItemMakerData itemMaker;
    }

    public struct AccessServerData {
        public SectorId sector;
        public ulong nextLevelUpTick;
        public int lastEffort;
    }

    public struct SlotCrafterData {
        public const int MaxSlots = 8;
        public byte inputMask;
        public byte outputMask;
        /// <summary>Tick at which a slot's input turns into output.</summary>
        public fixed ulong doneTick[MaxSlots];

        public bool getInput(int slot) {
            return bit(inputMask, slot);
        }

        public bool getOutput(int slot) {
            return bit(outputMask, slot);
        }

        public void setInput(int slot, bool value) {
            inputMask = withBit(inputMask, slot, value);
        }

        public void setOutput(int slot, bool value) {
            outputMask = withBit(outputMask, slot, value);
        }
    }

    public struct MultiPartData {
        public byte collectedMask;

        public bool getCollected(int part) {
            return bit(collectedMask, part);
        }

        public void setCollected(int part, bool value) {
            collectedMask = withBit(collectedMask, part, value);
        }
    }

    /// <summary>
    /// spawnProp sets maxInput and outputCapacity for vending machines; World.step moves one item
    /// from input to output every Constants.makerTicksPerItem ticks.
    /// </summary>
    public struct ItemMakerData {
        public int maxInput;
        public int inputCount;
        public int outputCount;
        public int outputCapacity;
        /// <summary>Ticks spent on the item being made.</summary>
        public int progress;
    }
}
