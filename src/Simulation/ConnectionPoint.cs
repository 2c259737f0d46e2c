/// <summary>
/// Simulation record for one connection point of a node. setStaticItemType also sets an output's
/// current fluid and marks the world data dirty.
/// </summary>
public struct ConnectionPoint
{
    public SlabHeader slabHeader;
    public NodeHandle owner;
    public int indexInOwner;
    public ConnectionPointType connectionType;
    public PipeType pipeType;
    public FluidPrototypeId staticItemType;
    public FluidPrototypeId currentItemType;
    public bool satisfied;
    public bool consuming;
    public ConnectionPointHandle connectedTo;
    public Vec3f positionRelativeToProp;
    public Vec3f directionRelativeToProp;

    public void setStaticItemType(World world, FluidPrototypeId type)
    {
        staticItemType = type;
        if (connectionType == ConnectionPointType.Output)
            currentItemType = type;
        world.data.dirty = true;
    }
}
