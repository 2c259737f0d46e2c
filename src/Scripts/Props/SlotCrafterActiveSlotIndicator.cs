/*
 * Lights the indicator for the slot a slot-crafter machine is currently working on.
 * resetVisualization builds a cache of (recipe index, slot index, indicator) entries. It does this
 * by looking up the owner's recipe list, finding a child transform named after each recipe's
 * output id, and collecting the indicators under that child's slots. updateVisualization reads the
 * prop's current recipe and active slot and turns on only the matching cached indicator.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlotCrafterActiveSlotIndicator : MachinePart
{
    /// <summary>
    /// Each entry pairs a recipe's position in the owner's recipe list with a slot's index, so it
    /// can be compared directly against the prop's recipe field.
    /// </summary>
    List<(int rec, int slot, BaseIndicator ind)> _slots = new();

    public override void resetVisualization()
    {
        base.resetVisualization();

        // Clearing first keeps repeated resets from adding duplicate entries.
        _slots.Clear();

        // Once the behavior is attached, scan all SlotCrafterSlot pieces to see if they match
        List<SlotCrafterRecipe> recipes = Constants.slotCrafterRecipes[owner.GetComponent<PropBehaviour>().PropPrototypeId];
        for (int i = 0; i < recipes.Count; i++)
        {
            // Recipes with no child named after their output id are skipped, so they never light
            // anything.
            Transform t = transform.Find(recipes[i].outputId.ToString());
            if (t == null)
                continue;

            // Passing true includes inactive objects, so slots under currently hidden recipe
            // groups are cached too.
            SlotCrafterSlot[] slots = t.GetComponentsInChildren<SlotCrafterSlot>(true);
            foreach (SlotCrafterSlot slot in slots)
            {
                BaseIndicator indicator = slot.GetComponentInChildren<BaseIndicator>(true);
                if (indicator == null)
                    continue;

                _slots.Add((i, slot._editorOnlySlotIndex, indicator));
                indicator.SetState(false, true);
            }
        }
    }

    public unsafe override void updateVisualization()
    {
        base.updateVisualization();

        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        int currentRecipe = prop->data.slotCrafter.recipe;
        int currentSlot = PropLogic.getActiveSlotCrafterSlot(prop);

        foreach (var tuple in _slots)
        {
            int recipeIdx = tuple.rec;
            int slotIdx = tuple.slot;
            // For example, with current recipe 1 and active slot 2, only the entry (1, 2) is
            // turned on; every other entry is turned off.
            tuple.ind.SetState(recipeIdx == currentRecipe && slotIdx == currentSlot, false);
        }
    }
}
