/*
 * Prop tooltip whose constructor lays out a fixed set of elements: a heading row, a cost line, a
 * description and an extra-content container. Create fills these from the prop's prototype and
 * shows the cost and description only when the caller asks for them and there is something to
 * show.
 */
using UnityEngine.UIElements;

public class PropTooltip : TooltipElement
{
	private readonly Label _nameLabel;
	private readonly Label _subtitleLabel;
	private readonly Label _costLabel;
	private readonly Label _descriptionLabel;

	/// <summary>Container for extra sections that callers can populate after Create().</summary>
	public readonly VisualElement extraContent;

	/// <summary>
	/// The order of the Add calls fixes the display order. extraContent is added last, so anything
	/// callers put in it appears below the description.
	/// </summary>
	public PropTooltip()
	{
		var heading = new VisualElement();
		heading.AddToClassList("tooltip-heading-row");
		_nameLabel = new Label { name = "heading" };
		_nameLabel.AddToClassList("hudtext-large");
		heading.Add(_nameLabel);
		_subtitleLabel = new Label();
		_subtitleLabel.AddToClassList("tooltip-subtitle");
		heading.Add(_subtitleLabel);
		Add(heading);

		_costLabel = new Label();
		_costLabel.AddToClassList("hudtext");
		_costLabel.AddToClassList("tooltip-prop-cost");
		Add(_costLabel);

		_descriptionLabel = new Label { name = "description" };
		_descriptionLabel.AddToClassList("hudtext");
		Add(_descriptionLabel);

		extraContent = new VisualElement();
		extraContent.AddToClassList("tooltip-prop-extra");
		Add(extraContent);
	}

	public static unsafe PropTooltip Create(PropHandle propHandle, bool showCost = false, bool showDescription = false)
	{
		var tooltip = new PropTooltip();
		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];

		tooltip._nameLabel.text = prototype.name;
		tooltip._subtitleLabel.text = prototype.descriptiveType.ToUpper();

		string costItemName = InventoryItemPrototypes.instance[prototype.craftCostItemId].name;
		// The cost text is always filled in, for example a cost of 5 reads "5 " followed by the
		// item's name; only its display style decides whether it is seen.
		tooltip._costLabel.text = $"{prototype.craftCost} {costItemName}";
		tooltip._costLabel.style.display = showCost && prototype.craftCost > 0
			? DisplayStyle.Flex
			: DisplayStyle.None;

		// A null description becomes an empty string. The label stays hidden unless
		// showDescription is set and the description is non-empty.
		tooltip._descriptionLabel.text = prototype.description ?? "";
		tooltip._descriptionLabel.style.display = showDescription && !string.IsNullOrEmpty(prototype.description)
			? DisplayStyle.Flex
			: DisplayStyle.None;

		return tooltip;
	}
}
