/*
 * Drives the visuals and tooltip of a consolidator, a machine that makes items into an output
 * store. Update samples the prop on a spread-out schedule. It copies the stored count into the
 * output slot and lights the indicator when any node is satisfied. createTooltips adds four named
 * labels that updateTooltips later finds by name, so it must run first. updateTooltips then fills
 * in the connection count, the stored count and the estimated times.
 */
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
		// Each instance refreshes on one tick in twelve, chosen by its entity id, so many
		// consolidators share the work across ticks; e.g. id 25 gives 25 % 12 = 1 and refreshes at
		// ticks 1, 13, 25 and so on.
		const ulong spreadTicks = 12;
		if (EntityId.ToULong(base.gameObject.GetEntityId()) % spreadTicks != PiperMain.p.game.world.data.currentTick % spreadTicks)
		{
			return;
		}
		// tryGet returns null when the handle no longer resolves to a consolidator, and the
		// refresh is then skipped.
		Prop* prop = PiperMain.p.game.world.tryGet(propHandle, PropPrototypeId.Consolidator);
		if (prop == null)
		{
			return;
		}
		int satisfiedNodes = 0;
		for (int i = 0; i < prop->nodeCount; i++)
		{
			if (PiperMain.p.game.world.get(prop->getNode(i))->satisfied)
			{
				satisfiedNodes++;
			}
		}
		outputSlot.SetAmount(prop->data.itemMaker.storedCount);
		outputSlot.maxAmount = Constants.consolidatorStorage * Constants.consolidatorStorageUpgradeMod;
		if (workingIndicator != null)
		{
			workingIndicator.SetState(satisfiedNodes > 0, immediate: false);
		}
	}

	public override void resetVisualisation(bool isNewlyPlacedByPlayer)
	{
		base.resetVisualisation(isNewlyPlacedByPlayer);
		workingIndicator?.SetState(state: false, immediate: true);
	}

	protected unsafe override bool IsConnected()
	{
		Prop* prop = propHandle.p;
		for (int i = 0; i < prop->nodeCount; i++)
		{
			if (prop->getNode(i).p->satisfied)
			{
				return true;
			}
		}
		return false;
	}

	protected unsafe override bool IsSatisfied()
	{
		Prop* prop = propHandle.p;
		// Satisfied while the store still has room.
		return prop->data.itemMaker.storedCount < prop->data.itemMaker.maxStored;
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
		Label countLabel = new Label
		{
			name = "count"
		};
		countLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(countLabel);
		Label storedLabel = new Label
		{
			name = "stored"
		};
		storedLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(storedLabel);
		Label fullLabel = new Label
		{
			name = "full"
		};
		fullLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(fullLabel);
		Label nextLabel = new Label
		{
			name = "next"
		};
		nextLabel.AddToClassList("hudtext");
		_propTooltip.extraContent.Add(nextLabel);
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
		Prop* prop = propHandle.p;
		int connectionCount = prop->data.itemMaker.connectionCount;
		_propTooltip.Q<Label>("count").text = $"Connected: {connectionCount} / {prop->nodeCount}";
		_propTooltip.Q<Label>("stored").text = $"Stored: {prop->data.itemMaker.storedCount} / {prop->data.itemMaker.maxStored}";
		// The next-item line is shown only while there is room and at least one connection.
		bool making = prop->data.itemMaker.storedCount < prop->data.itemMaker.maxStored && connectionCount > 0;
		string text = "Time until full: Never";
		// With no connections the text stays Never, which also keeps the division below from
		// dividing by zero.
		if (connectionCount > 0)
		{
			int remaining = prop->data.itemMaker.maxStored - prop->data.itemMaker.storedCount;
			int ticksUntilNext = (int)(prop->data.itemMaker.nextMakeTick - world.data.currentTick);
			// Integer division happens before the 0.8 factor: with 3 connections, 1800 / 3 = 600,
			// then 600 * 0.8 = 480 ticks per item, scaled further when upgrade 0 is installed.
			int ticksPerItem = (int)(1800 / connectionCount * 0.8f);
			if (prop->getUpgraded(0))
			{
				ticksPerItem = (int)(ticksPerItem * Constants.consolidatorSpeedUpgradeMod);
			}
			// The next item arrives after ticksUntilNext, and each remaining item after it takes a
			// full ticksPerItem; e.g. 4 missing items with 100 ticks to the next give 480 * 3 +
			// 100 = 1540 ticks.
			int ticksUntilFull = ticksPerItem * (remaining - 1) + ticksUntilNext;
			text = ((prop->data.itemMaker.storedCount != prop->data.itemMaker.maxStored) ? ("Time until full: " + Utils.formatSecondsAsTime((ulong)ticksUntilFull / Constants.TICKS_PER_SECOND)) : "Output Full");
		}
		_propTooltip.Q<Label>("full").text = text;
		Label nextLabel = _propTooltip.Q<Label>("next");
		nextLabel.style.display = (making ? DisplayStyle.Flex : DisplayStyle.None);
		if (making)
		{
			nextLabel.text = "Time until next: " + Utils.formatSecondsAsTime((prop->data.itemMaker.nextMakeTick - world.data.currentTick) / Constants.TICKS_PER_SECOND);
		}
	}
}
