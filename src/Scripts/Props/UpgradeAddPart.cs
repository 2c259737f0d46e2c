/*
 * Lets the player install one upgrade slot on the prop that owns this part. The owner's
 * PropBehaviour supplies the handle, and the prototype's slot at index gives the slot's name,
 * research gate and item cost. ErrorMessage turns these into the first failing reason, or an empty
 * string, which sets the verb's enabled state, IsInteractable and the hologram's valid flag.
 * Interact sends a set-upgrade action naming the owner and the slot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

// Installs upgrade slot `index` of the owning prop.
public class UpgradeAddPart : MachinePart, IInteractable, IGetHighlighted, TooltipProvider
{
    public int index;
    public HologramObject highlight;
    UpgradeTooltip _tooltip;

    /// <summary>
    /// Looked up again on every use, so owner must be set (PropBehaviour fills it in for parts that
    /// lack one) before any member that reads the handle is called.
    /// </summary>
    PropHandle handle => owner.GetComponent<PropBehaviour>().propHandle;

    public void SetAllowVisibility(bool allow)
    {
        gameObject.SetActive(allow);
    }

    public unsafe string ErrorMessage()
    {
        // index must name an existing upgrade slot of the owner's prototype.
        UpgradeSlotPrototype slot = PropPrototypes.instance[handle.p->prototypeId].upgradeSlots[index];
        if (handle.p->getUpgraded(index))
            return "Already installed";
        if (slot.researchId != ResearchId.None && !PiperMain.p.game.world.data.researchData.getUnlocked(slot.researchId))
            return $"Requires research {slot.researchId}";
        // A None item type skips the cost check. Example: an itemQuantity of 4 with only 2 in the
        // inventory gives "Need 4x …".
        if (slot.itemType != InventoryItemPrototypeId.None && PiperMain.p.game.world.data.inventory.getCount(slot.itemType) < slot.itemQuantity)
            return $"Need {slot.itemQuantity}x {slot.itemType}";
        return "";
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        string name = PropPrototypes.instance[handle.p->prototypeId].upgradeSlots[index].upgradeName;
        // An empty or null slot name falls back to "Install Upgrade".
        text = "Install " + (string.IsNullOrEmpty(name) ? "Upgrade" : name);
        errorMessage = ErrorMessage();
        actionEnabled = errorMessage == "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        PiperMain.p.game.inputActionManager.add(new SetPropUpgradeSlotData
        { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()), index = index, upgraded = true });
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return ErrorMessage() == "";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public CrosshairStyle GetCrosshairStyle()
    {
        return CrosshairStyle.AddPart;
    }

    public void HighlightOn()
    {
        if (highlight != null)
        {
            highlight.HologramVisibility(true);
            // Validity is worked out only when the highlight turns on, so it is not refreshed
            // while the highlight stays on.
            highlight.SetState(ErrorMessage() == "");
        }
    }

    public void HighlightOff()
    {
        if (highlight != null)
            highlight.HologramVisibility(false);
    }

    public List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var elements = new List<VisualElement>();
        if (requestedTags.HasFlag(TooltipRequestTags.Normal))
            elements.Add(_tooltip = UpgradeTooltip.Create(handle, index));
        return elements;
    }

    public void updateTooltips(TooltipRequestTags requestedTags)
    {
        // Unlike the research trigger, this refresh happens only when the Normal tag is requested.
        if (requestedTags.HasFlag(TooltipRequestTags.Normal))
            _tooltip?.Update(handle, index);
    }
}
