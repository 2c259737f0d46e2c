/*
 * Lays out a node as plain unmanaged data: a slab header, the owning prop and its position there,
 * a satisfied flag, and up to eight connection-point handles held inline, of which
 * connectionPointCount are in use.
 */
using System.Runtime.CompilerServices;

[InlineArray(8)]
public struct NodeConnectionPointHandles
{
    private ConnectionPointHandle element;
}

public struct Node
{
    public SlabHeader slabHeader;
    public PropHandle owner;
    public int indexInOwner;
    public bool satisfied;
    public int connectionPointCount;
    public NodeConnectionPointHandles connectionPoints;

    public ConnectionPointHandle getConnectionPoint(int index)
    {
        return connectionPoints[index];
    }
}
