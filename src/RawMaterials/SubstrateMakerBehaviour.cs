/*
 * Drives the substrate maker prop's visuals and player interaction from world-wide substrate
 * state, which it reads through PropLogic each time it is needed. Update runs every frame. It
 * switches the ready indicators, progress bar, particles, animator flag and upgrade-adder
 * visibility on whether any substrate is available. resetVisualisation sets the ready indicators
 * again when the prop is rebuilt. Interact does not change the world itself: it queues a
 * CollectSubstrateData input action and plays local feedback. Tooltips, highlighting and the verb
 * all depend on the same available-count check.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UIElements;

public class SubstrateMakerBehaviour : PropBehaviour, IInteractable
{
    public BaseIndicator substrateReadyIndicator;
    public BaseIndicator substrateReadyIndicator2;
    public BaseContinuousIndicator substrateProgressIndicator;
    public BaseIndicator particleIndicator;

    public ParticleSystem collectSystem;

    public GameObject overclockerWorkshop;

    public UpgradeAddPart upgradeAdder;

	public SubstrateMakerBehaviour() : base(PropPrototypeId.SubstrateMaker)
	{

	}

    /// <summary>
    /// A refund request is answered first and never falls through to the normal tooltip. The
    /// substrate item tooltip appears only when at least one substrate is available.
    /// </summary>
    public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        if (requestedTags.HasFlag(TooltipRequestTags.PropRefund))
        {
            if(!IsRefundable)
            {
                return new List<VisualElement>();
            }
            return new List<VisualElement>() { PropRefundInfoTooltip.Create(propHandle) };
        }
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
        {
            return new List<VisualElement>();
        }
        if (PropLogic.getAvailableSubstrates(PiperMain.p.game.world) <= 0)
        {
            return new List<VisualElement>();
        }

        return new List<VisualElement>() { ItemInfoTooltip.Create(InventoryItemPrototypeId.Substrate) };
    }

    public override void updateTooltips(TooltipRequestTags requestedTags)
    {
    }

    public void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        text = "Take Tech Substrate";
        actionEnabled = PropLogic.getAvailableSubstrates(PiperMain.p.game.world) > 0;
        errorMessage = "";
    }

    public void Interact(InteractionMode interactionMode)
    {
        // Collection goes through the input action manager, so the substrate count changes only
        // when that action is processed. The tooltip is marked dirty because its content depends
        // on that count.
        PiperMain.p.game.inputActionManager.add(new CollectSubstrateData());
        collectSystem.Play();
        UnityEngine.Object.FindAnyObjectByType<GameHud>().MarkTooltipDirty();
    }

    public bool IsHighlightable(InteractionMode interactionMode)
    {
        return PropLogic.getAvailableSubstrates(PiperMain.p.game.world) > 0;
    }

    /// <summary>
    /// This always returns true; IsHighlightable and the verb's enabled flag carry the availability
    /// check instead.
    /// </summary>
    public bool IsInteractable(InteractionMode interactionMode)
    {
        return true;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public override unsafe void Update()
    {
        base.Update();

        //animations
        bool isAvailable = PropLogic.getAvailableSubstrates(PiperMain.p.game.world) > 0;
        // While waiting, next is the fraction toward the next substrate; once one is ready the bar
        // is pinned at 1.
        float next = isAvailable ? 1f : PropLogic.GetNextSubstrateCompletion(PiperMain.p.game.world);
        substrateReadyIndicator.SetState(isAvailable);
        substrateReadyIndicator2.SetState(isAvailable);
        particleIndicator.SetState(!isAvailable);
        substrateProgressIndicator.SetState(isAvailable ? 1f : next);
        GetComponent<Animator>().SetBool("complete", isAvailable);

        overclockerWorkshop.SetActive(propHandle.p->getUpgraded(0));

        upgradeAdder.SetAllowVisibility(!isAvailable);

    }

    public override unsafe void resetVisualisation(bool isNewlyPlacedByPlayer)
    {
        base.resetVisualisation(isNewlyPlacedByPlayer);

        bool isAvailable = PropLogic.getAvailableSubstrates(PiperMain.p.game.world) > 0;
        substrateReadyIndicator.SetState(isAvailable, true);
        substrateReadyIndicator2.SetState(isAvailable, true);

        overclockerWorkshop.SetActive(propHandle.p->getUpgraded(0));
    }
}
