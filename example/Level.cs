/*
 * Builds the example scene from prop prefabs and records which props should be piped together.
 * Build creates a collider floor and rows of props, each set up through a callback, and stores
 * source-to-consumer pairs. Connect later joins those pairs through the simulation World, so it
 * has to run after Build and once PiperMain holds the world. Nearest and the two-argument Connect
 * also serve the host's goto and pipe commands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The example's scene: a floor on the attach-surface layer and a few props of each kind, with their editor
// settings, placed before PiperMain starts; then a few pipes once the props are in the world.
public static class Level
{
    /// <summary>
    /// Pairs that Build fills and Connect() reads. Each pair is one pipe from the first prop's free
    /// output to the second prop's free input. A source can appear in several pairs, as matter and
    /// spark do.
    /// </summary>
    private static readonly List<(PropBehaviour, PropBehaviour)> pipes = new List<(PropBehaviour, PropBehaviour)>();

    public static void Build()
    {
        // Cleared first, so a second Build does not join the earlier props' pairs again.
        pipes.Clear();
        GameObject floor = new GameObject("Floor") { layer = Utils.AttachSurfaceLayer };
        BoxCollider box = floor.AddComponent<BoxCollider>();
        // A centre half a unit down with a height of 1 puts the top face at y = 0, where Place
        // sets every prop. The 100 x 100 size covers all rows, from x = -14 to 21 and z = -14 to
        // 30.
        box.center = new Vector3(0, -0.5f, 0);
        box.size = new Vector3(100, 1, 100);

        // Row 0: a service panel whose four inputs take any fluid (the second quest's pipes) and Spark sources for them.
        Place<PropBehaviour>(PropPrototypeId.HabPanel3, -12, -14);
        // The four sources land at x = -8, -5, -2 and 1, three units apart and to the right of the
        // panel at -12.
        for (int i = 0; i < 4; i++)
            Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, -8 + 3 * i, -14);

        // Row 1: things to take and to strip.
        Place<CollectableItemBehavior>(PropPrototypeId.CollectablePowerCell, -12, 0, c => c.editorOnly_givenItem = InventoryItemPrototypeId.PowerCell);
        Place<CollectableItemBehavior>(PropPrototypeId.CollectableStool, -9, 0, c => c.editorOnly_givenItem = InventoryItemPrototypeId.Obtainium);
        Place<CollectableItemBehavior>(PropPrototypeId.CollectableCanisterCrate, -6, 0, c => c.editorOnly_amount = 5);
        Place<CollectableItemBehavior>(PropPrototypeId.RemovableVentGrill, -3, 0, c => c.editorOnly_requiredResearch = ResearchId.VentDeconstruction);
        Place<PropBehaviour>(PropPrototypeId.CollectableLocker, 0, 0);
        Place<RefreshableLootBehavior>(PropPrototypeId.OverheadLocker, 3, 0, c => c.editorOnly_maxAmount = 3);
        Place<PropBehaviour>(PropPrototypeId.BioVatWreck, 6, 0);
        Place<RefreshableLootBehavior>(PropPrototypeId.ToolRack, 9, 0, c => { c.editorOnly_itemGiven = InventoryItemPrototypeId.Socket; c.editorOnly_maxAmount = 2; });
        Place<PropBehaviour>(PropPrototypeId.CollectableObtainiumTank, 12, 0);

        // Row 2: sources and the machines they feed.
        PropBehaviour spark = Place<PropBehaviour>(PropPrototypeId.SourceSpark, -12, 6);
        PropBehaviour foam = Place<SourceSmallBehaviour>(PropPrototypeId.SourceSmall, -9, 6, c => c.editorOnly_fluidType = FluidPrototypeId.FixFoam);
        pipes.Add((foam, Place<PropBehaviour>(PropPrototypeId.Consolidator, -6, 6)));
        PropBehaviour stone = Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, -3, 6, c => c.editorOnly_fluidType = FluidPrototypeId.Stone);
        PropBehaviour matter = Place<SourceMultiBehaviour>(PropPrototypeId.SourceMulti, 0, 6, c => c.editorOnly_fluidType = FluidPrototypeId.Matter);
        pipes.Add((matter, Place<PropBehaviour>(PropPrototypeId.SocketStation, 3, 6)));
        Place<PropBehaviour>(PropPrototypeId.VendingMachine, 6, 6);
        Place<DataPanelBehaviour>(PropPrototypeId.DataPanel, 9, 6, c =>
        {
            c._editorOnly_researchId1 = ResearchId.MachineModification;
            c._editorOnly_researchId2 = ResearchId.LightPlacement;
            c._editorOnly_researchId3 = ResearchId.CellPrinter;
        });
        Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, 12, 6);
        Place<PropBehaviour>(PropPrototypeId.SourceMatter, 15, 6);
        Place<DataPanelBehaviour>(PropPrototypeId.DataPanel, 18, 6, c => c._editorOnly_researchId1 = ResearchId.VentDeconstruction);
        Place<PropBehaviour>(PropPrototypeId.SourceFlux, 21, 6);

        // Row 3: goals, access, teleport.
        Place<PropBehaviour>(PropPrototypeId.SubstrateMaker, -14, 12);
        // The one Matter source feeds both SocketStation and this EndGoalSink, so it needs two
        // free outputs. If only one is free, the later pair finds no match and stays unjoined.
        pipes.Add((matter, Place<PropBehaviour>(PropPrototypeId.EndGoalSink, -10, 12)));
        Place<PropBehaviour>(PropPrototypeId.LifeSupport, -6, 12);
        Place<PropBehaviour>(PropPrototypeId.EndGoalSink, -3, 12);
        Place<PropBehaviour>(PropPrototypeId.SourceMatter, 0, 12);
        Place<PropBehaviour>(PropPrototypeId.AccessServer, 2, 12);
        pipes.Add((stone, Place<PropBehaviour>(PropPrototypeId.Decrypter, 4.5f, 12)));
        // Both pads name Spark as their required fluid and are piped from the single Spark source,
        // which therefore needs two free outputs.
        pipes.Add((spark, Place<TeleportPadBehavior>(PropPrototypeId.TeleportPad, 9, 12, c => c.editorOnly_fluidRequired = FluidPrototypeId.Spark)));
        pipes.Add((spark, Place<TeleportPadBehavior>(PropPrototypeId.TeleportPad, 13, 12, c => c.editorOnly_fluidRequired = FluidPrototypeId.Spark)));

        // The unpacker (its platform takes any crate within 10 m), spare crates beyond it; free floor at x < -20 for lights.
        Place<PropBehaviour>(PropPrototypeId.UnpackerPlatform, 0, 30);
        // This crate starts at the platform's own position, well inside the 10 m reach, so the
        // platform has a crate to unpack from the start.
        Place<PropBehaviour>(PropPrototypeId.StackableCrate, 0, 30);
        Place<PropBehaviour>(PropPrototypeId.UnpackerBooster, 3, 28);
        Place<PropBehaviour>(PropPrototypeId.UnpackerOutlet, -3, 28);
        // This crate starts as a stack of three; the one beside it keeps the prefab's own stack
        // size.
        Place<StackableCrateBehaviour>(PropPrototypeId.StackableCrate, 14, 24, c => c._editorOnlyStartingStackSize = 3);
        Place<PropBehaviour>(PropPrototypeId.StackableCrate, 16, 24);

        // Row 4: Storage doors with a hack spike each (three for the first quest and the Storage one, the fourth starts
        // the music), and a sector panel.
        for (int i = 0; i < 4; i++)
        {
            // With i from 0 to 3, doors stand at x = -12, -8, -4 and 0, and each spike lies two
            // units to the right, at -10, -6, -2 and 2.
            Place<DoorBehaviour>(PropPrototypeId.DoorSingleItem, -12 + 4 * i, 18, c => c._editorOnly_sectorId = SectorId.Storage);
            Place<PropBehaviour>(PropPrototypeId.CollectableHackSpike, -10 + 4 * i, 18);
        }
        Place<PanelCoverBehaviour>(PropPrototypeId.PanelCover2x1, 4, 18, c => c._editorOnly_sectorId = SectorId.Maintenance);
    }

    /// <summary>
    /// Loads Resources/PropPrefabs/ plus the id's enum name, clones it, and takes the T component
    /// from the clone's root object. y is always 0, the floor's top. The optional callback sets
    /// fields on the new component before it is returned.
    /// </summary>
    public static T Place<T>(PropPrototypeId id, float x, float z, Action<T> configure = null) where T : PropBehaviour
    {
        T behaviour = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("PropPrefabs/" + id)).GetComponent<T>();
        behaviour.transform.position = new Vector3(x, 0, z);
        configure?.Invoke(behaviour);
        return behaviour;
    }

    // Once the props are in the world.
    public static void Connect()
    {
        // Each recorded pair is tried once. A false result, meaning no matching free points, is
        // ignored.
        foreach ((PropBehaviour from, PropBehaviour to) in pipes)
            Connect(from, to);
    }

    public static PropBehaviour Nearest(string idName, Vector3 from)
    {
        // Scans every value in PiperMain.p.behaviours and compares the enum name ignoring case, so
        // "consolidator" matches Consolidator. The strict < keeps the first of equally distant
        // props, and the result is null when nothing matches.
        PropBehaviour nearest = null;
        foreach (PropBehaviour behaviour in PiperMain.p.behaviours.Values)
        {
            // The bare behaviour test uses Unity's object truth check, which skips entries whose
            // object was destroyed.
            if (behaviour && string.Equals(behaviour.PropPrototypeId.ToString(), idName, StringComparison.OrdinalIgnoreCase)
                && (nearest == null || Vector3.Distance(behaviour.transform.position, from) < Vector3.Distance(nearest.transform.position, from)))
                nearest = behaviour;
        }
        return nearest;
    }

    // A free output of `from` joined to a free input of `to` that takes its fluid.
    public static unsafe bool Connect(PropBehaviour from, PropBehaviour to)
    {
        // Outputs are tried in node and point order, each against every free input of to, and the
        // first pair whose fluids fit is joined. An input with static fluid None takes anything;
        // otherwise the two static fluids must be equal, e.g. Stone to Stone. Returns false when
        // nothing fits or either side has no free point.
        World world = PiperMain.p.game.world;
        foreach (ConnectionPointHandle output in FreePoints(from, ConnectionPointType.Output))
        {
            foreach (ConnectionPointHandle input in FreePoints(to, ConnectionPointType.Input))
            {
                FluidPrototypeId wanted = world.get(input)->staticItemType;
                if (wanted == FluidPrototypeId.None || wanted == world.get(output)->staticItemType)
                {
                    // Returning at once makes each call one pipe. The next call rebuilds both
                    // FreePoints lists, so used points drop out.
                    NodeLogic.connect(world, output, input);
                    return true;
                }
            }
        }
        return false;
    }

    private static unsafe List<ConnectionPointHandle> FreePoints(PropBehaviour behaviour, ConnectionPointType type)
    {
        World world = PiperMain.p.game.world;
        // Walks node i, then point j, and keeps points of the requested direction whose
        // connectedTo is still the default handle, that is, not joined.
        List<ConnectionPointHandle> points = new List<ConnectionPointHandle>();
        Prop* prop = world.get(behaviour.propHandle);
        for (int i = 0; i < prop->nodeCount; i++)
        {
            Node* node = world.get(prop->getNode(i));
            for (int j = 0; j < node->connectionPointCount; j++)
            {
                ConnectionPoint* point = world.get(node->getConnectionPoint(j));
                if (point->connectionType == type && point->connectedTo == default)
                    points.Add(node->getConnectionPoint(j));
            }
        }
        return points;
    }
}
