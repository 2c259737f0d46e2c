/*
 * Acts as a button on a vending machine that buys one item type, recipeToSet. Its verb checks two
 * gates in order: research for the item's recipe, then whether the inventory holds at least the
 * recipe's cost in Obtainium. Interact queues a buy action only when the owning prop is a vending
 * machine. Update refreshes three child display objects on a staggered tick schedule so that not
 * every selector redraws on the same tick. It also provides a normal item tooltip for the recipe
 * item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class RecipeSelector : MachinePart, IInteractable, TooltipProvider
{
    public InventoryItemPrototypeId recipeToSet;
    /// <summary>
    /// Set by setOwnerRecipe; the shown code only stores it and triggers a redraw.
    /// </summary>
    [NonSerialized] InventoryItemPrototypeId ownerRecipe = InventoryItemPrototypeId.None;

    /// <summary>
    /// Shown when the recipe is not researched.
    /// </summary>
    public GameObject lockedObject;
    /// <summary>
    /// Shown when the recipe is researched but the player cannot afford it.
    /// </summary>
    public GameObject unlockedObject;
    /// <summary>
    /// Shown when the recipe is researched and the player can afford it.
    /// </summary>
    public GameObject selectedObject;

    public enum RecipeState
    {
        Locked,
        Unlocked,
        Selected
    }

    /// <summary>
    /// Interact checks only the Locked value. The visual update picks objects from research and
    /// cost directly and does not change this field.
    /// </summary>
    public RecipeState state = RecipeState.Unlocked;

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        ItemRecipePrototype recipe = InventoryItemPrototypes.instance[recipeToSet].recipe;
        string name = InventoryItemPrototypes.instance[recipeToSet].name;

        // Research is checked first, so an unresearched recipe reports that even if the player
        // also lacks Obtainium.
        if (!PiperMain.p.game.world.data.researchData.getUnlocked(recipe.requiredResearch))
        {
            text = $"Recipe not researched {recipe.requiredResearch}";
            actionEnabled = false;
            errorMessage = "";
            return;
        }

        Prop* prop = owner.gameObject.GetComponent<PropBehaviour>().propHandle.p;
        // Affordable means cost is at most the Obtainium count. For example, cost 5 with 5
        // Obtainium passes, and cost 5 with 4 does not.
        if (InventoryItemPrototypes.instance[recipeToSet].recipe.cost > PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium))
        {
            text = $"Not enough Obtainium";
            actionEnabled = false;
            errorMessage = "";
            return;
        }


        text = $"Craft " + name;
        actionEnabled = true;
        errorMessage = "";
    }

    public unsafe void Interact(InteractionMode interactionMode)
    {
        if (state == RecipeState.Locked)
        {
            return;
        }

        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        // Only vending machines handle the buy action; any other owner type reaches the assertion
        // instead.
        if (prop->prototypeId == PropPrototypeId.VendingMachine)
        {
            PiperMain.p.game.inputActionManager.add(new BuyItemData()
            { itemToBuy = recipeToSet});
        }
        else
        {
            SUtil.ReleaseAssert(false, "");
        }
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    void Update()
    {
        ulong modWith = 6;
        // Spreads redraws across six tick phases by entity id. For example, an id of 14 gives 14 %
        // 6 = 2, so the redraw runs only while currentTick % 6 is 2 (ticks 2, 8, 14 and so on).
        if (EntityId.ToULong(gameObject.GetEntityId()) % modWith != PiperMain.p.game.world.data.currentTick % modWith)
        {
            return;
        }

        doVisualUpdate();
    }

    void doVisualUpdate()
    {


        InventoryItemPrototype inventoryProto = InventoryItemPrototypes.instance[recipeToSet];

        bool unlocked = PiperMain.p.game.world.data.researchData.getUnlocked(inventoryProto.recipe.requiredResearch);

        bool unaffordable = inventoryProto.recipe.cost > PiperMain.p.game.world.data.inventory.getCount(InventoryItemPrototypeId.Obtainium);

        // Exactly one of the three objects ends up active, because the conditions split research
        // and cost with no overlap.
        lockedObject.SetActive(!unlocked);
        unlockedObject.SetActive(unlocked && unaffordable);
        selectedObject.SetActive(unlocked && !unaffordable);

    }

    public void setOwnerRecipe(InventoryItemPrototypeId newRecipe)
    {
        ownerRecipe = newRecipe;
        // Redraws right away instead of waiting for this selector's tick phase.
        doVisualUpdate();
    }

    public List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        // Only normal tooltip requests get content; any other request gets an empty list.
        if ((requestedTags & TooltipRequestTags.Normal) == 0)
            return new();

        TooltipElement elem = new TooltipElement();
        InventoryItemPrototypes.instance.addItemTooltip(elem, recipeToSet, true, true, true);

        List<VisualElement> ret = new List<VisualElement>();
        ret.Add(elem);
        return ret;
    }

    public void updateTooltips(TooltipRequestTags requestedTags)
    {
        if ((requestedTags & TooltipRequestTags.Normal) == 0)
            return;
    }
}
