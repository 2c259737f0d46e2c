/*
 * Applies the game rules for props in the simulation World: it builds their nodes and per-type
 * state, handles upgrades, crafting slots, collecting and clearing, and deletion, and computes the
 * rates that drive goals, unpackers and access servers. setupProp seeds the per-type data that
 * later methods read, with ulong.MaxValue standing for a tick that is not scheduled.
 * recalculateGoalAssignments and recalculateDecrypterAssignments rebuild the nearest-target maps
 * that the juice and effort calculations iterate, so those results only reflect the props present
 * at the last rebuild. Player actions check research, inventory counts or slot flags before moving
 * items in world.data.inventory, and the reverse actions refund what the forward ones charged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PropLogic
{
    /// <summary>
    /// Creates one node per prototype node, attaches each to the prop, then seeds the data fields
    /// for the prop's type. Call it after prototypeId, position and rotation are set, because the
    /// switch reads prototypeId and tryDisintegrateJunk relies on it to finish spawning a new prop.
    /// </summary>
    public static unsafe void setupProp(World world, Prop* prop, AllocatorContext allocator)
    {
        PropPrototype prototype = PropPrototypes.instance[prop->prototypeId];

        // Node i belongs to prototype node i, and its owner and indexInOwner let later code get
        // from a node back to its prop and slot, as disconnect and outputPointSatisfied do.
        for (int i = 0; i < prototype.nodes.Count; i++)
        {
            NodeHandle node = NodeLogic.addNode(world, prototype.nodes[i].connections, allocator);
            world.get(node)->owner = prop->getHandleToSelf();
            world.get(node)->indexInOwner = i;

            prop->addNode(node);
        }

        switch (prop->prototypeId)
        {
            case PropPrototypeId.ResearchNode:
                ResearchId researchId = prop->data.researchNode.researchId;
                // If the research has no entry, TryGetValue leaves researchInfo null, so
                // inputFluids is null and every point gets FluidPrototypeId.None.
                Constants.researchDescriptions.TryGetValue(researchId, out ResearchInfo researchInfo);
                FluidPrototypeId[] inputFluids = researchInfo?.inputFluids;
                Node* resNode = world.get(prop->getNode(0));
                for (int i = 0; i < resNode->connectionPointCount; i++)
                {
                    ConnectionPoint* pt = world.get(resNode->getConnectionPoint(i));
                    // Connection points beyond the listed fluids get None. For example, with three
                    // points and two input fluids, points 0 and 1 get those fluids and point 2
                    // gets None.
                    FluidPrototypeId fluid = (inputFluids != null && i < inputFluids.Length) ? inputFluids[i] : FluidPrototypeId.None;
                    pt->setStaticItemType(world, fluid);
                }
                // deleteProp clears this built flag again, so the flag tracks whether a research
                // node for that research currently exists.
                if (researchId != ResearchId.None)
                    world.data.researchNodesBuilt.setNodeBuilt(researchId, true);
                break;
            case PropPrototypeId.PlaceableLamp:
                prop->data.junk.givenItem = InventoryItemPrototypeId.LightUnit;
                break;
            case PropPrototypeId.Consolidator:
                prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
                // Upgrade slot 0 may already be set when setup runs, so the storage cap is chosen
                // to match the cap trySetUpgradeSlot would have set.
                prop->data.itemMaker.maxStored = (prop->getUpgraded(0)) ? Constants.consolidatorStorage * Constants.consolidatorStorageUpgradeMod : Constants.consolidatorStorage;
                break;
            case PropPrototypeId.MattressBurstMaker:
            case PropPrototypeId.MemBooster:
            case PropPrototypeId.GalagadgetFabricator:
            case PropPrototypeId.LootablePanel:
            case PropPrototypeId.OverheadLocker:
                // ulong.MaxValue marks the refresh as unscheduled.
                prop->data.refreshable.nextRefreshTick = ulong.MaxValue;
                break;
            case PropPrototypeId.StackableCrate:
                prop->data.stackable.stackSize = 1;
                prop->data.stackable.maxStackSize = 5;
                break;
            case PropPrototypeId.UnpackerPlatform:
                prop->data.unpackerPlatform.nextUnpackTick = world.data.currentTick;
                prop->data.unpackerPlatform.cycleRunning = false;
                prop->data.unpackerPlatform.lastEffort = 0;
                // Starting at the maximum cycle length matches calculateUnpackerCycleLength(0),
                // which returns UNPACKER_CYCLE_LENGTH_MAX when there is no effort.
                prop->data.unpackerPlatform.lastCycleLength = Constants.UNPACKER_CYCLE_LENGTH_MAX;
                prop->data.unpackerPlatform.resourcesStored = 0;
                break;
            case PropPrototypeId.UnpackerOutlet:
                // 2 is the base of the outlet cap formula in trySetUpgradeSlot, so a fresh outlet
                // with no upgrades matches it.
                prop->data.unpackerOutlet.maxStored = 2;
                prop->data.unpackerOutlet.currentStored = 0;
                break;
            case PropPrototypeId.Fabricator:
            case PropPrototypeId.VoidKeyMaker:
            case PropPrototypeId.Enumerator:
            case PropPrototypeId.Keysmith:
            case PropPrototypeId.SocketStation:
            case PropPrototypeId.TankDrainer:
            case PropPrototypeId.Recycler:
            case PropPrototypeId.BioVat:
                prop->data.slotCrafter.nextMakeTick = ulong.MaxValue;
                // Setting recipe to -1 first makes the next call's equality check fail, so recipe
                // 0 is applied. It also makes getCurrentSlotCrafterRecipe return null during that
                // call's slot cleanup, so nothing is refunded. If the type has no recipe 0, recipe
                // stays -1.
                prop->data.slotCrafter.recipe = -1;
                trySetSlotCrafterRecipe(world, prop, 0);
                break;
            // These types need no extra data at setup.
            case PropPrototypeId.UnpackerBooster:
            case PropPrototypeId.VoidKey:
            case PropPrototypeId.Decrypter:
                break;
            case PropPrototypeId.AccessServer:
                prop->data.accessServer.nextLevelUpTick = ulong.MaxValue;
                prop->data.accessServer.lastCycleLength = 0;
                prop->data.accessServer.lastEffort = 0;
                break;
        }
    }

    /// <summary>
    /// Divides the remaining life support points by the per-second decay. With no LifeSupport goal
    /// the decay is 1e18, so the result is close to zero.
    /// </summary>
    public static double calculateLifeSupportSecondsRemaining(World world)
    {
        double secondsRemainingWithZeroJuice = world.data.goalData.lifeSupportPointsRemaining / calculateLifeSupportDecayPerSecond(world);
        return secondsRemainingWithZeroJuice;
    }

    /// <summary>
    /// Finds the first LifeSupport prop in world.goals and turns the juice its sinks deliver into a
    /// decay rate. More juice means slower decay.
    /// </summary>
    public static unsafe double calculateLifeSupportDecayPerSecond(World world)
    {
        Prop* lifeSupport = null;
        for (int i = 0; i < world.goals.Count; i++)
        {
            Prop* prop = world.tryGet(world.goals[i]);
            if (prop != null && prop->prototypeId == PropPrototypeId.LifeSupport)
            {
                lifeSupport = prop;
                break;
            }
        }

        if (lifeSupport == null)
            return 1e18;

        // Capping juice at lifeSupportMaxRequiredGoalJuice keeps juiceFraction at most 1, so the
        // interpolation never goes past the worst endpoint.
        float juicePerSecond = Math.Min(calculateGoalJuicePerSecond(world, lifeSupport->getHandleToSelf()), Constants.lifeSupportMaxRequiredGoalJuice);
        double juiceFraction = juicePerSecond / (double)Constants.lifeSupportMaxRequiredGoalJuice;

        const double best = Constants.lifeSupportInitialTimeRemaining;
        const double worst = Constants.lifeSupportMaxPossibleTime;
        // This interpolates the cycle length linearly from best to worst, and the decay is best
        // divided by it. At fraction 0 the decay is 1 point per second. At fraction 1 it is
        // best/worst. At 0.5 the length is (best+worst)/2, giving 2·best/(best+worst).
        double interpolatedDecayCycleLength = (best * (1 - juiceFraction)) + (worst * juiceFraction);
        return best / interpolatedDecayCycleLength;
    }

    /// <summary>
    /// Rebuilds world.goals and world.goalSinkToGoalMap from scratch. Both are cleared first, so
    /// the calculations that read them see no stale handles from freed props.
    /// </summary>
    public static unsafe void recalculateGoalAssignments(World world)
    {
        world.goals.Clear();
        world.goalSinkToGoalMap.Clear();

        // Goals are every allocated SubstrateMaker and LifeSupport prop, listed in slab order.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated &&
                (prop->prototypeId == PropPrototypeId.SubstrateMaker ||
                 prop->prototypeId == PropPrototypeId.LifeSupport))
            {
                world.goals.Add(prop->getHandleToSelf());
            }
        }

        // Each allocated EndGoalSink maps to its nearest goal by squared distance. Because the
        // comparison is strict, a tie goes to the goal that comes earlier in world.goals.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (prop->slabHeader.allocated && prop->prototypeId == PropPrototypeId.EndGoalSink)
            {
                double bestDist = double.MaxValue;
                PropHandle bestGoal = PropHandle.Null;

                foreach (var goal in world.goals)
                {
                    Vector3 diff = world.get(goal)->position - prop->position;
                    // Squared distance is enough for choosing the nearest goal and avoids a square
                    // root.
                    double d = diff.sqrMagnitude;

                    if (d < bestDist)
                    {
                        bestDist = d;
                        bestGoal = goal;
                    }
                }

                if (bestGoal != null)
                {
                    world.goalSinkToGoalMap[prop->getHandleToSelf()] = bestGoal;
                }
            }
        }
    }

    /// <summary>
    /// Lists the six prop types that recalculateMaxDoorAccessLevels treats as doors. Any other id
    /// returns false.
    /// </summary>
    private static bool IsDoor(PropPrototypeId id)
    {
        switch (id)
        {
            case PropPrototypeId.DoorSingleItem:
            case PropPrototypeId.DoorMaint:
            case PropPrototypeId.DoorGarageItem:
            case PropPrototypeId.DoorHatch:
            case PropPrototypeId.DoorSingleGlass:
            case PropPrototypeId.DoorTriplePanel:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Stores, for each sector, the highest accessLevel among allocated doors in that sector.
    /// Sectors with no doors stay at 0, doors whose sector is SectorId.None are ignored, and a
    /// negative level never lowers a sector below 0.
    /// </summary>
    public static unsafe void recalculateMaxDoorAccessLevels(World world)
    {
        // Clear
        for (int s = 0; s < world.maxDoorAccessLevelPerSector.Length; s++)
            world.maxDoorAccessLevelPerSector[s] = 0;

        // Scan all doors
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || !IsDoor(prop->prototypeId))
                continue;

            SectorId sector = prop->data.door.sector;
            if (sector == SectorId.None)
                continue;

            int level = prop->data.door.accessLevel;
            // The SectorId value is used directly as the index, so every door sector must be
            // within the array's length.
            if (level > world.maxDoorAccessLevelPerSector[(int)sector])
                world.maxDoorAccessLevelPerSector[(int)sector] = level;
        }
    }

    /// <summary>
    /// Research points per second are the goal juice of the first SubstrateMaker in world.goals. If
    /// there is none, the handle stays PropHandle.Null.
    /// </summary>
    public static unsafe float calculateResearchPointsProducedPerSecond(World world)
    {
        PropHandle substrateMakerHandle = PropHandle.Null;
        for (int i = 0; i < world.goals.Count; i++)
        {
            Prop* prop = world.tryGet(world.goals[i]);
            if (prop != null && prop->prototypeId == PropPrototypeId.SubstrateMaker)
            {
                substrateMakerHandle = world.goals[i];
                break;
            }
        }
        return calculateGoalJuicePerSecond(world, substrateMakerHandle);
    }

    /// <summary>
    /// Uses the same search as calculateResearchPointsProducedPerSecond and returns PropHandle.Null
    /// when world.goals has no SubstrateMaker.
    /// </summary>
    public static unsafe PropHandle SubstrateHandle(World world)
    {
        PropHandle substrateMakerHandle = PropHandle.Null;
        for (int i = 0; i < world.goals.Count; i++)
        {
            Prop* prop = world.tryGet(world.goals[i]);
            if (prop != null && prop->prototypeId == PropPrototypeId.SubstrateMaker)
            {
                substrateMakerHandle = world.goals[i];
                break;
            }
        }
        return substrateMakerHandle;
    }

    /// <summary>
    /// Adds up the value of every satisfied node on each sink that goalSinkToGoalMap assigns to
    /// goalConsumer, so the map must be current (see recalculateGoalAssignments).
    /// </summary>
    public static unsafe float calculateGoalJuicePerSecond(World world, PropHandle goalConsumer)
    {
        // The sum starts at 5e-05 rather than zero, so a consumer with no satisfied sinks still
        // returns that baseline.
        float juicePerSec = 5e-05f;
        foreach (var kvp in world.goalSinkToGoalMap)
        {
            Prop* goalSinkProp = world.get(kvp.Key);
            if (world.goalSinkToGoalMap[goalSinkProp->getHandleToSelf()] != goalConsumer) continue;

            for (int j = 0; j < goalSinkProp->nodeCount; j++)
            {
                Node* node = world.get(goalSinkProp->getNode(j));
                if (node->satisfied)
                {
                    // A node's value comes from goalSinkNodeValues, indexed by the static item
                    // type of the node's first connection point.
                    float nodeValue = Constants.goalSinkNodeValues[world.get(node->getConnectionPoint(0))->staticItemType];
                    if (goalSinkProp->getUpgraded(0))
                        nodeValue *= 2;
                    if (goalSinkProp->getUpgraded(1))
                        nodeValue *= 2;
                    // The value is divided once for each substrate claimed, so it shrinks
                    // geometrically. If the factor were 2, a node worth 4 with both upgrades (16)
                    // would give 4 after two claims.
                    for (int d = 0; d < world.data.goalData.substratesClaimed; d++)
                        nodeValue /= Constants.substrateIncrementalIncreaseFactor;
                    juicePerSec += nodeValue;
                }
            }
        }
        return juicePerSec;
    }

    /// <summary>
    /// Uses the same sink scan as calculateGoalJuicePerSecond but sums integer values. It has no
    /// baseline and no per-substrate reduction, so only the two doubling upgrades apply.
    /// </summary>
    public static unsafe int calculateEffortProvided(World world, PropHandle goalConsumer)
    {
        int effort = 0;
        foreach (var kvp in world.goalSinkToGoalMap)
        {
            Prop* goalSinkProp = world.get(kvp.Key);
            if (world.goalSinkToGoalMap[goalSinkProp->getHandleToSelf()] != goalConsumer) continue;

            for (int j = 0; j < goalSinkProp->nodeCount; j++)
            {
                Node* node = world.get(goalSinkProp->getNode(j));
                if (node->satisfied)
                {
                    int nodeValue = Constants.goalSinkNodeValues[world.get(node->getConnectionPoint(0))->staticItemType];
                    if (goalSinkProp->getUpgraded(0))
                        nodeValue *= 2;
                    if (goalSinkProp->getUpgraded(1))
                        nodeValue *= 2;
                    effort += nodeValue;
                }
            }
        }
        return effort;
    }

    /// <summary>
    /// Decides whether a satisfied input point is drawing its fluid. An unsatisfied point never
    /// consumes, and a point on a ResearchNode always consumes.
    /// </summary>
    public static unsafe bool inputPointConsuming(World world, ConnectionPoint* point)
    {
        if (!point->satisfied)
            return false;

        Node* node = world.get(point->owner);
        Prop* prop = world.tryGet(node->owner);

        if (prop != null && prop->prototypeId == PropPrototypeId.ResearchNode)
            return true;

        bool hasInputs = false;
        bool anyInputConsuming = false;
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle cpHandle = node->getConnectionPoint(i);
            ConnectionPoint* cp = world.get(cpHandle);
            if (cp->connectionType == ConnectionPointType.Input)
            {
                hasInputs = true;
                if (cp->consuming)
                    anyInputConsuming = true;
            }
        }

        // The point consumes if any input on the same node is marked consuming. A node with no
        // inputs at all also counts as consuming.
        return anyInputConsuming || !hasInputs;
    }

    /// <summary>
    /// Decides whether an output point delivers. Some prop types answer from upgrades or research;
    /// the others deliver only when every input on the node is satisfied. A node with no inputs
    /// delivers.
    /// </summary>
    public static unsafe bool outputPointSatisfied(World world, ConnectionPoint* point)
    {
        Node* node = world.get(point->owner);
        Prop* prop = world.tryGet(node->owner);
        // A node with no prop gets PropPrototypeId.None, which skips the switch and uses the input
        // check.
        PropPrototypeId type = prop != null ? prop->prototypeId : PropPrototypeId.None;

        switch (type)
        {
            case PropPrototypeId.BioVat:
            case PropPrototypeId.NanitePress:
                // Spark output only carries the embedded Spark when a Spark input is also connected
                if (point->staticItemType == FluidPrototypeId.Spark)
                    return hasConnectedSparkInput(world, node);
                break;
            case PropPrototypeId.SourceSpark:
            case PropPrototypeId.SourceMultiOperations:
                // On these sources, output i is enabled by upgrade slot i.
                return prop->getUpgraded(point->indexInOwner);
            case PropPrototypeId.SourceMulti:
                // On SourceMulti, output 0 is always on, and output i is enabled by upgrade slot
                // i-1. For example, output 2 depends on slot 1.
                if (point->indexInOwner == 0) return true;
                return prop->getUpgraded(point->indexInOwner - 1);
            case PropPrototypeId.ResearchNode:
                return world.data.researchData.getUnlocked(prop->data.researchNode.researchId);
        }

        // Non-Spark outputs of BioVat and NanitePress also reach this check after the break.
        bool allInputsSatisfied = true;
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle cpHandle = node->getConnectionPoint(i);
            ConnectionPoint* cp = world.get(cpHandle);
            if (cp->connectionType == ConnectionPointType.Input && !cp->satisfied)
            {
                allInputsSatisfied = false;
                break;
            }
        }

        return allInputsSatisfied;
    }

    /// <summary>
    /// Returns true only when the node has an input that is satisfied and carries Spark.
    /// </summary>
    private static unsafe bool hasConnectedSparkInput(World world, Node* node)
    {
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
            if (cp->satisfied && cp->connectionType == ConnectionPointType.Input &&
                cp->staticItemType == FluidPrototypeId.Spark)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Collects part `index` of a prop. Inventory and research are read and changed through
    /// PiperMain.p.game.world, not through the world argument.
    /// </summary>
    public static unsafe void tryCollectPart(World world, Prop* prop, int index)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.MattressBurstMaker:
            case PropPrototypeId.MemBooster:
            case PropPrototypeId.GalagadgetFabricator:
            case PropPrototypeId.LootablePanel:
            case PropPrototypeId.OverheadLocker:
                // For these types, a part pays out only while its collected flag is set.
                // Collecting clears the flag and grants amountPerPull of givenItem.
                if (!prop->data.refreshable.getCollected(index))
                    break;
                prop->data.refreshable.setCollected(index, false);
                PiperMain.p.game.world.data.inventory.adjustCount(prop->data.refreshable.givenItem, prop->data.refreshable.amountPerPull);
                break;
            case PropPrototypeId.AccessServer:
                {
                    // Each part has an entry in multiPartCollectableMap, indexed by prototype and
                    // then by part index. The entry gives the research required, the item needed,
                    // and the item and amount obtained.
                    var multiPartInfo = Constants.multiPartCollectableMap[prop->prototypeId][index];
                    bool unlocked = PiperMain.p.game.world.data.researchData.getUnlocked(multiPartInfo.requiredResearchId);
                    bool paid = multiPartInfo.neededItem == InventoryItemPrototypeId.None
                        || PiperMain.p.game.world.data.inventory.getCount(multiPartInfo.neededItem) > 0;
                    // A part can be collected when its research is unlocked and either no item is
                    // needed or at least one is held. The needed item is removed, one at a time,
                    // only when an obtainedItem is granted.
                    if (unlocked && paid)
                    {
                        prop->data.accessServer.setCollected(index, true);
                        if (multiPartInfo.obtainedItem != InventoryItemPrototypeId.None)
                        {
                            PiperMain.p.game.world.data.inventory.adjustCount(multiPartInfo.obtainedItem, multiPartInfo.obtainedAmount);
                            PiperMain.p.game.world.data.inventory.adjustCount(multiPartInfo.neededItem, -1);
                        }
                    }
                    break;
                }
            default:
                // Other prop types follow the same rules as AccessServer but store the flag in
                // data.multiPart.
                var multiPartCollectables = Constants.multiPartCollectableMap[prop->prototypeId][index];
                bool unlockedGeneric = PiperMain.p.game.world.data.researchData.getUnlocked(multiPartCollectables.requiredResearchId);
                bool paidGeneric = multiPartCollectables.neededItem == InventoryItemPrototypeId.None
                    || PiperMain.p.game.world.data.inventory.getCount(multiPartCollectables.neededItem) > 0;
                if (unlockedGeneric && paidGeneric)
                {
                    prop->data.multiPart.setCollected(index, true);
                    if (multiPartCollectables.obtainedItem != InventoryItemPrototypeId.None)
                    {
                        PiperMain.p.game.world.data.inventory.adjustCount(multiPartCollectables.obtainedItem, multiPartCollectables.obtainedAmount);
                        PiperMain.p.game.world.data.inventory.adjustCount(multiPartCollectables.neededItem, -1);
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Sets or clears upgrade slot `index`. Setting it needs the slot's research (if any) and the
    /// item cost (if any), and then charges the items. Clearing it refunds the same quantity
    /// without checking research. Each direction then adjusts the prop's type-specific state and
    /// marks world data dirty.
    /// </summary>
    public static unsafe void trySetUpgradeSlot(World world, Prop* prop, int index, bool upgraded)
    {
        var proto = PropPrototypes.instance[prop->prototypeId];
        var slotProto = proto.upgradeSlots[index];
        var itemId = slotProto.itemType;
        var amountRequired = slotProto.itemQuantity;
        bool researchSatisfied = slotProto.researchId == ResearchId.None
            || world.data.researchData.getUnlocked(slotProto.researchId);

        // The current state is checked first, so setting an already upgraded slot or clearing an
        // empty one does nothing and never charges or refunds twice.
        if (upgraded && !prop->getUpgraded(index) && researchSatisfied)
        {
            // A slot whose item is None costs nothing and passes even if the inventory count is
            // too low.
            if (world.data.inventory.getCount(itemId) >= amountRequired || itemId == InventoryItemPrototypeId.None)
            {
                prop->setUpgraded(index, true);

                if (itemId != InventoryItemPrototypeId.None)
                    world.data.inventory.adjustCount(itemId, -amountRequired);
                world.data.dirty = true;

                switch (prop->prototypeId)
                {
                    case PropPrototypeId.Consolidator:
                        // The upgraded cap replaces the base storage, and nextMakeTick is reset to
                        // unscheduled.
                        prop->data.itemMaker.maxStored = Constants.consolidatorStorage * Constants.consolidatorStorageUpgradeMod;
                        prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
                        break;
                    case PropPrototypeId.LootablePanel:
                    case PropPrototypeId.OverheadLocker:
                        // lastOpened is set refreshableAutoCloseTime ticks into the future.
                        // Clearing the upgrade later sets it back to ulong.MaxValue.
                        prop->data.refreshable.lastOpened = world.data.currentTick + Constants.refreshableAutoCloseTime;
                        break;
                    case PropPrototypeId.UnpackerPlatform:
                        // On an unpacker platform, only slot 0 affects unpacking
                        // (calculateBoosterEffort reads it), so other slots do not set
                        // unpackerDirty.
                        if (index == 0)
                            world.data.unpackerDirty = true;
                        break;
                    case PropPrototypeId.UnpackerBooster:
                        world.data.unpackerDirty = true;
                        break;
                    case PropPrototypeId.UnpackerOutlet:
                        // The cap doubles for each of upgrade slots 0 and 1, giving 2, 4 or 8.
                        prop->data.unpackerOutlet.maxStored = 2 * (prop->getUpgraded(0) ? 2 : 1) * (prop->getUpgraded(1) ? 2 : 1);
                        break;
                    case PropPrototypeId.Decrypter:
                    case PropPrototypeId.AccessServer:
                        world.data.decrypterDirty = true;
                        break;
                }
            }
        }
        else if (!upgraded && prop->getUpgraded(index))
        {
            // The refund matches the item cost charged when the slot was set.
            prop->setUpgraded(index, false);
            if (itemId != InventoryItemPrototypeId.None)
                world.data.inventory.adjustCount(itemId, amountRequired);
            world.data.dirty = true;

            switch (prop->prototypeId)
            {
                case PropPrototypeId.Consolidator:
                    // Stored items are collected before the cap shrinks, so nothing above the base
                    // storage is left behind.
                    tryCollectItems(world, prop);
                    prop->data.itemMaker.maxStored = Constants.consolidatorStorage;
                    prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
                    break;
                case PropPrototypeId.LootablePanel:
                case PropPrototypeId.OverheadLocker:
                    prop->data.refreshable.lastOpened = ulong.MaxValue;
                    break;
                case PropPrototypeId.UnpackerPlatform:
                    if (index == 0)
                        world.data.unpackerDirty = true;
                    break;
                case PropPrototypeId.UnpackerBooster:
                    world.data.unpackerDirty = true;
                    // If the slot names a valid node, every connection point on that node is
                    // disconnected. Each disconnect refunds Obtainium for the pipe length.
                    if (slotProto.nodeIndex >= 0 && prop->nodeCount > slotProto.nodeIndex)
                    {
                        Node* node = world.get(prop->getNode(slotProto.nodeIndex));
                        for (int i = 0; i < node->connectionPointCount; i++)
                        {
                            ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
                            disconnect(world, cp);
                        }
                    }
                    break;
                case PropPrototypeId.UnpackerOutlet:
                    {
                        int newMax = 2 * (prop->getUpgraded(0) ? 2 : 1) * (prop->getUpgraded(1) ? 2 : 1);
                        prop->data.unpackerOutlet.maxStored = newMax;
                        // Anything stored above the new cap is returned as Cluster items. For
                        // example, if 7 are stored and the cap drops to 4, 3 are added to the
                        // inventory.
                        if (prop->data.unpackerOutlet.currentStored > newMax)
                        {
                            int excess = prop->data.unpackerOutlet.currentStored - newMax;
                            world.data.inventory.adjustCount(InventoryItemPrototypeId.Cluster, excess);
                            prop->data.unpackerOutlet.currentStored = newMax;
                        }
                        break;
                    }
                case PropPrototypeId.Decrypter:
                    {
                        world.data.decrypterDirty = true;
                        if (slotProto.nodeIndex >= 0 && prop->nodeCount > slotProto.nodeIndex)
                        {
                            Node* decrypterNode = world.get(prop->getNode(slotProto.nodeIndex));
                            for (int i = 0; i < decrypterNode->connectionPointCount; i++)
                            {
                                ConnectionPoint* cp = world.get(decrypterNode->getConnectionPoint(i));
                                disconnect(world, cp);
                            }
                        }
                        break;
                    }
                case PropPrototypeId.AccessServer:
                    world.data.decrypterDirty = true;
                    break;
            }
        }
    }

    /// <summary>
    /// Buys one unit of an item for its recipe cost in Obtainium. Nothing happens if the item has
    /// no prototype or the player cannot afford it.
    /// </summary>
    public static void tryBuyItem(World world, InventoryItemPrototypeId itemId)
    {
        var proto = InventoryItemPrototypes.instance[itemId];
        if (proto == null)
            return;

        if (world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium) >= proto.recipe.cost)
        {
            world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, proto.recipe.cost * -1);
            world.data.inventory.adjustCount(itemId, +1);
        }
    }

    /// <summary>
    /// Loads or unloads one slot's input under the current recipe. Loading charges inputAmount of
    /// inputId only if enough is held. Unloading refunds it. Repeating a call that matches the
    /// slot's current state does nothing.
    /// </summary>
    public static unsafe void trySetSlotCrafterInput(World world, Prop* prop, int slotIndex, bool value)
    {
        SlotCrafterRecipe recipe = getCurrentSlotCrafterRecipe(prop);
        if (recipe == null) return;

        if (value)
        {
            if ((prop->data.slotCrafter.getInput(slotIndex))) return;
            if (world.data.inventory.getCount(recipe.inputId) >= recipe.inputAmount)
            {
                world.data.inventory.adjustCount(recipe.inputId, -recipe.inputAmount);
                prop->data.slotCrafter.setInput(slotIndex, true);
            }
        }
        else
        {
            if (!prop->data.slotCrafter.getInput(slotIndex)) return;
            world.data.inventory.adjustCount(recipe.inputId, recipe.inputAmount);
            prop->data.slotCrafter.setInput(slotIndex, false);
        }
    }

    /// <summary>
    /// Adds the recipe's output to the inventory and clears the slot's output flag. It does nothing
    /// when there is no recipe or no output.
    /// </summary>
    public static unsafe void tryCollectSlotCrafterOutput(World world, Prop* prop, int slotIndex)
    {
        SlotCrafterRecipe recipe = getCurrentSlotCrafterRecipe(prop);
        if (recipe == null) return;
        if (!prop->data.slotCrafter.getOutput(slotIndex)) return;

        world.data.inventory.adjustCount(recipe.outputId, recipe.outputAmount);
        prop->data.slotCrafter.setOutput(slotIndex, false);
    }

    /// <summary>
    /// Handles one click on a slot. If the slot has output, the output is collected. If it is
    /// empty, the input is loaded. If it has only an input, that input is returned, except in
    /// pressure mode, where a loaded input stays.
    /// </summary>
    public static unsafe void trySlotCrafterSlotInteract(World world, Prop* prop, int slotIndex)
    {
        if (slotIndex >= prop->data.slotCrafter.slotCount) return;
        SlotCrafterRecipe recipe = getCurrentSlotCrafterRecipe(prop);
        if (recipe == null) return;

        bool hasOutput = prop->data.slotCrafter.getOutput(slotIndex);
        bool hasInput = prop->data.slotCrafter.getInput(slotIndex);
        // A recipe with no input item counts as pressure mode.
        bool recipeUsesPressure = recipe.inputId == InventoryItemPrototypeId.None;

        if (hasOutput)
        {
            // Output is collected first so the slot is clear before pressure mode loads the next
            // input.
            tryCollectSlotCrafterOutput(world, prop, slotIndex);
            // Pressure mode: collecting also starts the next craft (pressure always present)
            if (recipeUsesPressure)
                trySetSlotCrafterInput(world, prop, slotIndex, true);
        }
        else if (!hasInput || !recipeUsesPressure)
        {
            // Passing !hasInput toggles the input: it loads an empty slot and unloads a loaded one
            // (the latter only in item mode).
            trySetSlotCrafterInput(world, prop, slotIndex, !hasInput);
        }
    }

    /// <summary>
    /// Switches recipes. Every slot is emptied under the old recipe, with outputs collected and
    /// inputs refunded, before the new index is stored. Switching to the current index, or to an
    /// index with no recipe, does nothing.
    /// </summary>
    public static unsafe void trySetSlotCrafterRecipe(World world, Prop* prop, int recipeIndex)
    {
        if (recipeIndex == prop->data.slotCrafter.recipe) return;
        SlotCrafterRecipe newRecipe = getSlotCrafterRecipe(prop, recipeIndex);
        if (newRecipe == null) return;

        // Return inputs and collect outputs from all slots
        for (int i = 0; i < prop->data.slotCrafter.slotCount; i++)
        {
            // Slot cleanup must run before recipe changes, because both helpers look up the recipe
            // from the stored index.
            tryCollectSlotCrafterOutput(world, prop, i);
            trySetSlotCrafterInput(world, prop, i, false);
        }

        // Update recipe and configure ports
        prop->getNode(0).p->getConnectionPoint(0).p->setStaticItemType(world, newRecipe.requiredFluid);
        prop->data.slotCrafter.recipe = recipeIndex;
        // The slot count follows the new recipe, and connection point 0 of node 0 is retyped to
        // the fluid the recipe requires.
        prop->data.slotCrafter.slotCount = newRecipe.slotsAvailable;
    }

    /// <summary>
    /// Moves a Consolidator's stored Obtainium into the inventory and sets its next make tick to
    /// unscheduled. Other types, and a Consolidator holding nothing, are left unchanged.
    /// </summary>
    public static unsafe void tryCollectItems(World world, Prop* prop)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.Consolidator:
                if (prop->data.itemMaker.storedCount == 0)
                    break;
                world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, prop->data.itemMaker.storedCount);
                prop->data.itemMaker.storedCount = 0;
                prop->data.itemMaker.nextMakeTick = ulong.MaxValue;
                break;
        }
    }
    /// <summary>
    /// Grants amount times the item's stackMod. For example, an amount of 3 with a stackMod of 5
    /// adds 15.
    /// </summary>
    public static unsafe void CollectCollectable(World world, Prop* prop)
    {
        InventoryItemPrototypeId item = prop->data.collectable.givenItem;
        int amount = prop->data.collectable.amount;

        var proto = InventoryItemPrototypes.instance[item];
        world.data.inventory.adjustCount(item, proto.stackMod * amount);
    }

    /// <summary>
    /// Tries to clear junk-like props and returns true if they were cleared. Small junk is free or
    /// costs one neededItem. Large junk costs one DisintegratorCharge and gives 60 Obtainium.
    /// Refreshable containers are emptied and replaced by a spawned prop.
    /// </summary>
    public static unsafe bool tryDisintegrateJunk(World world, Prop* prop, AllocatorContext allocator)
    {
        switch (prop->prototypeId)
        {
            case PropPrototypeId.JunkObject:
                // Junk cleared with a required item, or for free when none is required
                if (prop->data.junk.neededItem == InventoryItemPrototypeId.None)
                {
                    // Only item ids greater than None are granted, so junk with no given item just
                    // clears.
                    if (prop->data.junk.givenItem > InventoryItemPrototypeId.None)
                        world.data.inventory.adjustCount(prop->data.junk.givenItem, 1);
                    return true;
                }
                else if (world.data.inventory.getCount(prop->data.junk.neededItem) > 0)
                {
                    world.data.inventory.adjustCount(prop->data.junk.neededItem, -1);
                    if (prop->data.junk.givenItem > InventoryItemPrototypeId.None)
                        world.data.inventory.adjustCount(prop->data.junk.givenItem, 1);
                    return true;
                }
                break;
            case PropPrototypeId.JunkObject_5x5x5:
            case PropPrototypeId.JunkObject_3x3x3:
                // Junk cleared by spending a disintegrator charge
                if (world.data.inventory.getCount(InventoryItemPrototypeId.DisintegratorCharge) > 0)
                {
                    world.data.inventory.adjustCount(InventoryItemPrototypeId.DisintegratorCharge, -1);
                    world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, 60);
                    return true;
                }
                break;
            case PropPrototypeId.MattressBurstMaker:
            case PropPrototypeId.MemBooster:
            case PropPrototypeId.GalagadgetFabricator:
            case PropPrototypeId.LootablePanel:
            case PropPrototypeId.OverheadLocker:
                // Every part up to maxAmount goes through tryCollectPart, so anything still
                // waiting is paid out before 30 Obtainium is added.
                for (int i = 0; i < prop->data.refreshable.maxAmount; i++)
                    tryCollectPart(world, prop, i);
                world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, 30);
                Prop* fakePanelProp = world.get(world.props.allocate(allocator));
                // The spawned SourceSmall prop sits at the same position, turned -90 degrees about
                // x. setupProp then creates its nodes, so this branch always returns true.
                Vector3 fakePanelRotation = prop->eulerRotation + new Vec3f(-90f, 0f, 0f);
                fakePanelProp->prototypeId = PropPrototypeId.SourceSmall;
                fakePanelProp->position = prop->position;
                fakePanelProp->eulerRotation = fakePanelRotation;
                setupProp(world, fakePanelProp, allocator);
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns only 0 or 1: 1 once the produced points reach juicePerSubstrate.
    /// </summary>
    public static int getAvailableSubstrates(World world)
    {
        if (world.data.goalData.researchPointsProduced >= Constants.juicePerSubstrate)
            return 1;
        return 0;
    }

    /// <summary>
    /// Divides the remaining points by the current rate. The result is negative once produced
    /// points pass juicePerSubstrate.
    /// </summary>
    public static double GetSecondsUntilNextSubstrate(World world)
    {
        float remainingToNextSubstrate = Constants.juicePerSubstrate - world.data.goalData.researchPointsProduced;
        float researchPointsPerSecond = calculateResearchPointsProducedPerSecond(world);
        double secondsUntilNextTick = remainingToNextSubstrate / researchPointsPerSecond;
        return secondsUntilNextTick;
    }

    /// <summary>
    /// The completion fraction can go above 1 when more than juicePerSubstrate has been produced.
    /// </summary>
    public static float GetNextSubstrateCompletion(World world)
    {
        return world.data.goalData.researchPointsProduced
            / Constants.juicePerSubstrate;
    }

    /// <summary>
    /// Removes a prop completely. Its research flag is cleared, every connection point is
    /// disconnected (refunding pipe Obtainium), each node is removed, and finally the prop's handle
    /// is freed.
    /// </summary>
    public static unsafe void deleteProp(World world, Prop* prop)
    {
        if (prop->prototypeId == PropPrototypeId.ResearchNode)
            world.data.researchNodesBuilt.setNodeBuilt(prop->data.researchNode.researchId, false);

        // Points are disconnected before their node is removed, so disconnect can still read the
        // node's owner to find both prop positions.
        for (int i = 0; i < prop->nodeCount; i++)
        {
            NodeHandle nodeHandle = prop->getNode(i);
            Node* node = world.get(nodeHandle);
            for (int k = 0; k < node->connectionPointCount; k++)
            {
                ConnectionPointHandle cpHandle = node->getConnectionPoint(k);
                ConnectionPoint* cp = world.get(cpHandle);
                disconnect(world, cp);
            }
            NodeLogic.removeNode(world, nodeHandle);
        }
        world.free(prop->getHandleToSelf());
    }

    /// <summary>
    /// Breaks a point's link if it has one. It refunds Obtainium equal to the rounded-up distance
    /// between the two owning props, then frees either end if it is an unused intermediate pipe
    /// sphere.
    /// </summary>
    public static unsafe void disconnect(World world, ConnectionPoint* point)
    {
        ConnectionPoint* otherPoint = world.tryGet(point->connectedTo);
        if (otherPoint != null)
        {
            NodeLogic.disconnect(world, point);
            Vec3f connectionPos = world.get(world.get(point->owner)->owner)->position;
            Vec3f otherPos = world.get(world.get(otherPoint->owner)->owner)->position;
            // The distance is rounded up. For example, props 3.2 apart refund 4 Obtainium.
            var dist = (int)Math.Ceiling((connectionPos - otherPos).magnitude);
            world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, dist);

            PropHandle propHandle = world.get(point->owner)->owner;
            PropHandle otherPropHandle = world.get(otherPoint->owner)->owner;
            // The link is already broken at this point, so a sphere whose last connection was this
            // one is now free to be collected.
            garbageCollectUnusedIntermediatePipeNode(world, propHandle);
            garbageCollectUnusedIntermediatePipeNode(world, otherPropHandle);
        }
    }

    /// <summary>
    /// Frees an IntermediatePipeSphere whose node has no connected points left. Any other prop, or
    /// a sphere still in use, is kept.
    /// </summary>
    private static unsafe void garbageCollectUnusedIntermediatePipeNode(World world, PropHandle propHandle)
    {
        Prop* prop = world.tryGet(propHandle);
        if (prop == null || prop->prototypeId != PropPrototypeId.IntermediatePipeSphere) return;
        Node* node = world.get(prop->getNode(0));
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle cpHandle = node->getConnectionPoint(i);
            if (world.tryGet(world.get(cpHandle)->connectedTo) != null)
                return;
        }

        world.free(prop->getHandleToSelf());
    }

    /// <summary>
    /// Sums the effort from every satisfied UnpackerBooster within UNPACKER_BOOSTER_MAX_DISTANCE of
    /// the platform. Each booster counts only its first input point, valued from
    /// unpackerBoosterNodeValues.
    /// </summary>
    public static unsafe int calculateBoosterEffort(World world, Prop* platform)
    {
        int effort = 0;
        float maxDistSq = Constants.UNPACKER_BOOSTER_MAX_DISTANCE * Constants.UNPACKER_BOOSTER_MAX_DISTANCE;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated || prop->prototypeId != PropPrototypeId.UnpackerBooster)
                continue;
            if ((prop->position - platform->position).sqrMagnitude > maxDistSq)
                continue;
            if (prop->nodeCount == 0)
                continue;

            Node* node = world.get(prop->getNode(0));
            if (!node->satisfied) continue;

            for (int j = 0; j < node->connectionPointCount; j++)
            {
                ConnectionPoint* cp = world.get(node->getConnectionPoint(j));
                if (cp->connectionType != ConnectionPointType.Input) continue;

                // If that first input's type has no value, the booster adds nothing. The loop also
                // stops after the first input either way.
                if (!Constants.unpackerBoosterNodeValues.TryGetValue(cp->staticItemType, out int value))
                    break;

                // Each upgrade counts only when it is both set and satisfied, and each doubles the
                // value, so one booster can give up to four times its base value.
                if (prop->getUpgraded(0) && prop->getUpgradeSatisfied(world, 0)) value *= 2;
                if (prop->getUpgraded(1) && prop->getUpgradeSatisfied(world, 1)) value *= 2;
                effort += value;
                break;
            }
        }
        // Platform upgrade 0 multiplies the total by 1.5 and truncates it. For example, 5 becomes
        // 7.
        if (platform->getUpgraded(0))
            effort = (int)(effort * 1.5f);
        return effort;
    }

    /// <summary>
    /// Maps effort to a cycle length that falls from UNPACKER_CYCLE_LENGTH_MAX at zero effort
    /// toward UNPACKER_CYCLE_LENGTH_MIN as effort grows.
    /// </summary>
    public static int calculateUnpackerCycleLength(int effort)
    {
        const int minCycleLength = Constants.UNPACKER_CYCLE_LENGTH_MIN;
        const int maxCycleLength = Constants.UNPACKER_CYCLE_LENGTH_MAX;
        const float effortToReach50Percent = Constants.UNPACKER_EFFORT_TO_REACH_50_PERCENT;
        float cycleLengthRange = maxCycleLength - (float)minCycleLength;
        // The length is min + range·E/(effort+E). At effort 0 this is the maximum. At effort E it
        // is min + range/2. Doubling effort never halves the remaining range exactly, because the
        // fraction part is truncated to an int.
        return minCycleLength + (int)(cycleLengthRange * effortToReach50Percent / (effort + effortToReach50Percent));
    }

    /// <summary>
    /// Uses the same hyperbolic formula as calculateUnpackerCycleLength, but with limits and the
    /// half-way effort taken from the level config.
    /// </summary>
    public static int calculateAccessServerCycleLength(AccessServerLevelConfig config, int effort)
    {
        float cycleLengthRange = config.maxCycleLength - (float)config.minCycleLength;
        return config.minCycleLength + (int)(cycleLengthRange * config.effortToReach50Percent / (effort + config.effortToReach50Percent));
    }

    /// <summary>
    /// Sums the effort of the decrypters that decrypterToServerMap assigns to this server, and adds
    /// 1 for the server itself. The map must be current (see recalculateDecrypterAssignments).
    /// </summary>
    public static unsafe int calculateDecrypterEffort(World world, Prop* accessServer)
    {
        PropHandle handle = accessServer->getHandleToSelf();

        // A server without upgrade slot 0 receives no effort
        bool serverUpgraded = accessServer->getUpgraded(0);
        // Without server upgrade 0, the result is 0 even if decrypters are assigned.
        if (!serverUpgraded)
            return 0;

        int effort = 0;

        // Iterate all Decrypter nodes assigned to this server
        foreach (var kvp in world.decrypterToServerMap)
        {
            if (kvp.Value != handle) continue;

            Prop* decrypterProp = world.tryGet(kvp.Key);
            if (decrypterProp == null || decrypterProp->nodeCount == 0) continue;

            Node* node = world.get(decrypterProp->getNode(0));
            if (!node->satisfied) continue;

            ConnectionPoint* inputPoint = null;
            for (int i = 0; i < node->connectionPointCount; i++)
            {
                ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
                if (cp->connectionType == ConnectionPointType.Input)
                {
                    inputPoint = cp;
                    break;
                }
            }
            if (inputPoint == null) continue;

            // A decrypter counts only the first input point on node 0, and only when that input's
            // type has a value. Otherwise it is skipped. For example, values 3 and 3, with one of
            // them doubled, give 3+6+1 = 10.
            if (!Constants.decrypterNodeValues.TryGetValue(inputPoint->staticItemType, out int value))
                continue;

            if (decrypterProp->getUpgraded(0) && decrypterProp->getUpgradeSatisfied(world, 0))
                value *= 2;

            effort += value;
        }

        // Upgrade slot 0 also adds 1 to the server's own pool
        if (serverUpgraded) effort += 1;

        return effort;
    }

    /// <summary>
    /// Rebuilds decrypterToServerMap, assigning each allocated Decrypter to the nearest allocated
    /// AccessServer by squared distance.
    /// </summary>
    public static unsafe void recalculateDecrypterAssignments(World world)
    {
        world.decrypterToServerMap.Clear();

        List<PropHandle> accessServers = new List<PropHandle>();
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated) continue;
            if (prop->prototypeId == PropPrototypeId.AccessServer)
                accessServers.Add(prop->getHandleToSelf());
        }

        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated) continue;
            if (prop->prototypeId != PropPrototypeId.Decrypter) continue;

            double bestDist = double.MaxValue;
            PropHandle bestServer = PropHandle.Null;

            foreach (var serverHandle in accessServers)
            {
                Prop* server = world.tryGet(serverHandle);
                if (server == null) continue;

                Vector3 diff = server->position - prop->position;
                double d = diff.sqrMagnitude;
                // Because the comparison is strict, a tie goes to the server found earlier in slab
                // order.
                if (d < bestDist)
                {
                    bestDist = d;
                    bestServer = serverHandle;
                }
            }

            if (bestServer != null)
                world.decrypterToServerMap[prop->getHandleToSelf()] = bestServer;
        }
    }


    /// <summary>
    /// Returns null when the prototype has no recipe list or the index is outside it. This includes
    /// the -1 set by setupProp.
    /// </summary>
    private static unsafe SlotCrafterRecipe getSlotCrafterRecipe(Prop* prop, int recipeIndex)
    {
        if (!Constants.slotCrafterRecipes.TryGetValue(prop->prototypeId, out var recipes)) return null;
        if (recipeIndex < 0 || recipeIndex >= recipes.Count) return null;
        return recipes[recipeIndex];
    }

    public static unsafe SlotCrafterRecipe getCurrentSlotCrafterRecipe(Prop* prop)
    {
        return getSlotCrafterRecipe(prop, prop->data.slotCrafter.recipe);
    }

    /// <summary>
    /// Slot 0's craftSpeedMod scales the craft time, truncated to an int, only while that upgrade
    /// is set and satisfied. A prototype with no upgrade slots always uses the recipe's time.
    /// </summary>
    public static unsafe int getSlotCrafterCraftTime(World world, Prop* prop, SlotCrafterRecipe recipe)
    {
        var upgradeSlots = PropPrototypes.instance[prop->prototypeId].upgradeSlots;
        if (upgradeSlots.Count == 0) return recipe.craftTime;
        var proto = upgradeSlots[0];
        if (prop->getUpgraded(0) && prop->getUpgradeSatisfied(world, 0))
            return (int)(recipe.craftTime * proto.craftSpeedMod);
        return recipe.craftTime;
    }

    /// <summary>
    /// Returns -1 while no make tick is scheduled. Otherwise it returns the first slot that has an
    /// input and no output yet, or -1 if there is none.
    /// </summary>
    public static unsafe int getActiveSlotCrafterSlot(Prop* prop)
    {
        if (prop->data.slotCrafter.nextMakeTick == ulong.MaxValue) return -1;
        for (int i = 0; i < prop->data.slotCrafter.slotCount; i++)
        {
            if (prop->data.slotCrafter.getInput(i) && !prop->data.slotCrafter.getOutput(i))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Returns the first allocated StackableCrate, in slab order, whose position falls inside the
    /// platform's box.
    /// </summary>
    public static unsafe Prop* findCrateInBounds(World world, Prop* platform)
    {
        // The inverse of the platform's rotation turns world offsets into the platform's local
        // axes, so the box test is axis-aligned even when the platform is rotated.
        Quaternion platformRotation = Quaternion.Inverse(Quaternion.Euler(platform->eulerRotation));
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated) continue;
            if (prop->prototypeId != PropPrototypeId.StackableCrate) continue;

            Vector3 relativePos = prop->position - platform->position;
            // Transform into platform's local space
            Vector3 localPos = platformRotation * relativePos;

            // The bounding box values are half-extents, compared against the absolute local offset
            // on each axis.
            if (Math.Abs(localPos.x) <= Constants.UNPACKER_PLATFORM_BOUNDING_BOX.x &&
                Math.Abs(localPos.y) <= Constants.UNPACKER_PLATFORM_BOUNDING_BOX.y &&
                Math.Abs(localPos.z) <= Constants.UNPACKER_PLATFORM_BOUNDING_BOX.z)
            {
                return prop;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first outlet in slab order, not the nearest, that has room, is within
    /// UNPACKER_OUTLET_MAX_DISTANCE, and has a satisfied node 0 if it has any nodes.
    /// </summary>
    public static unsafe Prop* findAvailableOutlet(World world, Prop* platform)
    {
        float maxDistSq = Constants.UNPACKER_OUTLET_MAX_DISTANCE * Constants.UNPACKER_OUTLET_MAX_DISTANCE;
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated) continue;
            if (prop->prototypeId != PropPrototypeId.UnpackerOutlet) continue;
            if (prop->data.unpackerOutlet.currentStored >= prop->data.unpackerOutlet.maxStored) continue;

            // Must be satisfied (powered) if it has nodes
            if (prop->nodeCount > 0)
            {
                Node* node = world.get(prop->getNode(0));
                if (!node->satisfied) continue;
            }

            Vector3 dist = prop->position - platform->position;
            if (dist.sqrMagnitude > maxDistSq) continue;
            return prop;
        }
        return null;
    }
}
