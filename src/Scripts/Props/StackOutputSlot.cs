/*
 * Shows a prop's output stack and lets the player take items from it. The displayed amount and
 * indicators are set from outside through SetAmount and SetSlotMaxSize, both of which use a map
 * from stack size to indicator built from integer child names. The verb and Interact instead read
 * the prop's refreshable data, scanning its per-index collected flags. Interact queues a collect
 * action for the first index whose flag is set.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StackOutputSlot : MachinePart, IInteractable
{
    public BaseIndicator hasItemIndicator;
    public BaseStepIndicator itemAmountIndicator;
    [NonSerialized] Dictionary<int, BaseStepIndicator> stackIndicators;
    public int amount;
    public int maxAmount;

    public override void resetVisualization()
    {
        base.resetVisualization();

        stackIndicators = new();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            int size = int.Parse(child.gameObject.name);
            // Every child must be named with an integer; int.Parse throws on any other name, and a
            // repeated size makes Add throw.
            stackIndicators.Add(size, child.GetComponent<BaseStepIndicator>());
        }
    }

    public void SetAmount(int newAmount)
    {
        // Clamps only from above, so the value never exceeds maxAmount.
        amount = Math.Min(newAmount, maxAmount);
        if (hasItemIndicator != null)
        {
            hasItemIndicator.SetState(amount > 0, false);
        }

        if (itemAmountIndicator != null)
        {
            itemAmountIndicator.SetState(amount);
        }
    }

    public bool IsFull()
    {
        // True only when amount is exactly maxAmount, which SetAmount's clamp makes the ceiling.
        return amount == maxAmount;
    }

    public void ClearToInventory()
    {
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        string itemName = InventoryItemPrototypes.instance[prop->data.refreshable.givenItem].name;

        int availableItems = 0;
        // Counts indices whose collected flag is set; any count above zero enables the verb.
        for (int i = 0; i < prop->data.refreshable.maxAmount; i++)
        {
            if (prop->data.refreshable.getCollected(i))
            { availableItems++; }
        }

        if (availableItems > 0)
        {
            // Shows the per-pull amount rather than the count found above.
            text = $"Take {itemName} x{prop->data.refreshable.amountPerPull}";
            actionEnabled = true;
            errorMessage = "";
            return;
        }

        text = "Take " + itemName + " x0";
        actionEnabled = false;
        errorMessage = "";
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;

        int takeIndex = -1;
        // Takes the lowest index whose flag is set; takeIndex stays -1 when none is set.
        for (int i = 0; i < prop->data.refreshable.maxAmount; i++)
        {
            if (prop->data.refreshable.getCollected(i))
            {
                takeIndex = i;
                break;
            }
        }

        Debug.Log($"Collecting {takeIndex}");
        if (takeIndex == -1)
        { return; }

        PiperMain.p.game.inputActionManager.add(new CollectPartData()
        { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()), partIndex = takeIndex });
    }

    public void SetSlotMaxSize(int newMax)
    {
        maxAmount = newMax;
        foreach (KeyValuePair<int, BaseStepIndicator> kvp in stackIndicators)
        {
            kvp.Value.gameObject.SetActive(false);
        }

        BaseStepIndicator sizeToShow = null;
        for (int i = newMax; i > 0; i--)
        {
            // Because i starts at newMax and only falls, this matches only when i equals newMax,
            // so only an indicator keyed exactly by newMax is chosen. For example, sizes 5 and 10
            // with newMax 10 pick 10.
            if (stackIndicators.ContainsKey(i) && i >= newMax)
            {
                sizeToShow = stackIndicators[i];
            }
        }

        if (sizeToShow == null)
        {
            // Reached whenever no indicator is keyed exactly by newMax, for example newMax 8 with
            // sizes 5 and 10. It takes the final entry the dictionary enumerates.
            sizeToShow = stackIndicators.Last().Value;
        }

        itemAmountIndicator = sizeToShow;
        itemAmountIndicator.gameObject.SetActive(true);
        itemAmountIndicator.SetState(amount);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        // Uses the local amount set through SetAmount, not the prop data that the verb and
        // Interact read.
        return amount > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
