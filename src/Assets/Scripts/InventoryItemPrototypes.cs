/*
 * Builds the table of item definitions, indexed by item id, and adds an item's name, description
 * and cost lines to a tooltip. Every entry is made by one helper that fills only id, name,
 * description and recipe. UI elements read the static instance, so it must be assigned before they
 * look items up.
 */
using System;
using System.Linq;
using UnityEngine.UIElements;

public class InventoryItemPrototype
{
    public InventoryItemPrototypeId id;
    public string name;
    public string description;
    public PropPrototypeId placedBuildingId;
    public ItemRecipePrototype recipe;
    public int stackMod = 1;
}

public struct ItemRecipePrototype
{
    public int cost;
    public ResearchId requiredResearch;
}

public class InventoryItemPrototypes
{
    /// <summary>
    /// Assigned by PiperMain.Awake; ItemNameElement, ItemNeedElement and ItemInfoTooltip read it.
    /// </summary>
    public static InventoryItemPrototypes instance;

    private readonly InventoryItemPrototype[] prototypes;

    /// <summary>
    /// Returns null for an enum id that no entry defines, since that slot is never filled.
    /// </summary>
    public InventoryItemPrototype this[InventoryItemPrototypeId id] => prototypes[(int)id];

    public InventoryItemPrototypes()
    {
        InventoryItemPrototype[] items = {
            item(InventoryItemPrototypeId.Obtainium, "Obtainium", "Raw material salvaged from the ship. Builds and crafts almost everything."),
            item(InventoryItemPrototypeId.Kit, "Machine Kit", "Needed to build machines."),
            item(InventoryItemPrototypeId.HackSpike, "Hack Spike", "Bypasses the lock of a door. Crafted in a Keysmith."),
            item(InventoryItemPrototypeId.Socket, "Socket", "Adds an output to a fluid source."),
            item(InventoryItemPrototypeId.Cluster, "Cluster", "A Recycler breaks it down into raw Obtainium."),
            item(InventoryItemPrototypeId.Tank, "Tank", "A Tank Drainer salvages its contents as Clusters."),
            item(InventoryItemPrototypeId.PowerCell, "Power Cell", "Required to install upgrades into machines.", cost: 20, ResearchId.CellPrinter),
            item(InventoryItemPrototypeId.PlasmaCell, "Plasma Cell", "Doubles the effort output of an Overclocker."),
            item(InventoryItemPrototypeId.Substrate, "Tech Substrate", "Unlocks new options when inserted into a Research Node."),
            item(InventoryItemPrototypeId.LightUnit, "Light Unit", "Can be installed anywhere on a surface to illuminate dark areas.", cost: 5, ResearchId.LightPlacement),
            item(InventoryItemPrototypeId.GreenSlate, "Green Slate", "A data slate salvaged from the ship."),
            item(InventoryItemPrototypeId.DisintegratorCharge, "Disintegrator Charge", "Breaks down a large object directly into Obtainium.", cost: 20, ResearchId.DisintegrationTool),
        };

        // Sized to the largest enum value plus one, so gaps in the enum leave null slots rather
        // than shifting the other entries.
        prototypes = new InventoryItemPrototype[Enum.GetValues<InventoryItemPrototypeId>().Max(x => (int)x) + 1];
        foreach (var proto in items)
        {
            // Each id may be defined once; a second definition fails the assert instead of
            // overwriting the first.
            SUtil.ReleaseAssert(prototypes[(int)proto.id] == null, $"item {proto.id} defined twice");
            prototypes[(int)proto.id] = proto;
        }
    }

    /// <summary>
    /// Items without cost or research get cost 0 and ResearchId.None, stackMod stays 1 and
    /// placedBuildingId keeps its default.
    /// </summary>
    private static InventoryItemPrototype item(InventoryItemPrototypeId id, string name, string description, int cost = 0, ResearchId requiredResearch = ResearchId.None)
    {
        return new InventoryItemPrototype
        {
            id = id,
            name = name,
            description = description,
            recipe = new ItemRecipePrototype { cost = cost, requiredResearch = requiredResearch },
        };
    }

    /// <summary>
    /// Appends to the given tooltip without clearing it, and adds each part only when it is
    /// requested and present.
    /// </summary>
    public void addItemTooltip(TooltipElement tooltip, InventoryItemPrototypeId id, bool showName, bool showDescription, bool showCost)
    {
        var prototype = this[id];

        if (showName)
        {
            var heading = new Label { name = "heading", text = prototype.name };
            heading.AddToClassList("hudtext-large");
            tooltip.Add(heading);
        }

        if (showDescription && prototype.description != null)
        {
            var descriptionText = new Label { name = "description", text = prototype.description };
            descriptionText.AddToClassList("hudtext");
            tooltip.Add(descriptionText);
        }

        // The cost is given in the Obtainium item's name: Power Cell shows "Costs 20 Obtainium",
        // and items with cost 0 show no cost line.
        if (showCost && prototype.recipe.cost > 0)
        {
            var costText = new Label { name = "description", text = $"Costs {prototype.recipe.cost} {this[InventoryItemPrototypeId.Obtainium].name}" };
            costText.AddToClassList("hudtext");
            tooltip.Add(costText);
        }
    }
}
