/*
 * Defines a prop as one unmanaged slab record: prototype id, position and rotation, up to six node
 * handles, a 64-bit mask of installed upgrades, and a PropData union whose meaning depends on the
 * kind of prop. The small payload structs keep per-kind state, and several of them keep per-index
 * flags as bits of a ulong, set and read with 1UL << index. getUpgradeSatisfied combines the
 * prototype table's upgrade slots with the World's nodes, so it needs the World the prop lives in.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[InlineArray(6)]
public struct PropNodeHandles
{
    private NodeHandle element;
}

public unsafe struct Prop
{
    public SlabHeader slabHeader;
    public PropPrototypeId prototypeId;
    public Vec3f position;
    public Vec3f eulerRotation;
    public int nodeCount;
    public PropNodeHandles nodes;
    /// <summary>
    /// Bit i is set when upgrade slot i is installed; a ulong shift count is masked to six bits, so
    /// only indexes 0 to 63 are distinct.
    /// </summary>
    public ulong upgraded;
    public PropData data;

    public NodeHandle getNode(int index)
    {
        return nodes[index];
    }

    public void addNode(NodeHandle node)
    {
        // The handle goes into the next free entry; the inline array holds six, so a seventh call
        // fails with an index exception.
        nodes[nodeCount++] = node;
    }

    public bool getUpgraded(int index)
    {
        // Example: upgraded 0b1000 and index 3 gives 1UL << 3 = 8, so the result is true.
        return (upgraded & (1UL << index)) != 0;
    }

    public void setUpgraded(int index, bool value)
    {
        // Example: upgraded 0b1010 with setUpgraded(1, false) masks with ~0b0010 and leaves
        // 0b1000.
        upgraded = value ? upgraded | (1UL << index) : upgraded & ~(1UL << index);
    }

    // An upgrade slot with its own node is satisfied when that node is; one without, when it is installed.
    public bool getUpgradeSatisfied(World world, int index)
    {
        var upgradeSlots = PropPrototypes.instance[prototypeId].upgradeSlots;
        // An index past the prototype's slot list is treated like a slot with no node; a negative
        // nodeIndex marks a slot without one.
        int nodeIndex = index < upgradeSlots.Count ? upgradeSlots[index].nodeIndex : -1;
        // A node index at or beyond nodeCount also falls back to the installed bit; world.get
        // throws if the stored node handle has gone stale.
        if (nodeIndex >= 0 && nodeIndex < nodeCount)
            return world.get(getNode(nodeIndex))->satisfied;
        return getUpgraded(index);
    }

    public PropHandle getHandleToSelf()
    {
        // slabHeader.index is the 0-based slab index written by Slabs.allocate, and
        // PropStore.allocate builds its handle from the same index and generation, so the two
        // handles match.
        return new PropHandle(slabHeader.index, slabHeader.generation);
    }
}

// One payload per kind of prop, all at offset 0.
[StructLayout(LayoutKind.Explicit)]
public struct PropData
{
    /// <summary>
    /// Writing any one member overwrites the bytes of the others, and PropData is as large as its
    /// largest member.
    /// </summary>
    [FieldOffset(0)] public SlotCrafterPropData slotCrafter;
    [FieldOffset(0)] public RefreshablePropData refreshable;
    [FieldOffset(0)] public StackablePropData stackable;
    [FieldOffset(0)] public CollectablePropData collectable;
    [FieldOffset(0)] public DoorPropData door;
    [FieldOffset(0)] public MultiPartPropData multiPart;
    [FieldOffset(0)] public ResearchNodePropData researchNode;
    [FieldOffset(0)] public DataPanelPropData dataPanel;
    [FieldOffset(0)] public ItemMakerPropData itemMaker;
    [FieldOffset(0)] public UnpackerOutletPropData unpackerOutlet;
    [FieldOffset(0)] public UnpackerPlatformPropData unpackerPlatform;
    [FieldOffset(0)] public AccessServerPropData accessServer;
    [FieldOffset(0)] public JunkPropData junk;
    [FieldOffset(0)] public TelepadPropData telepad;
}

public struct SlotCrafterPropData
{
    public ulong nextMakeTick;
    public int recipe;
    public int slotCount;
    /// <summary>
    /// Bit i of inputs and of outputs is slot i's flag, so at most 64 slots are distinguishable.
    /// </summary>
    public ulong inputs;
    public ulong outputs;

    public bool getInput(int slot)
    {
        return (inputs & (1UL << slot)) != 0;
    }

    public void setInput(int slot, bool value)
    {
        inputs = value ? inputs | (1UL << slot) : inputs & ~(1UL << slot);
    }

    public bool getOutput(int slot)
    {
        return (outputs & (1UL << slot)) != 0;
    }

    public void setOutput(int slot, bool value)
    {
        outputs = value ? outputs | (1UL << slot) : outputs & ~(1UL << slot);
    }
}

public struct RefreshablePropData
{
    public ulong nextRefreshTick;
    public ulong lastOpened;
    public int maxAmount;
    public int amountPerPull;
    public InventoryItemPrototypeId givenItem;
    /// <summary>
    /// Bit i marks index i as collected, read and written with the same shift-and-mask pattern as
    /// Prop.upgraded.
    /// </summary>
    public ulong collected;

    public bool getCollected(int index)
    {
        return (collected & (1UL << index)) != 0;
    }

    public void setCollected(int index, bool value)
    {
        collected = value ? collected | (1UL << index) : collected & ~(1UL << index);
    }
}

public struct StackablePropData
{
    public int stackSize;
    public int maxStackSize;
}

public struct CollectablePropData
{
    public InventoryItemPrototypeId givenItem;
    public int amount;
    public ResearchId requiredId;
    public SectorId sector;
}

public struct DoorPropData
{
    public bool doorOpen;
    public SectorId sector;
    public int accessLevel;
}

public struct MultiPartPropData
{
    /// <summary>
    /// Example: setCollected(2, true) on 0 gives collected = 4, and getCollected(2) then tests 4
    /// &amp; 4.
    /// </summary>
    public ulong collected;

    public bool getCollected(int index)
    {
        return (collected & (1UL << index)) != 0;
    }

    public void setCollected(int index, bool value)
    {
        collected = value ? collected | (1UL << index) : collected & ~(1UL << index);
    }
}

public struct ResearchNodePropData
{
    public ResearchId researchId;
}

public struct DataPanelPropData
{
    public ResearchId researchId1;
    public ResearchId researchId2;
    public ResearchId researchId3;
}

public struct ItemMakerPropData
{
    public ulong nextMakeTick;
    public int storedCount;
    public int maxStored;
    public int connectionCount;
    public int maxInput;
    public int inputCount;
}

public struct UnpackerOutletPropData
{
    public int currentStored;
    public int maxStored;
}

public struct UnpackerPlatformPropData
{
    public ulong nextUnpackTick;
    public bool cycleRunning;
    public int lastEffort;
    public int lastCycleLength;
    public int resourcesStored;
}

// The access server's parts are read back as multiPart.getCollected: same bits, same offset.
public struct AccessServerPropData
{
    /// <summary>
    /// This field must stay first: moving it off offset 0 would stop multiPart.getCollected from
    /// seeing these bits.
    /// </summary>
    public MultiPartPropData parts;
    public ulong nextLevelUpTick;
    public int lastCycleLength;
    public int lastEffort;
    public SectorId sector;

    public void setCollected(int index, bool value)
    {
        parts.setCollected(index, value);
    }
}

public struct JunkPropData
{
    public InventoryItemPrototypeId givenItem;
    public InventoryItemPrototypeId neededItem;
}

public struct TelepadPropData
{
    public int group;
}
