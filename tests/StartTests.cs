/*
 * Checks that booting builds the game's data and scene, and that props placed in a level carry
 * their editor settings into the world's prop data. It also checks that world props and scene
 * behaviours stay paired as props are created, moved and deleted, and that time advances at the
 * tick rate. Each test boots through GameFixture first, and changes made on the world side reach
 * the scene objects only after a frame is run. firstPoint walks a prop's nodes and connection
 * points to find the points the settings test reads.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootLoadsEveryPrototypeWithItsPrefabAndThePlayerAndHud()
    {
        GameFixture.Boot();

        // Every prototype except None must have a prefab whose own id matches the key it is stored
        // under, so a prefab registered under the wrong id fails here.
        foreach (PropPrototypeId id in Enum.GetValues<PropPrototypeId>())
        {
            if (id != PropPrototypeId.None)
                Assert.Equal(id, PropPrototypes.instance[id].prefab.PropPrototypeId);
        }
        Assert.NotNull(InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium]);
        Assert.NotNull(PiperMain.p.game.playerObject);
        // The mode selector is expected to hold exactly four modes.
        Assert.Equal(4, UnityEngine.Object.FindObjectOfType<InteractionModeSelector>().modes.Length);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameHud>().GetComponent<UIDocument>());
    }

    [Fact]
    public unsafe void ScenePropsBecomeWorldPropsWithTheirEditorSettings()
    {
        CollectableItemBehavior cell = null;
        RefreshableLootBehavior rack = null;
        SourceSmallBehaviour source = null;
        TeleportPadBehavior pad = null;
        DataPanelBehaviour panel = null;
        DoorBehaviour door = null;
        StackableCrateBehaviour crate = null;
        GameFixture.Boot(() =>
        {
            cell = Level.Place<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, 1, 2, c =>
            {
                c.editorOnly_givenItem = InventoryItemPrototypeId.PowerCell;
                c.editorOnly_amount = 3;
                c.editorOnly_requiredResearch = ResearchId.VentDeconstruction;
            });
            rack = Level.Place<RefreshableLootBehavior>(PropPrototypeId.ToolRack, 4, 0, c =>
            {
                c.editorOnly_itemGiven = InventoryItemPrototypeId.Socket;
                c.editorOnly_maxAmount = 2;
                c.editorOnly_amountPerPull = 4;
            });
            source = Level.Place<SourceSmallBehaviour>(PropPrototypeId.SourceSmall, 8, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Flux);
            pad = Level.Place<TeleportPadBehavior>(PropPrototypeId.TeleportPad, 12, 0, c =>
            {
                c.editorOnly_group = 1;
                c.editorOnly_fluidRequired = FluidPrototypeId.Spark;
            });
            panel = Level.Place<DataPanelBehaviour>(PropPrototypeId.DataPanel, 16, 0, c => c._editorOnly_researchId2 = ResearchId.LightPlacement);
            door = Level.Place<DoorBehaviour>(PropPrototypeId.DoorMaint, 20, 0, c => c._editorOnly_sectorId = SectorId.Storage);
            crate = Level.Place<StackableCrateBehaviour>(PropPrototypeId.StackableCrate, 24, 0, c => c._editorOnlyStartingStackSize = 3);
        });

        Prop* prop = cell.propHandle.p;
        Assert.Same(cell, PiperMain.p.behaviours[cell.propHandle]);
        Assert.Equal(PropPrototypeId.CollectablePowerCell, prop->prototypeId);
        // Place takes x and z, so placing at (1, 2) gives the world position (1, 0, 2).
        Assert.Equal(new Vector3(1, 0, 2), (Vector3)prop->position);
        Assert.Equal((InventoryItemPrototypeId.PowerCell, 3, ResearchId.VentDeconstruction),
            (prop->data.collectable.givenItem, prop->data.collectable.amount, prop->data.collectable.requiredId));

        RefreshablePropData refreshable = rack.propHandle.p->data.refreshable;
        Assert.Equal((InventoryItemPrototypeId.Socket, 2, 4), (refreshable.givenItem, refreshable.maxAmount, refreshable.amountPerPull));

        // The source's fluid type and the pad's required fluid end up as static item types on
        // their first Output and Input points.
        Assert.Equal(FluidPrototypeId.Flux, firstPoint(source, ConnectionPointType.Output)->staticItemType);
        Assert.Equal(1, pad.propHandle.p->data.telepad.group);
        Assert.Equal(FluidPrototypeId.Spark, firstPoint(pad, ConnectionPointType.Input)->staticItemType);
        Assert.Equal(ResearchId.LightPlacement, panel.propHandle.p->data.dataPanel.researchId2);
        Assert.Equal(SectorId.Storage, door.propHandle.p->data.door.sector);
        Assert.Equal(3, crate.propHandle.p->data.stackable.stackSize);
    }

    [Fact]
    public unsafe void APropPlacedInTheWorldGetsItsObjectAndLosesItWhenDeleted()
    {
        GameFixture.Boot();
        World world = GameFixture.world;
        // The prop is created directly in the world rather than through an action, to show that
        // the scene follows world state.
        PropHandle handle = world.props.allocate(new AllocatorContext());
        Prop* prop = world.get(handle);
        prop->prototypeId = PropPrototypeId.StackableCrate;
        prop->position = new Vector3(5, 0, 5);
        PropLogic.setupProp(world, prop, new AllocatorContext());

        // The behaviour for the handle exists only after a frame, and position changes and
        // deletion likewise show up one frame later.
        GameFixture.Frames(1);
        PropBehaviour crate = PiperMain.p.behaviours[handle];
        Assert.True(crate);
        Assert.Equal(new Vector3(5, 0, 5), crate.transform.position);

        prop->position = new Vector3(6, 0, 5);
        GameFixture.Frames(1);
        Assert.Equal(new Vector3(6, 0, 5), crate.transform.position);

        // Deleting removes both the scene object and the handle's entry in the behaviours
        // dictionary.
        PropLogic.deleteProp(world, prop);
        GameFixture.Frames(1);
        Assert.False(crate);
        Assert.False(PiperMain.p.behaviours.ContainsKey(handle));
    }

    [Fact]
    public void TheWorldTicksSixtyTimesASecond()
    {
        GameFixture.Boot();
        ulong start = GameFixture.world.data.currentTick;
        // Two seconds must advance currentTick by exactly 2 * TICKS_PER_SECOND, with no tick lost
        // or added.
        GameFixture.Seconds(2);
        Assert.Equal(start + 2 * Constants.TICKS_PER_SECOND, GameFixture.world.data.currentTick);
    }

    /// <summary>
    /// Searches nodes in index order, then each node's points in order, and returns the first point
    /// of the given type; a prop that has none throws InvalidOperationException naming its
    /// prototype and the type.
    /// </summary>
    private static unsafe ConnectionPoint* firstPoint(PropBehaviour behaviour, ConnectionPointType type)
    {
        World world = GameFixture.world;
        Prop* prop = behaviour.propHandle.p;
        for (int i = 0; i < prop->nodeCount; i++)
        {
            Node* node = world.get(prop->getNode(i));
            for (int j = 0; j < node->connectionPointCount; j++)
            {
                ConnectionPoint* point = world.get(node->getConnectionPoint(j));
                if (point->connectionType == type)
                    return point;
            }
        }
        throw new InvalidOperationException($"{behaviour.PropPrototypeId} has no {type} point");
    }
}
