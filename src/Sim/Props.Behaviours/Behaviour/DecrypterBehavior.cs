/*
 * Builds and refreshes the decrypter tooltip. createTooltips lays out an active-status row, one
 * input row, an effort label and one upgrade element per prototype upgrade slot. It also returns a
 * separate fluid list built by BuildFluidListTooltip. updateTooltips finds the first input
 * connection point on node 0 and sets the input row's fluid and status. It then computes the
 * effort that fluid is worth, highlights the fluid in the list and walks the upgrade slots again
 * in the same order. createTooltips must run before updateTooltips, because the update finds the
 * built elements by name, class and list index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class DecrypterBehavior : PropBehaviour, IAmMovable
{
	private TooltipElement _fluidListTooltip;

	/// <summary>
	/// Indexed in prototype upgrade-slot order, matching the loop in updateTooltips.
	/// </summary>
	private List<UpgradeStatusElement> _upgradeElements = new List<UpgradeStatusElement>();

	public override bool IsRefundable => true;

	protected override bool showVerbose => true;

	public DecrypterBehavior()
		: base(PropPrototypeId.Decrypter)
	{
	}

	PropHandle IAmMovable.GetHandle()
	{
		return propHandle;
	}

	GameObject IAmMovable.GetGameObject()
	{
		return base.gameObject;
	}

	public override void updateVisualisation()
	{
		base.updateVisualisation();
	}

	public unsafe override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		List<VisualElement> list = base.createTooltips(requestedTags);
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return list;
		}
		addActiveStatusTooltip(_propTooltip);
		Label inputHeader = new Label();
		inputHeader.text = "Input:";
		inputHeader.AddToClassList("hudtext");
		inputHeader.AddToClassList("tooltip-section-header");
		_propTooltip.Add(inputHeader);
		// Starts as not connected until updateTooltips fills in the real state.
		ConnectionPointStatusElement connectionPointStatusElement = new ConnectionPointStatusElement();
		connectionPointStatusElement.AddToClassList("tooltip-input-item");
		connectionPointStatusElement.AddToClassList("tooltip-omni-input-item");
		connectionPointStatusElement.direction = "Input";
		connectionPointStatusElement.fluid = "Decrypt Fluid";
		connectionPointStatusElement.msg = "Not Connected";
		connectionPointStatusElement.SetCorrectness(correct: false);
		_propTooltip.Add(connectionPointStatusElement);
		Label effortLabel = new Label
		{
			name = "effort"
		};
		effortLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(effortLabel);
		VisualElement rule = new VisualElement();
		rule.AddToClassList("tooltip-rule");
		_propTooltip.extraContent.Add(rule);
		Label upgradeHeader = new Label();
		upgradeHeader.text = "Upgrades:";
		upgradeHeader.AddToClassList("hudtext");
		upgradeHeader.AddToClassList("tooltip-section-header");
		_propTooltip.extraContent.Add(upgradeHeader);
		// Cleared so a rebuilt tooltip keeps no elements from an earlier build and the indices
		// stay aligned with the slots.
		_upgradeElements.Clear();
		foreach (UpgradeSlotPrototype upgradeSlot in PropPrototypes.instance[PropPrototypeId.Decrypter].upgradeSlots)
		{
			UpgradeStatusElement upgradeStatusElement = new UpgradeStatusElement();
			upgradeStatusElement.upgradeName = upgradeSlot.upgradeName;
			upgradeStatusElement.upgradeDesc = upgradeSlot.desc;
			upgradeStatusElement.SetItem(upgradeSlot.itemType);
			upgradeStatusElement.SetActive(false);
			// A node is required only for slots with a nodeIndex of zero or more.
			upgradeStatusElement.SetNodeRequired(upgradeSlot.nodeIndex >= 0);
			_upgradeElements.Add(upgradeStatusElement);
			_propTooltip.extraContent.Add(upgradeStatusElement);
		}
		_fluidListTooltip = BuildFluidListTooltip();
		list.Add(_fluidListTooltip);
		return list;
	}

	public unsafe override void updateTooltips(TooltipRequestTags requestedTags)
	{
		base.updateTooltips(requestedTags);
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return;
		}
		Prop* prop = propHandle.p;
		Node* node = prop->getNode(0).p;
		bool satisfied = node->satisfied;
		_propTooltip.Q<StatusElement>("satisfied").status = (satisfied ? "Active" : "Inactive");
		_propTooltip.Q<StatusElement>("satisfied").SetCorrectness(satisfied);
		// Stays null when node 0 has no input point; the input row and the fluid list are then
		// left unchanged and effort stays 0.
		ConnectionPoint* inputPoint = null;
		for (int i = 0; i < node->connectionPointCount; i++)
		{
			ConnectionPoint* cp = PiperMain.p.game.world.get(node->getConnectionPoint(i));
			if (cp->connectionType == ConnectionPointType.Input)
			{
				inputPoint = cp;
				break;
			}
		}
		int effort = 0;
		// Found by its class rather than a name, because createTooltips gives it no name.
		ConnectionPointStatusElement connectionPointStatusElement = _propTooltip.Q<ConnectionPointStatusElement>(null, "tooltip-omni-input-item");
		World world = PiperMain.p.game.world;
		if (inputPoint != null)
		{
			bool connected = inputPoint->connectedTo != null;
			FluidPrototypeId currentItemType = (connected ? world.get(inputPoint->connectedTo)->currentItemType : FluidPrototypeId.None);
			// A nonzero static item type takes precedence over the pipe's fluid for both the shown
			// name and the effort.
			FluidPrototypeId fluidPrototypeId = ((inputPoint->staticItemType != 0) ? inputPoint->staticItemType : currentItemType);
			if (fluidPrototypeId != 0)
			{
				connectionPointStatusElement.SetFluid(fluidPrototypeId);
			}
			else
			{
				connectionPointStatusElement.fluid = "Decrypt Fluid";
			}
			// Checks run in order: no pipe, an empty pipe, a fluid missing from the value table,
			// and only then Connected.
			if (!connected)
			{
				connectionPointStatusElement.msg = "Not Connected";
				connectionPointStatusElement.SetCorrectness(correct: false);
			}
			else if (currentItemType == FluidPrototypeId.None)
			{
				connectionPointStatusElement.msg = "Empty Pipe";
				connectionPointStatusElement.SetCorrectness(correct: false);
			}
			else if (!Constants.decrypterNodeValues.ContainsKey(currentItemType))
			{
				connectionPointStatusElement.msg = "Wrong Fluid";
				connectionPointStatusElement.SetCorrectness(correct: false);
			}
			else
			{
				connectionPointStatusElement.msg = "Connected";
				connectionPointStatusElement.SetCorrectness(correct: true);
			}
			// A fluid absent from the table leaves effort at 0; an installed and satisfied upgrade
			// 0 doubles it, e.g. 5 becomes 10.
			Constants.decrypterNodeValues.TryGetValue(fluidPrototypeId, out effort);
			if (prop->getUpgraded(0) && prop->getUpgradeSatisfied(world, 0))
			{
				effort *= 2;
			}
			UpdateFluidListTooltip(_fluidListTooltip, inputPoint);
		}
		_propTooltip.Q<Label>("effort").text = ((!satisfied) ? $"Would contribute {effort} effort" : $"Contributing {effort} effort");
		// Counts slots in the same order as createTooltips, so each slot is matched to its own
		// element.
		int upgradeIndex = 0;
		foreach (UpgradeSlotPrototype upgradeSlot in PropPrototypes.instance[PropPrototypeId.Decrypter].upgradeSlots)
		{
			_upgradeElements[upgradeIndex].SetActive(prop->getUpgraded(upgradeSlot.group));
			// Node status is set only when the slot names a node that the prop actually has.
			if (upgradeSlot.nodeIndex >= 0 && prop->nodeCount > upgradeSlot.nodeIndex)
			{
				Node* upgradeNode = world.get(prop->getNode(upgradeSlot.nodeIndex));
				ConnectionPoint* upgradeInputPoint = null;
				for (int j = 0; j < upgradeNode->connectionPointCount; j++)
				{
					ConnectionPoint* cp = world.get(upgradeNode->getConnectionPoint(j));
					if (cp->connectionType == ConnectionPointType.Input)
					{
						upgradeInputPoint = cp;
						break;
					}
				}
				FluidPrototypeId upgradeFluid = FluidPrototypeId.None;
				string status;
				bool variantOn;
				// Any pipe holding fluid that leaves the upgrade node unsatisfied is reported as
				// Wrong Fluid.
				if (upgradeInputPoint == null || upgradeInputPoint->connectedTo == null)
				{
					status = "Not Connected";
					variantOn = false;
				}
				else
				{
					upgradeFluid = world.get(upgradeInputPoint->connectedTo)->currentItemType;
					if (upgradeFluid == FluidPrototypeId.None)
					{
						status = "Empty Pipe";
						variantOn = false;
					}
					else if (upgradeNode->satisfied)
					{
						status = "Connected";
						variantOn = true;
					}
					else
					{
						status = "Wrong Fluid";
						variantOn = false;
					}
				}
				_upgradeElements[upgradeIndex].SetNodeStatus(upgradeFluid, status, variantOn);
			}
			upgradeIndex++;
		}
	}

	/// <summary>
	/// Rows follow the order of decrypterNodeFluidTypes, and each listed type must have an entry in
	/// decrypterNodeValues because the indexer is used to read it.
	/// </summary>
	public static TooltipElement BuildFluidListTooltip()
	{
		TooltipElement tooltipElement = new TooltipElement();
		Label heading = new Label();
		heading.text = "Decrypt Values:";
		heading.AddToClassList("hudtext");
		heading.AddToClassList("tooltip-section-header");
		tooltipElement.Add(heading);
		VisualElement headers = new VisualElement();
		headers.AddToClassList("fluid-list-header");
		Label fluidHeader = new Label();
		fluidHeader.text = "Fluid";
		fluidHeader.AddToClassList("header-fluid");
		Label effortHeader = new Label();
		effortHeader.text = "Effort";
		effortHeader.AddToClassList("header-effort");
		headers.Add(fluidHeader);
		headers.Add(effortHeader);
		tooltipElement.Add(headers);
		foreach (FluidPrototypeId fluidPrototypeId in Constants.decrypterNodeFluidTypes)
		{
			int effort = Constants.decrypterNodeValues[fluidPrototypeId];
			ConnectionPointStatusElement connectionPointStatusElement = new ConnectionPointStatusElement();
			connectionPointStatusElement.AddToClassList("tooltip-fluid-item");
			connectionPointStatusElement.direction = "";
			connectionPointStatusElement.SetFluid(fluidPrototypeId);
			connectionPointStatusElement.msg = $"{effort}";
			connectionPointStatusElement.SetNeutral();
			tooltipElement.Add(connectionPointStatusElement);
		}
		return tooltipElement;
	}

	public unsafe static void UpdateFluidListTooltip(TooltipElement tooltip, ConnectionPoint* inputPoint)
	{
		// Highlights by the fluid actually in the pipe, not the static item type, and needs a
		// non-null inputPoint.
		FluidPrototypeId fluidPrototypeId = ((inputPoint->connectedTo != null) ? PiperMain.p.game.world.get(inputPoint->connectedTo)->currentItemType : FluidPrototypeId.None);
		List<ConnectionPointStatusElement> entries = tooltip.Query<ConnectionPointStatusElement>(null, "tooltip-fluid-item").ToList();
		// Relies on the rows being in decrypterNodeFluidTypes order and count, as
		// BuildFluidListTooltip creates them.
		for (int i = 0; i < Constants.decrypterNodeFluidTypes.Length; i++)
		{
			entries[i].SetNeutral();
			entries[i].SetHighlighted(Constants.decrypterNodeFluidTypes[i] == fluidPrototypeId);
		}
	}
}
