/*
 * Shows a connection point's direction, fluid and message as three labels, with classes that mark
 * it correct, incorrect or highlighted.
 */
using UnityEngine.UIElements;

public class ConnectionPointStatusElement : VisualElement
{
	private readonly Label _directionLabel;
	private readonly Label _fluidLabel;
	private readonly Label _msgLabel;

	public string direction
	{
		set { _directionLabel.text = value; }
	}

	public string fluid
	{
		set
		{
			// Setting plain text undoes SetFluid's styling: the inline colour is cleared so the
			// stylesheet colour applies again, and the fluid-name class is removed.
			_fluidLabel.text = value;
			_fluidLabel.style.color = new StyleColor(StyleKeyword.Null);
			_fluidLabel.RemoveFromClassList("fluid-name");
		}
	}

	public string msg
	{
		set { _msgLabel.text = value; }
	}

	public ConnectionPointStatusElement()
	{
		AddToClassList("connection-point-status");

		_directionLabel = new Label { name = "direction" };
		_directionLabel.AddToClassList("direction");
		Add(_directionLabel);

		_fluidLabel = new Label { name = "fluid" };
		_fluidLabel.AddToClassList("fluid");
		Add(_fluidLabel);

		_msgLabel = new Label { name = "msg" };
		_msgLabel.AddToClassList("msg");
		Add(_msgLabel);
	}

	public void SetFluid(FluidPrototypeId id)
	{
		FluidNameStyle.Apply(_fluidLabel, id);
	}

	public void SetCorrectness(bool correct)
	{
		// Both classes are cleared first, so at most one of them stays on the element.
		SetNeutral();
		AddToClassList(correct ? "correct" : "incorrect");
	}

	public void SetNeutral()
	{
		RemoveFromClassList("correct");
		RemoveFromClassList("incorrect");
	}

	public void SetHighlighted(bool highlighted)
	{
		EnableInClassList("highlighted", highlighted);
	}
}
