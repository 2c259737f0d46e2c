using System.Collections.Generic;
using UnityEngine;
using UIElements = UnityEngine.UIElements;


public abstract class InteractionMode : MonoBehaviour
{
    public Sprite toolbarSprite;
    public abstract ResearchId requiredResearch { get; }
    public float interactDistance = 5;

    public string uiID => GetUIID();
    public string englishModeName => GetEnglishName();
    protected UIElements.VisualElement uiRoot;
    protected GameHud gameHud;

    /**
     * A super tool is a mode that is supposed to be used for several tools at once, but sometimes you want a shortcut
     * to use a sub-mode without the other sub-modes being accessable (most notably, enemy tools will spawn a certain enemy instead of
     * you being able to select the type of enemy)
     */
    public bool cameFromSuperTool; 
    
    public virtual string GetUIID()
    {
        return "default-mode";
    }

    public virtual string GetEnglishName()
    {
        return "Default Interaction mode";
    }
    
    /**
     * Due to how modes work, this mode should always be active, even if not enabled
     * this is to allow consistent tooltips
     */
    public bool visibleOnToolbar;

    /// <summary>
    /// Must run before ActivateMode or DeactivateMode, which use gameHud. Modes start disabled and
    /// only ActivateMode enables them.
    /// </summary>
    public virtual void SetupMode(UIElements.VisualElement root)
    {
        uiRoot = root;
        gameHud = FindObjectOfType<GameHud>();
        enabled = false;
    }

    public virtual void ActivateMode()
    {
        gameHud.ChangeModeText(englishModeName);
        enabled = true;
        gameHud.SetTooltipValues(false, interactDistance);
    }

    public virtual void DeactivateMode()
    {
        // Clears every prompt and the crosshair progress so the next mode starts from a blank HUD.
        // cameFromSuperTool is reset so a later normal activation does not keep the shortcut
        // behaviour.
        gameHud.ChangeModeText("");
        gameHud.ChangeLeftClickPrompt("", true);
        gameHud.ChangeRightClickPrompt("", true);
        gameHud.ChangeScrollWheelPrompt("", true);
        gameHud.ClearCrosshairProgress();
        enabled = false;
        cameFromSuperTool = false;
    }

    public virtual void UpdateHighlight()
    {
    }

    public virtual bool ModeUpdate()
    {
        return false;
    }
    
    protected GameObject _highlighted;

    /// <summary>
    /// The old highlight is always switched off before the new one is set. Passing null only clears
    /// it.
    /// </summary>
    protected void ChangeHighlight(GameObject newHighlight = null)
    {
        //turn _highlighted off
        if (_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOff();

            IInteractable interactable = _highlighted.GetComponent<IInteractable>();
            if (interactable != null)
            {
                // Timed interactables get ResetVisuals so partial progress visuals do not stay on
                // an object that is no longer targeted.
                if (interactable.interactionTime() > 0)
                {
                    interactable.ResetVisuals();
                }
            }
        }


        //setup new:
        _highlighted = newHighlight;
        if (_highlighted != null)
        {
            _highlighted.GetComponent<IGetHighlighted>()?.HighlightOn();
        }
    }

    public virtual bool ObjectOfInterestUnderCursor()
    {
        return false;
    }

    public virtual bool TryOverrideTooltips(out List<UIElements.VisualElement> tooltips)
    {
        tooltips = null;
        return false;
    }

    public virtual TooltipRequestTags RequestedTooltipTags => TooltipRequestTags.Normal;


    public virtual bool IsUnlocked()
    {
        // Reads unlock state from the global world data each call, so it reflects research
        // completed while the mode is active.
        return PiperMain.p.game.world.data.researchData.getUnlocked(requiredResearch);
    }
}
