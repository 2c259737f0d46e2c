/*
 * Plain data shapes for constant tables: crafting recipes, research entries, collectable parts,
 * placement rules and access-server level configs.
 */
using System.Collections.Generic;

public class SlotCrafterRecipe
{
    public InventoryItemPrototypeId outputId;
    public int outputAmount;
    public InventoryItemPrototypeId inputId;
    public int inputAmount;
    public int craftTime;
    public FluidPrototypeId requiredFluid;
    public int slotsAvailable;
}

public class ResearchInfo
{
    public string name;
    public string description;
    /// <summary>
    /// Both lists start empty, so entries can be appended without a null check. inputFluids has no
    /// default and stays null until it is assigned.
    /// </summary>
    public List<string> accessLevels = new List<string>();
    public List<PropPrototypeId> unlockedProps = new List<PropPrototypeId>();
    public ResearchId requiredResearch;
    public FluidPrototypeId[] inputFluids;
}

/// <summary>
/// A struct, so a value read from a table is a copy and editing it leaves the table unchanged.
/// </summary>
public struct CollectablePartData
{
    public string name;
    public InventoryItemPrototypeId obtainedItem;
    public int obtainedAmount;
    public ResearchId requiredResearchId;
    public InventoryItemPrototypeId neededItem;
}

public class PropPlacementSettings
{
    public PropPrototypeId anchorId;
    public float anchorMaxDistance;
    public float anchorDetectionRange;
    public PropPrototypeId avoidId;
    public float avoidMinDistance;
    public float avoidDetectionRange;
}

public struct AccessServerLevelConfig
{
    public int maxCycleLength;
    public int minCycleLength;
    public int effortToReach50Percent;

    /// <summary>
    /// Stores the three values in parameter order.
    /// </summary>
    public AccessServerLevelConfig(int maxCycleLength, int minCycleLength, int effortToReach50Percent)
    {
        this.maxCycleLength = maxCycleLength;
        this.minCycleLength = minCycleLength;
        this.effortToReach50Percent = effortToReach50Percent;
    }
}
