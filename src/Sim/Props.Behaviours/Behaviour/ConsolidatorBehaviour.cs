using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class ConsolidatorBehaviour : AnimatedMachineBehaviour, IAmMovable
{
	public StackOutputSlotContinuous outputSlot;

	public BaseIndicator workingIndicator;

	public ConsolidatorBehaviour()
		: base(PropPrototypeId.Consolidator)
	{
	}

	public PropHandle GetHandle()
	{
		return propHandle;
	}

	public unsafe override void Update()
	{
		base.Update();
		ulong num = 12uL;
		if (EntityId.ToULong(base.gameObject.GetEntityId()) % num != PiperMain.p.game.world.data.currentTick % num)
		{
			return;
		}
		Prop* ptr = PiperMain.p.game.world.tryGet(propHandle, PropPrototypeId.Consolidator);
		if (ptr == null)
		{
			return;
		}
		int num2 = 0;
		for (int i = 0; i < ptr->nodeCount; i++)
		{
			if (PiperMain.p.game.world.get(ptr->getNode(i))->satisfied)
			{
				num2++;
			}
		}
		int maxAmount = 300;
		outputSlot.SetAmount(ptr->data.itemMaker.storedCount);
		outputSlot.maxAmount = maxAmount;
		if (workingIndicator != null)
		{
			workingIndicator.SetState(num2 > 0, immediate: false);
		}
	}

	public override void resetVisualisation(bool isNewlyPlacedByPlayer)
	{
		base.resetVisualisation(isNewlyPlacedByPlayer);
		workingIndicator?.SetState(state: false, immediate: true);
	}

	protected unsafe override bool IsConnected()
	{
		Prop* ptr = propHandle.p;
		for (int i = 0; i < ptr->nodeCount; i++)
		{
			if (ptr->getNode(i).p->satisfied)
			{
				return true;
			}
		}
		return false;
	}

	protected unsafe override bool IsSatisfied()
	{
		Prop* ptr = propHandle.p;
		return ptr->data.itemMaker.storedCount < ptr->data.itemMaker.maxStored;
	}

	public GameObject GetGameObject()
	{
		return base.gameObject;
	}

	public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
	{
		List<VisualElement> list = base.createTooltips(requestedTags);
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return list;
		}
		Label label = new Label
		{
			name = "count"
		};
		label.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(label);
		Label label2 = new Label
		{
			name = "stored"
		};
		label2.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(label2);
		Label label3 = new Label
		{
			name = "full"
		};
		label3.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(label3);
		Label label4 = new Label
		{
			name = "next"
		};
		label4.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(label4);
		return list;
	}

	public unsafe override void updateTooltips(TooltipRequestTags requestedTags)
	{
		base.updateTooltips(requestedTags);
		if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
		{
			return;
		}
		World world = PiperMain.p.game.world;
		Prop* ptr = propHandle.p;
		int connectionCount = ptr->data.itemMaker.connectionCount;
		_propTooltip.Q<Label>("count").text = $"Connected: {connectionCount} / {ptr->nodeCount}";
		_propTooltip.Q<Label>("stored").text = $"Stored: {ptr->data.itemMaker.storedCount} / {ptr->data.itemMaker.maxStored}";
		bool flag = ptr->data.itemMaker.storedCount < ptr->data.itemMaker.maxStored && connectionCount > 0;
		string text = "Time until full: Never";
		if (connectionCount > 0)
		{
			int num = ptr->data.itemMaker.maxStored - ptr->data.itemMaker.storedCount;
			int num2 = (int)(ptr->data.itemMaker.nextMakeTick - world.data.currentTick);
			int num3 = (int)(1800 / connectionCount * 0.8f);
			if (ptr->getUpgraded(0))
			{
				num3 = (int)((float)num3 * 0.8f);
			}
			int num4 = num3 * (num - 1) + num2;
			text = ((ptr->data.itemMaker.storedCount != ptr->data.itemMaker.maxStored) ? ("Time until full: " + Utils.formatSecondsAsTime((ulong)num4 / 60uL)) : "Output Full");
		}
		_propTooltip.Q<Label>("full").text = text;
		Label label = _propTooltip.Q<Label>("next");
		label.style.display = (flag ? DisplayStyle.Flex : DisplayStyle.None);
		if (flag)
		{
			label.text = "Time until next: " + Utils.formatSecondsAsTime((ptr->data.itemMaker.nextMakeTick - world.data.currentTick) / 60uL);
		}
	}
}
