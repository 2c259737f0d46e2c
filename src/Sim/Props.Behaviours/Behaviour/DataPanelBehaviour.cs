/*
 * Shows a data panel whose rack appears once upgrade 0 is installed and whose three research
 * triggers are filled from the prop's stored research ids. Update applies the rack visibility
 * again every frame. resetVisualisation sets up the triggers and the upgrade add-part.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class DataPanelBehaviour : PropBehaviour
{
	public ResearchId _editorOnly_researchId1;

	public ResearchId _editorOnly_researchId2;

	public ResearchId _editorOnly_researchId3;

	public GameObject dataRack;

	public DataPanelBehaviour()
		: base(PropPrototypeId.DataPanel)
	{
	}

	public unsafe override void Update()
	{
		base.Update();
		dataRack.SetActive(propHandle.p->getUpgraded(0));
	}

	private static ResearchId LookupEnablingResearch(ResearchId researchId)
	{
		// Research with no description falls back to Base as its enabling research.
		if (!Constants.researchDescriptions.TryGetValue(researchId, out var value))
		{
			return ResearchId.Base;
		}
		return value.requiredResearch;
	}

	public unsafe override void resetVisualisation(bool isNewlyPlacedByPlayer)
	{
		base.resetVisualisation(isNewlyPlacedByPlayer);
		// The rack must hold at least three triggers, inactive ones included, because indices 0 to
		// 2 are used directly.
		ResearchNodePlacementTrigger[] triggers = dataRack.GetComponentsInChildren<ResearchNodePlacementTrigger>(includeInactive: true);
		// The test reads the trigger's current researchId as set on the object, before that value
		// is overwritten from the prop data.
		if (triggers[0].researchId == ResearchId.Base)
		{
			triggers[0].gameObject.SetActive(value: false);
		}
		else
		{
			triggers[0].researchId = propHandle.p->data.dataPanel.researchId1;
			triggers[0].enablingResearch = LookupEnablingResearch(triggers[0].researchId);
		}
		if (triggers[1].researchId == ResearchId.Base)
		{
			triggers[1].gameObject.SetActive(value: false);
		}
		else
		{
			triggers[1].researchId = propHandle.p->data.dataPanel.researchId2;
			triggers[1].enablingResearch = LookupEnablingResearch(triggers[1].researchId);
		}
		if (triggers[2].researchId == ResearchId.Base)
		{
			triggers[2].gameObject.SetActive(value: false);
		}
		else
		{
			triggers[2].researchId = propHandle.p->data.dataPanel.researchId3;
			triggers[2].enablingResearch = LookupEnablingResearch(triggers[2].researchId);
		}
		// The add-part may be shown only while the upgrade is not installed.
		GetComponentInChildren<UpgradeAddPart>(includeInactive: true).SetAllowVisibility(!propHandle.p->getUpgraded(0));
	}
}
