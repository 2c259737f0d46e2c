/*
 * Represents a detachable piece of a multi-part prop that the player removes by holding an
 * interaction. ErrorMessage is the single gate: it checks research first, then the needed item. An
 * empty string enables the verb, interaction and the hologram's state. Interact queues a collect
 * action carrying partIndex, and the visualization hooks hide the object once the prop data marks
 * that part collected. The Start, End, Reset and UpdateVisuals methods run a progress tween that
 * drives particle rate and colour, and that same progress hides the tooltip while removal is under
 * way.
 */
using System.Collections.Generic;
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UIElements;

public class SourceRemovablePart : MachinePart, IInteractable, IGetHighlighted, TooltipProvider
{
    /// <summary>
    /// Hold duration in seconds, returned by interactionTime and used as the tween length.
    /// </summary>
    public float removeTime = 0.25f;
    /// <summary>
    /// Emission rate at full progress. For example, progress 0.5 gives 500 particles per second
    /// with the default.
    /// </summary>
    public int deconParticles = 1000;
    /// <summary>
    /// Index of this part both in the prop's collected flags and in its collectable-part data list.
    /// </summary>
    public int partIndex;
    public HologramObject highlightObject;
    public ParticleSystem takenSystem;
    bool wasCollected = false;
    Tween tween;
    /// <summary>
    /// Runs from 0 to 1 during a removal; a value above 0 means removal is in progress.
    /// </summary>
    float progress = 0;
    PropRefundInfoTooltip _tooltip;

    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        text = $"Remove";
        errorMessage = ErrorMessage();
        actionEnabled = errorMessage == "";
    }

    public string ErrorMessage()
    {
        PropPrototypeId prototypeId = owner.GetComponent<PropBehaviour>().PropPrototypeId;
        CollectablePartData data = Constants.multiPartCollectableMap[prototypeId][partIndex];

        // Research is checked before the needed item, so only the research message shows when both
        // are missing.
        if (!PiperMain.p.game.world.data.researchData.getUnlocked(data.requiredResearchId))
        {
            return $"Requires research {data.requiredResearchId}";
        }
        if (data.neededItem != InventoryItemPrototypeId.None)
        {
            // Only requires at least one of the needed item.
            if (PiperMain.p.game.world.data.inventory.getCount(data.neededItem) == 0)
                return $"Need 1x {data.neededItem}";
        }

        return "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        // Removal itself happens through the queued action; this object disappears when the prop
        // data later marks the part collected.
        PiperMain.p.game.inputActionManager.add(new CollectPartData()
        { prop = new PropNetworkIdentifier(owner.GetComponent<PropBehaviour>()), partIndex = partIndex });
    }

    public float interactionTime()
    {
        return removeTime;
    }

    public unsafe override void resetVisualization()
    {
        base.resetVisualization();

        Prop* prop = owner.GetComponent<PropBehaviour>().propHandle.p;
        gameObject.SetActive(!owner.GetComponent<PropBehaviour>().propHandle.p->data.multiPart.getCollected(partIndex));
        wasCollected = prop->data.multiPart.getCollected(partIndex);
    }

    public unsafe override void updateVisualization()
    {
        base.updateVisualization();

        bool isCollected = owner.GetComponent<PropBehaviour>().propHandle.p->data.multiPart.getCollected(partIndex);
        wasCollected = isCollected;
        gameObject.SetActive(!wasCollected);
    }

    public bool IsInteractable(InteractionMode interactionMode)
    {
        return ErrorMessage() == "";
    }

    public void HighlightOn()
    {
        if (highlightObject != null)
        {
            highlightObject.HologramVisibility(true);

            highlightObject.SetState(ErrorMessage() == "");
        }
    }

    public void HighlightOff()
    {
        if (highlightObject != null)
        {
            highlightObject.HologramVisibility(false);
        }
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    public List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        if ((requestedTags & TooltipRequestTags.Normal) == 0)
            return new();

        PropPrototypeId prototypeId = owner.GetComponent<PropBehaviour>().PropPrototypeId;
        CollectablePartData data = Constants.multiPartCollectableMap[prototypeId][partIndex];
        _tooltip = PropRefundInfoTooltip.CreateForPart(data.name.FirstCharacterToUpper(), data);
        List<VisualElement> ret = new List<VisualElement>();
        ret.Add(_tooltip);
        return ret;
    }

    public void updateTooltips(TooltipRequestTags requestedTags)
    {
        if ((requestedTags & TooltipRequestTags.Normal) == 0)
            return;

        if (_tooltip != null)
        {
            // Hides the part tooltip while the removal tween is running, and shows it again when
            // progress returns to 0.
            _tooltip.style.visibility = new StyleEnum<Visibility>(progress > 0.0f ? Visibility.Hidden : Visibility.Visible);
        }
    }

    public void StartVisuals()
    {
        takenSystem.Play();
        // Eases in, so progress grows slowly at first. At the 0.25-second default, the midpoint of
        // the hold gives progress 0.25.
        tween = DOTween.To(x => { progress = x; }, 0, 1, interactionTime()).SetEase(Ease.InQuad);
        tween.Play();

        HighlightOff();
    }

    public void EndVisuals()
    {
        // Fires sub-emitter 0 as the completion effect before everything is reset.
        takenSystem.TriggerSubEmitter(0);
        ResetVisuals();
    }

    public void ResetVisuals()
    {
        takenSystem.Stop();
        // Kills the tween so it stops writing progress after the reset to 0.
        tween.Kill();
        progress = 0.0f;
        UpdateVisuals();
    }

    public void UpdateVisuals()
    {
        {
            ParticleSystem.EmissionModule emission = takenSystem.emission;
            emission.rateOverTime = progress * deconParticles;
        }
        {
            ParticleSystem.MainModule main = takenSystem.main;
            // The hue argument rises from 0 to 120 as progress goes from 0 to 1, so the particle
            // colour shifts as removal proceeds.
            Color c = Utils.HSVToRGB(progress * 120.0f, 1.0f, 1.0f);
            c.a = 0.5f;
            main.startColor = c;
        }
    }

    public bool IsHighlightable(InteractionMode interactionMode)
    {
        // Only finger interaction highlights this part.
        return interactionMode is FingerInteraction;
    }

    public bool IsBeingInteractedWith()
    {
        return progress > 0.0f;
    }

    public CrosshairStyle GetCrosshairStyle()
    {
        return CrosshairStyle.DeconstructHold;
    }
}
