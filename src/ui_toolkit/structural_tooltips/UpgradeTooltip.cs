/*
 * Builds a tooltip for one upgrade slot of a placed prop and keeps it current from live world
 * data. Create reads the slot from the prop's prototype and adds a header, an optional
 * description, and a "Required" section. That section holds an item row when the slot needs an
 * item and a fluid row when it names a node. It also adds an "UPGRADED" label and a research pill
 * when the slot has a research id, then runs UpdateState once. The optional rows are kept in
 * fields that stay null when the slot lacks that need. UpdateState, also reached through Update,
 * checks each field before refreshing its row, sets the locked or unlocked class and writes the
 * status messages.
 */
using static PiperMain;
using UnityEngine.UIElements;
using static PropPrototypes;
using static InventoryItemPrototypes;
using static Unity.Mathematics.math;

// Creates a custom tooltip for a specific prop handle and upgrade index.
public class UpgradeTooltip : TooltipElement
{
    /// <summary>
    /// Null when the slot needs no item; UpdateState skips the item check in that case.
    /// </summary>
    private ItemNeedElement _itemNeedStatus;
    private IconElement _fluidNeedIcon;
    private StatusElement _fluidNeedStatus;
    private Label _researchPill;

    /// <summary>
    /// Unsafe because it dereferences the prop handle's pointer; upgradeIndex must be a valid index
    /// into the prototype's upgradeSlots.
    /// </summary>
    public static unsafe UpgradeTooltip Create(PropHandle propHandle, int upgradeIndex)
    {
        UpgradeTooltip tooltip = new UpgradeTooltip();
        tooltip.AddToClassList("upgrade-info");

        PropPrototype propPrototype = PropPrototypes.instance[propHandle.p->prototypeId];
        var upgradeSlot = propPrototype.upgradeSlots[upgradeIndex];

        // Header
        var headerRow = new VisualElement();
        headerRow.AddToClassList("upgrade-heading-row");
        var upgradeNameLabel = new Label("Upgrade") { name = "heading" };
        // With no slot name, the heading keeps the default text "Upgrade".
        if (!string.IsNullOrEmpty(upgradeSlot.upgradeName))
            upgradeNameLabel.text = upgradeSlot.upgradeName;
        upgradeNameLabel.AddToClassList("hudtext-large");
        upgradeNameLabel.AddToClassList("upgrade-main-name");
        headerRow.Add(upgradeNameLabel);
        var typeLabel = new Label("UPGRADE FOR " + propPrototype.name.ToUpper());
        typeLabel.AddToClassList("tooltip-subtitle");
        headerRow.Add(typeLabel);
        tooltip.Add(headerRow);

        // Description
        if (!string.IsNullOrEmpty(upgradeSlot.desc))
        {
            Label descriptionLabel = new Label { name = "description", text = upgradeSlot.desc };
            tooltip.Add(descriptionLabel);
        }

        VisualElement rule = new VisualElement();
        rule.AddToClassList("tooltip-rule");
        tooltip.Add(rule);

        // Needs Section
        var needsContainer = new VisualElement();
        needsContainer.AddToClassList("upgrade-needs-section");
        // itemType 0 means no item need and a negative nodeIndex means no fluid need; the header
        // appears if either need exists.
        if (upgradeSlot.itemType != 0 || upgradeSlot.nodeIndex >= 0)
        {
            var requiredHeader = new Label("Required");
            requiredHeader.AddToClassList("hudtext");
            requiredHeader.AddToClassList("tooltip-section-header");
            needsContainer.Add(requiredHeader);
        }

        if (upgradeSlot.itemType != 0)
        {
            tooltip._itemNeedStatus = new ItemNeedElement { name = "upgradeNeed" };
            tooltip._itemNeedStatus.SetItem(upgradeSlot.itemType, upgradeSlot.itemQuantity);
            tooltip._itemNeedStatus.SetStatus("Missing", false);
            needsContainer.Add(tooltip._itemNeedStatus);
        }

        if (upgradeSlot.nodeIndex >= 0)
        {
            var fluidNeedRow = new VisualElement();
            fluidNeedRow.AddToClassList("upgrade-fluid-need-row");
            needsContainer.Add(fluidNeedRow);

            tooltip._fluidNeedIcon = new IconElement();
            tooltip._fluidNeedIcon.AddToClassList("upgrade-fluid-need-icon");
            tooltip._fluidNeedIcon.style.display = DisplayStyle.None;
            fluidNeedRow.Add(tooltip._fluidNeedIcon);

            tooltip._fluidNeedStatus = new StatusElement { name = "upgradeFluidNeed", title = "Fluid", status = "Not Connected" };
            tooltip._fluidNeedStatus.SetCorrectness(false);
            fluidNeedRow.Add(tooltip._fluidNeedStatus);
        }

        tooltip.Add(needsContainer);

        // Unlocked Label
        var unlockedLabel = new Label("UPGRADED");
        unlockedLabel.AddToClassList("upgrade-unlocked-display");
        tooltip.Add(unlockedLabel);

        // Locked Label
        if (upgradeSlot.researchId != 0)
        {
            // When the id is missing, researchInfo stays null and the pill shows the id's own
            // string form.
            Constants.researchDescriptions.TryGetValue(upgradeSlot.researchId, out var researchInfo);
            string researchName = researchInfo?.name ?? upgradeSlot.researchId.ToString();
            tooltip._researchPill = new Label { name = "upgradeResearchPill", text = "Requires research: " + researchName };
            tooltip._researchPill.AddToClassList("upgrade-research-locked-pill");
            tooltip.Add(tooltip._researchPill);
        }

        // Runs once here so the tooltip is correct as soon as it is shown.
        tooltip.UpdateState(propHandle, upgradeIndex);

        return tooltip;
    }

