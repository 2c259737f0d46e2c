/*
 * Advances the simulation tick by tick and applies player actions to the World. Each tick
 * increments currentTick, runs the recalculations its dirty flags ask for, and clears the flags.
 * It then solves fluid flow over the connection points, ticks each allocated prop by prototype,
 * and updates the goals. Timed props share one pattern: a next-event tick holds ulong.MaxValue
 * while nothing is scheduled and is compared against currentTick. Actions that move or add props
 * set dirty, or rely on PropLogic.setupProp after allocateProp.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

// The world's rules over time (tick) and the player actions no PropLogic call covers.
public static class WorldLogic
{
    /// <summary>
    /// An access server stops raising its sector once the level reaches 7, so config rows 0 to 6
    /// are the only ones read.
    /// </summary>
    private const int maxAccessLevel = 7;

    public static unsafe void tick(World world)
    {
        world.data.currentTick++;
        // The first tick always counts as dirty, so assignments exist before any prop is ticked.
        bool dirty = world.data.dirty || world.data.currentTick == 1;
        // recheck is passed to the unpacker and access-server ticks, so running cycles take new
        // booster or decrypter effort.
        bool recheck = dirty || world.data.decrypterDirty || world.data.unpackerDirty;
        if (dirty)
        {
            PropLogic.recalculateGoalAssignments(world);
            PropLogic.recalculateMaxDoorAccessLevels(world);
        }
        if (dirty || world.data.decrypterDirty)
            PropLogic.recalculateDecrypterAssignments(world);
        // Flags are cleared before the prop loop, so anything set during this tick, such as a
        // research unlock, is handled on the next tick.
        world.data.dirty = world.data.decrypterDirty = world.data.unpackerDirty = false;

        // Fluids are solved before any prop ticks, because those ticks read node and point
        // satisfied.
        solveFluids(world);

        // Walks every slab slot and skips unallocated ones, so freed props are not ticked.
        for (int i = 0; i < world.props.slabs.size; i++)
        {
            Prop* prop = world.props.slabs.get(i);
            if (!prop->slabHeader.allocated)
                continue;

            switch (prop->prototypeId)
            {
                case PropPrototypeId.Consolidator:
                    tickConsolidator(world, prop);
                    break;
                case PropPrototypeId.MattressBurstMaker:
                case PropPrototypeId.MemBooster:
                case PropPrototypeId.GalagadgetFabricator:
                case PropPrototypeId.LootablePanel:
                case PropPrototypeId.OverheadLocker:
                    tickRefreshable(world, prop);
                    break;
                case PropPrototypeId.ResearchNode:
                    tickResearchNode(world, prop);
                    break;
                case PropPrototypeId.UnpackerPlatform:
                    tickUnpackerPlatform(world, prop, recheck);
                    break;
                case PropPrototypeId.AccessServer:
                    tickAccessServer(world, prop, recheck);
                    break;
                case PropPrototypeId.DoorSingleItem:
                case PropPrototypeId.DoorSingleGlass:
                case PropPrototypeId.DoorGarageItem:
                case PropPrototypeId.DoorMaint:
                case PropPrototypeId.DoorTriplePanel:
                case PropPrototypeId.DoorHatch:
                    // A door's open state simply mirrors its upgrade slot 0 on every tick.
                    prop->data.door.doorOpen = prop->getUpgraded(0);
                    break;
                default:
                    // Any other prototype that has a slot-crafter recipe ticks as a crafter; the
                    // rest do nothing here.
                    if (Constants.slotCrafterRecipes.ContainsKey(prop->prototypeId))
                        tickSlotCrafter(world, prop);
                    break;
            }
        }

        tickGoals(world);
    }

    // Outputs are satisfied per PropLogic and carry their static fluid; inputs take a matching satisfied output's
    // fluid; `consuming` runs downstream from sources. Everything only grows from false, so iterate to a fixed point.
    public static unsafe void solveFluids(World world)
    {
        Slabs<ConnectionPoint> points = world.connectionPoints;
        // Every slot is reset, allocated or not, so the fixed point starts with all points false.
        for (int i = 0; i < points.size; i++)
        {
            ConnectionPoint* cp = points.get(i);
            cp->satisfied = cp->consuming = false;
            cp->currentItemType = FluidPrototypeId.None;
        }

        bool changed = true;
        while (changed)
        {
            changed = false;
            for (int i = 0; i < points.size; i++)
            {
                ConnectionPoint* cp = points.get(i);
                if (!cp->slabHeader.allocated)
                    continue;

                bool wasSatisfied = cp->satisfied, wasConsuming = cp->consuming;
                // An output's satisfied comes from PropLogic and carries the output's own static
                // fluid, or None when it is unsatisfied.
                if (cp->connectionType == ConnectionPointType.Output)
                {
                    cp->satisfied = PropLogic.outputPointSatisfied(world, cp);
                    cp->currentItemType = cp->satisfied ? cp->staticItemType : FluidPrototypeId.None;
                    cp->consuming = PropLogic.inputPointConsuming(world, cp);
                }
                else
                {
                    ConnectionPoint* from = world.tryGet(cp->connectedTo);
                    Dictionary<FluidPrototypeId, int> omniValues = omniInputValues(world, cp);
                    // For an omni input, the static fluid is rewritten on every pass to the
                    // arriving fluid if the table lists it, and to None otherwise.
                    if (omniValues != null)
                        cp->staticItemType = from != null && from->satisfied && omniValues.ContainsKey(from->currentItemType) ? from->currentItemType : FluidPrototypeId.None;
                    // A plain input with static None accepts any satisfied output. An omni input
                    // left at None stays unsatisfied. Otherwise the arriving fluid must equal the
                    // input's static fluid.
                    cp->satisfied = from != null && from->satisfied &&
                        (cp->staticItemType == FluidPrototypeId.None ? omniValues == null : from->currentItemType == cp->staticItemType);
                    cp->currentItemType = cp->satisfied ? from->currentItemType : FluidPrototypeId.None;
                    // consuming only passes on through an input that is satisfied.
                    cp->consuming = cp->satisfied && from->consuming;
                }
                // Only satisfied and consuming changes force another pass.
                changed |= cp->satisfied != wasSatisfied || cp->consuming != wasConsuming;
            }
        }

        for (int i = 0; i < world.nodes.size; i++)
        {
            Node* node = world.nodes.get(i);
            if (!node->slabHeader.allocated)
                continue;

            // A node is satisfied when all its inputs are, so a node with no inputs is always
            // satisfied.
            node->satisfied = true;
            for (int k = 0; k < node->connectionPointCount; k++)
            {
                ConnectionPoint* cp = world.get(node->getConnectionPoint(k));
                if (cp->connectionType == ConnectionPointType.Input && !cp->satisfied)
                    node->satisfied = false;
            }
        }
    }

    // A booster's or decrypter's input takes whichever of its boosting fluids arrives (their tooltips' omni input).
    private static unsafe Dictionary<FluidPrototypeId, int> omniInputValues(World world, ConnectionPoint* cp)
    {
        Node* node = world.get(cp->owner);
        Prop* prop = world.tryGet(node->owner);
        // Only the first node (index 0) of an UnpackerBooster or Decrypter is omni; every other
        // input returns null and keeps its static fluid.
        if (prop == null || node->indexInOwner != 0)
            return null;
        if (prop->prototypeId == PropPrototypeId.UnpackerBooster)
            return Constants.unpackerBoosterNodeValues;
        return prop->prototypeId == PropPrototypeId.Decrypter ? Constants.decrypterNodeValues : null;
    }

    // One Obtainium per interval (the consolidator tooltip's formula) while a node is satisfied and it is not full.
    private static unsafe void tickConsolidator(World world, Prop* prop)
    {
        ref ItemMakerPropData maker = ref prop->data.itemMaker;
        // Recounted every tick as the number of satisfied nodes, so losing a pipe slows production
        // at once.
        maker.connectionCount = 0;
        for (int i = 0; i < prop->nodeCount; i++)
        {
            if (world.get(prop->getNode(i))->satisfied)
                maker.connectionCount++;
        }

        ulong now = world.data.currentTick;
        // When a scheduled make is due, one item is stored before the timer is rescheduled below.
        if (maker.connectionCount > 0 && maker.nextMakeTick != ulong.MaxValue && now >= maker.nextMakeTick)
            maker.storedCount++;
        // No satisfied node, or a full store, clears the schedule, so the next timer starts from
        // zero.
        if (maker.connectionCount == 0 || maker.storedCount >= maker.maxStored)
        {
            maker.nextMakeTick = ulong.MaxValue;
        }
        else if (maker.nextMakeTick == ulong.MaxValue || now >= maker.nextMakeTick)
        {
            // Integer division comes first: 1 node gives 1800 * 0.8 = 1440 ticks, 2 give 720, and
            // 7 give 257 * 0.8 = 205.
            int interval = (int)(1800 / maker.connectionCount * 0.8f);
            // Upgrade slot 0 scales the interval by consolidatorSpeedUpgradeMod.
            if (prop->getUpgraded(0))
                interval = (int)(interval * Constants.consolidatorSpeedUpgradeMod);
            maker.nextMakeTick = now + (ulong)interval;
        }
    }

    // A taken item comes back after respawnTicksPerScrap per unit of its pull, one at a time, until all are back.
    private static unsafe void tickRefreshable(World world, Prop* prop)
    {
        ref RefreshablePropData loot = ref prop->data.refreshable;
        ulong now = world.data.currentTick;
        // -1 when every slot up to maxAmount is present.
        int missing = firstMissingRefreshable(prop);
        // When due, one item returns and the timer clears. It restarts below if more are missing,
        // so each item waits a full interval.
        if (missing >= 0 && loot.nextRefreshTick != ulong.MaxValue && now >= loot.nextRefreshTick)
        {
            loot.setCollected(missing, true);
            loot.nextRefreshTick = ulong.MaxValue;
            missing = firstMissingRefreshable(prop);
        }

        if (missing < 0)
            loot.nextRefreshTick = ulong.MaxValue;
        else if (loot.nextRefreshTick == ulong.MaxValue)
            loot.nextRefreshTick = now + (ulong)(Constants.respawnTicksPerScrap * loot.amountPerPull);
    }

    private static unsafe int firstMissingRefreshable(Prop* prop)
    {
        for (int i = 0; i < prop->data.refreshable.maxAmount; i++)
        {
            if (!prop->data.refreshable.getCollected(i))
                return i;
        }
        return -1;
    }

    // The active slot turns its input into output after getSlotCrafterCraftTime, while the crafter's node is satisfied.
    private static unsafe void tickSlotCrafter(World world, Prop* prop)
    {
        SlotCrafterRecipe recipe = PropLogic.getCurrentSlotCrafterRecipe(prop);
        // Without a current recipe, the crafter neither finishes nor schedules anything.
        if (recipe == null)
            return;

        ref SlotCrafterPropData crafter = ref prop->data.slotCrafter;
        ulong now = world.data.currentTick;
        int slot = PropLogic.getActiveSlotCrafterSlot(prop);
        // A due slot turns its input into output, and the schedule clears.
        if (slot >= 0 && now >= crafter.nextMakeTick)
        {
            crafter.setInput(slot, false);
            crafter.setOutput(slot, true);
            crafter.nextMakeTick = ulong.MaxValue;
        }

        // Work is waiting while any slot holds input but no output.
        bool waiting = false;
        for (int i = 0; i < crafter.slotCount; i++)
            waiting |= crafter.getInput(i) && !crafter.getOutput(i);

        // Nothing waiting, or node 0 unsatisfied, clears the timer. A later restart then waits the
        // full craft time again.
        if (!waiting || !world.get(prop->getNode(0))->satisfied)
            crafter.nextMakeTick = ulong.MaxValue;
        else if (crafter.nextMakeTick == ulong.MaxValue)
            crafter.nextMakeTick = now + (ulong)PropLogic.getSlotCrafterCraftTime(world, prop, recipe);
    }

    // A node's research unlocks once its Substrate is installed and every input with a fluid need is satisfied.
    private static unsafe void tickResearchNode(World world, Prop* prop)
    {
        ResearchId research = prop->data.researchNode.researchId;
        // Nothing happens without a research id, without Substrate in upgrade slot 0, or once the
        // research is already unlocked.
        if (research == ResearchId.None || !prop->getUpgraded(0) || world.data.researchData.getUnlocked(research))
            return;

        Node* node = world.get(prop->getNode(0));
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPoint* cp = world.get(node->getConnectionPoint(i));
            // Inputs whose static fluid is None are ignored; only inputs with a fixed fluid must
            // be satisfied.
            if (cp->connectionType == ConnectionPointType.Input && cp->staticItemType != FluidPrototypeId.None && !cp->satisfied)
                return;
        }

        world.data.researchData.setUnlocked(research, true);
        // Setting dirty makes the next tick redo goal, door and decrypter assignments with the new
        // research.
        world.data.dirty = true;
    }

    // With its activation core (slot 3) the platform loads a crate unit and hands its resources out as Clusters,
    // 5 per cycle plus its distribution boosters, to outlets in reach; without crate or outlet it rechecks shortly.
    private static unsafe void tickUnpackerPlatform(World world, Prop* prop, bool recheck)
    {
        ref UnpackerPlatformPropData platform = ref prop->data.unpackerPlatform;
        ulong now = world.data.currentTick;
        // Without the core, the cycle drops and nextUnpackTick becomes now, so the platform acts
        // on the first tick the core is back. Stored resources are kept.
        if (!prop->getUpgraded(3))
        {
            platform.cycleRunning = false;
            platform.nextUnpackTick = now;
            return;
        }

        // A running cycle takes the new effort's length but keeps its start, through reschedule.
        if (platform.cycleRunning && recheck)
        {
            platform.lastEffort = PropLogic.calculateBoosterEffort(world, prop);
            platform.nextUnpackTick = reschedule(platform.nextUnpackTick, ref platform.lastCycleLength, now,
                PropLogic.calculateUnpackerCycleLength(platform.lastEffort));
        }
        if (now < platform.nextUnpackTick)
            return;

        if (platform.cycleRunning)
        {
            // Up to 5, plus 5 with slot 1 and 10 with slot 2, so at most 20 Clusters per cycle.
            // Each goes to whatever outlet PropLogic finds.
            int amount = 5 + (prop->getUpgraded(1) ? 5 : 0) + (prop->getUpgraded(2) ? 10 : 0);
            for (; amount > 0 && platform.resourcesStored > 0; amount--)
            {
                Prop* outlet = PropLogic.findAvailableOutlet(world, prop);
                if (outlet == null)
                    break;
                outlet->data.unpackerOutlet.currentStored++;
                platform.resourcesStored--;
            }
            // The cycle ends even if the outlets filled up before the batch was gone; leftover
            // resources wait for the next cycle.
            platform.cycleRunning = false;
        }

        // A crate is only sought once the platform is empty.
        Prop* crate = platform.resourcesStored == 0 ? PropLogic.findCrateInBounds(world, prop) : null;
        // With no outlet, or with nothing stored and no crate, the platform waits
        // UNPACKER_RECHECK_CYCLE_LENGTH ticks before trying again.
        if (PropLogic.findAvailableOutlet(world, prop) == null || (platform.resourcesStored == 0 && crate == null))
        {
            platform.nextUnpackTick = now + Constants.UNPACKER_RECHECK_CYCLE_LENGTH;
            return;
        }

        if (crate != null)
        {
            // Takes one unit from the crate's stack, which deletes the crate when it reaches 0,
            // and refills the store to RESOURCES_PER_CRATE.
            takeFromStack(world, crate, 1);
            platform.resourcesStored = Constants.RESOURCES_PER_CRATE;
        }
        platform.lastEffort = PropLogic.calculateBoosterEffort(world, prop);
        // Passing MaxValue starts the new cycle at now.
        platform.nextUnpackTick = reschedule(ulong.MaxValue, ref platform.lastCycleLength, now,
            PropLogic.calculateUnpackerCycleLength(platform.lastEffort));
        platform.cycleRunning = true;
    }

    // A cracked server (slot 0) raises its sector's access level once per cycle of its level's config.
    private static unsafe void tickAccessServer(World world, Prop* prop, bool recheck)
    {
        ref AccessServerPropData server = ref prop->data.accessServer;
        int sector = (int)server.sector;
        // A negative sector means the server serves no sector and is skipped.
        if (sector < 0)
            return;

        ulong now = world.data.currentTick;
        // Rewritten every tick from upgrade slot 0.
        world.accessServerCracked[sector] = prop->getUpgraded(0);
        // A due cycle raises the sector by one level and clears the schedule.
        if (server.nextLevelUpTick != ulong.MaxValue && now >= server.nextLevelUpTick)
        {
            world.sectorAccessLevel[sector]++;
            server.nextLevelUpTick = ulong.MaxValue;
        }

        int level = world.sectorAccessLevel[sector];
        // An uncracked server, or a sector at level 7, stops scheduling and shows zero effort.
        if (!prop->getUpgraded(0) || level >= maxAccessLevel)
        {
            server.nextLevelUpTick = ulong.MaxValue;
            server.lastEffort = 0;
        }
        else if (server.nextLevelUpTick == ulong.MaxValue || recheck)
        {
            // A cycle is scheduled when none is running, and a running one is rescaled on recheck.
            // The config comes from [sector][level], with the level before this raise.
            server.lastEffort = PropLogic.calculateDecrypterEffort(world, prop);
            server.nextLevelUpTick = reschedule(server.nextLevelUpTick, ref server.lastCycleLength, now,
                PropLogic.calculateAccessServerCycleLength(Constants.accessServerLevelConfigs[sector][level], server.lastEffort));
        }
    }

    // A cycle that is running keeps its start and takes the new length.
    private static ulong reschedule(ulong next, ref int lastCycleLength, ulong now, int cycleLength)
    {
        // A cycle that started at 100 with length 60 (next = 160), rescaled at now = 130 to length
        // 40, gives 140. A length of 20 would give 130, never earlier than now.
        ulong start = next == ulong.MaxValue ? now : next - (ulong)lastCycleLength;
        // Stored so the next reschedule can recover this cycle's start.
        lastCycleLength = cycleLength;
        return Math.Max(now, start + (ulong)cycleLength);
    }

    private static void tickGoals(World world)
    {
        ref GoalData goals = ref world.data.goalData;
        // The per-second rate is spread over TICKS_PER_SECOND ticks, and the total is capped at
        // one Substrate's worth of points.
        goals.researchPointsProduced = Math.Min(Constants.juicePerSubstrate,
            goals.researchPointsProduced + PropLogic.calculateResearchPointsProducedPerSecond(world) / Constants.TICKS_PER_SECOND);
        // Decay is spread over the ticks in the same way, and the remaining points never go below
        // 0.
        goals.lifeSupportPointsRemaining = Math.Max(0,
            goals.lifeSupportPointsRemaining - PropLogic.calculateLifeSupportDecayPerSecond(world) / Constants.TICKS_PER_SECOND);
        // A latch: this line only ever sets the flag to true.
        if (PropLogic.calculateLifeSupportSecondsRemaining(world) >= Constants.lifeSupportFirstThresholdTime)
            goals.lifeSupportHasBeenOverFirstThreshold = true;
    }

    public static unsafe void collectCollectable(World world, Prop* prop)
    {
        // Nothing is collected until the prop's required research is unlocked. After collection
        // the prop is deleted.
        if (!world.data.researchData.getUnlocked(prop->data.collectable.requiredId))
            return;
        PropLogic.CollectCollectable(world, prop);
        PropLogic.deleteProp(world, prop);
    }

    // Multi-part props hand out each listed part once; respawning salvage hands out what is ready.
    public static unsafe void collectPart(World world, Prop* prop, int index)
    {
        // The same five prototypes that tickRefreshable serves.
        bool respawning = prop->prototypeId is PropPrototypeId.MattressBurstMaker or PropPrototypeId.MemBooster
            or PropPrototypeId.GalagadgetFabricator or PropPrototypeId.LootablePanel or PropPrototypeId.OverheadLocker;
        // A part must be listed for the prop, its index in range, and not yet taken. Respawning
        // salvage skips these checks and goes straight to PropLogic.
        if (!respawning && (!Constants.multiPartCollectableMap.TryGetValue(prop->prototypeId, out CollectablePartData[] parts)
            || index < 0 || index >= parts.Length || prop->data.multiPart.getCollected(index)))
            return;
        PropLogic.tryCollectPart(world, prop, index);
    }

    public static void buyItem(World world, InventoryItemPrototypeId item)
    {
        // The item's recipe research must be unlocked before PropLogic may buy it.
        if (world.data.researchData.getUnlocked(InventoryItemPrototypes.instance[item].recipe.requiredResearch))
            PropLogic.tryBuyItem(world, item);
    }

    // As many Obtainium as the vending machine still takes (StackInputSlot's verb).
    public static unsafe void insertMakerInput(World world, Prop* prop)
    {
        if (prop->prototypeId != PropPrototypeId.VendingMachine)
            return;
        // Takes the smaller of the free space and the Obtainium held. For example, maxInput 10,
        // inputCount 7 and 5 held gives 3.
        int amount = Math.Min(prop->data.itemMaker.maxInput - prop->data.itemMaker.inputCount,
            world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium));
        if (amount <= 0)
            return;
        prop->data.itemMaker.inputCount += amount;
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Obtainium, -amount);
    }

    public static unsafe void collectUnpackerOutlet(World world, Prop* prop)
    {
        // All stored Clusters move to the inventory at once, and the outlet is left empty.
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Cluster, prop->data.unpackerOutlet.currentStored);
        prop->data.unpackerOutlet.currentStored = 0;
    }

    public static void collectSubstrate(World world)
    {
        // Each claim spends juicePerSubstrate points and adds one to the claimed count.
        if (PropLogic.getAvailableSubstrates(world) <= 0)
            return;
        world.data.inventory.adjustCount(InventoryItemPrototypeId.Substrate, 1);
        world.data.goalData.researchPointsProduced -= Constants.juicePerSubstrate;
        world.data.goalData.substratesClaimed++;
    }

    public static bool tryPayCraftCost(World world, PropPrototypeId id)
    {
        PropPrototype prototype = PropPrototypes.instance[id];
        // The cost is checked before anything is deducted, so a false result leaves the inventory
        // unchanged.
        if (world.data.inventory.getCount(prototype.craftCostItemId) < prototype.craftCost)
            return false;
        world.data.inventory.adjustCount(prototype.craftCostItemId, -prototype.craftCost);
        return true;
    }

    public static unsafe Prop* allocateProp(World world, PropPrototypeId id, Vector3 position, Vector3 eulerRotation)
    {
        // Only sets prototype, position and rotation. Nodes and data come from
        // PropLogic.setupProp, which every caller here runs next.
        Prop* prop = world.get(world.props.allocate(default));
        prop->prototypeId = id;
        prop->position = position;
        prop->eulerRotation = eulerRotation;
        return prop;
    }

    public static unsafe void tryPlaceProp(World world, PropPrototypeId id, Vector3 position, Vector3 eulerRotation)
    {
        // The cost is paid first, so nothing is allocated when it cannot be afforded.
        if (tryPayCraftCost(world, id))
            PropLogic.setupProp(world, allocateProp(world, id, position, eulerRotation), default);
    }

    // A node for a research that has none yet, once the research it builds on is unlocked.
    public static unsafe void tryPlaceResearchNode(World world, ResearchId research, Vector3 position, Vector3 eulerRotation)
    {
        // The cost is paid last, so it is only taken when the research is known, has no node yet,
        // and its prerequisite is unlocked.
        if (!Constants.researchDescriptions.TryGetValue(research, out ResearchInfo info) ||
            world.data.researchNodesBuilt.getNodeBuilt(research) ||
            (info.requiredResearch != ResearchId.None && !world.data.researchData.getUnlocked(info.requiredResearch)) ||
            !tryPayCraftCost(world, PropPrototypeId.ResearchNode))
            return;

        Prop* prop = allocateProp(world, PropPrototypeId.ResearchNode, position, eulerRotation);
        prop->data.researchNode.researchId = research;
        PropLogic.setupProp(world, prop, default);
    }

    public static unsafe void moveProp(World world, Prop* prop, Vector3 position, Vector3 eulerRotation)
    {
        // Every point of every node is disconnected before the prop moves, so no pipe spans the
        // old and new places.
        for (int i = 0; i < prop->nodeCount; i++)
        {
            Node* node = world.get(prop->getNode(i));
            for (int k = 0; k < node->connectionPointCount; k++)
                PropLogic.disconnect(world, world.get(node->getConnectionPoint(k)));
        }
        prop->position = position;
        prop->eulerRotation = eulerRotation;
        // dirty makes the next tick redo assignments for the new position.
        world.data.dirty = true;
    }

    // Refunds what PropRefundInfoTooltip lists: craft cost, installed upgrades, slot-crafter contents.
    public static unsafe void removePropWithRefund(World world, Prop* prop)
    {
        PropPrototype prototype = PropPrototypes.instance[prop->prototypeId];
        if (prototype.craftCost > 0)
            world.data.inventory.adjustCount(prototype.craftCostItemId, prototype.craftCost);
        // Each installed upgrade slot refunds its item and quantity.
        foreach (UpgradeSlotPrototype slot in prototype.upgradeSlots)
        {
            if (prop->getUpgraded(slot.group))
                world.data.inventory.adjustCount(slot.itemType, slot.itemQuantity);
        }
        // Crafter slots return their output, then their input, before the prop is deleted.
        if (Constants.slotCrafterRecipes.ContainsKey(prop->prototypeId))
        {
            for (int i = 0; i < prop->data.slotCrafter.slotCount; i++)
            {
                PropLogic.tryCollectSlotCrafterOutput(world, prop, i);
                PropLogic.trySetSlotCrafterInput(world, prop, i, false);
            }
        }
        PropLogic.deleteProp(world, prop);
    }

    public static unsafe void disintegrate(World world, Prop* prop)
    {
        // A lamp returns its given item directly. Other props are only deleted when PropLogic
        // disintegrates them as junk.
        if (prop->prototypeId == PropPrototypeId.PlaceableLamp)
            world.data.inventory.adjustCount(prop->data.junk.givenItem, 1);
        else if (!PropLogic.tryDisintegrateJunk(world, prop, default))
            return;
        PropLogic.deleteProp(world, prop);
    }

    public static unsafe void takeFromStack(World world, Prop* stack, int amount)
    {
        // A stack that reaches 0 or less is deleted.
        stack->data.stackable.stackSize -= amount;
        if (stack->data.stackable.stackSize <= 0)
            PropLogic.deleteProp(world, stack);
    }

    public static unsafe void splitStack(World world, Prop* source, int amount, Vector3 position, Vector3 eulerRotation)
    {
        // amount must be between 1 and the stack size. Splitting 3 from a stack of 3 moves the
        // whole stack and deletes the source.
        if (amount <= 0 || amount > source->data.stackable.stackSize)
            return;
        Prop* crate = allocateProp(world, source->prototypeId, position, eulerRotation);
        PropLogic.setupProp(world, crate, default);
        // The size is set after setupProp so the setup value does not override it.
        crate->data.stackable.stackSize = amount;
        takeFromStack(world, source, amount);
    }

    public static unsafe void mergeStack(World world, Prop* source, Prop* target, int amount)
    {
        // Merges only distinct stacks of one prototype within the target's limit. For example, a
        // target at 4 of 5 rejects an amount of 2.
        if (source == target || source->prototypeId != target->prototypeId || amount <= 0 ||
            amount > source->data.stackable.stackSize ||
            target->data.stackable.stackSize + amount > target->data.stackable.maxStackSize)
            return;
        target->data.stackable.stackSize += amount;
        takeFromStack(world, source, amount);
    }
}
