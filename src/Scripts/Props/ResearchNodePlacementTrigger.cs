/*
 * Lets the player place a Research Node at this trigger's position and rotation. ErrorMessage
 * checks the preconditions in a fixed order and returns the first failure, or an empty string when
 * there is none. The verb and IsInteractable both treat an empty string as allowed. Interact
 * queues a placement action on the input action manager and does not build the node itself.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

// A place on the data panel's rack (a part, so its tooltip shows through the node built there): builds the Research Node for researchId.
public class ResearchNodePlacementTrigger : MachinePart, IInteractable, TooltipProvider
{
    public ResearchId researchId;
    public ResearchId enablingResearch;
    TechInfoTooltip _tooltip;

    /// <summary>
    /// The checks run in this order: research set, then enabling research unlocked, then not
    /// already built, then affordable. Example: holding 3 of the node's craft item against a craft
    /// cost of 5 gives "Can't afford".
    /// </summary>
    string ErrorMessage()
    {
        WorldData data = PiperMain.p.game.world.data;
        PropPrototype node = PropPrototypes.instance[PropPrototypeId.ResearchNode];
        if (researchId == ResearchId.None)
            return "No research";
        if (enablingResearch != ResearchId.None && !data.researchData.getUnlocked(enablingResearch))
            return $"Requires research {enablingResearch}";
        if (data.researchNodesBuilt.getNodeBuilt(researchId))
            return "Already built";
        if (data.inventory.getCount(node.craftCostItemId) < node.craftCost)
            return "Can't afford";
        return "";
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        text = "Place Research Node";
        errorMessage = ErrorMessage();
        actionEnabled = errorMessage == "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        PiperMain.p.game.inputActionManager.add(new PlaceResearchNodeData
        { researchId = researchId, position = transform.position, eulerRotation = transform.eulerAngles });
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return ErrorMessage() == "";
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var elements = new List<VisualElement>();
        // The tooltip is kept so updateTooltips can refresh it; until one is created,
        // updateTooltips does nothing.
        if (requestedTags.HasFlag(TooltipRequestTags.Normal))
            elements.Add(_tooltip = TechInfoTooltip.Create(researchId));
        return elements;
    }

    public void updateTooltips(TooltipRequestTags requestedTags)
    {
        _tooltip?.Update();
    }
}
