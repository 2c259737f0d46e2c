using UnityEngine;

// An upper crate of a stack: grabbed in the move mode, it and the crates above it come off the stack.
public class StackGrabZone : MonoBehaviour, IAmStackGrabZone
{
    public int grabIndex = 2;

    StackableCrateBehaviour crate => GetComponentInParent<StackableCrateBehaviour>();

    public PropHandle GetHandle()
    {
        return crate.propHandle;
    }

    public PropHandle GetStackHandle()
    {
        return crate.propHandle;
    }

    public GameObject GetGameObject()
    {
        return crate.gameObject;
    }

    public int GetGrabIndex()
    {
        return grabIndex;
    }

    bool IAmMovable.isStackable => true;
}
