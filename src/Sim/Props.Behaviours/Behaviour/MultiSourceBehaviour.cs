/// <summary>
/// Prop behaviour with no added logic, defaulting to no prototype.
/// </summary>
public class MultiSourceBehaviour : PropBehaviour
{
	public MultiSourceBehaviour(PropPrototypeId propPrototypeId = PropPrototypeId.None)
		: base(propPrototypeId)
	{
	}
}
