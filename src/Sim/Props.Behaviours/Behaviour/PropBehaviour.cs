/*
 * Base component that links a prop's game object to its simulation record through propHandle,
 * which is kept out of serialization. It passes visualisation resets and updates on to every
 * MachinePart beneath it, including inactive ones, and claims any unowned parts for this object.
 * It builds the standard tooltip and, when the prop is refundable, a refund tooltip. The static
 * fluid helpers add one status row per relevant connection point, named by node and point index,
 * so that the update pass can find each row again by name and refresh it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class PropBehaviour : MonoBehaviour, TooltipProvider
{
	[NonSerialized]
	public PropHandle propHandle;

	// Serialized so that a prefab may carry a plain PropBehaviour for an id without its own class.
	[SerializeField]
	private PropPrototypeId propPrototypeId;

	public List<NodeBody> myNodeBodies = new List<NodeBody>();

	protected PropTooltip _propTooltip;

	public PropBehaviour(PropPrototypeId propPrototypeId = PropPrototypeId.None)
	{
		this.propPrototypeId = propPrototypeId;
	}

	public PropPrototypeId PropPrototypeId => propPrototypeId;

	public virtual bool IsRefundable => false;

	protected virtual bool showVerbose => false;

	public virtual void Update()
	{
	}

	public virtual void resetVisualisation(bool isNewlyPlacedByPlayer)
	{
		foreach (MachinePart part in GetMachineParts())
			part.resetVisualization();
	}

	public virtual void updateVisualisation()
	{
		foreach (MachinePart part in GetMachineParts())
			part.updateVisualization();
	}

	private MachinePart[] GetMachineParts()
	{
		// true includes inactive children, so hidden parts are still reset and updated.
		MachinePart[] parts = GetComponentsInChildren<MachinePart>(true);
		foreach (MachinePart part in parts)
		{
			// A part that already names an owner keeps that owner.
			if (part.owner == null)
				part.owner = gameObject;
		}
		return parts;
	}

	public virtual List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		var elements = new List<VisualElement>();
		if (requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			// Kept in a field so subclasses can extend or refresh it; showVerbose drives both
			// verbosity flags.
			_propTooltip = PropTooltip.Create(propHandle, showVerbose, showVerbose);
			elements.Add(_propTooltip);
		}
		// The refund row needs both the PropRefund tag and a refundable prop, and the base class
		// is never refundable.
		if (requestedTags.HasFlag(TooltipRequestTags.PropRefund) && IsRefundable)
		{
			elements.Add(PropRefundInfoTooltip.Create(propHandle));
		}
		return elements;
	}

	public virtual void updateTooltips(TooltipRequestTags requestedTags)
	{
	}

	protected static void addActiveStatusTooltip(PropTooltip tooltip)
	{
		var status = new StatusElement { name = "satisfied" };
		status.AddToClassList("tooltip_list_item");
		status.title = "Status";
		status.status = "Inactive";
		status.SetCorrectness(false);
		tooltip.extraContent.Add(status);
	}

	// One row per input connection point with a fluid need (and per output when includeOutputs), named by node and point.
	protected static unsafe void addFluidOnlyNeedTooltip(PropHandle propHandle, PropTooltip tooltip, bool includeOutputs = false)
	{
		Prop* prop = propHandle.p;
		for (int i = 0; i < prop->nodeCount; i++)
		{
			Node* node = prop->getNode(i).p;
			for (int j = 0; j < node->connectionPointCount; j++)
			{
				ConnectionPoint* cp = node->getConnectionPoint(j).p;
				bool input = cp->connectionType == ConnectionPointType.Input;
				// An input is skipped when it carries no static fluid; an output is skipped unless
				// includeOutputs is set, and then listed whatever its fluid.
				if (input ? cp->staticItemType == FluidPrototypeId.None : !includeOutputs)
					continue;

				var row = new ConnectionPointStatusElement { name = fluidNeedRowName(i, j), direction = input ? "In" : "Out" };
				row.AddToClassList("tooltip-fluid-need-item");
				row.SetFluid(cp->staticItemType);
				tooltip.extraContent.Add(row);
			}
		}
		// Fills in the connection state at once so new rows do not wait for the first refresh.
		updateFluidOnlyNeedTooltip(propHandle, tooltip);
	}

	protected static unsafe void updateFluidOnlyNeedTooltip(PropHandle propHandle, PropTooltip tooltip)
	{
		Prop* prop = propHandle.p;
		for (int i = 0; i < prop->nodeCount; i++)
		{
			Node* node = prop->getNode(i).p;
			for (int j = 0; j < node->connectionPointCount; j++)
			{
				var row = tooltip.Q<ConnectionPointStatusElement>(fluidNeedRowName(i, j));
				// Points skipped when the rows were added have no row and are passed over here
				// too.
				if (row == null)
					continue;

				ConnectionPoint* cp = node->getConnectionPoint(j).p;
				// Example: node 1, point 0 updates row "fluid-need-1-0", which shows "Connected"
				// once connectedTo differs from the null handle.
				row.msg = cp->connectedTo != default ? "Connected" : "Not connected";
				row.SetCorrectness(cp->satisfied);
			}
		}
	}

	private static string fluidNeedRowName(int node, int point)
	{
		return $"fluid-need-{node}-{point}";
	}
}