    /// <summary>
    /// Pass the same prop and index as Create: only the child rows built for that slot exist, and
    /// the others stay null and are skipped.
    /// </summary>
    public void Update(PropHandle propHandle, int upgradeIndex)
    {
        UpdateState(propHandle, upgradeIndex);
    }

    /// <summary>
    /// All of these are removed before one is added, so only one state class is ever present.
    /// </summary>
    private static readonly string[] StateClasses = new[]
    {
        "upgrade-locked",
        "upgrade-unlocked",
    };

    private unsafe void UpdateState(PropHandle propHandle, int upgradeIndex)
    {
        bool upgraded = propHandle.p->getUpgraded(upgradeIndex);
        PropPrototype propPrototype = PropPrototypes.instance[propHandle.p->prototypeId];
        var upgradeSlot = propPrototype.upgradeSlots[upgradeIndex];

        foreach (var cls in StateClasses)
            RemoveFromClassList(cls);
        AddToClassList(upgraded ? "upgrade-unlocked" : "upgrade-locked");

        // Check research lock
        if (_researchPill != null && upgradeSlot.researchId != 0)
        {
            bool researched = PiperMain.p.game.world.data.researchData.getUnlocked(upgradeSlot.researchId);
            // The pill shows only while the upgrade is not done and its research is still locked.
            _researchPill.style.display = (!upgraded && !researched) ? DisplayStyle.Flex : DisplayStyle.None;
        }

        // Check item need
        if (_itemNeedStatus != null && upgradeSlot.itemType != 0)
        {
            int itemCurrentCount = PiperMain.p.game.world.data.inventory.getCount(upgradeSlot.itemType);
            // Example with a quantity of 3: a count of 2 gives "2/3" marked incorrect, a count of
            // 5 gives "Have 5" marked correct, and once upgraded it reads "Present" whatever the
            // count.
            bool itemSatisfied = itemCurrentCount >= upgradeSlot.itemQuantity;
            bool isCorrect = upgraded || itemSatisfied;

            string message;
            {
                if (upgraded)
                {
                    message = "Present";
                }
                else
                {
                    if (itemSatisfied)
                        message = $"Have {itemCurrentCount}";
                    else
                        message = $"{itemCurrentCount}/{upgradeSlot.itemQuantity}";
                }
            }
            _itemNeedStatus.SetStatus(message, isCorrect);
        }

        // Check connection
        if (_fluidNeedStatus != null && upgradeSlot.nodeIndex >= 0)
        {
            var world = PiperMain.p.game.world;
            // Searches the slot's node for its first Input connection point; any further inputs
            // are ignored.
            Node* node = world.get(propHandle.p->getNode(upgradeSlot.nodeIndex));
            ConnectionPoint* inputConnectionPoint = null;
            for (int i = 0; i < node->connectionPointCount; ++i)
            {
                var conHandle = node->getConnectionPoint(i);
                var conPoint = world.get(conHandle);
                if (conPoint->connectionType == ConnectionPointType.Input)
                {
                    inputConnectionPoint = conPoint;
                    break;
                }
            }

            var needFluidType = FluidPrototypeId.None;
            string message;
            bool isCorrect;
            // No input point, or an input with nothing connected, both end up as "Not Connected".
            if (inputConnectionPoint != null && inputConnectionPoint->connectedTo != null)
            {
                ConnectionPoint* otherConPoint = world.get(inputConnectionPoint->connectedTo);
                needFluidType = otherConPoint->currentItemType;

                // Fluid type 0 on the connected point means an empty pipe. Otherwise
                // node->satisfied separates "Connected" from "Wrong Fluid".
                if (needFluidType == 0)
                {
                    message = "Empty Pipe";
                    isCorrect = false;
                }
                else
                {
                    if (node->satisfied)
                    {
                        message = "Connected";
                        isCorrect = true;
                    }
                    else
                    {
                        message = "Wrong Fluid";
                        isCorrect = false;
                    }
                }
            }
            else
            {
                message = "Not Connected";
                isCorrect = false;
            }

            // The StatusElement's title is found through its "title" label, which gets the fluid
            // styling directly.
            var titleLabel = _fluidNeedStatus.Q<Label>("title");
            if (needFluidType != 0)
            {
                FluidNameStyle.Apply(titleLabel, needFluidType);
                _fluidNeedIcon.SetFluid(needFluidType);
                _fluidNeedIcon.style.display = DisplayStyle.Flex;
            }
            else
            {
                // Undoes the fluid styling left by an earlier update: the text goes back to
                // "Fluid", the inline color is unset and the fluid-name class is removed.
                titleLabel.text = "Fluid";
                titleLabel.style.color = new StyleColor(StyleKeyword.Null);
                titleLabel.RemoveFromClassList("fluid-name");
                _fluidNeedIcon.style.display = DisplayStyle.None;
            }
            _fluidNeedStatus.status = message;
            _fluidNeedStatus.SetCorrectness(isCorrect);
        }
    }
}
