/*
 * Represents one slot of a slot-crafter machine. Its state comes from the prop's per-slot input
 * and output flags, indexed by _editorOnlySlotIndex. The verb text is chosen from those flags and
 * the crafter's current recipe. Interact passes the slot index to the owning SlotCrafterBehavior,
 * or runs a superfill while Left Shift is held. Highlighting shows a hologram whose state says
 * whether the slot can be used, and updateVisualization toggles the child objects named Input and
 * Output.
 */
using UnityEngine;

public class SlotCrafterSlot : MachinePart, IInteractable, IGetHighlighted
{
    /// <summary>
    /// Index into the prop's slot input and output flags; the active-slot indicator also uses it to
    /// match slots.
    /// </summary>
    public int _editorOnlySlotIndex;
    public HologramObject hologram;

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        PropHandle owner = this.owner.GetComponent<SlotCrafterBehavior>().propHandle;
        Prop* prop = owner.p;
        bool hasItem = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
        bool hasOutput = prop->data.slotCrafter.getOutput(_editorOnlySlotIndex);

        SlotCrafterRecipe recipe = SlotCrafterBehavior.GetCurrentRecipe(owner);
        // A recipe whose input id is None marks a slot that starts crafting rather than taking an
        // item.
        bool startSlot = recipe.inputId == InventoryItemPrototypeId.None;

        // Checks run in priority order: ready output, then a start slot that is busy crafting,
        // then a filled input that can be taken back, then an empty slot.
        if (hasOutput)
        {
            text = $"Take {recipe.outputAmount}x {recipe.outputId}";
            actionEnabled = true;
        }
        else if (hasItem && startSlot)
        {
            text = $"Crafting";
            actionEnabled = false;
        }
        else if (hasItem)
        {
            text = $"Take {recipe.inputAmount}x {recipe.inputId}";
            actionEnabled = true;
        }
        else
        {
            text = startSlot ? "Start" : $"Put {recipe.inputAmount}x {recipe.inputId}";
            actionEnabled = true;
        }

        // Read each time the verb is built, so holding Left Shift replaces whatever the branches
        // above chose.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            text = $"Superfill";
            actionEnabled = true;
        }

        errorMessage = "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        if (Input.GetKey(KeyCode.LeftShift))
        {
            owner.GetComponent<SlotCrafterBehavior>().SuperInteraction();
            return;
        }
        owner.GetComponent<SlotCrafterBehavior>().InteractWithSlot(_editorOnlySlotIndex);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public void HighlightOn()
    {
        if (hologram != null)
        {
            hologram.HologramVisibility(true);

            // The hologram state is true when the slot is occupied or the player has enough input
            // items.
            hologram.SetState(CanAddOrIsOccupied());
        }
    }

    public void HighlightOff()
    {
        if (hologram != null)
        {
            hologram.HologramVisibility(false);
        }
    }

    unsafe bool CanAddOrIsOccupied()
    {
        PropHandle owner = this.owner.GetComponent<SlotCrafterBehavior>().propHandle;
        Prop* prop = owner.p;
        if (prop->data.slotCrafter.getInput(_editorOnlySlotIndex))
        {
            // Already filled, so can take
            return true;
        }
        if (prop->data.slotCrafter.getOutput(_editorOnlySlotIndex))
        {
            // Can take
            return true;
        }

        SlotCrafterRecipe recipe = SlotCrafterBehavior.GetCurrentRecipe(owner);
        // For example, a recipe needing 3 items with 2 in inventory returns false.
        return PiperMain.p.game.world.data.inventory.getCount(recipe.inputId) >= recipe.inputAmount;
    }

    public override void resetVisualization()
    {
        base.resetVisualization();
        if (hologram != null)
        {
            HighlightOff();
        }
    }

    public unsafe override void updateVisualization()
    {
        base.updateVisualization();

        Prop* prop = owner.GetComponent<SlotCrafterBehavior>().propHandle.p;
        bool hasItem = prop->data.slotCrafter.getInput(_editorOnlySlotIndex);
        bool hasOutput = prop->data.slotCrafter.getOutput(_editorOnlySlotIndex);

        // Transform.Find returns null when there is no such child, so the slot needs children
        // named exactly Output and Input.
        transform.Find("Output").gameObject.SetActive(hasOutput);
        transform.Find("Input").gameObject.SetActive(hasItem);
    }
}
