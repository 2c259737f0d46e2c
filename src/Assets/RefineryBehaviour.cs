/*
 * Presents a refinery machine in the scene: it counts as connected when its first node is
 * satisfied, and as working when any connection point on that node reports consuming. Tooltips add
 * an active-status row and a fluid-need row, and each update rewrites that status from the node
 * flag. Through IAmMovable it hands out its prop handle and game object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class RefineryBehavior : AnimatedMachineBehaviour, IAmMovable {
    public override bool IsRefundable => true;

    public RefineryBehavior() : base(PropPrototypeId.Refinery) { }

    public PropHandle GetHandle() {
        return propHandle;
    }

    public GameObject GetGameObject() {
        return gameObject;
    }

    unsafe protected override bool IsConnected()
    {
        // Only node 0 is checked; other nodes on the prop do not affect this result.
        return propHandle.p->getNode(0).p->satisfied;
    }
    
    unsafe protected override bool IsSatisfied()
    {
        Node* node = propHandle.p->getNode(0).p;
        
        // Returns true at the first consuming connection point; a node with no connection points
        // yields false.
        for (int i = 0; i < node->connectionPointCount; i++) {
            if (PiperMain.p.game.world.get(node->getConnectionPoint(i))->consuming) {
                return true;
            }
        }

        return false;
    }

    public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var elements = base.createTooltips(requestedTags);
        
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return elements;
        
        addActiveStatusTooltip(_propTooltip);
        addFluidOnlyNeedTooltip(propHandle, _propTooltip);
        
        return elements;
    }

    unsafe public override void updateTooltips(TooltipRequestTags requestedTags)
    {
        base.updateTooltips(requestedTags);
        
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return;
        
        updateFluidOnlyNeedTooltip(propHandle, _propTooltip);
        
        var node = propHandle.p->getNode(0).p;
        _propTooltip.Q<StatusElement>("satisfied").status = node->satisfied ? "Active" : "Inactive";
        _propTooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
    }
}
