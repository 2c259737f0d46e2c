using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class DecrypterBehavior : PropBehaviour, IAmMovable
{
	private TooltipElement _fluidListTooltip;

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
		Label label = new Label();
		label.text = "Input:";
		label.AddToClassList("hudtext");
		label.AddToClassList("tooltip-section-header");
		_propTooltip.Add(label);
		ConnectionPointStatusElement connectionPointStatusElement = new ConnectionPointStatusElement();
		connectionPointStatusElement.AddToClassList("tooltip-input-item");
		connectionPointStatusElement.AddToClassList("tooltip-omni-input-item");
		connectionPointStatusElement.direction = "Input";
		connectionPointStatusElement.fluid = "Decrypt Fluid";
		connectionPointStatusElement.msg = "Not Connected";
		connectionPointStatusElement.SetCorrectness(correct: false);
		_propTooltip.Add(connectionPointStatusElement);
		Label label2 = new Label
		{
			name = "effort"
		};
		label2.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(label2);
		VisualElement visualElement = new VisualElement();
		visualElement.AddToClassList("tooltip-rule");
		_propTooltip.extraContent.Add(visualElement);
		Label label3 = new Label();
		label3.text = "Upgrades:";
		label3.AddToClassList("hudtext");
		label3.AddToClassList("tooltip-section-header");
		_propTooltip.extraContent.Add(label3);
		_upgradeElements.Clear();
		foreach (UpgradeSlotPrototype upgradeSlot in PropPrototypes.instance[PropPrototypeId.Decrypter].upgradeSlots)
		{
			UpgradeStatusElement upgradeStatusElement = new UpgradeStatusElement();
			upgradeStatusElement.upgradeName = upgradeSlot.upgradeName;
			upgradeStatusElement.upgradeDesc = upgradeSlot.desc;
			upgradeStatusElement.SetItem(upgradeSlot.itemType);
			upgradeStatusElement.SetActive(false);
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
		Prop* ptr = propHandle.p;
		Node* ptr2 = ptr->getNode(0).p;
		bool satisfied = ptr2->satisfied;
		_propTooltip.Q<StatusElement>("satisfied").status = (satisfied ? "Active" : "Inactive");
		_propTooltip.Q<StatusElement>("satisfied").SetCorrectness(satisfied);
		ConnectionPoint* ptr3 = null;
		for (int i = 0; i < ptr2->connectionPointCount; i++)
		{
			ConnectionPoint* ptr4 = PiperMain.p.game.world.get(ptr2->getConnectionPoint(i));
			if (ptr4->connectionType == ConnectionPointType.Input)
			{
				ptr3 = ptr4;
				break;
			}
		}
		int num = 0;
		ConnectionPointStatusElement connectionPointStatusElement = _propTooltip.Q<ConnectionPointStatusElement>(null, "tooltip-omni-input-item");
		World world = PiperMain.p.game.world;
		if (ptr3 != null)
		{
			bool flag = ptr3->connectedTo != null;
			FluidPrototypeId currentItemType = (flag ? world.get(ptr3->connectedTo)->currentItemType : FluidPrototypeId.None);
			FluidPrototypeId fluidPrototypeId = ((ptr3->staticItemType != 0) ? ptr3->staticItemType : currentItemType);
			if (fluidPrototypeId != 0)
			{
				connectionPointStatusElement.SetFluid(fluidPrototypeId);
			}
			else
			{
				connectionPointStatusElement.fluid = "Decrypt Fluid";
			}
			if (!flag)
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
			Constants.decrypterNodeValues.TryGetValue(fluidPrototypeId, out num);
			if (ptr->getUpgraded(0) && ptr->getUpgradeSatisfied(world, 0))
			{
				num *= 2;
			}
			UpdateFluidListTooltip(_fluidListTooltip, ptr3);
		}
		_propTooltip.Q<Label>("effort").text = ((!satisfied) ? $"Would contribute {num} effort" : $"Contributing {num} effort");
		List<UpgradeSlotPrototype> list = PropPrototypes.instance[PropPrototypeId.Decrypter].upgradeSlots;
		int num2 = 0;
		foreach (UpgradeSlotPrototype item in list)
		{
			_upgradeElements[num2].SetActive(ptr->getUpgraded(item.group));
			if (item.nodeIndex >= 0 && ptr->nodeCount > item.nodeIndex)
			{
				Node* ptr5 = world.get(ptr->getNode(item.nodeIndex));
				ConnectionPoint* ptr6 = null;
				for (int j = 0; j < ptr5->connectionPointCount; j++)
				{
					ConnectionPoint* ptr7 = world.get(ptr5->getConnectionPoint(j));
					if (ptr7->connectionType == ConnectionPointType.Input)
					{
						ptr6 = ptr7;
						break;
					}
				}
				FluidPrototypeId currentItemType2 = FluidPrototypeId.None;
				string status;
				bool variantOn;
				if (ptr6 == null || ptr6->connectedTo == null)
				{
					status = "Not Connected";
					variantOn = false;
				}
				else
				{
					currentItemType2 = world.get(ptr6->connectedTo)->currentItemType;
					if (currentItemType2 == FluidPrototypeId.None)
					{
						status = "Empty Pipe";
						variantOn = false;
					}
					else if (ptr5->satisfied)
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
				_upgradeElements[num2].SetNodeStatus(currentItemType2, status, variantOn);
			}
			num2++;
		}
	}

	public static TooltipElement BuildFluidListTooltip()
	{
		TooltipElement tooltipElement = new TooltipElement();
		Label label = new Label();
		label.text = "Decrypt Values:";
		label.AddToClassList("hudtext");
		label.AddToClassList("tooltip-section-header");
		tooltipElement.Add(label);
		VisualElement visualElement = new VisualElement();
		visualElement.AddToClassList("fluid-list-header");
		Label label2 = new Label();
		label2.text = "Fluid";
		label2.AddToClassList("header-fluid");
		Label label3 = new Label();
		label3.text = "Effort";
		label3.AddToClassList("header-effort");
		visualElement.Add(label2);
		visualElement.Add(label3);
		tooltipElement.Add(visualElement);
		FluidPrototypeId[] decrypterNodeFluidTypes = Constants.decrypterNodeFluidTypes;
		foreach (FluidPrototypeId fluidPrototypeId in decrypterNodeFluidTypes)
		{
			int num = Constants.decrypterNodeValues[fluidPrototypeId];
			ConnectionPointStatusElement connectionPointStatusElement = new ConnectionPointStatusElement();
			connectionPointStatusElement.AddToClassList("tooltip-fluid-item");
			connectionPointStatusElement.direction = "";
			connectionPointStatusElement.SetFluid(fluidPrototypeId);
			connectionPointStatusElement.msg = $"{num}";
			connectionPointStatusElement.SetNeutral();
			tooltipElement.Add(connectionPointStatusElement);
		}
		return tooltipElement;
	}

	public unsafe static void UpdateFluidListTooltip(TooltipElement tooltip, ConnectionPoint* inputPoint)
	{
		FluidPrototypeId fluidPrototypeId = ((inputPoint->connectedTo != null) ? PiperMain.p.game.world.get(inputPoint->connectedTo)->currentItemType : FluidPrototypeId.None);
		List<ConnectionPointStatusElement> list = tooltip.Query<ConnectionPointStatusElement>(null, "tooltip-fluid-item").ToList();
		for (int i = 0; i < Constants.decrypterNodeFluidTypes.Length; i++)
		{
			FluidPrototypeId fluidPrototypeId2 = Constants.decrypterNodeFluidTypes[i];
			bool flag = fluidPrototypeId2 == fluidPrototypeId;
			list[i].SetNeutral();
			list[i].SetHighlighted(flag);
		}
	}
}
