using UnityEngine;

/// <summary>
/// Lets a child object act as the crate above it when moved. Both the handle and the game object
/// come from the parent crate.
/// </summary>
public class StackableCratePassthrough : MonoBehaviour, IAmMovable
{
    private StackableCrateBehaviour _parent;

    private void Awake()
    {
        // Resolved once in Awake, so this component must sit under a StackableCrateBehaviour.
        _parent = this.GetComponentInParent<StackableCrateBehaviour>();
    }

    PropHandle IAmMovable.GetHandle()
    {
        return this._parent.propHandle;
    }

    GameObject IAmMovable.GetGameObject()
    {
        //quirky bit here. This is to make moving it consistent with the other objects that do this, which is good but we probably
        //should do somethign with pickup handles instead of this workaround
        return this._parent.gameObject;

    }

    bool IAmMovable.isStackable
    {
        get { return true; }
    }
}
