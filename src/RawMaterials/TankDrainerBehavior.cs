/*
 * Tank drainer prop built on the slot crafter behaviour; it is always refundable and becomes
 * movable by exposing its prop handle and game object.
 */
using UnityEngine;

public class TankDrainerBehavior : SlotCrafterBehavior, IAmMovable
{
	public TankDrainerBehavior() : base(PropPrototypeId.TankDrainer)
	{

    }

    public override bool IsRefundable
    {
        get
        {
            return true;
        }
    }

    public PropHandle GetHandle()
    {
        return propHandle;
    }
    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
