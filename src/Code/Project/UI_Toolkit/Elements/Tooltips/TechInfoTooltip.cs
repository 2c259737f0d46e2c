/*
 * Builds a technology tooltip from a ResearchId alone: a heading, an optional description, an
 * unlock list when the tech has one, and a status pill. The id is stored on the instance so the
 * parameterless Update can re-read the research state and refresh the state class and pill text.
 */
using UnityEngine.UIElements;

public class TechInfoTooltip : TooltipElement
{
	private static readonly string[] StateClasses =
	{
		"tech-info-researched",
		"tech-info-not-researched",
	};

	private ResearchId _techId;
	private Label _statusPill;

	public static TechInfoTooltip Create(ResearchId techId)
	{
		var tooltip = new TechInfoTooltip();
		tooltip._techId = techId;
		tooltip.AddToClassList("research-node-info");

		// With no entry, info is null: the heading falls back to techId.ToString() and the
		// description and unlock sections are left out.
		Constants.researchDescriptions.TryGetValue(techId, out ResearchInfo info);

		var heading = new VisualElement();
		heading.AddToClassList("research-heading-row");
		var headingName = new Label { name = "heading", text = info?.name ?? techId.ToString() };
		headingName.AddToClassList("hudtext-large");
		headingName.AddToClassList("research-sub-name");
		heading.Add(headingName);
		var subtitle = new Label { text = "TECHNOLOGY" };
		subtitle.AddToClassList("tooltip-subtitle");
		heading.Add(subtitle);
		tooltip.Add(heading);

		if (!string.IsNullOrEmpty(info?.description))
		{
			var descriptionLabel = new Label { name = "description", text = info.description };
			tooltip.Add(descriptionLabel);
		}

		// True only when info exists and lists at least one prop or access level. Without unlocks
		// the first rule and the header are skipped, so no empty section appears.
		bool hasUnlocks = info != null && (info.unlockedProps.Count > 0 || info.accessLevels.Count > 0);
		if (hasUnlocks)
		{
			var separator = new VisualElement();
			separator.AddToClassList("tooltip-rule");
			tooltip.Add(separator);

			var unlockHeader = new Label { text = "This technology unlocks" };
			unlockHeader.AddToClassList("research-unlock-header");
			tooltip.Add(unlockHeader);

			foreach (PropPrototypeId propId in info.unlockedProps)
			{
				var pill = new Label { text = PropPrototypes.instance[propId].name };
				pill.AddToClassList("research-unlock-pill");
				tooltip.Add(pill);
			}

			foreach (string accessLevel in info.accessLevels)
			{
				var pill = new Label { text = accessLevel };
				pill.AddToClassList("research-unlock-pill");
				pill.AddToClassList("research-unlock-pill--access");
				tooltip.Add(pill);
			}
		}

		// This rule is always added, so the status pill is set apart even when there is no unlock
		// section.
		var separator2 = new VisualElement();
		separator2.AddToClassList("tooltip-rule");
		tooltip.Add(separator2);

		tooltip._statusPill = new Label { name = "status-pill" };
		tooltip._statusPill.AddToClassList("research-status-pill");
		tooltip.Add(tooltip._statusPill);

		// This must run after _statusPill is created, since UpdateState writes its text.
		tooltip.UpdateState();
		return tooltip;
	}

	public void Update()
	{
		UpdateState();
	}

	private void UpdateState()
	{
		bool isResearched = PiperMain.p.game.world.data.researchData.getUnlocked(_techId);

		// Removing both classes first leaves exactly one state class after each refresh, whichever
		// way the state changed.
		foreach (string state in StateClasses)
			RemoveFromClassList(state);
		AddToClassList(isResearched ? "tech-info-researched" : "tech-info-not-researched");

		_statusPill.text = isResearched ? "Researched" : "Not Researched";
	}
}
