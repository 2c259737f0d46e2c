/*
 * Creates, removes and wires nodes and their connection points inside a World's slab pools.
 * addNode allocates one connection point per prototype and stores each point's handle in the node.
 * removeNode disconnects and frees those points before it frees the node. connect and disconnect
 * keep both ends' connectedTo fields pointing at each other or both cleared. Changes to links or
 * slots set world.data.dirty.
 */
using System;
using System.Collections.Generic;

public static unsafe class NodeLogic
{
    public static NodeHandle addNode(World world, List<ConnectionPointPrototype> connections, AllocatorContext allocator)
    {
        int nodeIndex = world.nodes.allocate();
        Node* node = world.nodes.get(nodeIndex);
        // The handle pairs the slab index with the slot's current generation, which is 0 for a
        // fresh slot or the value Slabs.free stored when the slot is reused.
        NodeHandle nodeHandle = new NodeHandle(nodeIndex, node->slabHeader.generation);

        // Each prototype fills one entry of the node's eight-element inline array, so connections
        // may hold at most eight entries.
        for (int i = 0; i < connections.Count; i++)
        {
            ConnectionPointPrototype prototype = connections[i];
            int pointIndex = world.connectionPoints.allocate();
            ConnectionPoint* point = world.connectionPoints.get(pointIndex);
            point->owner = nodeHandle;
            point->indexInOwner = i;
            point->connectionType = prototype.connectionType;
            point->pipeType = prototype.pipeType;
            point->staticItemType = prototype.staticItemType;
            // Only outputs start with an item type; an input's currentItemType keeps the zero that
            // allocation leaves in the slot.
            if (prototype.connectionType == ConnectionPointType.Output)
                point->currentItemType = prototype.staticItemType;
            point->positionRelativeToProp = prototype.positionRelativeToProp;
            point->directionRelativeToProp = prototype.directionRelativeToProp;
            node->connectionPoints[i] = new ConnectionPointHandle(pointIndex, point->slabHeader.generation);
        }
        // The count is written once, after every point exists, so getConnectionPoint reads only
        // filled entries for indexes below it.
        node->connectionPointCount = connections.Count;

        world.data.dirty = true;
        return nodeHandle;
    }

    public static void removeNode(World world, NodeHandle handle)
    {
        // world.get throws InvalidOperationException for a stale handle, so removing the same node
        // twice fails here rather than freeing slots again.
        Node* node = world.get(handle);
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            ConnectionPointHandle pointHandle = node->getConnectionPoint(i);
            // Disconnecting first clears the partner's link, so the partner is not left holding a
            // handle to the point about to be freed.
            disconnect(world, world.get(pointHandle));
            // Handle slots are one above the slab index, hence the minus one; free zeroes the
            // point and bumps its generation, so older handles to it no longer resolve.
            world.connectionPoints.free(pointHandle.slot - 1);
        }
        // The owning prop keeps this node's handle, which now goes stale; World.free checks each
        // node handle with tryGet before removing it.
        world.nodes.free(handle.slot - 1);
        world.data.dirty = true;
    }

    public static void disconnect(World world, ConnectionPoint* point)
    {
        // tryGet gives null for an unset or stale connectedTo, so a point whose partner was
        // already freed only clears its own field.
        ConnectionPoint* other = world.tryGet(point->connectedTo);
        if (other != null)
            other->connectedTo = default;
        // dirty is set only when this point actually had a link; disconnecting an unlinked point
        // changes nothing.
        if (point->connectedTo != default)
        {
            point->connectedTo = default;
            world.data.dirty = true;
        }
    }

    // Links an input to an output (either order), dropping whatever either was connected to.
    public static void connect(World world, ConnectionPointHandle a, ConnectionPointHandle b)
    {
        ConnectionPoint* pointA = world.get(a);
        ConnectionPoint* pointB = world.get(b);
        // Both handles have already been checked by world.get, which throws on stale ones; passing
        // the same handle twice also lands here, since its types match.
        if (pointA->connectionType == pointB->connectionType)
            throw new ArgumentException("a connection joins an input to an output");

        // Clearing both sides first detaches any former partners, e.g. if a was linked to c, c's
        // connectedTo is reset before a is linked to b.
        disconnect(world, pointA);
        disconnect(world, pointB);
        pointA->connectedTo = b;
        pointB->connectedTo = a;
        world.data.dirty = true;
    }
}
