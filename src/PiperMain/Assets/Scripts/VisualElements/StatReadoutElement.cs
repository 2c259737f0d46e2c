using UnityEngine.UIElements;

/// <summary>One cell of an at-a-glance status read — a compact label over a number that color-codes to
/// the state it represents (ok/warning/danger).</summary>
public class StatReadoutElement : VisualElement
{
	// lets UXML create this element
	public new class UxmlFactory : UxmlFactory<StatReadoutElement> { }

	readonly Label valueLabel;
	readonly Label headingLabel;

	public StatReadoutElement()
	{
		AddToClassList("stat-readout");

		valueLabel = new Label();
		valueLabel.AddToClassList("count");
		Add(valueLabel);

		headingLabel = new Label();
		headingLabel.AddToClassList("label");
		Add(headingLabel);

		// A new readout starts in the ok state.
		SetState(StatReadoutState.Normal);
	}

	// convenience constructor for building the readout in code
	public StatReadoutElement(string heading, string initialValue = "") : this()
	{
		Heading = heading;
		Value = initialValue;
	}

	public string Value
	{
		get { return valueLabel.text; }
		set { valueLabel.text = value; }
	}

	public string Heading
	{
		get { return headingLabel.text; }
		set { headingLabel.text = value; }
	}

	static readonly string[] StateClasses = { "status-ok", "status-warning", "status-danger" };

	/// <summary>Recolor the readout for a known state.</summary>
	public void SetState(StatReadoutState state)
	{
		// Clearing all three classes first leaves exactly one status class on the value label.
		foreach (var c in StateClasses) valueLabel.RemoveFromClassList(c);
		string cls;
		switch (state)
		{
			case StatReadoutState.Warning: cls = "status-warning"; break;
			case StatReadoutState.Danger:  cls = "status-danger";  break;
			// Normal and any unlisted state fall back to the ok color.
			default:                       cls = "status-ok";      break;
		}
		valueLabel.AddToClassList(cls);
	}
}
