/*
 * Plain data for each player action the world accepts. InputActionManager queues these structs and
 * dispatches on the struct type at the next tick. Props are named by a PropNetworkIdentifier, and
 * its handle and prototype id are used to find the prop. An action whose prop isn't found is
 * dropped.
 */
using UnityEngine;

public struct RemovePropWithCraftCostRefundData
{
    public PropNetworkIdentifier prop;
}

public struct MovePropData
{
    public PropNetworkIdentifier prop;
    public Vector3 position;
    public Vector3 eulerRotation;
}

public struct PropFromStackData
{
    public PropNetworkIdentifier sourceStack;
    public Vector3 position;
    public Vector3 eulerRotation;
    /// <summary>
    /// A byte, so at most 255 items move in one action.
    /// </summary>
    public byte amount;
}

public struct StackToStackData
{
    public PropNetworkIdentifier sourceStack;
    public PropNetworkIdentifier targetStack;
    public byte amount;
}

public struct PlacePropWithCostData
{
    public PropPrototypeId propPrototypeId;
    public Vector3 position;
    public Vector3 eulerRotation;
}

public struct SlotCrafterSlotInteractionData
{
    public PropNetworkIdentifier prop;
    /// <summary>
    /// applyAll rejects only negative indices before passing this on.
    /// </summary>
    public int slotIndex;
}

public struct SlotCrafterSuperSlotInteractionData
{
    public PropNetworkIdentifier prop;
}

public struct SlotCrafterChangeRecipeData
{
    public PropNetworkIdentifier prop;
    public int recipe;
}

/// <summary>
/// Carries no fields, because the type alone is the request.
/// </summary>
public struct CollectSubstrateData
{
}

public struct CollectUnpackerOutletData
{
    public PropNetworkIdentifier prop;
}

public struct CollectMakerOutputData
{
    public PropNetworkIdentifier prop;
}

public struct InsertMakerInputData
{
    public PropNetworkIdentifier prop;
}

public struct CollectPartData
{
    public PropNetworkIdentifier prop;
    public int partIndex;
}

public struct CollectCollectableData
{
    public PropNetworkIdentifier prop;
}

public struct SetPropUpgradeSlotData
{
    public PropNetworkIdentifier prop;
    /// <summary>
    /// Checked against the prototype's upgrade slot count before use.
    /// </summary>
    public int index;
    public bool upgraded;
}

public struct BuyItemData
{
    public InventoryItemPrototypeId itemToBuy;
}

// Removes a lamp (giving its item back) or disintegrates junk (IDisintegrate).
public struct DisintegratePropData
{
    public PropNetworkIdentifier prop;
}

public struct PlaceResearchNodeData
{
    public ResearchId researchId;
    public Vector3 position;
    public Vector3 eulerRotation;
}
