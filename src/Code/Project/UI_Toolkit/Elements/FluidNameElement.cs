/*
 * A single label that shows a fluid's spaced name in its FluidNameStyle colour.
 */
using UnityEngine.UIElements;

public class FluidNameElement : VisualElement
{
	private readonly Label _nameLabel;

	public FluidNameElement()
	{
		_nameLabel = new Label { name = "fluid-name" };
		Add(_nameLabel);
	}

	public void SetFluid(FluidPrototypeId id)
	{
		FluidNameStyle.Apply(_nameLabel, id);
	}
}
