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
		if (!Constants.researchDescriptions.TryGetValue(researchId, out var value))
		{
			return ResearchId.Base;
		}
		return value.requiredResearch;
	}

	public unsafe override void resetVisualisation(bool isNewlyPlacedByPlayer)
	{
		base.resetVisualisation(isNewlyPlacedByPlayer);
		ResearchNodePlacementTrigger[] componentsInChildren = dataRack.GetComponentsInChildren<ResearchNodePlacementTrigger>(includeInactive: true);
		if (componentsInChildren[0].researchId == ResearchId.Base)
		{
			componentsInChildren[0].gameObject.SetActive(value: false);
		}
		else
		{
			componentsInChildren[0].researchId = propHandle.p->data.dataPanel.researchId1;
			componentsInChildren[0].enablingResearch = LookupEnablingResearch(componentsInChildren[0].researchId);
		}
		if (componentsInChildren[1].researchId == ResearchId.Base)
		{
			componentsInChildren[1].gameObject.SetActive(value: false);
		}
		else
		{
			componentsInChildren[1].researchId = propHandle.p->data.dataPanel.researchId2;
			componentsInChildren[1].enablingResearch = LookupEnablingResearch(componentsInChildren[1].researchId);
		}
		if (componentsInChildren[2].researchId == ResearchId.Base)
		{
			componentsInChildren[2].gameObject.SetActive(value: false);
		}
		else
		{
			componentsInChildren[2].researchId = propHandle.p->data.dataPanel.researchId3;
			componentsInChildren[2].enablingResearch = LookupEnablingResearch(componentsInChildren[2].researchId);
		}
		GetComponentInChildren<UpgradeAddPart>(includeInactive: true).SetAllowVisibility(!propHandle.p->getUpgraded(0));
	}
}
