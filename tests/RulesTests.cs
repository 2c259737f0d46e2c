/*
 * Drives the game through its action queue and checks the world state that results. Each test
 * boots a level with props placed by Level.Place, queues player actions with Act, advances time
 * with Ticks or single frames, and then asserts on inventory counts, prop data read through unsafe
 * pointers, and whether behaviours still exist. All helpers read and write the one world held by
 * GameFixture, so Give and Unlock change it at once, while a queued action only lands when the
 * frame that Act runs is processed. Success paths come first; refusals and empty or full cases are
 * tested at the end.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Each queued player action applied at the next tick, and the machines running over time.
public unsafe class RulesTests
{
    /// <summary>
    /// Returns whatever world the fixture currently holds, so each test boots before touching it.
    /// </summary>
    private static World world => GameFixture.world;

    private static T Place<T>(PropPrototypeId id, float x, float z, Action<T> configure = null) where T : PropBehaviour
    {
        return Level.Place(id, x, z, configure);
    }

    /// <summary>
    /// The action is only queued on the input manager, and the single frame that follows is what
    /// applies it, so assertions written right after Act already see its effect.
    /// </summary>
    private static void Act<T>(T action) where T : struct
    {
        PiperMain.p.game.inputActionManager.add(action);
        GameFixture.Frames(1);
    }

    // Game time passing in one long frame.
    private static void Ticks(int ticks)
    {
        // Converts ticks to seconds for a single frame's delta; the float cast keeps ticks /
        // TICKS_PER_SECOND from truncating under integer division, which would turn any tick count
        // below one second into zero.
        Engine.Frame(ticks / (float)Constants.TICKS_PER_SECOND);
    }

    private static PropNetworkIdentifier Id(PropBehaviour behaviour) => new PropNetworkIdentifier(behaviour);

    private static int Count(InventoryItemPrototypeId item) => world.data.inventory.getCount(item);

    private static void Give(InventoryItemPrototypeId item, int amount) => world.data.inventory.adjustCount(item, amount);

    private static void Unlock(ResearchId research) => world.data.researchData.setUnlocked(research, true);

    /// <summary>
    /// Unity overloads the bool conversion so that a destroyed behaviour tests false; this filter
    /// keeps only props still alive in the scene, which the Single and Empty checks below rely on.
    /// </summary>
    private static PropBehaviour[] Live(PropPrototypeId id) =>
        PiperMain.p.behaviours.Values.Where(b => b && b.PropPrototypeId == id).ToArray();

    /// <summary>
    /// Sets one upgrade slot to upgraded; depending on the prop and slot it targets, the tests use
    /// it to install a socket, a kit or a substrate, or to crack a server.
    /// </summary>
    private static SetPropUpgradeSlotData Upgrade(PropBehaviour behaviour, int index) =>
        new SetPropUpgradeSlotData { prop = Id(behaviour), index = index, upgraded = true };

    [Fact]
    public void CollectableIsTakenAndItsPropGone()
    {
        CollectableItemBehavior cell = null;
        // editorOnly_amount sets how many power cells the pickup gives, so 2 is the count checked
        // after collecting.
        GameFixture.Boot(() => cell = Place<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, 0, 0, c => c.editorOnly_amount = 2));

        Act(new CollectCollectableData { prop = Id(cell) });

        Assert.Equal(2, Count(InventoryItemPrototypeId.PowerCell));
        // Unity's bool conversion makes this pass only once the collected prop's object has been
        // destroyed.
        Assert.False(cell);
    }

    [Fact]
    public void PartIsRemovedOnceOnlyBehindItsResearch()
    {
        PropBehaviour wreck = null;
        GameFixture.Boot(() => wreck = Place<PropBehaviour>(PropPrototypeId.BioVatWreck, 0, 0));
        CollectPartData hull = new CollectPartData { prop = Id(wreck), partIndex = 0 };

        // Before the research is unlocked the removal is refused: no Obtainium is given and the
        // part object stays active.
        Act(hull);
        Assert.Equal(0, Count(InventoryItemPrototypeId.Obtainium));
        Assert.True(wreck.transform.Find("Part0").gameObject.activeSelf);

        Unlock(ResearchId.FixtureDeconstruction);
        // The second identical action finds the part already gone and adds nothing, so the total
        // of 25 comes from a single removal.
        Act(hull);
        Act(hull);
        Assert.Equal(25, Count(InventoryItemPrototypeId.Obtainium));
        Assert.False(wreck.transform.Find("Part0").gameObject.activeSelf);
    }

    [Fact]
    public void SocketInstalledMakesTheSourceOutputFlow()
    {
        PropBehaviour spark = null;
        TeleportPadBehavior pad = null;
        GameFixture.Boot(() =>
        {
            spark = Place<PropBehaviour>(PropPrototypeId.SourceSpark, 0, 0);
            pad = Place<TeleportPadBehavior>(PropPrototypeId.TeleportPad, 4, 0, c => c.editorOnly_fluidRequired = FluidPrototypeId.Spark);
        });
        // Connecting alone leaves the pad's first node unsatisfied while the spark source has no
        // socket.
        Level.Connect(spark, pad);
        GameFixture.Frames(1);
        Assert.False(pad.propHandle.p->getNode(0).p->satisfied);

        Give(InventoryItemPrototypeId.Socket, 1);
        // Upgrading slot 0 of the source uses the one Socket given above, as the zero count that
        // follows confirms.
        Act(Upgrade(spark, 0));
        GameFixture.Frames(1);

        Assert.Equal(0, Count(InventoryItemPrototypeId.Socket));
        pad.GetPrimaryVerb(out _, out bool canTeleport, out _);
        Assert.True(canTeleport);
        ConnectionPoint* input = pad.propHandle.p->getNode(0).p->getConnectionPoint(0).p;
        Assert.Equal(FluidPrototypeId.Spark, input->currentItemType);

        // Forcing another fluid onto the pad's input makes it refuse to teleport within two
        // frames, so the pad checks the fluid type and not only that something flows.
        input->setStaticItemType(world, FluidPrototypeId.Flux);
        GameFixture.Frames(2);
        pad.GetPrimaryVerb(out _, out canTeleport, out _);
        Assert.False(canTeleport);
    }

    [Fact]
    public void SlotCrafterCraftsOverTimeAndItsOutputIsTaken()
    {
        PropBehaviour source = null, recycler = null;
        GameFixture.Boot(() =>
        {
            source = Place<SourceSmallBehaviour>(PropPrototypeId.SourceSmall, 0, 0, c => c.editorOnly_fluidType = FluidPrototypeId.FixFoam);
            recycler = Place<PropBehaviour>(PropPrototypeId.Recycler, 4, 0);
        });
        Level.Connect(source, recycler);
        // The Output child of slot 0 is active only while a finished craft waits to be taken,
        // which gives the test a visible state to check.
        GameObject output = recycler.transform.Find("Recipes/Obtainium/Slot0/Output").gameObject;
        SlotCrafterSlotInteractionData slot0 = new SlotCrafterSlotInteractionData { prop = Id(recycler), slotIndex = 0 };

        Give(InventoryItemPrototypeId.Cluster, 1);
        // Interacting with the empty slot loads the one Cluster into it and starts the craft.
        Act(slot0);
        Assert.Equal(0, Count(InventoryItemPrototypeId.Cluster));
        // The craft finishes between 17900 and 18100 ticks after loading: the output is hidden
        // after the first wait and shown after 200 more ticks.
        Ticks(17900);
        Assert.False(output.activeSelf);
        Ticks(200);
        Assert.True(output.activeSelf);

        // The same interaction on a finished slot takes its 20 Obtainium and hides the output
        // again.
        Act(slot0);
        Assert.Equal(20, Count(InventoryItemPrototypeId.Obtainium));
        Assert.False(output.activeSelf);
    }

    [Fact]
    public void ConsolidatorFillsWhileConnectedAndIsEmptied()
    {
        PropBehaviour source = null;
        ConsolidatorBehaviour consolidator = null;
        GameFixture.Boot(() =>
        {
            source = Place<SourceSmallBehaviour>(PropPrototypeId.SourceSmall, 0, 0, c => c.editorOnly_fluidType = FluidPrototypeId.FixFoam);
            consolidator = Place<ConsolidatorBehaviour>(PropPrototypeId.Consolidator, 4, 0);
        });
        // 3000 ticks without a connection store nothing, so filling depends on the connection.
        Ticks(3000);
        Assert.Equal(0, consolidator.propHandle.p->data.itemMaker.storedCount);

        Level.Connect(source, consolidator);
        // 3 * 1440 + 30 = 4350 ticks of connection leave exactly 3 stored items; the 30 ticks give
        // some margin past the third multiple of 1440.
        Ticks(3 * 1440 + 30);
        Assert.Equal(3, consolidator.propHandle.p->data.itemMaker.storedCount);

        // Collecting moves every stored item into the inventory as Obtainium and resets the store
        // to zero.
        Act(new CollectMakerOutputData { prop = Id(consolidator) });
        Assert.Equal(3, Count(InventoryItemPrototypeId.Obtainium));
        Assert.Equal(0, consolidator.propHandle.p->data.itemMaker.storedCount);
    }

    [Fact]
    public void RespawningSalvageRefillsAfterItsTime()
    {
        RefreshableLootBehavior rack = null;
        GameFixture.Boot(() => rack = Place<RefreshableLootBehavior>(PropPrototypeId.ToolRack, 0, 0,
            c => c.editorOnly_itemGiven = InventoryItemPrototypeId.Socket));
        // An enabled primary verb on this slot is the test's sign that salvage can be taken.
        StackOutputSlot slot = rack.GetComponentInChildren<StackOutputSlot>();
        bool canTake() { slot.GetPrimaryVerb(out _, out bool enabled, out _); return enabled; }

        // Part index 0 takes the rack's item: one Socket arrives and the slot disables.
        Act(new CollectPartData { prop = Id(rack), partIndex = 0 });
        Assert.Equal(1, Count(InventoryItemPrototypeId.Socket));
        Assert.False(canTake());
        // Ten ticks short of respawnTicksPerScrap the slot is still empty; 30 ticks later, 20 past
        // that time, it can be taken again.
        Ticks(Constants.respawnTicksPerScrap - 10);
        Assert.False(canTake());
        Ticks(30);
        Assert.True(canTake());
    }

    [Fact]
    public void ResearchedItemIsBought()
    {
        GameFixture.Boot();
        Unlock(ResearchId.CellPrinter);
        Give(InventoryItemPrototypeId.Obtainium, 25);

        // With 25 Obtainium to start, one PowerCell costs 20, leaving the 5 checked below.
        Act(new BuyItemData { itemToBuy = InventoryItemPrototypeId.PowerCell });

        Assert.Equal(1, Count(InventoryItemPrototypeId.PowerCell));
        Assert.Equal(5, Count(InventoryItemPrototypeId.Obtainium));
    }

    [Fact]
    public void OverclockedSubstrateMakerHandsOutASubstrateWhileLifeSupportDecays()
    {
        SubstrateMakerBehaviour maker = null;
        PropBehaviour sink = null, source = null;
        GameFixture.Boot(() =>
        {
            maker = Place<SubstrateMakerBehaviour>(PropPrototypeId.SubstrateMaker, 0, 0);
            Place<PropBehaviour>(PropPrototypeId.LifeSupport, -40, 0);
            sink = Place<PropBehaviour>(PropPrototypeId.EndGoalSink, 4, 0);
            source = Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, 8, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Spark);
        });
        // Only the spark source and the end goal sink are connected; the maker itself is never
        // wired.
        Level.Connect(source, sink);
        bool canTake() { maker.GetPrimaryVerb(out _, out bool enabled, out _); return enabled; }

        // The maker's verb becomes enabled somewhere between 2900 and 3100 ticks.
        Ticks(2900);
        Assert.False(canTake());
        Ticks(200);
        Assert.True(canTake());
        // Points fall by one for every 60 ticks, compared to three decimal places; if currentTick
        // reads 3120, for example, the expected value is the initial time minus 52.
        Assert.Equal(Constants.lifeSupportInitialTimeRemaining - world.data.currentTick / 60.0, world.data.goalData.lifeSupportPointsRemaining, 3);

        // The action names no prop. Afterwards the test checks the Substrate count, its seen flag
        // and the claimed counter, and that the verb is disabled again.
        Act(new CollectSubstrateData());
        Assert.Equal(1, Count(InventoryItemPrototypeId.Substrate));
        Assert.True(world.data.inventory.getSeen(InventoryItemPrototypeId.Substrate));
        Assert.Equal(1, world.data.goalData.substratesClaimed);
        Assert.False(canTake());
    }

    [Fact]
    public void ResearchNodeIsPlacedAndUnlocksItsResearchWithSubstrateAndFluid()
    {
        PropBehaviour source = null;
        GameFixture.Boot(() => source = Place<SourceMultiBehaviour>(PropPrototypeId.SourceMulti, 0, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Matter));
        Give(InventoryItemPrototypeId.Obtainium, 20);
        Give(InventoryItemPrototypeId.Substrate, 1);

        // Placing the node costs all 20 Obtainium given above, and the node appears as a live prop
        // one frame later.
        Act(new PlaceResearchNodeData { researchId = ResearchId.MachineModification, position = new Vector3(4, 0, 0) });
        GameFixture.Frames(1);
        PropBehaviour node = Assert.Single(Live(PropPrototypeId.ResearchNode));
        Assert.Equal(0, Count(InventoryItemPrototypeId.Obtainium));

        // Installing the substrate slot alone leaves the research locked; once the Matter source
        // is also connected, one frame is enough for the substrate to be gone and the research
        // unlocked.
        Act(Upgrade(node, 0));
        Assert.False(world.data.researchData.getUnlocked(ResearchId.MachineModification));
        Level.Connect(source, node);
        GameFixture.Frames(1);
        Assert.Equal(0, Count(InventoryItemPrototypeId.Substrate));
        Assert.True(world.data.researchData.getUnlocked(ResearchId.MachineModification));
    }

    [Fact]
    public void PlatformUnpacksACrateIntoAnOutletThatIsCollected()
    {
        PropBehaviour platform = null, crate = null;
        UnpackerOutletBehaviour outlet = null;
        GameFixture.Boot(() =>
        {
            platform = Place<PropBehaviour>(PropPrototypeId.UnpackerPlatform, 0, 0);
            crate = Place<PropBehaviour>(PropPrototypeId.StackableCrate, 1, 1);
            outlet = Place<UnpackerOutletBehaviour>(PropPrototypeId.UnpackerOutlet, 12, 0);
        });
        // Without the kit upgrade, 600 ticks leave the crate untouched next to the platform.
        Ticks(600);
        Assert.True(crate);

        Give(InventoryItemPrototypeId.Kit, 1);
        // With a Kit on slot 3 the platform takes the crate within one frame; after the longest
        // cycle plus 60 ticks, the outlet's verb text reports what it holds.
        Act(Upgrade(platform, 3));
        GameFixture.Frames(1);
        Assert.False(crate);
        Ticks(Constants.UNPACKER_CYCLE_LENGTH_MAX + 60);
        outlet.GetPrimaryVerb(out string verb, out _, out _);
        Assert.Equal("Collect 2 Clusters", verb);

        // Collecting gives the 2 Clusters and sets the outlet's stored count back to zero.
        Act(new CollectUnpackerOutletData { prop = Id(outlet) });
        Assert.Equal(2, Count(InventoryItemPrototypeId.Cluster));
        Assert.Equal(0, outlet.propHandle.p->data.unpackerOutlet.currentStored);
    }

    [Fact]
    public void CrackedAccessServerRaisesItsSectorLevel()
    {
        PropBehaviour server = null;
        GameFixture.Boot(() => server = Place<PropBehaviour>(PropPrototypeId.AccessServer, 0, 0));

        // The crack counts at once, but the sector level only rises from 0 to 1 somewhere between
        // 50000 and 54000 ticks.
        Act(Upgrade(server, 0));
        Assert.True(world.IsAccessServerCracked(SectorId.Maintenance));
        Ticks(50000);
        Assert.Equal(0, world.getSectorAccessLevel(SectorId.Maintenance));
        Ticks(4000);
        Assert.Equal(1, world.getSectorAccessLevel(SectorId.Maintenance));
    }

    [Fact]
    public void DecryptersAddTheEffortOfTheBoostingFluidTheyAreFed()
    {
        PropBehaviour server = null, sparkFed = null, stoneFed = null, spark = null, stone = null;
        GameFixture.Boot(() =>
        {
            server = Place<PropBehaviour>(PropPrototypeId.AccessServer, 0, 0);
            sparkFed = Place<PropBehaviour>(PropPrototypeId.Decrypter, 3, 0);
            stoneFed = Place<PropBehaviour>(PropPrototypeId.Decrypter, -3, 0);
            spark = Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, 6, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Spark);
            stone = Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, -6, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Stone);
        });
        Level.Connect(spark, sparkFed);
        Level.Connect(stone, stoneFed);
        // Both decrypters are fed before the server is cracked, and the effort is read one frame
        // later.
        Act(Upgrade(server, 0));
        GameFixture.Frames(1);

        // The expected effort is a base of 1 plus the stone decrypter's value alone; the spark-fed
        // decrypter's node stays unsatisfied and adds nothing.
        Assert.Equal(1 + Constants.decrypterNodeValues[FluidPrototypeId.Stone], PropLogic.calculateDecrypterEffort(world, server.propHandle.p));
        Assert.False(world.get(sparkFed.propHandle.p->getNode(0))->satisfied);
    }

    [Fact]
    public void MachineIsPlacedMovedAndRemovedWithItsRefund()
    {
        PropBehaviour source = null;
        GameFixture.Boot(() => source = Place<SourceSmallBehaviour>(PropPrototypeId.SourceSmall, 0, 0, c => c.editorOnly_fluidType = FluidPrototypeId.FixFoam));
        Give(InventoryItemPrototypeId.Kit, 1);
        Give(InventoryItemPrototypeId.PowerCell, 1);

        // Placement takes the one Kit and puts the machine at the requested position one frame
        // later.
        Act(new PlacePropWithCostData { propPrototypeId = PropPrototypeId.Consolidator, position = new Vector3(4, 0, 0) });
        GameFixture.Frames(1);
        PropBehaviour machine = Assert.Single(Live(PropPrototypeId.Consolidator));
        Assert.Equal(new Vector3(4, 0, 0), machine.transform.position);
        Assert.Equal(0, Count(InventoryItemPrototypeId.Kit));
        Act(Upgrade(machine, 0));
        Level.Connect(source, machine);

        // The move applies at once, and the machine's first input point comes back with no
        // connection, so a move breaks its links; the count of 4 Obtainium is checked at this
        // point.
        Act(new MovePropData { prop = Id(machine), position = new Vector3(10, 0, 0) });
        Assert.Equal(new Vector3(10, 0, 0), machine.transform.position);
        Assert.Equal(default, machine.propHandle.p->getNode(0).p->getConnectionPoint(0).p->connectedTo);
        Assert.Equal(4, Count(InventoryItemPrototypeId.Obtainium));

        // Removal destroys the object and brings the Kit and PowerCell counts back to 1 each.
        Act(new RemovePropWithCraftCostRefundData { prop = Id(machine) });
        Assert.False(machine);
        Assert.Equal(1, Count(InventoryItemPrototypeId.Kit));
        Assert.Equal(1, Count(InventoryItemPrototypeId.PowerCell));
    }

    [Fact]
    public void LampIsPlacedAndDisintegratedBackIntoItsLightUnit()
    {
        GameFixture.Boot();
        Give(InventoryItemPrototypeId.LightUnit, 1);

        // The lamp costs the one LightUnit, and disintegrating it destroys the lamp and returns
        // that unit.
        Act(new PlacePropWithCostData { propPrototypeId = PropPrototypeId.PlaceableLamp, position = new Vector3(2, 0, 0) });
        GameFixture.Frames(1);
        PropBehaviour lamp = Assert.Single(Live(PropPrototypeId.PlaceableLamp));
        Assert.Equal(0, Count(InventoryItemPrototypeId.LightUnit));

        Act(new DisintegratePropData { prop = Id(lamp) });
        Assert.False(lamp);
        Assert.Equal(1, Count(InventoryItemPrototypeId.LightUnit));
    }

    [Fact]
    public void StackIsSplitIntoANewCrateAndMergedBack()
    {
        StackableCrateBehaviour stack = null;
        GameFixture.Boot(() => stack = Place<StackableCrateBehaviour>(PropPrototypeId.StackableCrate, 0, 0));
        // The stack size is written straight into the prop data rather than set through an action.
        stack.propHandle.p->data.stackable.stackSize = 3;

        // Splitting 2 off a stack of 3 leaves sizes (1, 2) with the new crate at the requested
        // position; Single with b != stack picks that crate out.
        Act(new PropFromStackData { sourceStack = Id(stack), position = new Vector3(4, 0, 0), amount = 2 });
        GameFixture.Frames(1);
        PropBehaviour split = Live(PropPrototypeId.StackableCrate).Single(b => b != stack);
        Assert.Equal(new Vector3(4, 0, 0), split.transform.position);
        Assert.Equal((1, 2), (stack.propHandle.p->data.stackable.stackSize, split.propHandle.p->data.stackable.stackSize));

        // Moving both items back destroys the emptied source crate and restores the size of 3.
        Act(new StackToStackData { sourceStack = Id(split), targetStack = Id(stack), amount = 2 });
        Assert.False(split);
        Assert.Equal(3, stack.propHandle.p->data.stackable.stackSize);
    }

    [Fact]
    public void RefusedWhenUnaffordableOrNotResearched()
    {
        CollectableItemBehavior cell = null;
        PropBehaviour spark = null;
        GameFixture.Boot(() =>
        {
            cell = Place<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, 0, 0,
                c => c.editorOnly_requiredResearch = ResearchId.VentDeconstruction);
            spark = Place<PropBehaviour>(PropPrototypeId.SourceSpark, 4, 0);
        });
        // 25 Obtainium would cover a PowerCell's price of 20, so the first buy below is refused
        // for the missing research and not for cost.
        Give(InventoryItemPrototypeId.Obtainium, 25);

        // Each of these acts is refused: the cell requires VentDeconstruction, no Socket or Kit is
        // held, and the final checks show no prop added and no count changed.
        Act(new CollectCollectableData { prop = Id(cell) });
        Act(new BuyItemData { itemToBuy = InventoryItemPrototypeId.PowerCell });
        Act(new BuyItemData { itemToBuy = InventoryItemPrototypeId.Kit });
        Act(Upgrade(spark, 0));
        Act(new PlacePropWithCostData { propPrototypeId = PropPrototypeId.Consolidator, position = new Vector3(8, 0, 0) });
        Act(new PlaceResearchNodeData { researchId = ResearchId.VentDeconstruction, position = new Vector3(8, 0, 4) });
        // Once the research is unlocked, the price decides: 25 - 10 leaves 15 Obtainium, below the
        // 20 a PowerCell costs, so the last buy is refused too and 15 remains.
        Unlock(ResearchId.CellPrinter);
        Give(InventoryItemPrototypeId.Obtainium, -10);
        Act(new BuyItemData { itemToBuy = InventoryItemPrototypeId.PowerCell });
        GameFixture.Frames(1);

        Assert.True(cell);
        Assert.False(spark.propHandle.p->getUpgraded(0));
        Assert.Empty(Live(PropPrototypeId.Consolidator));
        Assert.Empty(Live(PropPrototypeId.ResearchNode));
        Assert.Equal((0, 0, 0, 15), (Count(InventoryItemPrototypeId.PowerCell), Count(InventoryItemPrototypeId.Kit),
            Count(InventoryItemPrototypeId.Socket), Count(InventoryItemPrototypeId.Obtainium)));
    }

    [Fact]
    public void EmptyOutletGivesNothing()
    {
        UnpackerOutletBehaviour outlet = null;
        GameFixture.Boot(() => outlet = Place<UnpackerOutletBehaviour>(PropPrototypeId.UnpackerOutlet, 0, 0));

        // Collecting from an outlet that never received anything does nothing: the verb stays
        // disabled with its error text, and Cluster is never even marked as seen.
        Act(new CollectUnpackerOutletData { prop = Id(outlet) });

        outlet.GetPrimaryVerb(out _, out bool enabled, out string error);
        Assert.Equal((false, "Nothing stored"), (enabled, error));
        Assert.False(world.data.inventory.getSeen(InventoryItemPrototypeId.Cluster));
    }

    [Fact]
    public void FullStackTakesNoMore()
    {
        StackableCrateBehaviour full = null, other = null;
        GameFixture.Boot(() =>
        {
            full = Place<StackableCrateBehaviour>(PropPrototypeId.StackableCrate, 0, 0);
            other = Place<StackableCrateBehaviour>(PropPrototypeId.StackableCrate, 4, 0);
        });
        // At size 5 this crate refuses one more: the transfer leaves both sizes unchanged and the
        // source crate alive.
        full.propHandle.p->data.stackable.stackSize = 5;

        Act(new StackToStackData { sourceStack = Id(other), targetStack = Id(full), amount = 1 });

        Assert.True(other);
        Assert.Equal((5, 1), (full.propHandle.p->data.stackable.stackSize, other.propHandle.p->data.stackable.stackSize));
    }
}
