/*
 * Builds a recipe tooltip from a SlotCrafterRecipe: a heading with the output item's name and
 * amount, the output's description if it has one, a rule, and then stat rows for the input cost,
 * any required fluid and the craft time. The three private helpers each append a row with the
 * shared "crafter-recipe-stat" class and a "stat-label" label. They differ only in whether the
 * value is plain text, an item element or a fluid element.
 */
using UnityEngine.UIElements;

public class RecipeInfoTooltip : TooltipElement
{
	public static RecipeInfoTooltip Create(SlotCrafterRecipe recipe)
	{
		var tooltip = new RecipeInfoTooltip();
		tooltip.AddToClassList("crafter-recipe-panel");

		InventoryItemPrototype outputPrototype = InventoryItemPrototypes.instance[recipe.outputId];

		var heading = new VisualElement();
		heading.AddToClassList("crafter-recipe-heading-row");
		// The heading combines the output's name and amount, so an outputAmount of 4 reads as the
		// name followed by "x4".
		var headingName = new Label { name = "heading", text = $"{outputPrototype.name} x{recipe.outputAmount}" };
		headingName.AddToClassList("hudtext-large");
		heading.Add(headingName);
		var subtitle = new Label { text = "RECIPE" };
		subtitle.AddToClassList("tooltip-subtitle");
		heading.Add(subtitle);
		tooltip.Add(heading);

		// Without a description the rule follows the heading directly.
		if (!string.IsNullOrEmpty(outputPrototype.description))
		{
			var descriptionLabel = new Label { name = "description", text = outputPrototype.description };
			descriptionLabel.AddToClassList("hudtext");
			tooltip.Add(descriptionLabel);
		}

		var separator = new VisualElement();
		separator.AddToClassList("tooltip-rule");
		tooltip.Add(separator);

		// The Cost and Fluid rows appear only when the recipe names an input item or a fluid; the
		// craft time row is always added.
		if (recipe.inputId != InventoryItemPrototypeId.none)
			tooltip.AddItemStatRow("Cost:", recipe.inputId, recipe.inputAmount);

		if (recipe.requiredFluid != FluidPrototypeId.none)
			tooltip.AddFluidStatRow("Fluid:", recipe.requiredFluid);

		// craftTime is in ticks. The float cast keeps the fractional part of the division, and F0
		// then rounds it, so 2.4 seconds of ticks is shown as "2s".
		float craftTimeSeconds = recipe.craftTime / (float)Constants.TICKS_PER_SECOND;
		tooltip.AddStatRow("Craft time:", $"{craftTimeSeconds:F0}s");

		return tooltip;
	}

	/// <summary>
	/// Used for values that are already text, such as the formatted craft time.
	/// </summary>
	private void AddStatRow(string label, string value)
	{
		var row = new VisualElement();
		row.AddToClassList("crafter-recipe-stat");
		row.Add(new Label { name = "stat-label", text = label });
		row.Add(new Label { name = "stat-value", text = value });
		Add(row);
	}

	private void AddItemStatRow(string label, InventoryItemPrototypeId itemId, int amount)
	{
		var row = new VisualElement();
		row.AddToClassList("crafter-recipe-stat");
		row.Add(new Label { name = "stat-label", text = label });

		var item = new ItemNameElement();
		item.AddToClassList("crafter-recipe-stat-value");
		// Unlike the refund tooltip, the actual amount goes straight into the item element.
		item.SetItem(itemId, amount);
		row.Add(item);

		Add(row);
	}

	private void AddFluidStatRow(string label, FluidPrototypeId fluidId)
	{
		var row = new VisualElement();
		row.AddToClassList("crafter-recipe-stat");
		row.Add(new Label { name = "stat-label", text = label });

		var fluidElement = new FluidNameElement();
		fluidElement.AddToClassList("crafter-recipe-stat-value");
		fluidElement.SetFluid(fluidId);
		row.Add(fluidElement);

		Add(row);
	}
}
