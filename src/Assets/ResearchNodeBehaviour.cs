/*
 * Shows a research node machine. An Animator bool mirrors whether upgrade slot 0 is filled, pipe
 * connection points are shown only when they carry a fixed item type, and an indicator follows
 * whether the node's research is unlocked. Update repeats this on every twelfth tick for each
 * instance. The node counts as connected when each typed connection point is satisfied, and as
 * working when slot 0 is also filled. The tooltip stores its research tooltip in a field that
 * updateTooltips relies on, so createTooltips must run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class ResearchNodeBehaviour : AnimatedMachineBehaviour
{
    public BaseIndicator activeIndicator;
    private ResearchTooltip _researchTooltip;

    public ResearchNodeBehaviour() : base(PropPrototypeId.ResearchNode) { }

    /// <summary>
    /// The indicator follows the unlock state of the research this prop holds, not its power.
    /// </summary>
    unsafe void UpdateActiveIndicator()
    {
        var researchNodeId = propHandle.p->data.researchNode.researchId;
        bool active = PiperMain.p.game.world.data.researchData.getUnlocked(researchNodeId);
        
        // we don't use the animator bool because there's no way to have a script be triggered by an animator change
        // but we might want to change how it appears when activating then deactivating again
        activeIndicator.SetState(active, false);
    }

    unsafe public override void resetVisualisation(bool isNewlyPlacedByPlayer)
    {
        base.resetVisualisation(isNewlyPlacedByPlayer);
        
        var animator = GetComponent<Animator>();
        if (animator != null) {
            animator.SetBool("substrateIn", propHandle.p->getUpgraded(0));
        }

        var connectionPointBodies = GetComponentsInChildren<ConnectionPointBody>(true);
        foreach (var connectionPoint in connectionPointBodies) {
            // Bodies whose connection point has no static item type get their parent object
            // hidden; the rest stay visible.
            var requiresItem = connectionPoint.getConnectionPoint()->staticItemType == FluidPrototypeId.None;
            connectionPoint.transform.parent.gameObject.SetActive(!requiresItem);
        }

        if (activeIndicator != null) {
            // Reset sets the indicator active; UpdateActiveIndicator later replaces this with the
            // real unlock state.
            activeIndicator.SetState(true, true);
        }
    }
    
    unsafe public override void Update()
    {
        const uint spreadTicks = 12;
        // Same throttle as the loot prop: runs only when entity id mod 12 matches the current tick
        // mod 12.
        if (EntityId.ToULong(gameObject.GetEntityId()) % spreadTicks != PiperMain.p.game.world.data.currentTick % spreadTicks) return;
        
        updateVisualisation();

        var animator = GetComponent<Animator>();
        if (animator != null) {
            animator.SetBool("substrateIn", propHandle.p->getUpgraded(0));
        }

        if (activeIndicator != null) {
            UpdateActiveIndicator();
        }
    }
    
    unsafe protected override bool IsConnected() {
        var node = propHandle.p->getNode(0).p;
		// Points without a static item type are skipped, so a node with none of them counts as
		// connected.
		for (int i = 0; i < node->connectionPointCount; i++) if (node->getConnectionPoint(i).p->staticItemType != FluidPrototypeId.None)
			if (!node->getConnectionPoint(i).p->satisfied)
				return false;

		return true;
    }
    
    unsafe protected override bool IsSatisfied()
    {
        return IsConnected() && propHandle.p->getUpgraded(0);
    }

    public unsafe override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var elements = base.createTooltips(requestedTags);

        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return elements;
        
        addActiveStatusTooltip(_propTooltip);
        addFluidOnlyNeedTooltip(propHandle, _propTooltip);

        var prop = propHandle.p;
        // The item shown is the one upgrade slot 0 takes, which getUpgraded(0) later reports as
        // present.
        var itemType = PropPrototypes.instance[prop->prototypeId].upgradeSlots[0].itemType;
        var statusItemNeed = new StatusElement(){ name = "itemNeed" };
        statusItemNeed.AddToClassList("tooltip_list_item");
        statusItemNeed.title = $"Item {itemType}";
        statusItemNeed.status = "Missing";
        statusItemNeed.SetCorrectness(false);
        _propTooltip.extraContent.Add(statusItemNeed);
        
        var nodeName = new Label { text = propHandle.p->data.researchNode.researchId.ToString() };
        nodeName.AddToClassList("hudtext");
        _propTooltip.extraContent.Add(nodeName);
        
        // Falls back to an empty description when the research id has no entry.
        var description = Constants.researchDescriptions.TryGetValue(propHandle.p->data.researchNode.researchId, out var info) ? info.description : "";
        var nodeDescription = new Label { text = description };
        nodeDescription.AddToClassList("hudtext");
        _propTooltip.extraContent.Add(nodeDescription);
        elements.Add(_researchTooltip = ResearchTooltip.Create(propHandle.p->data.researchNode.researchId, propHandle));
        
        return elements;
    }
    
    unsafe public override void updateTooltips(TooltipRequestTags requestedTags)
    {
        base.updateTooltips(requestedTags);
        
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return;
        
        updateFluidOnlyNeedTooltip(propHandle, _propTooltip);

        var prop = propHandle.p;
        var unlocked = PiperMain.p.game.world.data.researchData.getUnlocked(prop->data.researchNode.researchId);
        var hasItem = prop->getUpgraded(0);

        var statusItemNeed = _propTooltip.Q<StatusElement>("itemNeed");
        statusItemNeed.SetCorrectness(hasItem);
        statusItemNeed.status = hasItem ? "Present" : "Missing";
        
        // Here active means the research is unlocked, unlike the refinery and slot crafter, which
        // use node power.
        _propTooltip.Q<StatusElement>("satisfied").status = unlocked ? "Active" : "Inactive";
        _propTooltip.Q<StatusElement>("satisfied").SetCorrectness(unlocked);
        _researchTooltip.Update(prop->data.researchNode.researchId, propHandle);
    }
}
