/*
 * Tests each interaction mode through typed commands. Boot adds a floor collider before the test's
 * own props, Aim puts the player in front of a target and turns the camera onto it, and Do runs
 * commands and then reads the screen. Setup and outcome checks read and write prop data through
 * pointers, and the inventory through its counts. Pressing Alpha2 gives Move Machine mode, Alpha3
 * Object Placer mode and Alpha4 the light placement, and the asserted hints follow each mode's
 * click, hold, cancel and refusal paths.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's hands: what the interaction modes do from typed input (aim, keys, mouse) on a booted scene.
public unsafe class ModesTests
{
    private static World world => GameFixture.world;

    private static void Boot(Action scene = null)
    {
        GameFixture.Boot(() =>
        {
            // The floor is a 100 by 100 box of zero height on the attach-surface layer, and it is
            // built before the scene's props, so aims and placements at floor points such as aim 0
            // 0 -5 have a surface to hit.
            new GameObject("Floor") { layer = Utils.AttachSurfaceLayer }.AddComponent<BoxCollider>().size = new Vector3(100, 0, 100);
            scene?.Invoke();
        });
    }

    private static PropBehaviour Place(PropPrototypeId id, float x, float z = 0) => Level.Place<PropBehaviour>(id, x, z);

    // Runs the example's commands, then returns the screen (which shows the last frame run).
    private static string Do(params string[] commands)
    {
        var output = new StringWriter();
        // Because one writer collects all output, anything the earlier commands wrote is also in
        // the returned text, and a Contains check can match it.
        foreach (string command in commands.Append("screen"))
            Commands.Run(command, output);
        return output.ToString();
    }

    // Stands 2.5 m in front (+z) of the object's collider, aims at its centre, then runs the commands.
    private static string Aim(Component target, params string[] commands)
    {
        BoxCollider box = target.GetComponent<BoxCollider>();
        // TransformPoint turns the collider's local centre into world space, so nested parts such
        // as Part0 or Recipes/Socket/Slot0 are aimed at where they actually are.
        Vector3 centre = box.transform.TransformPoint(box.center);
        // The player stands at height 0, 2.5 m along +z from the centre, and the camera is turned,
        // not the player; one frame then updates what the crosshair hits before the commands run.
        PiperMain.p.game.playerObject.transform.position = new Vector3(centre.x, 0, centre.z + 2.5f);
        Camera.main.transform.LookAt(centre);
        GameFixture.Frames(1);
        return Do(commands);
    }

    private static Transform Part(PropBehaviour prop, string path) => prop.transform.Find(path);

    private static int Count(InventoryItemPrototypeId item) => world.data.inventory.getCount(item);

    private static void Give(InventoryItemPrototypeId item, int amount) => world.data.inventory.adjustCount(item, amount);

    /// <summary>
    /// The b check drops behaviours whose Unity object has been destroyed, since a destroyed object
    /// converts to false.
    /// </summary>
    private static PropBehaviour[] Live(PropPrototypeId id) => PiperMain.p.behaviours.Values.Where(b => b && b.PropPrototypeId == id).ToArray();

    [Fact]
    public void ClickTakesACollectableButNotBehindMissingResearch()
    {
        PropBehaviour cell = null, grill = null;
        // The props are assigned inside the callback because they must be placed before boot; the
        // tuple fills both variables at once.
        Boot(() => (cell, grill) = (Place(PropPrototypeId.CollectablePowerCell, 0), Place(PropPrototypeId.RemovableVentGrill, 4)));
        // Giving the grill a required research after boot makes taking it depend on research the
        // world has not unlocked.
        grill.propHandle.p->data.collectable.requiredId = ResearchId.VentDeconstruction;

        // A click without the research only shows the requirement, and Assert.True(grill)
        // confirms, through Unity's bool conversion, that the grill still exists.
        Assert.Contains("(Requires research VentDeconstruction)", Aim(grill, "press mouse0", "wait 0.5"));
        Assert.True(grill);
        Assert.Contains("LMB: Take Power Cell", Aim(cell));
        Do("press mouse0", "wait 0.1");
        // False here means the cell object was destroyed once taken, and the inventory count
        // checks that it went into the inventory.
        Assert.False(cell);
        Assert.Equal(1, Count(InventoryItemPrototypeId.PowerCell));
    }

    [Fact]
    public void HoldDisassemblesOnlyWhenHeldOnTheTargetForItsTime()
    {
        PropBehaviour stool = null;
        Boot(() => stool = Place(PropPrototypeId.CollectableStool, 0));

        // A press alone shows no progress bar, and holding for 0.5 s shows it half full. Turning
        // away with look clears it, and the stool survives.
        Assert.DoesNotContain("[#", Aim(stool, "press mouse0", "wait 1.2"));
        Assert.Contains("[#####.....] 5", Do("hold mouse0", "wait 0.5"));
        Assert.DoesNotContain("[#", Do("look 90 0", "wait 1"));
        Assert.True(stool);
        // The hold has to be released and begun again on the target, and it is then held 1.1 s
        // before the stool is gone.
        Aim(stool, "wait 0.5", "release mouse0", "hold mouse0", "wait 1.1", "release mouse0");
        Assert.False(stool);
    }

    [Fact]
    public void HoldStripsASalvagePartAndAddsASocket()
    {
        PropBehaviour wreck = null, spark = null;
        Boot(() => (wreck, spark) = (Place(PropPrototypeId.BioVatWreck, 0), Place(PropPrototypeId.SourceSpark, 4)));

        // Part0 needs FixtureDeconstruction while Part1 has no requirement; a 0.4 s hold on Part1
        // sets its collected bit (index 1) and yields some Obtainium.
        Assert.Contains("LMB: Remove (Requires research FixtureDeconstruction)", Aim(Part(wreck, "Part0")));
        Assert.Contains("LMB: Remove\n", Aim(Part(wreck, "Part1")));
        Do("hold mouse0", "wait 0.4", "release mouse0");
        Assert.True(wreck.propHandle.p->data.multiPart.getCollected(1));
        Assert.True(Count(InventoryItemPrototypeId.Obtainium) > 0);

        // The socket hint names the missing item until one is given; a 1.1 s hold then sets
        // upgrade slot 0 and uses the socket up.
        Assert.Contains("LMB: Add Socket (Need 1x Socket)", Aim(Part(spark, "Socket0")));
        Give(InventoryItemPrototypeId.Socket, 1);
        Do("hold mouse0", "wait 1.1", "release mouse0");
        Assert.True(spark.propHandle.p->getUpgraded(0));
        Assert.Equal(0, Count(InventoryItemPrototypeId.Socket));
    }

    [Fact]
    public void UpgradeAddPartInstallsTheBypassAndTheRackPlacesAResearchNode()
    {
        PropBehaviour panel = null;
        // The configure callback sets the panel's editor-only research to MachineModification,
        // which the placed node is expected to carry.
        Boot(() => panel = Level.Place<DataPanelBehaviour>(PropPrototypeId.DataPanel, 0, 0, c => c._editorOnly_researchId1 = ResearchId.MachineModification));
        Give(InventoryItemPrototypeId.Obtainium, 30);

        Assert.Contains("LMB: Install Data Bypass\n", Aim(Part(panel, "Upgrade0")));
        Do("press mouse0", "wait 0.1");
        Assert.True(panel.propHandle.p->getUpgraded(0));
        // 30 given and 20 left means the bypass costs 10; the node later takes the remaining 20,
        // leaving 0.
        Assert.Equal(20, Count(InventoryItemPrototypeId.Obtainium));

        ResearchNodePlacementTrigger trigger = panel.GetComponentInChildren<ResearchNodePlacementTrigger>();
        Assert.Contains("LMB: Place Research Node\n", Aim(trigger));
        Do("press mouse0", "wait 0.1");
        PropBehaviour node = Assert.Single(Live(PropPrototypeId.ResearchNode));
        Assert.Equal(ResearchId.MachineModification, node.propHandle.p->data.researchNode.researchId);
        Assert.Equal(0, Count(InventoryItemPrototypeId.Obtainium));
        // Once the node exists, the same trigger refuses a second placement.
        Assert.Contains("LMB: Place Research Node (Already built)", Aim(trigger));
    }

    [Fact]
    public void SlotCrafterRecipeButtonAndShiftClickSuperfill()
    {
        PropBehaviour station = null;
        Boot(() => station = Place(PropPrototypeId.SocketStation, 0));
        Give(InventoryItemPrototypeId.Obtainium, 120);

        // One click on RecipeButton sets recipe to 1; the next Do clicks again without re-aiming,
        // so it hits the same button.
        Assert.Contains("LMB: Change Recipe", Aim(Part(station, "RecipeButton"), "press mouse0", "wait 0.1"));
        Assert.Equal(1, station.propHandle.p->data.slotCrafter.recipe);
        Do("press mouse0", "wait 0.1");
        Assert.Contains("LMB: Put 60x Obtainium", Aim(Part(station, "Recipes/Socket/Slot0")));
        // Holding LeftShift turns the hint into Superfill; with 120 Obtainium and a hint of 60 per
        // slot, one shift-click fills inputs 0 and 1 and leaves none.
        Assert.Contains("LMB: Superfill", Do("hold LeftShift"));
        Do("press mouse0", "release LeftShift", "wait 0.1");
        Assert.True(station.propHandle.p->data.slotCrafter.getInput(0) && station.propHandle.p->data.slotCrafter.getInput(1));
        Assert.Equal(0, Count(InventoryItemPrototypeId.Obtainium));
    }

    [Fact]
    public void ClickCollectsFromTheMachinesThatHoldItems()
    {
        PropBehaviour consolidator = null, rack = null, outlet = null;
        Boot(() => (consolidator, rack, outlet) = (Place(PropPrototypeId.Consolidator, 0), Place(PropPrototypeId.ToolRack, 4), Place(PropPrototypeId.UnpackerOutlet, 8)));
        // Stock is written straight into prop data so the hints have amounts to show: 5 Obtainium
        // in the consolidator and 2 Clusters in the outlet.
        consolidator.propHandle.p->data.itemMaker.storedCount = 5;
        outlet.propHandle.p->data.unpackerOutlet.currentStored = 2;

        Assert.Contains("LMB: Take Obtainium x5", Aim(Part(consolidator, "Output"), "wait 0.3"));
        Do("press mouse0", "wait 0.1");
        Assert.Equal(5, Count(InventoryItemPrototypeId.Obtainium));
        Assert.Contains("LMB: Collect 2 Clusters", Aim(outlet));
        Do("press mouse0", "wait 0.1");
        Assert.Equal(2, Count(InventoryItemPrototypeId.Cluster));
        // The rack's item is read from its data rather than fixed, so the test follows whichever
        // tool it hands out.
        InventoryItemPrototypeId tool = rack.propHandle.p->data.refreshable.givenItem;
        Assert.Contains("LMB: Take ", Aim(Part(rack, "Output")));
        Do("press mouse0", "wait 0.1");
        Assert.True(Count(tool) > 0);
    }

    [Fact]
    public void VendingMachineSaysWhenShortThenSells()
    {
        PropBehaviour vending = null;
        Boot(() => vending = Place(PropPrototypeId.VendingMachine, 0));
        // CellPrinter is unlocked so that only the Obtainium shortage can block the first click.
        world.data.researchData.setUnlocked(ResearchId.CellPrinter, true);

        Assert.Contains("LMB: Not enough Obtainium", Aim(Part(vending, "PowerCell"), "press mouse0", "wait 0.1"));
        Give(InventoryItemPrototypeId.Obtainium, 20);
        // A 0.02 s wait lets the hint change after the inventory does; 20 Obtainium buys exactly
        // one cell and leaves none.
        Assert.Contains("LMB: Craft Power Cell", Do("wait 0.02"));
        Do("press mouse0", "wait 0.1");
        Assert.Equal(1, Count(InventoryItemPrototypeId.PowerCell));
        Assert.Equal(0, Count(InventoryItemPrototypeId.Obtainium));
    }

    [Fact]
    public void TeleportPadRefusesWithoutItsFluidThenTakesThePlayerToTheOtherPad()
    {
        PropBehaviour source = null, pad = null, other = null;
        // The source is set to Flux through its editor-only field, and the second pad at (20, 10)
        // is far enough away that the player's final position shows which pad was used.
        Boot(() => (source, pad, other) = (Level.Place<SourceSingleBehaviour>(PropPrototypeId.SourceSingle, 0, 0, c => c.editorOnly_fluidType = FluidPrototypeId.Flux),
            Place(PropPrototypeId.TeleportPad, 4), Place(PropPrototypeId.TeleportPad, 20, 10)));

        Assert.Contains("LMB: Teleport (Missing fluid input)", Aim(pad, "press mouse0", "wait 0.1"));
        // With the source connected, 0.2 s is waited before the click, which then puts the player
        // exactly on the other pad.
        Level.Connect(source, pad);
        Aim(pad, "wait 0.2", "press mouse0");
        Assert.Equal(other.transform.position, PiperMain.p.game.playerObject.transform.position);
    }

    [Fact]
    public void MoveModeMovesCancelsAndRemovesWithRefund()
    {
        PropBehaviour station = null;
        Boot(() => station = Place(PropPrototypeId.SocketStation, 0));
        Assert.Contains("Move Machine mode", Do("press Alpha2"));

        Assert.Contains("LMB: Move (", Aim(station));
        // Picking the station up, aiming at (0, 0, -5) and scrolling shows the cancel hint; the
        // next left click drops the station there.
        Assert.Contains("RMB: Cancel placement", Do("press mouse0", "aim 0 0 -5", "scroll 1"));
        Do("press mouse0", "wait 0.1");
        Assert.True(Vector3.Distance(new Vector3(0, 0, -5), station.transform.position) < 0.01f);
        // A right click during a move cancels it and the station stays at -5; switching to Alpha1
        // and back mid-move also leaves it there.
        Aim(station, "press mouse0", "aim 0 0 5", "press mouse1", "press mouse0", "wait 0.1");
        Assert.True(Vector3.Distance(new Vector3(0, 0, -5), station.transform.position) < 0.01f);
        Assert.Contains("Move Machine mode", Aim(station, "press mouse0", "press Alpha1", "press Alpha2", "aim 0 0 5", "press mouse0", "wait 0.1"));
        Assert.True(Vector3.Distance(new Vector3(0, 0, -5), station.transform.position) < 0.01f);
        // A full move to (0, 0, -7) checks that moving still works after both cancels.
        Aim(station, "press mouse0", "aim 0 0 -7", "press mouse0", "wait 0.1");
        Assert.True(Vector3.Distance(new Vector3(0, 0, -7), station.transform.position) < 0.01f);

        Assert.Contains("RMB (hold): Remove", Aim(station));
        // Holding right mouse for 1.6 s removes the station and refunds one Kit.
        Do("hold mouse1", "wait 1.6", "release mouse1", "wait 0.1");
        Assert.False(station);
        Assert.Equal(1, Count(InventoryItemPrototypeId.Kit));
    }

    [Fact]
    public void MoveModeTakesCratesOffAStackOntoAnother()
    {
        PropBehaviour stack = null, other = null;
        Boot(() => (stack, other) = (Place(PropPrototypeId.StackableCrate, 0), Place(PropPrototypeId.StackableCrate, 4)));
        // Taking one crate off a stack of 3 onto the other crate is expected to leave both stacks
        // at 2, so the second crate starts at one.
        stack.propHandle.p->data.stackable.stackSize = 3;

        Assert.Contains("LMB: Take from stack", Aim(Part(stack, "Crate2"), "press Alpha2"));
        Assert.Contains("LMB: Stack\n", Do("press mouse0", "aim 4 0.5 0"));
        Do("press mouse0", "wait 0.1");
        Assert.Equal((2, 2), (stack.propHandle.p->data.stackable.stackSize, other.propHandle.p->data.stackable.stackSize));
    }

    [Fact]
    public void PlacerRefusesBadSpotsThenPlacesAndPays()
    {
        Boot(() => Place(PropPrototypeId.StackableCrate, 0, 3));
        // The placer's current prototype is read from the scene, so the cost given and the prop
        // looked for follow whatever it holds.
        PropPrototypeId placing = UnityEngine.Object.FindObjectOfType<ObjectPlacerInteraction>().currentlyPlacing;
        PropPrototype prototype = PropPrototypes.instance[placing];

        Assert.Contains("Object Placer mode", Do("press Alpha3"));
        // The first look gives a spot the placer refuses, and (0, 0, 6) is refused first for cost
        // and then, once paid for, as blocked; (4, 0, 6) is accepted.
        Assert.Contains("LMB: Place (Can't place here)", Do("look 0 -30"));
        Assert.Contains("LMB: Place (Can't afford)", Do("aim 0 0 6"));
        Give(prototype.craftCostItemId, prototype.craftCost);
        Assert.Contains("LMB: Place (Placement blocked)", Do("wait 0.02"));
        Assert.Contains("LMB: Place\n", Do("aim 4 0 6"));
        Do("press mouse0", "wait 0.1");
        Assert.True(Vector3.Distance(new Vector3(4, 0, 6), Assert.Single(Live(placing)).transform.position) < 0.01f);
        // Placing uses exactly the craft cost that was given, leaving a count of 0.
        Assert.Equal(0, Count(prototype.craftCostItemId));
    }

    [Fact]
    public void LightModeIsLockedUntilResearchedThenPlacesAndRemovesALamp()
    {
        Boot();
        // Without Lights research Alpha4 leaves the player in Interact mode; after unlocking and
        // giving one LightUnit the light hint appears.
        Assert.Contains("Interact mode", Do("press Alpha4"));
        world.data.researchData.setUnlocked(ResearchId.Lights, true);
        Give(InventoryItemPrototypeId.LightUnit, 1);

        Assert.Contains("LMB: Place Light", Do("press Alpha4", "look 0 45"));
        Do("press mouse0", "wait 0.1");
        PropBehaviour lamp = Assert.Single(Live(PropPrototypeId.PlaceableLamp));
        Assert.Equal(0, Count(InventoryItemPrototypeId.LightUnit));
        Assert.Contains("RMB: Remove Lamp", Aim(lamp));
        // A right click removes the lamp and returns its LightUnit, bringing the count back to 1.
        Do("press mouse1", "wait 0.1");
        Assert.False(lamp);
        Assert.Equal(1, Count(InventoryItemPrototypeId.LightUnit));
    }
}
