/// <summary>
/// Stool collectable that takes a fixed one-second hold to disassemble, ignoring removeTime, and
/// shows the hold-to-deconstruct crosshair.
/// </summary>
public class CollectableStoolBehavior : DeconstructableSingleItemBehavior
{
	public CollectableStoolBehavior()
		: base(PropPrototypeId.CollectableStool)
	{
	}

	public override float interactionTime()
	{
		return 1f;
	}

	public override CrosshairStyle GetCrosshairStyle()
	{
		return CrosshairStyle.DeconstructHold;
	}
}
