/*
 * Runs the unpacker outlet prop's tooltip and collect interaction. createTooltips adds a hidden
 * disconnected warning, a stored-count label and one row per upgrade slot. updateTooltips fills
 * these from the prop's node 0 and its unpackerOutlet data, so it expects createTooltips to have
 * run first. Collecting is queued as a CollectUnpackerOutletData input action naming this prop,
 * and is offered only while something is stored.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UnpackerOutletBehaviour :PropBehaviour, IInteractable, IAmMovable
{
    PropHandle IAmMovable.GetHandle()
    {
        return this.propHandle;
    }

    GameObject IAmMovable.GetGameObject()
    {
        return this.gameObject;
    }

    public UnpackerOutletBehaviour() : base(PropPrototypeId.UnpackerOutlet)
    {

    }

    protected override bool showVerbose
    {
        get { return true; }
    }

    private List<UpgradeStatusElement> _upgradeElements = new();

    public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var tooltips = base.createTooltips(requestedTags);

        if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
        {
            return tooltips;
        }

        addFluidOnlyNeedTooltip(propHandle, _propTooltip, true);

        // The warning is hidden by default; updateTooltips shows it whenever node 0 is not
        // satisfied.
        _propTooltip.Add(new Label()
        {
            name = "node-disconnected",
            text = "Not accepting new items because it is disconnected"
        }.With(e =>
        {
            e.AddToClassList("hudtext");
            e.AddToClassList("tooltip-warning-pill");
            e.style.display = DisplayStyle.None;
        }));

        // Stored
        _propTooltip.extraContent.Add(new Label()
        {
            name = "stored"
        }.With(e =>
        {
            e.AddToClassList("hudtext");
        }));

        _propTooltip.extraContent.Add(new VisualElement().With(e =>
        {
            e.AddToClassList("tooltip-rule");
        }));

        // Upgrades
        _propTooltip.extraContent.Add(new Label()
        {
            text = "Upgrades:"
        }.With(e =>
        {
            e.AddToClassList("hudtext");
            e.AddToClassList("tooltip-section-header");
        }));

        // The list is cleared before each build so its positions line up with upgradeSlots, which
        // updateTooltips walks in the same order.
        _upgradeElements.Clear();
        foreach (var upgrade in PropPrototypes.instance[PropPrototypeId.UnpackerOutlet].upgradeSlots)
        {
            var e = new UpgradeStatusElement()
            {
                upgradeName = upgrade.upgradeName,
                upgradeDesc = upgrade.desc,
            };

            e.SetItem(upgrade.itemType);
            e.SetActive(false);

            _upgradeElements.Add(e);
            _propTooltip.extraContent.Add(e);
        }

        return tooltips;
    }

    public override unsafe void updateTooltips(TooltipRequestTags requestedTags)
    {
        base.updateTooltips(requestedTags);

        if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
        {
            return;
        }

        updateFluidOnlyNeedTooltip(propHandle, _propTooltip);
        var prop = propHandle.p;
        // A prop with no nodes counts as connected, so the warning stays hidden; otherwise the
        // warning follows node 0's satisfied flag.
        var connected = prop->nodeCount == 0 || prop->getNode(0).p->satisfied;
        _propTooltip.Q<Label>("node-disconnected").style.display = connected ? DisplayStyle.None : DisplayStyle.Flex;

        var storageData = prop->data.unpackerOutlet;
        _propTooltip.Q<Label>("stored").text = $"Stored: {storageData.currentStored} / {storageData.maxStored}";

        var upgrades = PropPrototypes.instance[PropPrototypeId.UnpackerOutlet].upgradeSlots;
        int updateId = 0;
        // updateId pairs each slot with the row built for it in createTooltips; the active flag is
        // read from the slot's group.
        foreach(var upgrade in upgrades)
        {
            _upgradeElements[updateId].SetActive(prop->getUpgraded(upgrade.group));
            updateId += 1;
        }
    }

    public unsafe void GetPrimaryVerb(out string text, out bool actionEnabled, out string errorMessage)
    {
        var stored = propHandle.p->data.unpackerOutlet.currentStored;
        // The word is plural unless exactly one is stored: 1 gives "Collect 1 Cluster" and 3 gives
        // "Collect 3 Clusters". At 0 the action is disabled with "Nothing stored".
        text = $"Collect {stored} Cluster{(stored == 1 ? "" : "s")}";
        actionEnabled = stored > 0;
        errorMessage = actionEnabled ? "" : "Nothing stored";
    }

    public void Interact(InteractionMode interactionMode)
    {
        // The prop is identified by a PropNetworkIdentifier rather than the handle. The stored
        // count changes only when the action manager processes the action.
        var action = new CollectUnpackerOutletData()
        {
            prop = new PropNetworkIdentifier(this)
        };
        PiperMain.p.game.inputActionManager.add(action);
    }

    public unsafe bool IsInteractable(InteractionMode interactionMode)
    {
        return propHandle.p->data.unpackerOutlet.currentStored > 0;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }
}
