/*
 * Shows a required item as an icon and "amount x name" text, such as "2x Power Cell", next to a
 * status message marked correct or incorrect.
 */
using UnityEngine.UIElements;

public class ItemNeedElement : VisualElement
{
	private readonly IconElement _icon;
	private readonly Label _itemLabel;
	private readonly Label _statusLabel;

	public ItemNeedElement()
	{
		AddToClassList("item-need");

		_icon = new IconElement();
		Add(_icon);

		_itemLabel = new Label { name = "item" };
		_itemLabel.AddToClassList("hudtext");
		Add(_itemLabel);

		_statusLabel = new Label { name = "status" };
		_statusLabel.AddToClassList("item-need-status");
		Add(_statusLabel);
	}

	public void SetItem(InventoryItemPrototypeId id, int amount)
	{
		_icon.SetItem(id);
		_itemLabel.text = $"{amount}x {InventoryItemPrototypes.instance[id].name}";
	}

	public void SetStatus(string message, bool correct)
	{
		_statusLabel.text = message;
		SetCorrectClass(this, correct);
		SetCorrectClass(_statusLabel, correct);
	}

	/// <summary>
	/// Sets exactly one of correct and incorrect; SetStatus applies it to both the element and its
	/// status label.
	/// </summary>
	private static void SetCorrectClass(VisualElement element, bool correct)
	{
		element.EnableInClassList("correct", correct);
		element.EnableInClassList("incorrect", !correct);
	}
}
