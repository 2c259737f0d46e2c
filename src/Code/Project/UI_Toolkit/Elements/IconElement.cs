using UnityEngine.UIElements;

public class IconElement : VisualElement
{
	public InventoryItemPrototypeId itemId { get; private set; }
	public FluidPrototypeId fluidId { get; private set; }

	private string _iconClass;

	public IconElement()
	{
		AddToClassList("icon");
	}

	public void SetItem(InventoryItemPrototypeId id)
	{
		itemId = id;
		fluidId = FluidPrototypeId.None;
		SetIconClass("icon-" + id.ToString().ToLowerInvariant());
	}

	public void SetFluid(FluidPrototypeId id)
	{
		fluidId = id;
		itemId = InventoryItemPrototypeId.None;
		SetIconClass("icon-fluid-" + id.ToString().ToLowerInvariant());
	}

	private void SetIconClass(string iconClass)
	{
		if (_iconClass != null)
			RemoveFromClassList(_iconClass);
		_iconClass = iconClass;
		AddToClassList(iconClass);
	}
}
