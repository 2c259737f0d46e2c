public class PlaceableLampBehavior : PropBehaviour
{
	public PlaceableLampBehavior(PropPrototypeId propPrototypeId = PropPrototypeId.PlaceableLamp)
		: base(propPrototypeId)
	{
	}
}
