/*
 * An item icon with its name; an amount other than 1 is put in front, so 3 Machine Kits read "3
 * Machine Kit".
 */
using UnityEngine.UIElements;

public class ItemNameElement : VisualElement
{
	private readonly IconElement _icon;
	private readonly Label _nameLabel;

	public ItemNameElement()
	{
		AddToClassList("item-name");
		_icon = new IconElement();
		Add(_icon);
		_nameLabel = new Label { name = "item-name" };
		Add(_nameLabel);
	}

	public void SetItem(InventoryItemPrototypeId id, int amount)
	{
		_icon.SetItem(id);
		string itemName = InventoryItemPrototypes.instance[id].name;
		_nameLabel.text = amount == 1 ? itemName : $"{amount} {itemName}";
	}
}
