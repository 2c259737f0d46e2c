/*
 * Builds a HUD row as a box holding an icon, a key label and a value label, all styled through USS
 * class names. Subclasses colour the key label and flash the value label by adding a "flash" class
 * that a scheduled callback removes after 400 ms. The icon element pops the same way for 300 ms,
 * toggles a "pulsing" class, and stores two tint colours.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class IconStatusRowElement : VisualElement
{
	private const long FLASH_MS = 400;

	protected readonly IconStatusRowIcon icon;
	protected readonly VisualElement box;
	protected readonly Label keyLabel;
	protected readonly Label valueLabel;

	// The images are the icon's art, which this port does not draw.
	public IconStatusRowElement(VectorImage icon, VectorImage outline, string iconClass)
	{
		AddToClassList("icon-status-row");

		box = new VisualElement();
		box.AddToClassList("icon-status-row-box");
		Add(box);

		this.icon = new IconStatusRowIcon(iconClass);
		box.Add(this.icon);

		keyLabel = new Label();
		keyLabel.AddToClassList("hudtext");
		keyLabel.AddToClassList("icon-status-row-key");
		box.Add(keyLabel);

		valueLabel = new Label();
		valueLabel.AddToClassList("hudtext");
		valueLabel.AddToClassList("icon-status-row-value");
		box.Add(valueLabel);
	}

	protected void SetAccentColor(Color color)
	{
		keyLabel.style.color = color;
	}

	protected void FlashValue()
	{
		valueLabel.AddToClassList("flash");
		// Each call schedules its own removal, so a second flash started within 400 ms ends when
		// the first callback removes the shared class.
		valueLabel.schedule.Execute(() => valueLabel.RemoveFromClassList("flash")).StartingIn(FLASH_MS);
	}
}

public class IconStatusRowIcon : VisualElement
{
	private const long POP_MS = 300;

	public IconElement IconElement { get; }
	public Color tint { get; private set; }
	public Color ringTint { get; private set; }

	public IconStatusRowIcon(string iconClass)
	{
		AddToClassList("icon-status-row-icon");
		IconElement = new IconElement();
		IconElement.AddToClassList(iconClass);
		Add(IconElement);
	}

	public void SetTint(Color color)
	{
		tint = color;
	}

	public void SetRingTint(Color color)
	{
		ringTint = color;
	}

	public void SetPulsing(bool pulsing)
	{
		// Adds the class when pulsing is true and removes it otherwise, so repeating a call with
		// the same value changes nothing.
		EnableInClassList("pulsing", pulsing);
	}

	public void FlashPop()
	{
		AddToClassList("pop");
		schedule.Execute(() => RemoveFromClassList("pop")).StartingIn(POP_MS);
	}
}
