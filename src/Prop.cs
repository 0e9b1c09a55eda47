using UnityEngine;

/// <summary>
/// One prop's state in the world's slab storage; plain data, so the world can hand out pointers.
/// Only the part of data that matches prototypeId is used.
/// </summary>
public unsafe struct Prop {
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public Vector3 position;
    public Quaternion rotation;
    public byte upgradedMask;
    public PropData data;

    public bool getUpgraded(int index) {
        return (upgradedMask & (1 << index)) != 0;
    }

    public void setUpgraded(int index, bool upgraded) {
        upgradedMask = (byte)(upgraded ? upgradedMask | (1 << index) : upgradedMask & ~(1 << index));
    }

    public struct SlabHeader {
        public bool allocated;
    }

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
            return (inputMask & (1 << slot)) != 0;
        }

        public bool getOutput(int slot) {
            return (outputMask & (1 << slot)) != 0;
        }

        public void setInput(int slot, bool value) {
            inputMask = (byte)(value ? inputMask | (1 << slot) : inputMask & ~(1 << slot));
        }

        public void setOutput(int slot, bool value) {
            outputMask = (byte)(value ? outputMask | (1 << slot) : outputMask & ~(1 << slot));
        }
    }

    public struct MultiPartData {
        public byte collectedMask;

        public bool getCollected(int part) {
            return (collectedMask & (1 << part)) != 0;
        }

        public void setCollected(int part, bool value) {
            collectedMask = (byte)(value ? collectedMask | (1 << part) : collectedMask & ~(1 << part));
        }
    }

    public struct ItemMakerData {
        public int maxInput;
        public int inputCount;
        public int outputCount;
        public int outputCapacity;
        /// <summary>Ticks spent on the item being made.</summary>
        public int progress;
    }
}
