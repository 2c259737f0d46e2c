/*
 * An icon whose look comes from one stylesheet class named after an item or fluid id, for example
 * icon-obtainium.
 */
using UnityEngine.UIElements;

public class IconElement : VisualElement
{
	private string _iconClass;

	public IconElement()
	{
		AddToClassList("icon");
	}

	public void SetItem(InventoryItemPrototypeId id)
	{
		SetIconClass("icon-" + id.ToString().ToLowerInvariant());
	}

	public void SetFluid(FluidPrototypeId id)
	{
		SetIconClass("icon-fluid-" + id.ToString().ToLowerInvariant());
	}

	private void SetIconClass(string iconClass)
	{
		// The previous icon class is removed, so only one stays on the element.
		if (_iconClass != null)
			RemoveFromClassList(_iconClass);
		_iconClass = iconClass;
		AddToClassList(iconClass);
	}
}
