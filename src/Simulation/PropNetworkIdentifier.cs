/// <summary>
/// Pairs a prop's handle with its prototype id, taken from a slab record or a behaviour; tryGet
/// resolves only the handle, giving null when it is stale.
/// </summary>
public unsafe struct PropNetworkIdentifier
{
    public PropHandle propHandle;
    public PropPrototypeId propPrototypeId;

    public PropNetworkIdentifier(Prop* prop)
    {
        propHandle = prop->getHandleToSelf();
        propPrototypeId = prop->prototypeId;
    }

    public PropNetworkIdentifier(PropBehaviour behaviour)
    {
        propHandle = behaviour.propHandle;
        propPrototypeId = behaviour.PropPrototypeId;
    }

    public Prop* tryGet(World world)
    {
        return world.tryGet(propHandle);
    }
}
