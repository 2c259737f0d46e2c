public class FingerInteraction : InteractionMode
{
    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetUIID()
    {
        return "finger-mode";
    }

    public override string GetEnglishName()
    {
        return "Interact mode";
    }
}
