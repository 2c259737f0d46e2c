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
		Node* ptr = propHandle.p->getNode(0).p;
		return ptr->satisfied;
	}

	protected unsafe override bool IsSatisfied()
	{
		Node* ptr = propHandle.p->getNode(0).p;
		for (int i = 0; i < ptr->connectionPointCount; i++)
		{
			ConnectionPoint* cp = PiperMain.p.game.world.get(ptr->getConnectionPoint(i));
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
		if (requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			PropBehaviour.updateFluidOnlyNeedTooltip(propHandle, _propTooltip);
			Node* ptr = propHandle.p->getNode(0).p;
			_propTooltip.Q<StatusElement>("satisfied").status = (ptr->satisfied ? "Active" : "Inactive");
			_propTooltip.Q<StatusElement>("satisfied").SetCorrectness(ptr->satisfied);
		}
	}
}
