/*
 * Builds a tooltip for a craftable prop prototype and refreshes it against the player's research
 * and inventory. The private constructor, reached only through Create, adds a heading and an error
 * label. It then adds a description and a cost row when the prototype has them, followed by a
 * grouped list of fluid connections. Update reads the research and inventory state from the world,
 * fills the cost row and picks exactly one state class with matching error text. The cost row can
 * be null, so Update checks it before use.
 */
using static PiperMain;
using UnityEngine.UIElements;
using static PropPrototypes;
using static InventoryItemPrototypes;
using static Unity.Mathematics.math;
using System.Collections.Generic;

// Creates a custom tooltip for a craftable prop prototype.
public class WorkshopTooltip : TooltipElement
{
    private readonly Label _errorLabel;
    private ItemNeedElement _costNeed;

    private WorkshopTooltip(PropPrototypeId craftedId, List<ConnectionPointPrototype> fluidOverride)
    {
        PropPrototype propPrototype = PropPrototypes.instance[craftedId];

        var headerRow = new VisualElement();
        headerRow.AddToClassList("workshop-heading-row");
        var nameLabel = new Label { name = "heading", text = propPrototype.name };
        nameLabel.AddToClassList("hudtext-large");
        headerRow.Add(nameLabel);
        Add(headerRow);

        // Always present; Update either fills it with a reason or clears it to an empty string.
        _errorLabel = new Label { name = "workshop-error" };
        _errorLabel.AddToClassList("workshop-error-box");
        _errorLabel.AddToClassList("hudtext");
        Add(_errorLabel);

        if (propPrototype.description != null)
        {
            Label descriptionLabel = new Label { name = "description", text = propPrototype.description };
            Add(descriptionLabel);
        }

        // Only a positive cost creates the row, so _costNeed stays null for free prototypes.
        if (propPrototype.craftCost > 0)
        {
            _costNeed = new ItemNeedElement();
            _costNeed.AddToClassList("workshop-cost-need");
            _costNeed.SetItem(propPrototype.craftCostItemId, propPrototype.craftCost);
            Add(_costNeed);
        }

        AddFluidSection(propPrototype, fluidOverride);
    }

    public static WorkshopTooltip Create(PropPrototypeId craftedId, List<ConnectionPointPrototype> fluidOverride = null)
    {
        return new WorkshopTooltip(craftedId, fluidOverride);
    }

    /// <summary>
    /// The caller supplies the enabling research; it is not read from the prototype.
    /// </summary>
    public void Update(PropPrototypeId craftedId, ResearchId enablingResearch, bool alreadyBuilt = false)
    {
        World world = PiperMain.p.game.world;

        bool researched = world.data.researchData.getUnlocked(enablingResearch);
        PropPrototype propPrototype = PropPrototypes.instance[craftedId];
        int invCount = world.data.inventory.getCount(propPrototype.craftCostItemId);
        bool canAfford = invCount >= propPrototype.craftCost;

        if (_costNeed != null)
        {
            // Example with a cost of 10: having 4 gives "4/10" marked incorrect, and having 12
            // gives "Have 12" marked correct.
            string message = canAfford ? $"Have {invCount}" : $"{invCount}/{propPrototype.craftCost}";
            _costNeed.SetStatus(message, canAfford);
        }

        foreach (var cls in StateClasses)
            RemoveFromClassList(cls);

        // The order of the checks sets the priority. Unresearched wins over already built, which
        // wins over unaffordable: a researched, already built and unaffordable prop shows "Already
        // Built".
        if (!researched)
        {
            AddToClassList("workshop-locked");
            // The research id is written in its own string form, not looked up by name.
            _errorLabel.text = $"Requires research: {enablingResearch}";
        }
        else if (alreadyBuilt)
        {
            AddToClassList("workshop-already-built");
            _errorLabel.text = "Already Built";
        }
        else if (!canAfford)
        {
            AddToClassList("workshop-unaffordable");
            string invName = InventoryItemPrototypes.instance[propPrototype.craftCostItemId].name;
            _errorLabel.text = $"Need {propPrototype.craftCost} {invName} (have {invCount})";
        }
        else
        {
            AddToClassList("workshop-affordable");
            _errorLabel.text = "";
        }
    }

    private static readonly string[] StateClasses = new[]
    {
        "workshop-locked",
        "workshop-affordable",
        "workshop-unaffordable",
        "workshop-already-built",
    };

    private void AddFluidSection(PropPrototype proto, List<ConnectionPointPrototype> fluidOverride)
    {
        // Determine which connection list to use: explicit override, or first node's connections.
        var connections = fluidOverride
            ?? (proto.nodes.Count > 0 ? proto.nodes[0].connections : null);

        if (connections == null || connections.Count == 0)
        {
            return;
        }

        // Group connection points by (fluidType, direction) and count duplicates.
        var counts = new Dictionary<(FluidPrototypeId, ConnectionPointType), int>();
        var order = new List<(FluidPrototypeId, ConnectionPointType)>();

        foreach (var cpProto in connections)
        {
            // Skips points with no static fluid, and any type other than Input or Output.
            if (cpProto.staticItemType == FluidPrototypeId.None)
                continue;
            if (cpProto.connectionType != ConnectionPointType.Input && cpProto.connectionType != ConnectionPointType.Output)
                continue;

            var key = (cpProto.staticItemType, cpProto.connectionType);
            // order records each key the first time it is seen, so rows follow the connection
            // list. For example, fluid A input, fluid B output, fluid A input gives "2x A (Input)"
            // then "1x B (Output)".
            if (!counts.ContainsKey(key))
            {
                counts[key] = 0;
                order.Add(key);
            }
            counts[key]++;
        }

        // When every point was filtered out, neither the rule nor any rows are added.
        if (order.Count == 0)
            return;

        var rule = new VisualElement();
        rule.AddToClassList("tooltip-rule");
        Add(rule);

        foreach (var (fluidType, direction) in order)
        {
            int count = counts[(fluidType, direction)];
            // Only Input and Output keys reach here, so every other value means Output.
            string directionName = direction == ConnectionPointType.Input ? "Input" : "Output";

            var itemRow = new VisualElement();
            itemRow.AddToClassList("workshop-fluid-item");
            Add(itemRow);

            var xLabel = new Label { text = $"{count}x " };
            xLabel.AddToClassList("hudtext");
            itemRow.Add(xLabel);

            var nameElement = new FluidNameElement();
            nameElement.AddToClassList("hudtext");
            nameElement.SetFluid(fluidType);
            itemRow.Add(nameElement);

            var directionLabel = new Label { text = $" ({directionName})" };
            directionLabel.AddToClassList("hudtext");
            itemRow.Add(directionLabel);
        }
    }
}
