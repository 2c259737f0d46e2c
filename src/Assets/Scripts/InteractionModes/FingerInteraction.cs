/*
 * Drives the default interact mode. Each frame it finds the nearest interactable in reach along
 * the player's sorted raycast hits, shows that target's verb and crosshair on the HUD, and fires
 * it on left click. Targets with a positive interaction time must be held: the press starts a
 * hold, and later frames add frame time until that time is reached. Moving off the target or
 * releasing the button cancels the hold. UpdateHighlight and ModeUpdate each look up the target on
 * their own, and the selector calls them in that order every frame.
 */
using UnityEngine;

public class FingerInteraction : InteractionMode
{
    /// <summary>
    /// The target of a hold in progress, or null; _holdTimer counts the seconds held on it.
    /// </summary>
    private IInteractable _holding;
    private float _holdTimer;

    public override ResearchId requiredResearch => ResearchId.Base;

    public override string GetEnglishName()
    {
        return "Interact mode";
    }

    // The nearest interactable in reach that can be used, or that says why it can't.
    private IInteractable InteractableUnderCursor()
    {
        FirstPersonController p = PiperMain.p.game.playerObject;
        // Hits are sorted nearest first, so the loop stops at the first one beyond reach.
        for (int i = 0; i < p.raycastHitsCount && p.raycastHits[i].distance <= interactDistance; i++)
        {
            IInteractable interactable = p.raycastHits[i].transform.GetComponentInParent<IInteractable>();
            if (interactable == null)
                continue;
            if (interactable.IsInteractable(this))
                return interactable;
            // A hit whose verb gives no error is skipped, and farther hits are tried.
            interactable.GetPrimaryVerb(out _, out _, out string error);
            if (!string.IsNullOrEmpty(error))
                return interactable;
        }
        return null;
    }

    public override void UpdateHighlight()
    {
        IInteractable target = InteractableUnderCursor();
        GameObject highlight = target != null && target.IsHighlightable(this) ? target.GetGameObject() : null;
        if (highlight != _highlighted)
            ChangeHighlight(highlight);
    }

    private void CancelHold()
    {
        // The Unity object check skips the visuals of a target destroyed during the hold.
        if (_holding is Object o && o)
            _holding.ResetVisuals();
        _holding = null;
        gameHud.ClearCrosshairProgress();
    }

    public override void DeactivateMode()
    {
        CancelHold();
        ChangeHighlight(null);
        gameHud.SetCrosshairStyle(CrosshairStyle.None);
        base.DeactivateMode();
    }

    public override bool ModeUpdate()
    {
        IInteractable target = InteractableUnderCursor();
        if (_holding != null && (_holding != target || !InputFixed.GetMouseButton(0)))
            CancelHold();

        if (target == null)
        {
            gameHud.ChangeLeftClickPrompt("", true);
            gameHud.SetCrosshairStyle(CrosshairStyle.None);
            return false;
        }

        target.GetPrimaryVerb(out string text, out bool actionEnabled, out string error);
        gameHud.ChangeLeftClickPrompt(text, actionEnabled, error);
        gameHud.SetCrosshairStyle(target.GetCrosshairStyle());
        if (!actionEnabled || !target.IsInteractable(this))
            return false;

        float time = target.interactionTime();
        if (InputFixed.GetMouseButtonDown(0))
        {
            if (time <= 0)
            {
                target.Interact(this);
                return true;
            }
            _holding = target;
            _holdTimer = 0;
            target.StartVisuals();
        }
        if (_holding != target)
            return false;

        // Example: with a 1.5 s interaction time the bar shows 50% after 0.75 s held. The press
        // frame already adds its own frame time.
        _holdTimer += Time.deltaTime;
        target.UpdateVisuals();
        gameHud.SetCrosshairProgress(_holdTimer / time);
        if (_holdTimer < time)
            return false;

        target.EndVisuals();
        target.Interact(this);
        _holding = null;
        gameHud.ClearCrosshairProgress();
        return true;
    }
}
