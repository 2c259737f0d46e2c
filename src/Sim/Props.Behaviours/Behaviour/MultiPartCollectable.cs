/// <summary>
/// Prop behaviour with no added logic, defaulting to no prototype.
/// </summary>
public class MultiPartCollectable : PropBehaviour
{
	public MultiPartCollectable(PropPrototypeId propPrototypeId = PropPrototypeId.None)
		: base(propPrototypeId)
	{
	}
}
