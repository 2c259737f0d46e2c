/*
 * Holds the whole simulation state: pools of props, nodes and connection points, per-sector
 * tables, goal lookups, and a WorldData value with the tick, dirty flags, progress and inventory.
 * get resolves a handle or throws, while tryGet returns null for a stale or unset handle. free
 * removes a prop together with its still-live nodes and their connection points through NodeLogic.
 * The bit-flag structs hold one flag per id as bit 1UL << id of a ulong.
 */
using System;
using System.Collections.Generic;

public unsafe class World
{
    public WorldData data;
    public PropStore props = new PropStore();
    public Slabs<Node> nodes = new Slabs<Node>();
    public Slabs<ConnectionPoint> connectionPoints = new Slabs<ConnectionPoint>();

    public List<PropHandle> goals = new List<PropHandle>();
    public Dictionary<PropHandle, PropHandle> goalSinkToGoalMap = new Dictionary<PropHandle, PropHandle>();
    public Dictionary<PropHandle, PropHandle> decrypterToServerMap = new Dictionary<PropHandle, PropHandle>();
    /// <summary>
    /// These three tables are indexed by (int)SectorId and have eight entries, so a sector value of
    /// 8 or more throws IndexOutOfRangeException.
    /// </summary>
    public int[] maxDoorAccessLevelPerSector = new int[8];
    public int[] sectorAccessLevel = new int[8];
    public bool[] accessServerCracked = new bool[8];

    public Prop* get(PropHandle handle)
    {
        return check(tryGet(handle), "prop");
    }

    public Node* get(NodeHandle handle)
    {
        // Node handles are resolved directly against the node pool, with the same 1-based slot and
        // generation test as the other pools.
        return check(nodes.tryGet(handle.slot, handle.generation), "node");
    }

    public ConnectionPoint* get(ConnectionPointHandle handle)
    {
        return check(tryGet(handle), "connection point");
    }

    public Prop* tryGet(PropHandle handle)
    {
        return props.slabs.tryGet(handle.slot, handle.generation);
    }

    public Prop* tryGet(PropHandle handle, PropPrototypeId expectedPrototype)
    {
        Prop* prop = tryGet(handle);
        // A live prop of another prototype is treated like a stale handle and also gives null.
        return prop != null && prop->prototypeId == expectedPrototype ? prop : null;
    }

    public ConnectionPoint* tryGet(ConnectionPointHandle handle)
    {
        return connectionPoints.tryGet(handle.slot, handle.generation);
    }

    public void free(PropHandle handle)
    {
        // get throws for a stale handle, so freeing the same prop twice fails before anything is
        // released.
        Prop* prop = get(handle);
        for (int i = 0; i < prop->nodeCount; i++)
        {
            NodeHandle node = prop->getNode(i);
            // Node handles that are already stale, e.g. after NodeLogic.removeNode was called on
            // them directly, are skipped rather than making get throw.
            if (nodes.tryGet(node.slot, node.generation) != null)
                NodeLogic.removeNode(this, node);
        }
        // The prop slot is freed last, after its nodes, using the slot minus one as the slab
        // index.
        props.slabs.free(handle.slot - 1);
        data.dirty = true;
    }

    public bool IsAccessServerCracked(SectorId sector)
    {
        return accessServerCracked[(int)sector];
    }

    public int getSectorAccessLevel(SectorId sector)
    {
        return sectorAccessLevel[(int)sector];
    }

    private static T* check<T>(T* pointer, string what) where T : unmanaged
    {
        // One check serves all three get overloads, with the kind of handle named in the message.
        if (pointer == null)
            throw new InvalidOperationException($"null or stale {what} handle");
        return pointer;
    }
}

public struct WorldData
{
    public ulong currentTick;
    /// <summary>
    /// Set by NodeLogic and free whenever props, nodes or links change.
    /// </summary>
    public bool dirty;
    public bool unpackerDirty;
    public bool decrypterDirty;
    public GoalData goalData;
    public ResearchData researchData;
    public ResearchNodesBuilt researchNodesBuilt;
    public Inventory inventory;
}

public struct GoalData
{
    public int mainQuestStage;
    public bool hasBeenToSubstrateMaker;
    public bool hasBeenToLifeSupport;
    public bool hasBeenToSecurity;
    public bool lifeSupportHasBeenOverFirstThreshold;
    public double lifeSupportPointsRemaining;
    public int substratesClaimed;
    public float researchPointsProduced;
}

public struct ResearchData
{
    public ulong unlocked;

    public bool getUnlocked(ResearchId id)
    {
        // ResearchId.Base counts as unlocked even with its bit clear, e.g. unlocked = 0 still
        // gives true for Base.
        return id == ResearchId.Base || (unlocked & (1UL << (int)id)) != 0;
    }

    public void setUnlocked(ResearchId id, bool value)
    {
        unlocked = value ? unlocked | (1UL << (int)id) : unlocked & ~(1UL << (int)id);
    }
}

public struct ResearchNodesBuilt
{
    public ulong built;

    public bool getNodeBuilt(ResearchId id)
    {
        // Unlike ResearchData.getUnlocked, Base has no exception here and reads its bit like any
        // other id.
        return (built & (1UL << (int)id)) != 0;
    }

    public void setNodeBuilt(ResearchId id, bool value)
    {
        built = value ? built | (1UL << (int)id) : built & ~(1UL << (int)id);
    }
}

public unsafe struct Inventory
{
    /// <summary>
    /// One count per item id, with the id cast straight to the index.
    /// </summary>
    private fixed int counts[32];
    /// <summary>
    /// Bit id is set the first time the count is raised, and nothing here clears it.
    /// </summary>
    public ulong seen;

    public int getCount(InventoryItemPrototypeId id)
    {
        return counts[(int)id];
    }

    public bool getSeen(InventoryItemPrototypeId id)
    {
        return (seen & (1UL << (int)id)) != 0;
    }

    public void adjustCount(InventoryItemPrototypeId id, int delta)
    {
        // None changes no count and is never marked seen.
        if (id == InventoryItemPrototypeId.None)
            return;
        // There is no lower bound: adjustCount(id, 5) then adjustCount(id, -7) leaves -2, and the
        // seen bit set by the first call stays set.
        counts[(int)id] += delta;
        if (delta > 0)
            seen |= 1UL << (int)id;
    }
}
