/*
 * Shows the state of a loot prop that refills over time. On every twelfth tick for each instance,
 * Update refreshes the open socket and sets a three-state ready indicator from how many refill
 * slots are flagged collected. createTooltips builds the time, next and ready labels once.
 * updateTooltips later finds them by those names to show or hide them and fill in the countdowns,
 * so it must run after createTooltips.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class RefreshableLootBehavior : PropBehaviour {
    public ItemSocket openSocket;
    public BaseStep readyIndicator;

    protected override bool showVerbose => true;
    
    /// <summary>
    /// FormerlySerializedAs lets Unity load values stored under the given name into this field.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("itemGiven")]
    public InventoryItemPrototypeId editorOnly_itemGiven = InventoryItemPrototypeId.Obtainium;
    
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("maxAmount")]
    public int editorOnly_maxAmount = 1;
    
    [UnityEngine.Serialization.FormerlySerializedAsAttribute("amountPerPull")]
    public int editorOnly_amountPerPull = 1;

    public ResearchId editorOnly_requiredId = ResearchId.Base;

    public RefreshableLootBehavior(PropPrototypeId id) : base(id) {}

    public override void resetVisualisation(bool isNewlyPlacedByPlayer)
    {
        base.resetVisualisation(isNewlyPlacedByPlayer);
        
        // The indicator is optional; without one the reset does nothing extra.
        if (readyIndicator == null) return;
        
        readyIndicator.Init();
    }

    unsafe public override void Update()
    {
        const uint spreadTicks = 12;
        // Spreads work across ticks: an instance runs only when its entity id and the current tick
        // share a remainder mod 12, e.g. id 25 runs on ticks 1, 13, 25 and so on.
        if (EntityId.ToULong(gameObject.GetEntityId()) % spreadTicks != PiperMain.p.game.world.data.currentTick % spreadTicks) return;
        
        var prop = PiperMain.p.game.world.tryGet(propHandle, PropPrototypeId);
        
        // Skips the visuals while the prop cannot be found in the world.
        if (prop == null) return;

        if (openSocket != null) {
            openSocket.UpdateVisuals();
        }
        
        updateStatusIndicator();
    }
    
    unsafe void updateStatusIndicator() {
        if (readyIndicator == null) return;

        var prop = PiperMain.p.game.world.tryGet(propHandle, PropPrototypeId);
        
        if (prop == null) return;

        int collectedCount = 0;
        for (int i = 0; i < prop->data.refreshable.maxAmount; i++) {
            if (prop->data.refreshable.getCollected(i)) {
                collectedCount++;
            }
        }

        // Because ready is tested first, a maxAmount of 0 gives collectedCount 0 and shows state
        // 2, not 0; with maxAmount 3 and one collected the state is 1.
        var isReady = collectedCount == prop->data.refreshable.maxAmount;
        var isEmpty = collectedCount == 0;

        if (isReady) {
            readyIndicator.SetState(2);
        }
        else if (isEmpty) {
            readyIndicator.SetState(0);
        }
        else {
            readyIndicator.SetState(1);
        }
    }
    
    public unsafe override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var elements = base.createTooltips(requestedTags);
        
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return elements;

        var timerLabel = new Label { name = "time" };
        timerLabel.AddToClassList("hudtext");
        // A single-item loot has no separate time until full, so its timer label starts hidden.
        if (propHandle.p->data.refreshable.maxAmount == 1) {
            timerLabel.style.display = new StyleEnum<DisplayStyle>(DisplayStyle.None);
        }
        _propTooltip.extraContent.Add(timerLabel);
        
        var nextLabel = new Label { name = "next" };
        nextLabel.AddToClassList("hudtext");
        _propTooltip.extraContent.Add(nextLabel);
        
        var readyLabel = new Label { text = "Ready for Collection", name = "ready" };
        readyLabel.AddToClassList("hudtext");
        readyLabel.AddToClassList("correct");
        _propTooltip.extraContent.Add(readyLabel);

        return elements;
    }
    
    public unsafe override void updateTooltips(TooltipRequestTags requestedTags)
    {
        base.updateTooltips(requestedTags);
        
        if (!requestedTags.HasFlag(TooltipRequestTags.Normal)) return;

        var prop = propHandle.p;
        int collectedCount = 0;
        for (int i = 0; i < prop->data.refreshable.maxAmount; i++) {
            if (prop->data.refreshable.getCollected(i)) {
                collectedCount++;
            }
        }
        var allCollected = collectedCount == prop->data.refreshable.maxAmount;
        var showParameter = new StyleEnum<DisplayStyle>(DisplayStyle.Flex);
        var hideParameter = new StyleEnum<DisplayStyle>(DisplayStyle.None);

        var timeLabel = _propTooltip.Q<Label>("time");
        var nextLabel = _propTooltip.Q<Label>("next");
        var readyLabel = _propTooltip.Q<Label>("ready");
        
        // Ready shows once any slot is collected, next hides when all are, and the full-in timer
        // needs both a pending slot and more than one slot.
        readyLabel.style.display = collectedCount > 0 ? showParameter : hideParameter;
        nextLabel.style.display = allCollected ? hideParameter : showParameter;
        timeLabel.style.display = !allCollected && prop->data.refreshable.maxAmount != 1 ? showParameter : hideParameter;

        if (allCollected) return;
        
        var remaining = prop->data.refreshable.maxAmount - collectedCount;
        
        var ticksPerItem = Constants.respawnTicksPerScrap * prop->data.refreshable.amountPerPull;
        var nextIn = ticksPerItem;
        var fullIn = ticksPerItem * remaining;
        // ulong.MaxValue means no refresh is scheduled, so the defaults assume a full cycle per
        // item; otherwise, with ticksPerItem 600, three remaining and the next refresh 200 ticks
        // away, nextIn is 200 and fullIn is 200 + 600 × 2 = 1400.
        if (prop->data.refreshable.nextRefreshTick < ulong.MaxValue) {
            nextIn = (int)(prop->data.refreshable.nextRefreshTick - PiperMain.p.game.world.data.currentTick);
            fullIn = nextIn + ticksPerItem * (remaining - 1);
        }
        
        // Integer division truncates the result to whole seconds.
        timeLabel.text = $"Full in {Utils.formatSecondsAsTime(fullIn / (int)Constants.TICKS_PER_SECOND)}";
        nextLabel.text = $"Next item in {Utils.formatSecondsAsTime(nextIn / (int)Constants.TICKS_PER_SECOND)}";
    }
}
