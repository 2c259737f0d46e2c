/*
 * Builds a tooltip that names a prop or part and lists item rows with amounts. The lists cover
 * four cases: a placed prop's craft cost plus its installed upgrades, a collectable's given item,
 * a collectable part's obtained item, and a slot crafter's refund plus the items counted in its
 * slots. Each public factory gathers a list of (item, amount) pairs and passes it to Build. Build
 * renders a heading and then one row per pair, in list order.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;

public class PropRefundInfoTooltip : TooltipElement
{
	/// <summary>
	/// Private, so instances only come from the static factories, which all go through Build.
	/// </summary>
	private PropRefundInfoTooltip()
	{
	}

	public static unsafe PropRefundInfoTooltip Create(PropHandle propHandle)
	{
		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];
		return Build(prototype.name, prototype.descriptiveType, GetPropRefundItems(propHandle));
	}

	public static unsafe PropRefundInfoTooltip CreateForCollectable(PropHandle propHandle)
	{
		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];
		return Build(prototype.name, prototype.descriptiveType, GetCollectableItems(propHandle));
	}

	public static PropRefundInfoTooltip CreateForPart(string partName, CollectablePartData data)
	{
		var items = new List<(InventoryItemPrototypeId id, int amount)>();
		// A part whose obtainedItem is none gives an empty list, so its tooltip shows only the
		// name and the "PART" subtitle.
		if (data.obtainedItem != InventoryItemPrototypeId.none)
			items.Add((data.obtainedItem, data.obtainedAmount));
		return Build(partName, "PART", items);
	}

	public static unsafe PropRefundInfoTooltip CreateForSlotCrafter(PropHandle propHandle)
	{
		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];
		// GetPropRefundItems returns a fresh list, so appending the crafter rows to it changes
		// nothing shared; refund rows come first and crafter rows after.
		var items = GetPropRefundItems(propHandle);
		items.AddRange(GetSlotCrafterItems(propHandle));
		return Build(prototype.name, prototype.descriptiveType, items);
	}

	private static PropRefundInfoTooltip Build(string name, string subtitle, List<(InventoryItemPrototypeId id, int amount)> items)
	{
		var tooltip = new PropRefundInfoTooltip();

		tooltip.AddToClassList("refund-info");

		var heading = new VisualElement();
		heading.AddToClassList("tooltip-heading-row");
		var nameLabel = new Label { name = "heading", text = name };
		nameLabel.AddToClassList("hudtext-large");
		heading.Add(nameLabel);
		var subtitleLabel = new Label { text = subtitle.ToUpper() };
		subtitleLabel.AddToClassList("tooltip-subtitle");
		heading.Add(subtitleLabel);
		tooltip.Add(heading);

		// Pairs are not merged, so an item that appears both as craft cost and as slot content
		// gets two separate rows.
		foreach ((InventoryItemPrototypeId id, int amount) in items)
		{
			var row = new VisualElement();
			row.AddToClassList("refund-item-row");

			var item = new ItemNameElement();
			item.AddToClassList("refund-item-name");
			// The element is given a count of 1 and the real amount goes to the separate label, so
			// an amount of 3 reads "3x".
			item.SetItem(id, 1);
			row.Add(item);

			var amountLabel = new Label { text = $"{amount}x" };
			amountLabel.AddToClassList("refund-item-amount");
			row.Add(amountLabel);

			tooltip.Add(row);
		}

		return tooltip;
	}

	private static unsafe List<(InventoryItemPrototypeId id, int amount)> GetPropRefundItems(PropHandle propHandle)
	{
		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];
		var items = new List<(InventoryItemPrototypeId id, int amount)>();

		// A craft cost of zero or less adds no row.
		if (prototype.craftCost > 0)
			items.Add((prototype.craftCostItemId, prototype.craftCost));

		// A slot counts only if it names an item type and getUpgraded reports its group as
		// upgraded; it then adds its fixed itemQuantity.
		foreach (UpgradeSlotPrototype slot in prototype.upgradeSlots)
			if (slot.itemType != InventoryItemPrototypeId.none && propHandle.p->getUpgraded(slot.group))
				items.Add((slot.itemType, slot.itemQuantity));

		return items;
	}

	private static unsafe List<(InventoryItemPrototypeId id, int amount)> GetCollectableItems(PropHandle propHandle)
	{
		var items = new List<(InventoryItemPrototypeId id, int amount)>();
		InventoryItemPrototypeId id = propHandle.p->data.collectable.givenItem;
		if (id != InventoryItemPrototypeId.none)
			items.Add((id, propHandle.p->data.collectable.amount));
		return items;
	}

	private static unsafe List<(InventoryItemPrototypeId id, int amount)> GetSlotCrafterItems(PropHandle propHandle)
	{
		var items = new List<(InventoryItemPrototypeId id, int amount)>();
		SlotCrafterRecipe recipe = SlotCrafterBehavior.GetCurrentRecipe(propHandle);
		// With no current recipe nothing is added, so a slot crafter's tooltip shows only its
		// refund rows.
		if (recipe == null)
			return items;

		// Input and output flags are counted separately, so one slot can add to both counts.
		int inputCount = 0, outputCount = 0;
		for (int i = 0; i < propHandle.p->data.slotCrafter.slotCount; i++)
		{
			if (propHandle.p->data.slotCrafter.getInput(i)) inputCount++;
			if (propHandle.p->data.slotCrafter.getOutput(i)) outputCount++;
		}

		// The total is the number of flagged slots times the recipe's per-slot amount. For
		// example, 3 input slots with an inputAmount of 2 give a row of 6.
		if (inputCount > 0 && recipe.inputId != InventoryItemPrototypeId.none)
			items.Add((recipe.inputId, inputCount * recipe.inputAmount));

		if (outputCount > 0 && recipe.outputId != InventoryItemPrototypeId.none)
			items.Add((recipe.outputId, outputCount * recipe.outputAmount));

		return items;
	}
}
