/// <summary>
/// Lamp prop behaviour whose disintegration queues a disintegrate-prop action naming this prop
/// instead of acting directly.
/// </summary>
public class PlaceableLampBehavior : PropBehaviour, IDisintegrate
{
	public PlaceableLampBehavior(PropPrototypeId propPrototypeId = PropPrototypeId.PlaceableLamp)
		: base(propPrototypeId)
	{
	}

	public void Disintegrate(InteractionMode interactionMode)
	{
		PiperMain.p.game.inputActionManager.add(new DisintegratePropData { prop = new PropNetworkIdentifier(this) });
	}
}
