/*
 * Contract for objects an interaction mode can act on: a primary verb with enabled state and error
 * text, the action itself, and default hooks for hold time, crosshair style and progress visuals;
 * highlighting defaults to finger mode only.
 */
using UnityEngine;
using UIElements = UnityEngine.UIElements;

public interface IInteractable
{
    void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage);
    void Interact(InteractionMode interactionMode);
    bool IsInteractable(InteractionMode interactionMode);
    bool IsHighlightable(InteractionMode interactionMode) { return interactionMode is FingerInteraction; }
    GameObject GetGameObject();

    float interactionTime() { return 0; }
    CrosshairStyle GetCrosshairStyle() { return CrosshairStyle.Interact; }

    void StartVisuals() { }
    void UpdateVisuals() { }
    void EndVisuals() { }
    void ResetVisuals() { }
    bool IsBeingInteractedWith() { return false; }
}
