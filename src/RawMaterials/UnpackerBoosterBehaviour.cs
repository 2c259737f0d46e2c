/*
 * Shows the unpacker booster's installed upgrade nodes and builds its tooltips. The main tooltip
 * holds an active status, an input row for the boost fluid, the effort it contributes and one row
 * per upgrade slot; a separate table lists fluids and their effort values. createTooltips builds
 * these elements once, keeping references to some and tagging others with names or classes.
 * updateTooltips finds them again and refreshes text and correctness from the prop's nodes and
 * connection points, so it needs createTooltips to have run first for the same request. Effort
 * comes from Constants.unpackerBoosterNodeValues and is doubled for each satisfied upgrade.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class UnpackerBoosterBehaviour : PropBehaviour, IAmMovable
{
    public UnpackerBoosterBehaviour() : base(PropPrototypeId.UnpackerBooster)
    {

    }

    protected override bool showVerbose
    {
        get { return true; }
    }

    public GameObject[] upgradeNodeObjects;

    PropHandle IAmMovable.GetHandle()
    {
        return this.propHandle;
    }

    GameObject IAmMovable.GetGameObject()
    {
        return this.gameObject;
    }

    public override unsafe void updateVisualisation()
    {
        base.updateVisualisation();

        // Entry i is shown exactly when upgrade i is installed, so the array order must match the
        // upgrade indices.
        for (int i = 0; i < upgradeNodeObjects.Length; i++)
        {
            upgradeNodeObjects[i].SetActive(propHandle.p->getUpgraded(i));
        }
    }

    private TooltipElement _fluidListTooltip;
    private List<UpgradeStatusElement> _upgradeElements = new();

    public override List<VisualElement> createTooltips(TooltipRequestTags requestedTags)
    {
        var tooltips = base.createTooltips(requestedTags);

        if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
        {
            return tooltips;
        }

        // updateTooltips later reads a StatusElement named "satisfied" from _propTooltip to show
        // Active or Inactive.
        addActiveStatusTooltip(_propTooltip);

        _propTooltip.Add(new Label()
        {
            text = "Input:"
        }.With(e =>
        {
            e.AddToClassList("hudtext");
            e.AddToClassList("tooltip-section-header");
        }));

        // This row starts as a disconnected placeholder. updateTooltips finds it again by its
        // tooltip-omni-input-item class and rewrites its fluid, message and correctness.
        _propTooltip.Add(new ConnectionPointStatusElement()
        {
            direction = "Input",
            fluid = "Boost Fluid",
            msg = "Not Connected"
        }.With(c =>
        {
            c.AddToClassList("tooltip-input-item");
            c.AddToClassList("tooltip-omni-input-item");
            c.SetCorrectness(false);
        }));

        // Effort Rate
        _propTooltip.extraContent.Add(new Label()
        {
            name = "effort"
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

        // The list is cleared so a rebuild leaves no rows from an earlier build. It is filled in
        // upgradeSlots order, and updateTooltips indexes it by the same position.
        _upgradeElements.Clear();
        foreach (var upgrade in PropPrototypes.instance[PropPrototypeId.UnpackerBooster].upgradeSlots)
        {
            var e = new UpgradeStatusElement()
            {
                upgradeName = upgrade.upgradeName,
                upgradeDesc = upgrade.desc,
            };

            e.SetItem(upgrade.itemType);
            e.SetActive(false);
            // A negative nodeIndex marks an upgrade with no fluid node, and updateTooltips skips
            // the node status for it.
            e.SetNodeRequired(upgrade.nodeIndex >= 0);

            _upgradeElements.Add(e);
            _propTooltip.extraContent.Add(e);
        }

        // The fluid table is kept in a field because updateTooltips highlights rows in it; it is
        // returned as its own tooltip beside the main one.
        _fluidListTooltip = BuildFluidListTooltip();
        tooltips.Add(_fluidListTooltip);

        return tooltips;
    }

    public override unsafe void updateTooltips(TooltipRequestTags requestedTags)
    {
        base.updateTooltips(requestedTags);

        if (!requestedTags.HasFlag(TooltipRequestTags.Normal))
        {
            return;
        }

        var prop = propHandle.p;
        // Node 0 is the booster's own node. Its satisfied flag decides both the Active status and
        // whether the effort text says "Contributing" or "Would contribute".
        var node = prop->getNode(0).p;

        var satisfied = node->satisfied;
        // Active/Inactive
        _propTooltip.Q<StatusElement>("satisfied").status = satisfied ? "Active" : "Inactive";
        _propTooltip.Q<StatusElement>("satisfied").SetCorrectness(satisfied);

        ConnectionPoint* inputPoint = null;
        // The loop has no break, so if the node has several Input points the last one found is
        // used. With none, the input row is left as it was and effort shows 0.
        for (int i = 0; i < node->connectionPointCount; i++)
        {
            var p = PiperMain.p.game.world.get(node->getConnectionPoint(i));
            if (p->connectionType == ConnectionPointType.Input)
            {
                inputPoint = p;
            }
        }

        int effort = 0;

        var omniInput = _propTooltip.Q<ConnectionPointStatusElement>(className: "tooltip-omni-input-item");

        var world = PiperMain.p.game.world;
        if (inputPoint != null)
        {
            var sourceConnected = inputPoint->connectedTo != null;
            // prev is the fluid currently in the connected pipe, or None when nothing is attached.
            var prev = sourceConnected ? world.get(inputPoint->connectedTo)->currentItemType : FluidPrototypeId.None;
            // A fixed staticItemType on the input takes priority over the pipe's fluid for the
            // displayed name and the effort lookup. The status messages below are judged on the
            // pipe's fluid alone.
            var fluidName = inputPoint->staticItemType != FluidPrototypeId.None ? inputPoint->staticItemType : prev;
            if (fluidName != FluidPrototypeId.None)
            {
                omniInput.SetFluid(fluidName);
            }
            else
            {
                omniInput.fluid = "Boost Fluid";
            }

            // The checks run in order: no source, then empty pipe, then a fluid with no boost
            // value. Only a fluid listed in unpackerBoosterNodeValues counts as Connected.
            if (!sourceConnected)
            {
                omniInput.msg = "Not Connected";
                omniInput.SetCorrectness(false);
            }
            else if (prev == FluidPrototypeId.None)
            {
                omniInput.msg = "Empty Pipe";
                omniInput.SetCorrectness(false);
            }
            else if (!Constants.unpackerBoosterNodeValues.ContainsKey(prev))
            {
                omniInput.msg = "Wrong Fluid";
                omniInput.SetCorrectness(false);
            }
            else
            {
                omniInput.msg = "Connected";
                omniInput.SetCorrectness(true);
            }

            // TryGetValue leaves effort at 0 when the fluid has no entry. Upgrades 0 and 1 each
            // double it, but only when installed and satisfied: a fluid worth 3 gives 6 with one
            // and 12 with both.
            Constants.unpackerBoosterNodeValues.TryGetValue(fluidName, out effort);
            if (prop->getUpgraded(0) && prop->getUpgradeSatisfied(world, 0))
            {
                effort *= 2;
            }
            if (prop->getUpgraded(1) && prop->getUpgradeSatisfied(world, 1))
            {
                effort *= 2;
            }

            UpdateFluidListTooltip(_fluidListTooltip, inputPoint);
        }

        _propTooltip.Q<Label>("effort").text = satisfied
                ? $"Contributing {effort} effort"
                : $"Would contribute {effort} effort";

        var upgrades = PropPrototypes.instance[PropPrototypeId.UnpackerBooster].upgradeSlots;
        // This walks the same upgradeSlots list used in createTooltips, so _upgradeElements[i] is
        // the row built for slot i. The active flag comes from the slot's group, not its position.
        for(int i = 0; i < upgrades.Count; i++)
        {
            var upgrade = upgrades[i];
            _upgradeElements[i].SetActive(prop->getUpgraded(upgrade.group));
            // The node check is skipped for slots without a node and for a nodeIndex the prop does
            // not have.
            if (upgrade.nodeIndex >= 0 && prop->nodeCount > upgrade.nodeIndex)
            {
                var upgradeNode = world.get(prop->getNode(upgrade.nodeIndex));
                ConnectionPoint* upgradeNodeInputPoint = null;
                // Unlike the main input search, this one stops at the first Input point.
                for (int j = 0; j < upgradeNode->connectionPointCount; j++)
                {
                    var p = world.get(upgradeNode->getConnectionPoint(j));
                    if (p->connectionType == ConnectionPointType.Input)
                    {
                        upgradeNodeInputPoint = p;
                        break;
                    }
                }

                var connectionFluidType = FluidPrototypeId.None;
                string msg;
                bool correct;
                // The checks run in order: no input or nothing attached, then empty pipe. After
                // that, the node's satisfied flag decides between Connected and Wrong Fluid.
                if (upgradeNodeInputPoint == null || upgradeNodeInputPoint->connectedTo == null)
                {
                    msg = "Not Connected";
                    correct = false;
                }
                else
                {
                    connectionFluidType = world.get(upgradeNodeInputPoint->connectedTo)->currentItemType;
                    if(connectionFluidType == FluidPrototypeId.None)
                    {
                        msg = "Empty Pipe";
                        correct = false;
                    }
                    else if (upgradeNode->satisfied)
                    {
                        msg = "Connected";
                        correct = true;
                    }
                    else
                    {
                        msg = "Wrong Fluid";
                        correct = false;
                    }
                }
                _upgradeElements[i].SetNodeStatus(connectionFluidType, msg, correct);
            }
        }
    }

    /// <summary>
    /// Builds a header row, then one neutral row per fluid in unpackerBoosterNodeFluidTypes, in
    /// that order, each showing its effort. Every one of those fluids must have an entry in
    /// unpackerBoosterNodeValues.
    /// </summary>
    public static TooltipElement BuildFluidListTooltip()
    {
        var tooltip = new TooltipElement();
        tooltip.Add(new Label()
        {
            text = "Boost Values:"
        }.With(e =>
        {
            e.AddToClassList("hudtext");
            e.AddToClassList("tooltip-section-header");
        }));

        var headers = new VisualElement();
        headers.AddToClassList("fluid-list-header");
        var fluidHeader = new Label().With(e =>
        {
            e.text = "Fluid";
            e.AddToClassList("header-fluid");
        });
        var effortHeader = new Label().With(e =>
        {
            e.text = "Effort";
            e.AddToClassList("header-effort");
        });
        headers.Add(fluidHeader);
        headers.Add(effortHeader);
        tooltip.Add(headers);

        foreach (var fluid in Constants.unpackerBoosterNodeFluidTypes)
        {
            var effort = Constants.unpackerBoosterNodeValues[fluid];
            tooltip.Add(new ConnectionPointStatusElement()
            {
                direction = "",
            }.With(e =>
            {
                e.AddToClassList("tooltip-fluid-item");
                e.SetFluid(fluid);
                e.msg = $"{effort}";
                e.SetNeutral();
            }));
        }

        return tooltip;
    }

    public static unsafe void UpdateFluidListTooltip(TooltipElement tooltip, ConnectionPoint* inputPoint)
    {
        // The row whose fluid matches the pipe's current fluid is highlighted and every other row
        // is reset; with no pipe attached, prev is None.
        var prev = inputPoint->connectedTo == null ? FluidPrototypeId.None : PiperMain.p.game.world.get(inputPoint->connectedTo)->currentItemType;

        // Rows are matched to fluid types by position. This relies on BuildFluidListTooltip having
        // added them in unpackerBoosterNodeFluidTypes order, and on nothing else in the tooltip
        // carrying the tooltip-fluid-item class.
        var entries = tooltip.Query<ConnectionPointStatusElement>(className: "tooltip-fluid-item").ToList();
        for (int i = 0; i < Constants.unpackerBoosterNodeFluidTypes.Length; i++)
        {
            var highlight = Constants.unpackerBoosterNodeFluidTypes[i] == prev;
            entries[i].SetNeutral();
            entries[i].SetHighlighted(highlight);
        }
    }
}
