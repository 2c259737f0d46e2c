/// <summary>
/// Obtainium tank collectable whose behaviour comes from MultiPartCollectable for this prototype.
/// </summary>
public class CollectableObtainiumTankBehavior : MultiPartCollectable
{
	public CollectableObtainiumTankBehavior()
		: base(PropPrototypeId.CollectableObtainiumTank)
	{
	}
}
