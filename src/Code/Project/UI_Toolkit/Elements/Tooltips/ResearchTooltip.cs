/*
 * Builds a research tooltip for a tech tied to a prop. The left column has the description, a
 * "Needed to Unlock" section and an UNLOCKED label, and the right column lists what the tech
 * unlocks. The needs section holds a substrate element for the item of the prop's first upgrade
 * slot, plus one status element per fluid input connection point on the prop's first node. Create
 * stores those fluid elements in _fluidInputs in scan order. UpdateState repeats the same scan and
 * filter and indexes _fluidInputs with a running counter, so both loops must skip exactly the same
 * points. UpdateState also swaps the locked or unlocked class on the root, and Create calls it
 * once so a new tooltip starts with live state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class ResearchTooltip : TooltipElement
{
	/// <summary>
	/// Every class here is removed before the current one is added, so exactly one state class
	/// stays on the root; any class UpdateState adds must be listed.
	/// </summary>
	private static readonly string[] StateClasses =
	{
		"research-node-locked",
		"research-node-unlocked",
	};

	/// <summary>
	/// Stays null when the first upgrade slot has no item type, which is why UpdateState calls it
	/// with ?.
	/// </summary>
	private ItemNeedElement _substrateStatus;
	private readonly List<ConnectionPointStatusElement> _fluidInputs = new List<ConnectionPointStatusElement>();

	public static unsafe ResearchTooltip Create(ResearchId techId, PropHandle propHandle)
	{
		var tooltip = new ResearchTooltip();
		tooltip.AddToClassList("research-node-info");

		PropPrototype prototype = PropPrototypes.instance[propHandle.p->prototypeId];
		// An unknown techId leaves info null. The heading then falls back to techId.ToString(),
		// the description is omitted and the right column gets only the dash placeholder.
		Constants.researchDescriptions.TryGetValue(techId, out ResearchInfo info);

		var heading = new VisualElement();
		heading.AddToClassList("research-heading-row");
		var headingName = new Label { name = "heading", text = info?.name ?? techId.ToString() };
		headingName.AddToClassList("hudtext-large");
		headingName.AddToClassList("research-sub-name");
		heading.Add(headingName);
		var subtitle = new Label { text = "RESEARCH" };
		subtitle.AddToClassList("tooltip-subtitle");
		heading.Add(subtitle);
		tooltip.Add(heading);

		var contentRow = new VisualElement();
		contentRow.AddToClassList("research-body");

		var left = new VisualElement();
		left.AddToClassList("research-left");

		if (!string.IsNullOrEmpty(info?.description))
		{
			left.Add(new Label { name = "description", text = info.description });
		}

		var separator = new VisualElement();
		separator.AddToClassList("tooltip-rule");
		left.Add(separator);

		var needsSection = new VisualElement();
		needsSection.AddToClassList("research-needs-section");

		var needsHeader = new Label { text = "Needed to Unlock" };
		needsHeader.AddToClassList("hudtext");
		needsHeader.AddToClassList("tooltip-section-header");
		needsSection.Add(needsHeader);

		// The substrate item comes from upgrade slot 0. UpdateState checks getUpgraded(0) for its
		// presence, and the initial "Missing" is replaced when Create calls UpdateState.
		InventoryItemPrototypeId substrate = prototype.upgradeSlots[0].itemType;
		if (substrate != InventoryItemPrototypeId.none)
		{
			tooltip._substrateStatus = new ItemNeedElement { name = "substrateNeed" };
			tooltip._substrateStatus.SetItem(substrate, 1);
			tooltip._substrateStatus.SetStatus("Missing", false);
			needsSection.Add(tooltip._substrateStatus);
		}

		Node* node = propHandle.p->getNode(0).p;
		// Only input points with a static fluid type get an element. Their "Not Connected"
		// starting text is replaced in UpdateState by the same filtered walk.
		for (int i = 0; i < node->connectionPointCount; i++)
		{
			ConnectionPoint* cp = PiperMain.p.game.world.get(node->getConnectionPoint(i));
			if (cp->connectionType != ConnectionPointType.Input || cp->staticItemType == FluidPrototypeId.none)
				continue;

			var fluidStatus = new ConnectionPointStatusElement();
			fluidStatus.AddToClassList("tooltip-input-item");
			fluidStatus.direction = cp->connectionType.ToString();
			fluidStatus.SetFluid(cp->staticItemType);
			fluidStatus.msg = "Not Connected";
			fluidStatus.SetCorrectness(false);
			needsSection.Add(fluidStatus);
			tooltip._fluidInputs.Add(fluidStatus);
		}

		left.Add(needsSection);

		// The label is always added; this code never toggles it, and only the root's locked or
		// unlocked class changes.
		var unlockedDisplay = new Label { text = "UNLOCKED" };
		unlockedDisplay.AddToClassList("research-unlocked-display");
		left.Add(unlockedDisplay);

		contentRow.Add(left);

		var right = new VisualElement();
		right.AddToClassList("research-right");

		var unlockHeader = new Label { text = "This technology unlocks" };
		unlockHeader.AddToClassList("research-unlock-header");
		right.Add(unlockHeader);

		// Set whenever a pill is added. If there are none, a dash placeholder is shown in the
		// right column.
		bool hasAnyUnlock = false;
		if (info != null)
		{
			foreach (PropPrototypeId propId in info.unlockedProps)
			{
				var pill = new Label { text = PropPrototypes.instance[propId].name };
				pill.AddToClassList("research-unlock-pill");
				right.Add(pill);
				hasAnyUnlock = true;
			}

			foreach (string accessLevel in info.accessLevels)
			{
				var pill = new Label { text = accessLevel };
				pill.AddToClassList("research-unlock-pill");
				pill.AddToClassList("research-unlock-pill--access");
				right.Add(pill);
				hasAnyUnlock = true;
			}
		}

		if (!hasAnyUnlock)
		{
			var empty = new Label { text = "—" };
			empty.AddToClassList("research-unlock-empty");
			right.Add(empty);
		}

		contentRow.Add(right);

		tooltip.Add(contentRow);

		tooltip.UpdateState(techId, propHandle);
		return tooltip;
	}

	public void Update(ResearchId techId, PropHandle propHandle)
	{
		UpdateState(techId, propHandle);
	}

	private unsafe void UpdateState(ResearchId techId, PropHandle propHandle)
	{
		// Reads the world's research state and the prop's first upgrade flag at call time, so
		// calling Update refreshes the tooltip against the current world.
		var researchData = PiperMain.p.game.world.data.researchData;
		bool isUnlocked = researchData.getUnlocked(techId);
		bool hasSubstrate = propHandle.p->getUpgraded(0);

		foreach (string state in StateClasses)
			RemoveFromClassList(state);
		AddToClassList(isUnlocked ? "research-node-unlocked" : "research-node-locked");

		_substrateStatus?.SetStatus(hasSubstrate ? "Present" : "Missing", hasSubstrate);

		Node* node = propHandle.p->getNode(0).p;
		int fluidIndex = 0;
		for (int i = 0; i < node->connectionPointCount; i++)
		{
			ConnectionPoint* cp = PiperMain.p.game.world.get(node->getConnectionPoint(i));
			if (cp->connectionType != ConnectionPointType.Input || cp->staticItemType == FluidPrototypeId.none)
				continue;
			// A connectedTo equal to default counts as no connection. A connected point is correct
			// only if its current item type equals this point's static fluid, which gives three
			// messages: Not Connected, Wrong Fluid and Connected.
			bool hasConnection = cp->connectedTo != default;
			bool correct = hasConnection && PiperMain.p.game.world.get(cp->connectedTo)->currentItemType == cp->staticItemType;
			_fluidInputs[fluidIndex].msg = hasConnection ? (correct ? "Connected" : "Wrong Fluid") : "Not Connected";
			// correct already implies hasConnection, so the non-short-circuit & gives the same
			// result as correct alone.
			_fluidInputs[fluidIndex].SetCorrectness(hasConnection & correct);
			fluidIndex++;
		}
	}
}
