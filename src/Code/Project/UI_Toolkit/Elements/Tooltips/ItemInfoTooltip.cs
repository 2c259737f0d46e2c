/*
 * Builds an item tooltip: a heading row with the item's name and an ITEM subtitle, then the
 * description, or an empty line when there is none. Unlike addItemTooltip, it shows no cost.
 */
using UnityEngine.UIElements;

public class ItemInfoTooltip : TooltipElement
{
	public static ItemInfoTooltip Create(InventoryItemPrototypeId id)
	{
		var tooltip = new ItemInfoTooltip();
		tooltip.AddToClassList("item-info");
		InventoryItemPrototype prototype = InventoryItemPrototypes.instance[id];

		var heading = new VisualElement();
		heading.AddToClassList("tooltip-heading-row");
		var nameLabel = new Label { name = "heading", text = prototype.name };
		nameLabel.AddToClassList("hudtext-large");
		heading.Add(nameLabel);
		var subtitle = new Label { text = "ITEM" };
		subtitle.AddToClassList("tooltip-subtitle");
		heading.Add(subtitle);
		tooltip.Add(heading);

		var descriptionLabel = new Label { name = "description", text = prototype.description ?? "" };
		descriptionLabel.AddToClassList("hudtext");
		tooltip.Add(descriptionLabel);

		return tooltip;
	}
}
