/*
 * Shows a machine output slot that holds a quantity of one item and lets the player take it all at
 * once. Something outside this class pushes the quantity in through SetAmount, which clamps it and
 * updates an on/off indicator and a fill-fraction indicator. SetAmount also switches the collider
 * so the slot can only be targeted while it holds something. Interact queues a collect action for
 * the owning prop, plays a particle burst sized to the amount taken, and then empties the slot
 * locally.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class StackOutputSlotContinuous : MachinePart, IInteractable
{
    public BaseIndicator hasItemIndicator;
    public BaseContinuousIndicator itemAmountContinuousIndicator;
    public InventoryItemPrototypeId containedItem;
    /// <summary>
    /// Burst emitter; Interact sets its particle count just before each play.
    /// </summary>
    public ParticleSystem collectedSystem; // is burst
    public int amount;
    public int maxAmount;

    /// <summary>
    /// Clamps only from above, so a value over maxAmount is stored as maxAmount. For example,
    /// newAmount 15 with maxAmount 12 stores 12.
    /// </summary>
    public void SetAmount(int newAmount)
    {
        amount = Math.Min(newAmount, maxAmount);
        if (hasItemIndicator != null)
        {
            hasItemIndicator.SetState(amount > 0, false);
        }

        if (itemAmountContinuousIndicator != null)
        {
            // Shows the fill as a fraction. For example, amount 3 with maxAmount 12 shows 0.25.
            itemAmountContinuousIndicator.SetState((float)amount / maxAmount);
        }

        // With the collider off, an empty slot cannot be aimed at or interacted with.
        GetComponent<Collider>().enabled = amount > 0;
    }

    public bool IsFull()
    {
        // True only when amount is exactly maxAmount, which SetAmount's clamp makes the ceiling.
        return amount == maxAmount;
    }

    public void ClearToInventory()
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        InventoryItemPrototype proto = InventoryItemPrototypes.instance[containedItem];
        text = $"Take {proto.name} x{amount}";

        actionEnabled = true;
        errorMessage = "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        // The actual transfer happens through the queued input action; this method only updates
        // the visuals.
        PiperMain.p.game.inputActionManager.add(new CollectMakerOutputData()
        { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()) });
        GameObject.FindAnyObjectByType<GameHud>().ClearTooltip();

        if (collectedSystem != null)
        {
            ParticleSystem.EmissionModule emission = collectedSystem.emission;
            // Must run before SetAmount(0) so the burst still sees the amount being taken. For
            // example, amount 4 gives 40 particles.
            var burst = new ParticleSystem.Burst(0f, 10 * amount);
            emission.SetBurst(0, burst);
            collectedSystem.Play();
        }

        SetAmount(0);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return amount > 0;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public override void resetVisualization()
    {
        base.resetVisualization();
    }
}
