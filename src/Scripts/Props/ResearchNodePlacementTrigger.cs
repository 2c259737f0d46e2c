using UnityEngine;

public class ResearchNodePlacementTrigger : MonoBehaviour
{
    public ResearchId researchId;
    public ResearchId enablingResearch;
}
