/*
 * Reports a congealer's machine state and tooltip from its first node. The congealer counts as
 * connected while node 0 is satisfied, and as satisfied while any connection point on that node is
 * consuming. The tooltip adds active-status and fluid-need rows, and updateTooltips refreshes them
 * from node 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class CongealerBehaviour : AnimatedMachineBehaviour, IAmMovable
{
	public CongealerBehaviour()
		: base(PropPrototypeId.Congealer)
	{
	}

	public PropHandle GetHandle()
	{
		return propHandle;
	}

	public GameObject GetGameObject()
	{
		return base.gameObject;
	}

	protected unsafe override bool IsConnected()
	{
		return propHandle.p->getNode(0).p->satisfied;
	}

	protected unsafe override bool IsSatisfied()
	{
		Node* node = propHandle.p->getNode(0).p;
		// Returns false when node 0 has no connection points.
		for (int i = 0; i < node->connectionPointCount; i++)
		{
			ConnectionPoint* cp = PiperMain.p.game.world.get(node->getConnectionPoint(i));
			if (cp->consuming)
			{
				return true;
			}
		}
		return false;
	}

	public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		List<VisualElement> list = base.createTooltips(requestedTags);
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return list;
		}
		PropBehaviour.addActiveStatusTooltip(_propTooltip);
		PropBehaviour.addFluidOnlyNeedTooltip(propHandle, _propTooltip);
		return list;
	}

	public unsafe override void updateTooltips(TooltipRequestTags requestedTags)
	{
		base.updateTooltips(requestedTags);
		// Refreshes only for Normal requests, matching the rows that createTooltips adds.
		if (requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			PropBehaviour.updateFluidOnlyNeedTooltip(propHandle, _propTooltip);
			Node* node = propHandle.p->getNode(0).p;
			_propTooltip.Q<StatusElement>("satisfied").status = (node->satisfied ? "Active" : "Inactive");
			_propTooltip.Q<StatusElement>("satisfied").SetCorrectness(node->satisfied);
		}
	}
}
