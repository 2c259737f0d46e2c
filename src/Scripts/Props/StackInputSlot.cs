/*
 * Shows a vending machine's Obtainium input slot and lets the player insert Obtainium into it.
 * resetVisualization builds a map from stack size to step indicator, using each child object's
 * name parsed as an integer. SetSlotMaxSize shows the largest indicator whose size does not exceed
 * the new maximum. GetPrimaryVerb works out how much would be inserted from the prop's item-maker
 * data and the inventory, while Interact only queues the insert action.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StackInputSlot : MachinePart, IInteractable
{
    public BaseIndicator hasItemIndicator;
    public BaseStepIndicator itemAmountIndicator;
    /// <summary>
    /// Built by resetVisualization, which must run before SetSlotMaxSize reads it.
    /// </summary>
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
            // Every child must be named with an integer; int.Parse throws on any other name, and a
            // repeated size makes Add throw.
            int size = int.Parse(child.gameObject.name);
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

        itemAmountIndicator.SetState(amount);
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;

        int maxInput = 0;
        int inputCount = 0;
        if (prop->prototypeId == PropPrototypeId.VendingMachine)
        {
            maxInput = prop->data.itemMaker.maxInput;
            inputCount = prop->data.itemMaker.inputCount;
        }
        else
        {
            SUtil.ReleaseAssert(false, "");
        }

        int obtainiumAmount = PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium);
        // Inserts what fits, limited by what the player holds. For example, maxInput 10,
        // inputCount 7 and 5 Obtainium gives 3.
        int insertAmount = Math.Min(maxInput - inputCount, obtainiumAmount);
        // When nothing fits or the player has no Obtainium, the verb shows no count and is
        // disabled.
        if (insertAmount == 0)
        {
            text = $"Insert {InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].name}";
            actionEnabled = false;
            errorMessage = "";
            return;
        }

        text = $"Insert {InventoryItemPrototypes.instance[InventoryItemPrototypeId.Obtainium].name} x{insertAmount}";
        actionEnabled = true;
        errorMessage = "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        Debug.Log($"Interacted with StackInput");
        // The amount inserted is decided when the queued action is handled, not here.
        PiperMain.p.game.inputActionManager.add(new InsertMakerInputData()
        { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>())});
    }

    public void SetSlotMaxSize(int newMax)
    {
        maxAmount = newMax;
        foreach (KeyValuePair<int, BaseStepIndicator> kvp in stackIndicators)
        {
            kvp.Value.gameObject.SetActive(false);
        }

        BaseStepIndicator sizeToShow = null;
        // Walks down from newMax and keeps the first size found, which is the largest size at or
        // below newMax. For example, sizes 5, 10 and 20 with newMax 12 pick 10.
        for (int i = newMax; i > 0; i--)
        {
            if (stackIndicators.ContainsKey(i) && sizeToShow == null)
            {
                sizeToShow = stackIndicators[i];
            }
        }

        if (sizeToShow == null)
        {
            // Used when no size is at or below newMax, for example newMax 3 with sizes 5 and 10.
            // It takes the final entry the dictionary enumerates.
            sizeToShow = stackIndicators.Last().Value;
        }

        itemAmountIndicator = sizeToShow;
        itemAmountIndicator.gameObject.SetActive(true);
        // Reapplies the current amount so the newly shown indicator matches the slot.
        itemAmountIndicator.SetState(amount);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
