/*
 * Builds one upgrade entry for a structural tooltip. The top row holds a name label, an item icon
 * and an item name, with a description label below it and a node status element that starts
 * hidden. upgradeName and upgradeDesc find their labels by element name on every access. SetItem
 * shows or hides the item parts, and SetActive switches between two style classes. SetNodeRequired
 * shows or hides the node status, and SetNodeStatus fills in its fluid, message and correctness.
 */
using UnityEngine.UIElements;
using static InventoryItemPrototypes;
using static Unity.Mathematics.math;

public class UpgradeStatusElement : UnityEngine.UIElements.VisualElement
{
    public new class UxmlFactory : UnityEngine.UIElements.UxmlFactory<UpgradeStatusElement> { }

    /// <summary>
    /// _initialized makes the first SetActive call apply a class even when active is false, because
    /// _active already starts as false.
    /// </summary>
    private bool _active;          // track current state
    private bool _initialized;
    private ConnectionPointStatusElement _nodeStatus;
    private readonly IconElement _itemIcon;
    private readonly UnityEngine.UIElements.Label _itemNameLabel;

    public string upgradeName 
    {
        // Reads and writes go through a name query to the label built in the constructor; renaming
        // that label breaks both properties.
        get => this.Q<UnityEngine.UIElements.Label>("upgrade-name").text; 
        set => this.Q<UnityEngine.UIElements.Label>("upgrade-name").text = value; 
    }

    public string upgradeDesc
    { 
        get => this.Q<UnityEngine.UIElements.Label>("upgrade-desc").text; 
        set => this.Q<UnityEngine.UIElements.Label>("upgrade-desc").text = value; 
    }

    public UpgradeStatusElement()
    {
        var mainRow = new UnityEngine.UIElements.VisualElement();
        mainRow.AddToClassList("upgrade-main-row");
        this.Add(mainRow);

        var nameLabel = new UnityEngine.UIElements.Label { name = "upgrade-name" };
        mainRow.Add(nameLabel);

        _itemIcon = new IconElement();
        _itemIcon.AddToClassList("upgrade-item-icon");
        mainRow.Add(_itemIcon);

        _itemNameLabel = new UnityEngine.UIElements.Label { name = "upgrade-item" };
        mainRow.Add(_itemNameLabel);

        var descLabel = new UnityEngine.UIElements.Label { name = "upgrade-desc" };
        this.Add(descLabel);

        // Starts hidden as an incorrect "Not Connected" fluid status; SetNodeRequired(true) makes
        // it visible and SetNodeStatus fills it in.
        _nodeStatus = new ConnectionPointStatusElement();
        _nodeStatus.AddToClassList("tooltip-input-item");
        _nodeStatus.AddToClassList("upgrade-node-status");
        _nodeStatus.direction = "Fluid";
        _nodeStatus.fluid = "Fluid";
        _nodeStatus.msg = "Not Connected";
        _nodeStatus.SetCorrectness(false);
        _nodeStatus.style.display = UnityEngine.UIElements.DisplayStyle.None;
        this.Add(_nodeStatus);
    }

    public void SetItem(InventoryItemPrototypeId itemId)
    {
        // An id of 0 means no item: the icon is hidden and the name cleared, but the icon keeps
        // whatever item it last showed.
        bool hasItem = itemId != 0;
        _itemIcon.style.display = hasItem ? UnityEngine.UIElements.DisplayStyle.Flex : UnityEngine.UIElements.DisplayStyle.None;
        // The prototype table is only indexed when hasItem is true, so id 0 is never looked up.
        _itemNameLabel.text = hasItem ? instance[itemId].name : "";
        if (hasItem)
            _itemIcon.SetItem(itemId);
    }

    public void SetActive(bool active)
    {
        // Only restyle when the value actually changes (cheap)
        if (active == _active && _initialized)
            return;

        // Remove both; add the needed one.
        RemoveFromClassList("upgrade-active");
        // Removing both classes before adding one keeps exactly one of upgrade-active or
        // upgrade-inactive on the element.
        RemoveFromClassList("upgrade-inactive");
        AddToClassList(active ? "upgrade-active" : "upgrade-inactive");

        _active = active;
        _initialized = true;
    }

    public void SetNodeRequired(bool required)
    {
        _nodeStatus.style.display = required ? UnityEngine.UIElements.DisplayStyle.Flex : UnityEngine.UIElements.DisplayStyle.None;
    }

    public void SetNodeStatus(FluidPrototypeId fluidId, string status, bool correct)
    {
        // Fluid id 0 puts back the generic "Fluid" text instead of calling SetFluid.
        if (fluidId != 0)
            _nodeStatus.SetFluid(fluidId);
        else
            _nodeStatus.fluid = "Fluid";
        _nodeStatus.msg = status;
        _nodeStatus.SetCorrectness(correct);
    }
}
