using UnityEngine;

public class InteractionModeSelector : MonoBehaviour
{
    public InteractionMode[] modes;
    public int currentModeIndex;

    public void SkipToMode(int index)
    {
        if (index == currentModeIndex)
            return;

        modes[currentModeIndex].DeactivateMode();
        currentModeIndex = index;
        modes[currentModeIndex].ActivateMode();
    }
}
