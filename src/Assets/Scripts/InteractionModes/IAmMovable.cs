using UnityEngine;

/**
 * Any interface that can be moved on its own base
 * Implement this and the entity will be moveable, and its data will be sent over the network.
 * Can be used for stackable boxes, small modules, large modules, etc.
 * or also non-physical things for example (Gift from space, FTL drive, etc.)
 */
public interface IAmMovable
{
    /// <summary>
    /// Implementations return the handle of the prop this object stands for; move mode reads its
    /// prototype and starts moves from it.
    /// </summary>
    PropHandle GetHandle();

    GameObject GetGameObject();

    public bool isStackable => false;

    public bool isSuperAccessable()
    {
        return false;
    }

    /// <summary>
    /// When true, move mode offers "Remove" and allows hold-right-click deletion with a refund.
    /// </summary>
    public bool CanBeDeletedViaMove()
    {
        return true;
    }
}

/** Marker for stackable targets where a hand-grab should pull units off the stack. */
public interface IAmStackGrabZone : IAmMovable
{
    PropHandle GetStackHandle();

    /// <summary>
    /// Move mode takes stackSize - index + 1 units, clamped to [1, stackSize], so the default of 1
    /// takes the whole stack.
    /// </summary>
    int GetGrabIndex()
    {
        return 1;
    }
}
