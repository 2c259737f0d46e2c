/*
 * Owns the list of interaction modes and sets each one up against the HUD's UI root, then
 * activates the first. Each frame it switches mode on number keys and runs the active mode's
 * highlight, then its update.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class InteractionModeSelector : MonoBehaviour
{
    public InteractionMode[] modes;
    public int currentModeIndex;

    private void Start()
    {
        VisualElement root = FindObjectOfType<GameHud>().GetComponent<UIDocument>().rootVisualElement;
        foreach (InteractionMode mode in modes)
            mode.SetupMode(root);
        modes[0].ActivateMode();
    }

    private void Update()
    {
        for (int i = 0; i < modes.Length && i < 9; i++)
        {
            // Keys 1 to 9 select modes 0 to 8, and a locked mode ignores its key.
            if (Input.GetKeyDown(KeyCode.Alpha1 + i) && modes[i].IsUnlocked())
                SkipToMode(i);
        }

        InteractionMode active = modes[currentModeIndex];
        active.UpdateHighlight();
        active.ModeUpdate();
    }

    public void SkipToMode(int index)
    {
        if (index == currentModeIndex)
            return;

        modes[currentModeIndex].DeactivateMode();
        currentModeIndex = index;
        modes[currentModeIndex].ActivateMode();
    }
}
