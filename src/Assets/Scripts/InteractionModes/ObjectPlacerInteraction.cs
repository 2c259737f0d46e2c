/*
 * General placer mode that takes all its placement behaviour from ObjectPlacerBase and supplies
 * only its UI id, display name and base research requirement.
 */
using UnityEngine;
using static PropWithCostBehaviour;
using UIElements = UnityEngine.UIElements;

public class ObjectPlacerInteraction : ObjectPlacerBase
{
    VisualElements.ToolbarElement prefabBar;
    public override ResearchId requiredResearch => ResearchId.Base;

    private UIElements.VisualElement prefabBarHolder;

    public override string GetUIID()
    {
        return "placer-mode";
    }

    public override string GetEnglishName()
    {
        return "Object Placer mode";
    }
}
