/*
 * Shows one visual layer per crate in a stack, reading stackSize from the prop's stackable data;
 * the crate is movable and marks itself stackable.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class StackableCrateBehaviour : PropBehaviour, IAmMovable
{
    public GameObject[] stackVisuals;

    public StackableCrateBehaviour() : base(PropPrototypeId.StackableCrate)
    {

    }

    PropHandle IAmMovable.GetHandle()
    {
        return this.propHandle;
    }

    GameObject IAmMovable.GetGameObject()
    {
        return this.gameObject;
    }

    bool IAmMovable.isStackable
    {
        get { return true; }
    }

    public override void resetVisualisation(bool isNewlyPlacedByPlayer)
    {
        base.resetVisualisation(isNewlyPlacedByPlayer);
        // Re-runs updateVisualisation so a freshly reset crate shows its current stack count.
        updateVisualisation();
    }

    public override void updateVisualisation()
    {
        base.updateVisualisation();

        if (stackVisuals == null)
        {
            return;
        }

        unsafe
        {
            Prop* prop = propHandle.tryGetPointer();
            // With no live prop pointer, one layer is assumed. For example, stackSize 2 with four
            // visuals turns on entries 0 and 1 and turns off 2 and 3; null entries are skipped.
            int stackSize = prop != null ? prop->data.stackable.stackSize : 1;
            for (int i = 0; i < stackVisuals.Length; i++)
            {
                if (stackVisuals[i] != null)
                {
                    stackVisuals[i].SetActive(i < stackSize);
                }
            }
        }
    }

    public int _editorOnlyStartingStackSize = 1;
}
