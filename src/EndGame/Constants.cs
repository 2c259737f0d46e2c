/*
 * Holds the game's shared tuning tables and fixed values in one static class. These cover the tick
 * rate, unpacker and access-server timing, per-fluid values for sink, booster and decrypter nodes,
 * the research tree, crafting recipes, salvageable parts per prop, physics layer masks, player
 * limits and profile paths. Values are consts, static fields set once when the type initializes,
 * or properties computed on each read. The sorted fluid-type arrays and the research table read
 * fields declared above them, so the textual order of the static initializers matters.
 * GetResearchThatUnlocks does a reverse lookup over the research table, and
 * makeDefaultAccessServerLevelConfigs builds the access-server grid during static initialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Math = System.Math;

public static class Constants {
    /// <summary>
    /// Tick rate that the tick counts in this class line up with. For example, 54000 / 60 = 900 s
    /// (the 15 minutes noted below), and respawnTicksPerScrap multiplies 30 s by it to get 1800
    /// ticks. It is a ulong, so the int constants that use it cast it first.
    /// </summary>
    public const ulong TICKS_PER_SECOND = 60ul;

    public const double timeAlreadyUnderway = 3.405997728e+09;
    public const double originalTripDistance = 163;

    public const double cryoFailureDuration = 1.4096592000000002e+09;

    /// <summary>
    /// Two ranges given as min/max pairs; each minimum is below its maximum (0.005 &lt; 0.045 and
    /// 0.5 &lt; 0.8).
    /// </summary>
    public const double minAcceleration = 0.005;
    public const double maxAcceleration = 0.045;
    public const double minSpeed = 0.5;
    public const double maxSpeed = 0.8f;

    /// <summary>
    /// Integer value per fluid type for the goal sink node. A fluid with no entry makes the indexer
    /// throw KeyNotFoundException, while TryGetValue returns false. The key set here also defines
    /// goalSinkNodeFluidTypes further down.
    /// </summary>
    public static Dictionary<FluidPrototypeId, int> goalSinkNodeValues = new() {
        { FluidPrototypeId.Spark, 20 },
        { FluidPrototypeId.Endo, 10 },
        { FluidPrototypeId.Obtainium, 15 },
        { FluidPrototypeId.Matter, 30 },
        { FluidPrototypeId.Sludge, 150 },
        { FluidPrototypeId.Exo, 150 },
        { FluidPrototypeId.NaniteFluid, 300 },
        { FluidPrototypeId.Stone, 225 },
        { FluidPrototypeId.OrganicWaste, 300 },
    };

    /// <summary>
    /// Values for four fluids. Sludge, Stone and OrganicWaste also appear in goalSinkNodeValues
    /// with different numbers (Sludge is 400 here against 150 there), so the two tables are edited
    /// separately.
    /// </summary>
    public static Dictionary<FluidPrototypeId, int> unpackerBoosterNodeValues = new() {
        { FluidPrototypeId.Endo, 50 },
        { FluidPrototypeId.Sludge, 400 },
        { FluidPrototypeId.Stone, 300 },
        { FluidPrototypeId.OrganicWaste, 600 },
    };

    /// <summary>
    /// Used as the minCycleLength of 62 of the 64 access-server grid cells and as the
    /// maxCycleLength of cell [0][0], so changing it shifts those cells too. It is a literal, so it
    /// does not follow a change to TICKS_PER_SECOND.
    /// </summary>
    public const int UNPACKER_CYCLE_LENGTH_MAX = 54000; // 15 minutes
    /// <summary>
    /// 7200 / 60 ticks per second = 120 s. The grid uses it as minCycleLength only for cells [0][0]
    /// and [4][0].
    /// </summary>
    public const int UNPACKER_CYCLE_LENGTH_MIN = 7200; // 2 minutes
    /// <summary>
    /// Default effortToReach50Percent for every access-server grid cell except the four overridden
    /// ones, which use 50 or 400.
    /// </summary>
    public const int UNPACKER_EFFORT_TO_REACH_50_PERCENT = 2400;
    /// <summary>
    /// Same count as ACCESS_SERVER_RECHECK_TICKS, but the two are separate constants, so changing
    /// one leaves the other at 120.
    /// </summary>
    public const int UNPACKER_RECHECK_CYCLE_LENGTH = 120; // 2 seconds
    /// <summary>
    /// Both unpacker distances are 20. This matches the anchorMaxDistance that
    /// propPlacementSettings gives ClusterCrate and ClusterMolecularCentrifuge for the
    /// UnpackerPlatform, but the values are written out separately rather than shared.
    /// </summary>
    public const float UNPACKER_BOOSTER_MAX_DISTANCE = 20f;
    public const float UNPACKER_OUTLET_MAX_DISTANCE = 20f;

    public const int RESOURCES_PER_CRATE = 100;
    /// <summary>
    /// A Vector3 is a struct and cannot be const, so this is a static field created at type
    /// initialization. Its components are 10, 2.5 and 10 in Unity's x, y, z order.
    /// </summary>
    public static Vector3 UNPACKER_PLATFORM_BOUNDING_BOX = new(10, 2.5f, 10);

    /// <summary>
    /// lifeSupportMaxRequiredGoalJuice is written as 2000 substrates of this size (2000 * 1000 =
    /// 2,000,000). That value is a literal, so changing this constant does not update it.
    /// </summary>
    public const int juicePerSubstrate = 1000;
    public const float substrateIncrementalIncreaseFactor = 2.5f;

    /// <summary>
    /// Radius per pipe type. Plastic (0.7) is the largest and Foam (0.1) the smallest, and a lookup
    /// for a type with no entry throws.
    /// </summary>
    public static Dictionary<PipeType, float> pipeTypeRadii = new() {
        { PipeType.Metal, 0.25f },
        { PipeType.Foam, 0.1f },
        { PipeType.Plastic, 0.7f },
    };

    /// <summary>
    /// Each input-fluid array has five entries, with None filling the positions a research item
    /// does not use. These arrays must stay above researchDescriptions because static field
    /// initializers run in textual order; declared after it, the research entries would receive
    /// null. readonly only fixes the array reference, so the elements themselves remain writable.
    /// </summary>
    private static readonly FluidPrototypeId[] SludgeFluid = {
        FluidPrototypeId.Sludge,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    private static readonly FluidPrototypeId[] ExoFluid = {
        FluidPrototypeId.Exo,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    private static readonly FluidPrototypeId[] EndoFluid = {
        FluidPrototypeId.Endo,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    private static readonly FluidPrototypeId[] FluxNodeFluids = {
        FluidPrototypeId.Flux,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    /// <summary>
    /// Flux fills the first three positions. Only KeysmithDesign uses this array.
    /// </summary>
    private static readonly FluidPrototypeId[] TripleFlux = {
        FluidPrototypeId.Flux,
        FluidPrototypeId.Flux,
        FluidPrototypeId.Flux,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    /// <summary>
    /// Unlike the other arrays, position 0 is None, with Flux at 1 and Matter at 2. Both Freezing
    /// and OrganicSynthesis use this array.
    /// </summary>
    private static readonly FluidPrototypeId[] FluxAndMatter = {
        FluidPrototypeId.None,
        FluidPrototypeId.Flux,
        FluidPrototypeId.Matter,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    private static readonly FluidPrototypeId[] MatterNodeFluids = {
        FluidPrototypeId.Matter,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };
    
    private static readonly FluidPrototypeId[] SparkNodeFluids = {
        FluidPrototypeId.Spark,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    private static readonly FluidPrototypeId[] AetherNodeFluids = {
        FluidPrototypeId.Aether,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
        FluidPrototypeId.None,
    };

    /// <summary>
    /// Research tree keyed by ResearchId, with prerequisites chained through requiredResearch. For
    /// example, Nanites needs OrganicsProcessing, which needs OrganicSynthesis, which needs
    /// MachineModification, which sets none. Entries that leave out accessLevels, unlockedProps or
    /// requiredResearch get whatever defaults ResearchInfo gives them. OrbRecycler is listed by
    /// both MachineModification and FixtureDeconstruction, so GetResearchThatUnlocks returns
    /// whichever of the two it meets first while enumerating.
    /// </summary>
    public static Dictionary<ResearchId, ResearchInfo> researchDescriptions = new() {
        {
            ResearchId.KeysmithDesign, new ResearchInfo {
                name = "Keysmith",
                description = "A machine that creates Hack Spikes. Can be built from any Access Server.",
                accessLevels = new List<string> { "Access server upgrade" },
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.Keysmith },
                requiredResearch = ResearchId.MachineModification,
                inputFluids = TripleFlux,
            }
        },
        {
            ResearchId.OverRidePrinter, new ResearchInfo {
                name = "Override Modules",
                description =
                    "Fabricators can now produce Override Modules, which bypass the security on special restricted doors.",
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.DisintegrationTool, new ResearchInfo {
                name = "Disintegration Tool",
                description =
                    "Unlocks a handheld tool that breaks down large objects directly into your inventory, bypassing manual deconstruction.",
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.CellPrinter, new ResearchInfo {
                name = "Power Cell Manufacture",
                description =
                    "Fabricators can now produce Power Cells. Power Cells are required to install upgrades into machines.",
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.LightPlacement, new ResearchInfo {
                name = "Light Placement",
                description =
                    "Fabricators can now produce Light Units. These can be installed anywhere on a surface to illuminate dark areas.",
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.Light },
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.SurfacePlatforms, new ResearchInfo {
                name = "Platform Construction",
                description =
                    "Unlocks the ability to construct walkable platforms on walls and other surfaces. Platforms are fabricated from Obtainium.",
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.OrganicsProcessing, new ResearchInfo {
                name = "Organics Processing",
                description =
                    "Unlocks machines that process the Sludge output from the BioVat into more refined organic materials.",
                unlockedProps = new List<PropPrototypeId> {
                    PropPrototypeId.Autopsy, PropPrototypeId.MolecularCentrifuge, PropPrototypeId.Freezer,
                },
                requiredResearch = ResearchId.OrganicSynthesis,
                inputFluids = SludgeFluid,
            }
        },
        {
            ResearchId.Nanites, new ResearchInfo {
                name = "Nanite Synthesis",
                description =
                    "Unlocks the production of Nanites — a highly versatile fluid used as a catalyst in advanced manufacturing processes.",
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.EG },
                requiredResearch = ResearchId.OrganicsProcessing,
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.Clusters, new ResearchInfo {
                name = "Fix Foam Harvesting",
                description = "Streamlines the collection of Obtainium from the ship.",
                unlockedProps = new List<PropPrototypeId> {
                    PropPrototypeId.ClusterSlides, PropPrototypeId.Clusters,
                },
                requiredResearch = ResearchId.FixtureDeconstruction,
                inputFluids = SludgeFluid,
            }
        },
        {
            ResearchId.Freezing, new ResearchInfo {
                name = "Temperature Splitting",
                description = "Unlocks creating Endo and Exo using the Cauldron.",
                accessLevels = new List<string> { "Endo/Exo fluids" },
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.Water },
                requiredResearch = ResearchId.MachineModification,
                inputFluids = FluxAndMatter,
            }
        },
        {
            ResearchId.OrganicSynthesis, new ResearchInfo {
                name = "Organic Synthesis",
                description = "Unlocks creating Sludge using the BioVat.",
                accessLevels = new List<string> { "Sludge fluid" },
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.SludgeTank },
                requiredResearch = ResearchId.MachineModification,
                inputFluids = FluxAndMatter,
            }
        },
        {
            ResearchId.AetherExtraction, new ResearchInfo {
                name = "Aether Extraction",
                description = "Allows adding more outputs to Aether sources.",
                requiredResearch = ResearchId.MachineModification,
                inputFluids = AetherNodeFluids,
            }
        },
        {
            ResearchId.SparkExtraction, new ResearchInfo {
                name = "Spark Extraction",
                description = "Allows adding more outputs to Spark sources.",
                requiredResearch = ResearchId.MachineModification,
                inputFluids = SparkNodeFluids,
            }
        },
        {
            ResearchId.CanisterRecycling, new ResearchInfo {
                name = "Canister Recycling",
                description = "Allows red canisters to be broken down for resources.",
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.FoamClusterCrafter },
                requiredResearch = ResearchId.FixtureDeconstruction,
                inputFluids = ExoFluid,
            }
        },
        {
            ResearchId.OrbProcessing, new ResearchInfo {
                name = "Orb Processing",
                description = "Allows the glowing energy orbs inside micro-reactors to be safely extracted.",
                requiredResearch = ResearchId.CanisterRecycling,
                inputFluids = ExoFluid,
            }
        },
        {
            ResearchId.ElectronicsRecycling, new ResearchInfo {
                name = "Electronics Recycling",
                description = "Allows circuit boards and wiring to be salvaged.",
                requiredResearch = ResearchId.Nanites,
                inputFluids = EndoFluid,
            }
        },
        {
            ResearchId.ConsoleDeconstruction, new ResearchInfo {
                name = "Console Deconstruction",
                description =
                    "Allows computers, control desks, and display screens to be deconstructed into recoverable materials.",
                requiredResearch = ResearchId.FixtureDeconstruction,
                inputFluids = MatterNodeFluids,
            }
        },
        {
            ResearchId.MachineModification, new ResearchInfo {
                name = "Machine Modification",
                description = "Allows adding functionality to, and stripping parts from, machines found around the " +
                              "ship.",
                accessLevels = new List<string> { "Substrate Maker mods", "Part removal" },
                unlockedProps = new List<PropPrototypeId> {
                    PropPrototypeId.BioVat, PropPrototypeId.OrbPrinter, PropPrototypeId.MachineModifier,
                    PropPrototypeId.OrbRecycler,
                },
                inputFluids = MatterNodeFluids,
            }
        },
        {
            ResearchId.VentDeconstruction, new ResearchInfo {
                name = "Vent Deconstruction",
                description = "Allows removal of vent covers.",
                requiredResearch = ResearchId.MachineModification,
                accessLevels = new List<string> { "Substrate Maker mods", "Part removal" },
                inputFluids = FluxNodeFluids,
            }
        },
        {
            ResearchId.FixtureDeconstruction, new ResearchInfo {
                name = "Fixture Deconstruction",
                description = "Allows fixed furniture to be broken down for parts.",
                requiredResearch = ResearchId.VentDeconstruction,
                accessLevels = new List<string> { "Cluster recycling", "Fix foam access" },
                unlockedProps = new List<PropPrototypeId> { PropPrototypeId.OrbRecycler },
                inputFluids = FluxNodeFluids,
            }
        },
    };

    /// <summary>
    /// Recipes per crafting prop; a prop can have several, as OrbPrinter does with two Socket
    /// recipes. One takes 60 Obtainium over 36000, and the other takes no input (None, amount 0)
    /// over 18000. slotsAvailable ranges from 1 to 3. Worked chain: FoamClusterCrafter turns 1 Tank
    /// into 5 Clusters, and OrbRecycler turns each Cluster into 20 Obtainium, so one Tank can end
    /// as 5 * 20 = 100 Obtainium.
    /// </summary>
    public static Dictionary<PropPrototypeId, List<SlotCrafterRecipe>> slotCrafterRecipes = new() {
        { PropPrototypeId.BioVat, new() {
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.Kit,       outputAmount = 1, inputId = InventoryItemPrototypeId.Obtainium,  inputAmount = 50, craftTime = 18000, requiredFluid = FluidPrototypeId.Flux, slotsAvailable = 1 },
        }},

        { PropPrototypeId.Keysmith, new() {
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.HackSpike, outputAmount = 1, inputId = InventoryItemPrototypeId.Obtainium,  inputAmount = 20, craftTime = 10800, requiredFluid = FluidPrototypeId.Flux, slotsAvailable = 3 },
        }},

        { PropPrototypeId.OrbPrinter, new() {
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.Socket,    outputAmount = 1, inputId = InventoryItemPrototypeId.Obtainium,  inputAmount = 60, craftTime = 36000, requiredFluid = FluidPrototypeId.Matter, slotsAvailable = 2 },
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.Socket,    outputAmount = 1, inputId = InventoryItemPrototypeId.None,       inputAmount = 0,  craftTime = 18000, requiredFluid = FluidPrototypeId.Matter, slotsAvailable = 2 },
        }},

        { PropPrototypeId.OrbRecycler, new() {
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.Obtainium,  outputAmount = 20, inputId = InventoryItemPrototypeId.Cluster, inputAmount = 1, craftTime = 18000, requiredFluid = FluidPrototypeId.FixFoam, slotsAvailable = 1 },
        }},

        { PropPrototypeId.FoamClusterCrafter, new() {
            new SlotCrafterRecipe { outputId = InventoryItemPrototypeId.Cluster, outputAmount = 5, inputId = InventoryItemPrototypeId.Tank, inputAmount = 1, craftTime = 36000, requiredFluid = FluidPrototypeId.FixFoam, slotsAvailable = 3 },
        }},
    };

    /// <summary>
    /// Keys are sorted by the enum's byte value, so the array order does not depend on the order
    /// entries are written in the initializer. This initializer reads goalSinkNodeValues, so it
    /// must stay below that field or it would hit a null dictionary during type initialization.
    /// </summary>
    public static FluidPrototypeId[] goalSinkNodeFluidTypes =
        goalSinkNodeValues.Keys.OrderBy(id => (byte)id).ToArray();

    /// <summary>
    /// Same sorting for the four booster fluids; it must stay below unpackerBoosterNodeValues for
    /// the same initialization-order reason.
    /// </summary>
    public static FluidPrototypeId[] unpackerBoosterNodeFluidTypes =
        unpackerBoosterNodeValues.Keys.OrderBy(id => (byte)id).ToArray();

    /// <summary>
    /// Eight display names in a plain array indexed by position, whereas sectorColors is keyed by
    /// SectorId.
    /// </summary>
    public static string[] sectorNames = {
        "Maintenance",
        "Cryogenics",
        "Registry",
        "Fabrication",
        "Storage",
        "Life Support",
        "Nexus",
        "Drives",
    };

    /// <summary>
    /// The three-argument Color constructor takes RGB floats in the 0 to 1 range and sets alpha to
    /// 1.
    /// </summary>
    public static Dictionary<SectorId, Color> sectorColors = new() {
        { SectorId.Maintenance, new(0.968f, 0.682f, 0.313f) },
        { SectorId.Cryo, new(0.227f, 0.478f, 0.741f) },
        { SectorId.Registry, new(0.298f, 0.470f, 0.247f) },
        { SectorId.Fabrication, new(0.900f, 0.750f, 0.200f) },
        { SectorId.Storage, new(0.752f, 0.270f, 0.192f) },
        { SectorId.LifeSupport, new(0.317f, 0.247f, 0.466f) },
        { SectorId.Nexus, new(0.850f, 0.850f, 0.900f) },
        { SectorId.Drives, new(0.300f, 0.500f, 0.850f) },
    };

    /// <summary>
    /// Shares three keys with the booster table at the same numbers (Endo 50, Stone 300,
    /// OrganicWaste 600). It adds Obtainium and Web and has no Sludge entry.
    /// </summary>
    public static Dictionary<FluidPrototypeId, int> decrypterNodeValues = new() {
        { FluidPrototypeId.Obtainium, 10 },
        { FluidPrototypeId.Endo, 50 },
        { FluidPrototypeId.Web, 400 },
        { FluidPrototypeId.Stone, 300 },
        { FluidPrototypeId.OrganicWaste, 600 },
    };

    /// <summary>
    /// Sorted like the other fluid-type arrays, and must stay below decrypterNodeValues.
    /// </summary>
    public static FluidPrototypeId[] decrypterNodeFluidTypes =
        decrypterNodeValues.Keys.OrderBy(id => (byte)id).ToArray();

    /// <summary>
    /// Shorter reach than the unpacker's 20. The AccessServer placement rule also uses an anchor
    /// distance of 8.
    /// </summary>
    public const float DECRYPTER_MAX_DISTANCE = 8f;
    public const int ACCESS_SERVER_RECHECK_TICKS = 120; // 2 seconds per node

    /// <summary>
    /// Per-level tuning for the 8x8 access server grid.
    /// </summary>
    public static AccessServerLevelConfig[][] accessServerLevelConfigs =
        makeDefaultAccessServerLevelConfigs();

    /// <summary>
    /// Per-prop constraints on placement, keyed by the prop being placed.
    /// </summary>
    public static Dictionary<PropPrototypeId, PropPlacementSettings> propPlacementSettings = new() {
        {
            PropPrototypeId.MachineCrafter, new PropPlacementSettings {
                anchorId = PropPrototypeId.SubstrateMaker,
                anchorMaxDistance = 25f,
                avoidId = PropPrototypeId.EndGoalSink,
                avoidMinDistance = 2f,
                avoidDetectionRange = 6f,
                anchorDetectionRange = 30f,
            }
        },
        {
            PropPrototypeId.ClusterMolecularCentrifuge, new PropPlacementSettings {
                anchorId = PropPrototypeId.UnpackerPlatform,
                anchorMaxDistance = 20f,
                anchorDetectionRange = 30f,
            }
        },
        {
            PropPrototypeId.ClusterCrate, new PropPlacementSettings {
                anchorId = PropPrototypeId.UnpackerPlatform,
                anchorMaxDistance = 20f,
                anchorDetectionRange = 30f,
            }
        },
        {
            PropPrototypeId.AccessServer, new PropPlacementSettings {
                anchorId = PropPrototypeId.AccessServer,
                anchorMaxDistance = 8f,
                anchorDetectionRange = 12f,
            }
        },
    };

    /// <summary>
    /// Salvageable parts per prop, in array order. Each part names the item and amount it yields
    /// and the research needed before it can be taken. Names can repeat within one prop (Caluptor
    /// has four "pipe cover" parts), so a name alone does not identify a part. HabPanel entries set
    /// only name and research, leaving obtainedItem and obtainedAmount at their defaults.
    /// </summary>
    public static Dictionary<PropPrototypeId, CollectablePartData[]> multiPartCollectableMap = new() {
        {
            PropPrototypeId.HabPanel1, new CollectablePartData[] {
                new() { name = "service hatch", requiredResearchId = ResearchId.Base },
            }
        },
        {
            PropPrototypeId.HabPanel2, new CollectablePartData[] {
                new() { name = "service hatch", requiredResearchId = ResearchId.Base },
            }
        },
        {
            PropPrototypeId.HabPanel3, new CollectablePartData[] {
                new() { name = "service hatch", requiredResearchId = ResearchId.Base },
            }
        },
        {
            PropPrototypeId.HabPanel8, new CollectablePartData[] {
                new() { name = "service hatch", requiredResearchId = ResearchId.Base },
            }
        },
        {
            PropPrototypeId.HabPanel4, new CollectablePartData[] {
                new() { name = "cover", requiredResearchId = ResearchId.Base },
                new() { name = "service hatch", requiredResearchId = ResearchId.Base },
            }
        },
        {
            PropPrototypeId.KeysmithWreck, new[] {
                new CollectablePartData {
                    // KeysmithWreck uses new[] with explicit element types instead of the
                    // typed-array form used elsewhere; both produce a CollectablePartData[]. Both
                    // of its parts need MachineModification.
                    name = "top cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.MachineModification
                },
                new CollectablePartData {
                    name = "mid cover", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 2,
                    requiredResearchId = ResearchId.MachineModification
                },
            }
        },
        {
            PropPrototypeId.Generator, new CollectablePartData[] {
                new() {
                    // Full salvage of a Generator gives 5 + 15 + 5 = 25 Obtainium, all at Base
                    // research.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "terminal", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 15,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.MachineBooster, new CollectablePartData[] {
                new() {
                    // Two parts give 5 + 5 = 10 Obtainium.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.Caluptor, new CollectablePartData[] {
                new() {
                    // Five parts worth 5 each give 25 Obtainium in total; four of them share the
                    // name "pipe cover".
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.Table, new CollectablePartData[] {
                new() {
                    // The three parts give 15 + 5 + 5 = 25 Obtainium.
                    name = "table", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 15,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.EGWreck, new CollectablePartData[] {
                new() {
                    // The "broken cell" part yields 2 Obtainium rather than a PowerCell, for a
                    // total of 7.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "broken cell", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.AccessServerWreck, new CollectablePartData[] {
                new() {
                    // Unlike the EGWreck cell, this "cell" part yields a PowerCell item. The other
                    // two parts give 10 + 5 = 15 Obtainium.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "lock", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "cell", obtainedItem = InventoryItemPrototypeId.PowerCell, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.NetCrane, new CollectablePartData[] {
                new() {
                    // Two parts give 10 Obtainium in total.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "pipe cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.FreezerWreck, new CollectablePartData[] {
                new() {
                    // Yields 10 Obtainium plus 3 Clusters, both at Base.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "contents", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 3,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.BioVatWreck, new CollectablePartData[] {
                new() {
                    // Only the hull is gated behind FixtureDeconstruction. The other four parts
                    // are available at Base and give 10 Obtainium, 1 Cluster and 1 Tank.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 25,
                    requiredResearchId = ResearchId.FixtureDeconstruction,
                },
                new() {
                    name = "door", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "suit", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "drill", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.SupplyCrate, new CollectablePartData[] {
                new() {
                    // Six separate canister parts each give one Tank, so full salvage yields 6
                    // Tanks and 2 Clusters. Through FoamClusterCrafter those Tanks become 6 * 5 =
                    // 30 Clusters.
                    name = "crate", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.OrbPrinterWreck, new CollectablePartData[] {
                new() {
                    // The hull needs FixtureDeconstruction and both Cluster parts need
                    // ConsoleDeconstruction, so nothing here is available at Base. The total is 15
                    // Obtainium and 3 Clusters.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 15,
                    requiredResearchId = ResearchId.FixtureDeconstruction,
                },
                new() {
                    name = "panel", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "blades", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 2,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
            }
        },
        {
            PropPrototypeId.OrbRecyclerWreck, new CollectablePartData[] {
                new() {
                    // Same gating as OrbPrinterWreck. The Cluster parts sum to 1 + 1 + 3 + 2 = 7.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 15,
                    requiredResearchId = ResearchId.FixtureDeconstruction,
                },
                new() {
                    name = "panel", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "panel", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "blades", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 3,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "blades", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 2,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
            }
        },
        {
            PropPrototypeId.MolecularCentrifugeWreck, new CollectablePartData[] {
                new() {
                    // The "orb" part yields a PowerCell and needs OrbProcessing. In
                    // researchDescriptions that chains through CanisterRecycling,
                    // FixtureDeconstruction, VentDeconstruction and MachineModification.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 15,
                    requiredResearchId = ResearchId.FixtureDeconstruction,
                },
                new() {
                    name = "orb", obtainedItem = InventoryItemPrototypeId.PowerCell, obtainedAmount = 1,
                    requiredResearchId = ResearchId.OrbProcessing,
                },
                new() {
                    name = "container", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.OrbProcessing,
                },
                new() {
                    name = "controls", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
            }
        },
        {
            PropPrototypeId.AutoClaveMKII, new CollectablePartData[] {
                new() {
                    // Parts span three research levels: Base for the head and both tanks,
                    // FixtureDeconstruction for the hull, and ConsoleDeconstruction for the panel
                    // and cables. The cables give 15 Clusters, the largest Cluster amount in this
                    // table.
                    name = "hull", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 25,
                    requiredResearchId = ResearchId.FixtureDeconstruction,
                },
                new() {
                    name = "head", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "panel", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "cables", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 15,
                    requiredResearchId = ResearchId.ConsoleDeconstruction,
                },
                new() {
                    name = "tank1", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "tank2", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.AutopsyWreck, new CollectablePartData[] {
                new() {
                    // All seven parts are at Base. They give 15 Obtainium from three drills, 5
                    // Clusters (table 1 + controller 1 + carbine 3), and 2 Tanks from one canister
                    // part.
                    name = "table", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "drill", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "drill", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "drill", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 5,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "controller", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 1,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "canister", obtainedItem = InventoryItemPrototypeId.Tank, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "carbine", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 3,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.ADM1open, new CollectablePartData[] {
                new() {
                    // Gated by Nanites, whose chain runs through OrganicsProcessing,
                    // OrganicSynthesis and MachineModification.
                    name = "body", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Nanites,
                },
            }
        },
        {
            PropPrototypeId.ADM2open, new CollectablePartData[] {
                new() {
                    // Same gating as ADM1open, with 3 Clusters instead of 2.
                    name = "body", obtainedItem = InventoryItemPrototypeId.Cluster, obtainedAmount = 3,
                    requiredResearchId = ResearchId.Nanites,
                },
            }
        },
        {
            PropPrototypeId.ADM3open, new CollectablePartData[] {
                new() {
                    // Body and chassis need Nanites; the other four parts are at Base. Full
                    // salvage gives 8 + 2 + 2 + 2 + 2 + 2 = 18 Obtainium. The "power cell" part
                    // yields Obtainium, not a PowerCell item.
                    name = "body", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 8,
                    requiredResearchId = ResearchId.Nanites,
                },
                new() {
                    name = "power cell", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "chassis", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Nanites,
                },
                new() {
                    name = "engine", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "engine", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "optics", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 2,
                    requiredResearchId = ResearchId.Base,
                },
            }
        },
        {
            PropPrototypeId.SentryGun, new CollectablePartData[] {
                new() {
                    // The cover gives 30 Obtainium at Base, and the two plates add 20 more behind
                    // AetherHacking.
                    name = "cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 30,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "plate", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.AetherHacking,
                },
                new() {
                    name = "inner plate", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.AetherHacking,
                },
            }
        },
        {
            PropPrototypeId.HackTurret, new CollectablePartData[] {
                new() {
                    // The bottom cover needs SparkHacking; the two parts give 20 Obtainium in
                    // total.
                    name = "top cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.Base,
                },
                new() {
                    name = "bottom cover", obtainedItem = InventoryItemPrototypeId.Obtainium, obtainedAmount = 10,
                    requiredResearchId = ResearchId.SparkHacking,
                },
            }
        },
    };

    /// <summary>
    /// A fixed identifier parsed once when the type initializes. Guid.Parse throws FormatException
    /// on a malformed string, which would surface as a TypeInitializationException on first use of
    /// Constants.
    /// </summary>
    public static NetUid spectatorGuid = new(Guid.Parse("695569e9-7f9e-4df8-b6c1-2da4ae7d20c8"));
    /// <summary>
    /// The last of the 32 player slots allowed by MAX_PLAYER_COUNT, which runs from index 0 to 31.
    /// </summary>
    public static int SPECTATOR_PLAYER_INDEX = 31;

    public const long lifeSupportMaxRequiredGoalJuice = 2000000; // 2000 * juicePerSubstrate
    public const double lifeSupportMaxPossibleTime = 12614400000;
    public const double lifeSupportInitialTimeRemaining = 2592000;
    public const double lifeSupportFirstThresholdTime = 3153600000;

    public const int consolidatorStorage = 100;
    public const int consolidatorStorageUpgradeMod = 3;
    public const float consolidatorSpeedUpgradeMod = 0.8f;

    /// <summary>
    /// 30 s * 60 ticks per second = 1800 ticks. The ulong tick rate is cast to int so the product
    /// stays an int constant.
    /// </summary>
    public const int respawnTicksPerScrap = (int)TICKS_PER_SECOND * 30;
    /// <summary>
    /// 60 s * 60 ticks per second = 3600 ticks.
    /// </summary>
    public const int refreshableAutoCloseTime = (int)TICKS_PER_SECOND * 60;

    /// <summary>
    /// 2700 / 60 = 45 s at the current tick rate. It is a literal, so it does not follow a change
    /// to TICKS_PER_SECOND.
    /// </summary>
    public const int fabricatorCycleTime = 2700; // 45 secs

    /// <summary>
    /// Bit masks for Unity physics layers, each being 1 shifted by the layer index. Masks combine
    /// with | and a single layer is tested with &amp;. For example, LAYER_PLAYER | LAYER_FURNITURE
    /// = 8 | 1024 = 1032.
    /// </summary>
    public const int LAYER_DEFAULT = 1 << 0;
    public const int LAYER_TRANSPARENT_FX = 1 << 1;

    public const int LAYER_IGNORE_RAYCAST = 1 << 2;

    public const int LAYER_PLAYER = 1 << 3;
    public const int LAYER_WATER = 1 << 4;
    public const int LAYER_UI = 1 << 5;
    public const int LAYER_TERRAIN = 1 << 6;
    public const int LAYER_ATTACHSURFACE = 1 << 7;
    public const int LAYER_PIPE_END = 1 << 8;
    public const int LAYER_HOLOGRAM = 1 << 9;
    public const int LAYER_FURNITURE = 1 << 10;
    public const int LAYER_PIPE_ATTACH_ONLY = 1 << 11;
    public const int LAYER_PLAYER_BLOCKING_ONLY = 1 << 12;
    public const int LAYER_UNUSED = 1 << 13;
    public const int LAYER_INTERACTION_ONLY = 1 << 14;
    public const int LAYER_LEVEL_CHUNK = 1 << 15;
    /// <summary>
    /// -1 has every bit set in two's complement, so it selects all 32 layers.
    /// </summary>
    public const int LAYER_ALL = -1;
    /// <summary>
    /// Clears bits 12 and 14. 4096 | 16384 = 20480, and ~20480 keeps every other layer, including
    /// layer 13 and all layers above 15.
    /// </summary>
    public const int LAYER_NORMAL_COLLISION = ~(LAYER_INTERACTION_ONLY | LAYER_PLAYER_BLOCKING_ONLY);

    /// <summary>
    /// The limit is counted in UTF-8 bytes, not characters, so a name made of three-byte characters
    /// can hold at most 21 of them.
    /// </summary>
    public const int MAX_PLAYER_NAME_LENGTH_UTF8_BYTES = 63;
    public const int MAX_PLAYER_COUNT = 32; // 0 to 31

    /// <summary>
    /// The crouching height is exactly half the standing height.
    /// </summary>
    public const float PLAYER_STAND_HEIGHT = 2.2f;
    public const float PLAYER_CROUCH_HEIGHT = 1.1f;

    public const int saveVersion = 3;
    public const int MULTIPLAYER_AUTH_KEY_LENGTH = 32;

    public static string profileFolder {
        get {
            // Rebuilt on every read rather than cached. Inside the editor a different folder name
            // is used, so editor runs and built players keep separate profiles.
            return Path.Join(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Application.isEditor ? "PipeGameInEditor" : "PipeGame");
        }
    }

    /// <summary>
    /// Each subfolder path is recomputed through profileFolder on every read. Path.Join only builds
    /// the string and does not create any directory.
    /// </summary>
    public static string saveGameFolder => Path.Join(profileFolder, "Saves");
    public static string replaysFolder => Path.Join(profileFolder, "Replays");
    public static string screenshotsFolder => Path.Join(profileFolder, "Screenshots");

    /// <summary>
    /// Returns the ResearchId whose info has unlockedProps containing propId, or ResearchId.Base
    /// if no research entry unlocks it.
    /// </summary>
    public static ResearchId GetResearchThatUnlocks(PropPrototypeId propId) {
        // Linear scan over every research entry, returning the first whose unlockedProps contains
        // propId. When a prop is listed twice, as OrbRecycler is, the result follows the
        // dictionary's enumeration order.
        foreach (var kv in researchDescriptions) {
            if (kv.Value.unlockedProps.Contains(propId)) {
                return kv.Key;
            }
        }
        // Base also serves as the answer when nothing unlocks the prop, so a caller cannot tell
        // "no research entry" apart from "unlocked at Base".
        return ResearchId.Base;
    }

    /// <summary>
    /// Grid indexed as [sector][level]. Every cell first gets the default config, then four cells
    /// are replaced, so any cell not overridden still holds a non-null config.
    /// </summary>
    private static AccessServerLevelConfig[][] makeDefaultAccessServerLevelConfigs() {
        var grid = new AccessServerLevelConfig[8][];
        // The default is maxCycleLength 864000 ticks (14400 s at 60 per second), minCycleLength
        // 54000 and effort 2400.
        for (int sector = 0; sector < 8; sector++) {
            grid[sector] = new AccessServerLevelConfig[8];
            for (int level = 0; level < 8; level++) {
                // Constructed separately for each cell, so overriding one cell below leaves its
                // neighbours unchanged.
                grid[sector][level] = new AccessServerLevelConfig(
                    maxCycleLength: 864000,
                    minCycleLength: UNPACKER_CYCLE_LENGTH_MAX,
                    effortToReach50Percent: UNPACKER_EFFORT_TO_REACH_50_PERCENT
                );
            }
        }

        // Sector 0, level 0 runs from max 54000 ticks (900 s) down to min 7200 (120 s), with
        // effortToReach50Percent 50 instead of the default 2400.
        grid[0][0] = new AccessServerLevelConfig(
            maxCycleLength: UNPACKER_CYCLE_LENGTH_MAX,
            minCycleLength: UNPACKER_CYCLE_LENGTH_MIN,
            effortToReach50Percent: 50);
        // Sector 0, level 1 has max 432000 ticks (7200 s), half the default, with min 54000 and
        // effort 400.
        grid[0][1] = new AccessServerLevelConfig(
            maxCycleLength: 432000,
            minCycleLength: UNPACKER_CYCLE_LENGTH_MAX,
            effortToReach50Percent: 400);

        // Sector 4, level 0 shares the min and effort of [0][0] but sets max to 216000 ticks (3600
        // s) instead of 54000.
        grid[4][0] = new AccessServerLevelConfig(
            maxCycleLength: 216000,
            minCycleLength: UNPACKER_CYCLE_LENGTH_MIN,
            effortToReach50Percent: 50);
        // Same values as [0][1]. Sectors 0 and 4 are the only rows with overrides, and only at
        // levels 0 and 1.
        grid[4][1] = new AccessServerLevelConfig(
            maxCycleLength: 432000,
            minCycleLength: UNPACKER_CYCLE_LENGTH_MAX,
            effortToReach50Percent: 400);

        // Called from the accessServerLevelConfigs initializer during static initialization. It
        // reads only const values, so its position relative to other static fields does not affect
        // the result.
        return grid;
    }
}
