/*
 * Builds a lookup table of static prop data, indexed by PropPrototypeId, when PropPrototypes is
 * constructed. Each entry is assembled by a fluent Builder that sets text and cost fields and
 * numbered upgrade-slot groups. The Builder then loads the prop's prefab from Resources and
 * instantiates a temporary inactive copy. From that copy it reads node connection points, optional
 * wireframe meshes and an axis-aligned bounding box, then destroys it. The constructor stores
 * every built prototype at the array index equal to its id and asserts that no id is used twice
 * and that every defined id except 0 has an entry. A static helper fills a tooltip from the table
 * through the static instance field, which the constructor does not assign, so that field must
 * already hold a built table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UIElements;


/// <summary>
/// Axis-aligned box grown one point at a time; each axis keeps its own running minimum and maximum.
/// </summary>
public struct PropBounds
{
    public float yMin;
    public float yMax;
    public float xMin;
    public float xMax;
    public float zMin;
    public float zMax;

    /// <summary>
    /// Starts each minimum at the largest float and each maximum at the most negative float, so the
    /// first expand sets all six fields to that point's coordinates. If expand is never called,
    /// every min stays greater than its max. Example: initial() then expand((1,2,3)) gives xMin =
    /// xMax = 1; a further expand((-1,5,0)) gives xMin = -1, xMax = 1, yMax = 5, zMin = 0.
    /// </summary>
    public static PropBounds initial()
    {
        return new PropBounds
        { 
            xMin = float.MaxValue,
            xMax = float.MinValue, 
            yMin = float.MaxValue, 
            yMax = float.MinValue, 
            zMin = float.MaxValue, 
            zMax = float.MinValue, 
        };
    }

    /// <summary>
    /// Widens the box just enough to contain the vertex; points already inside leave it unchanged,
    /// so the order of calls does not affect the result.
    /// </summary>
    public void expand(Vector3 vertex)
    {
        xMin = Mathf.Min(xMin, vertex.x);
        xMax = Mathf.Max(xMax, vertex.x);
        yMin = Mathf.Min(yMin, vertex.y);
        yMax = Mathf.Max(yMax, vertex.y);
        zMin = Mathf.Min(zMin, vertex.z);
        zMax = Mathf.Max(zMax, vertex.z);
    }
}

// holds static prop data, for things that don't exist yet (i.e. in the factory)
public class PropPrototype
{
    /// <summary>
    /// Both the key used by the PropPrototypes indexer and the name of the prefab loaded from the
    /// PropPrefabs resource folder.
    /// </summary>
    public PropPrototypeId id;
    public string name;
    public string description;
    /// <summary>
    /// The Builder sets this to None and never changes it, so its build step skips writing the back
    /// link to the inventory item.
    /// </summary>
    public InventoryItemPrototypeId itemId;
    public int craftCost;
    /// <summary>
    /// Category text for the prop; stays "Prop" unless the Builder's descriptiveType call sets it.
    /// </summary>
    public string descriptiveType = "Prop";
    /// <summary>
    /// Currency for craftCost; both Builder costs overloads assign it, and the one-argument form
    /// resets it to Obtainium.
    /// </summary>
    public InventoryItemPrototypeId craftCostItemId = InventoryItemPrototypeId.Obtainium;
    /// <summary>
    /// The PropBehaviour on the loaded prefab asset itself, not on the temporary instance that
    /// build destroys.
    /// </summary>
    public PropBehaviour prefab;
    /// <summary>
    /// Filled by the Builder from the wireframe mesh when one exists, otherwise from the prefab's
    /// enabled mesh renderers.
    /// </summary>
    public PropBounds bounds;

    /// <summary>
    /// One entry per node body on the prefab, in the order the prefab lists them; the Builder
    /// asserts there are at most six.
    /// </summary>
    public List<NodePrototype> nodes = new List<NodePrototype>();
    /// <summary>
    /// Slots in the order they were added; slots added in the same upgrade group share a group
    /// number.
    /// </summary>
    public List<UpgradeSlotPrototype> upgradeSlots = new List<UpgradeSlotPrototype>();
    /// <summary>
    /// Stays null when the prefab has no WireframeData component; otherwise it is set together with
    /// wireframeComplexMesh.
    /// </summary>
    public Mesh wireframeTriangleMesh;
    /// <summary>
    /// Parsed from the text of the wireframe data's complex mesh asset, and null under the same
    /// condition as wireframeTriangleMesh.
    /// </summary>
    public ComplexPolygonMesh wireframeComplexMesh;
}

/// <summary>
/// A node's connection points, each with a position and a facing relative to the prop's root.
/// </summary>
public class NodePrototype
{
    public List<ConnectionPointPrototype> connections = new List<ConnectionPointPrototype>();
}

/// <summary>
/// One installable upgrade on a prop, as declared through UpgradeSlotGroupBuilder.
/// </summary>
public class UpgradeSlotPrototype
{
    public InventoryItemPrototypeId itemType;
    public string desc;
    /// <summary>
    /// Copied from the Builder's nextSlotGroup when the slot is added; groups are numbered from 0
    /// in declaration order.
    /// </summary>
    public int group;
    public ResearchId researchId;
    public int itemQuantity = 1;
    public string upgradeName = "";
    /// <summary>
    /// Left at -1 by slot(); only slotWithNode sets a real index.
    /// </summary>
    public int nodeIndex = -1;
    /// <summary>
    /// Both slot methods default this to 1 when no value is passed.
    /// </summary>
    public float craftSpeedMod = 1f;
}

/// <summary>
/// Owns every PropPrototype, built eagerly in the constructor, which loads and instantiates each
/// prop prefab once.
/// </summary>
public class PropPrototypes
{
    /// <summary>
    /// Fluent builder: each setter returns the builder so calls can chain, and build() runs the
    /// prefab inspection and returns the finished prototype.
    /// </summary>
    private class Builder
    {
        /// <summary>
        /// Group number the next added upgrade slot will receive; UpgradeSlotGroupBuilder.build
        /// increments it when a group closes.
        /// </summary>
        public int nextSlotGroup;
        public PropPrototype prototype = new PropPrototype();

        public Builder(PropPrototypeId id)
        {
            prototype.id = id;
            prototype.itemId = InventoryItemPrototypeId.None;
        }

        /// <summary>
        /// Always resets the currency to Obtainium. When both overloads are chained, the later call
        /// decides the currency.
        /// </summary>
        public Builder costs(int craftCost)
        {
            prototype.craftCost = craftCost;
            prototype.craftCostItemId = InventoryItemPrototypeId.Obtainium;
            return this;
        }

        public Builder costs(InventoryItemPrototypeId craftCostItemId, int craftCost)
        {
            prototype.craftCost = craftCost;
            prototype.craftCostItemId = craftCostItemId;
            return this;
        }

        public Builder name(string name)
        {
            prototype.name = name;
            return this;
        }

        public Builder description(string description)
        {
            prototype.description = description;
            return this;
        }

        public Builder descriptiveType(string descriptiveType)
        {
            prototype.descriptiveType = descriptiveType;
            return this;
        }

        /// <summary>
        /// Opens a slot group that writes into this builder's prototype; the group's build()
        /// returns this same builder so the chain can continue. Example: SourceSpark opens two
        /// groups, so its first slot gets group 0 and its second gets group 1.
        /// </summary>
        public UpgradeSlotGroupBuilder upgrade()
        {
            return new UpgradeSlotGroupBuilder(this);
        }

        /// <summary>
        /// Steps must run in this order. The name default needs the id. The prefab must load before
        /// it is instantiated. Wireframe data must be read before bounds, because calculateBounds
        /// prefers the wireframe mesh. The temporary objects are destroyed only after all reads.
        /// Every failed check is a release assertion naming the prop id.
        /// </summary>
        public PropPrototype build()
        {
            if (prototype.itemId != InventoryItemPrototypeId.None)
                InventoryItemPrototypes.instance[prototype.itemId].placedBuildingId = prototype.id;

            // Unnamed props fall back to the enum member's name.
            if (prototype.name == null)
                prototype.name = prototype.id.ToString();

            // Resources.Load resolves the path inside a Resources folder, so each id needs a
            // prefab named after its enum member.
            var go = Resources.Load<GameObject>("PropPrefabs/" + prototype.id.ToString());
            SUtil.ReleaseAssert(go != null, $"couldn't find PropPrefabs/{prototype.id}");
            prototype.prefab = go.GetComponent<PropBehaviour>();
            SUtil.ReleaseAssert(prototype.prefab, $"PropPrefabs/{prototype.id} is missing PropBehaviour");

            // The copy is made under a new inactive parent, so it is inactive in the hierarchy and
            // does not become live in the scene while it is read. The children keep their own
            // activeSelf flags, which process below checks.
            var tempPrefab = new GameObject();
            tempPrefab.SetActive(false);
            var tempInstance = UnityEngine.Object.Instantiate(prototype.prefab, tempPrefab.transform);

            // Catches a prefab filed under one id whose PropBehaviour declares another.
            SUtil.ReleaseAssert(tempInstance.PropPrototypeId == prototype.id, $"PropPrefabs/{prototype.id} has incorrect PropPrototypeId");

            // Caps node bodies at six; a prefab with more stops the build here.
            SUtil.ReleaseAssert(tempInstance.myNodeBodies.Count <= 6, $"{prototype.id} has too many nodes!");

            // Node order in prototype.nodes follows myNodeBodies, and connection order follows
            // myConnectionPointBodies within each body.
            foreach (var nodeBody in tempInstance.myNodeBodies)
            {
                var nodeProto = new NodePrototype();

                foreach (var connectionPointBody in nodeBody.myConnectionPointBodies)
                {
                    // Converts to the instance root's local space, so the stored position and
                    // forward direction do not depend on where the root sits.
                    var localPosition = tempInstance.transform.InverseTransformPoint(connectionPointBody.transform.position);
                    var localDirection = tempInstance.transform.InverseTransformDirection(connectionPointBody.transform.forward);
                    nodeProto.connections.Add(new ConnectionPointPrototype
                    {
                        pipeType = connectionPointBody.editorOnly_pipeType,
                        connectionType = connectionPointBody.editorOnly_connectionPointType,
                        staticItemType = connectionPointBody.editorOnly_fluidType,
                        positionRelativeToProp = localPosition,
                        directionRelativeToProp = localDirection
                    });
                }

                prototype.nodes.Add(nodeProto);
            }

            // Must precede calculateBounds, which reads prototype.wireframeTriangleMesh set here.
            fetchBlobMeshData(tempInstance.gameObject);

            prototype.bounds = calculateBounds(tempInstance.gameObject);

            // Destroying the parent also removes the instantiated copy; prototype.prefab stays
            // valid because it points at the asset.
            UnityEngine.Object.DestroyImmediate(tempPrefab);
            return prototype;
        }

        /// <summary>
        /// Takes the first WireframeData found on the instance or below it. With none, both
        /// wireframe fields stay null and bounds come from renderers. When one is found, both of
        /// its meshes must be present.
        /// </summary>
        private void fetchBlobMeshData(GameObject tempInstance)
        {
            var wireframeData = tempInstance.GetComponentInChildren<WireframeData>();
            if (wireframeData == null)
            {
                return;
            }
            SUtil.ReleaseAssert(wireframeData.triangleMesh != null && wireframeData.complexMesh != null, $"Bad wireframe data on prop {prototype.id}!");
            prototype.wireframeTriangleMesh = wireframeData.triangleMesh;
            prototype.wireframeComplexMesh = new ComplexPolygonMesh();
            // The complex mesh is read as OBJ-formatted text and parsed into a fresh
            // ComplexPolygonMesh for each prototype.
            prototype.wireframeComplexMesh.loadFromObjString(wireframeData.complexMesh.text);
        }

        /// <summary>
        /// Has two sources. If a wireframe triangle mesh exists, its raw vertices are used
        /// untransformed and renderers are ignored. Otherwise the whole hierarchy is walked and
        /// each rendered vertex is transformed with TransformPoint, which includes the root's own
        /// transform under the temporary parent.
        /// </summary>
        private PropBounds calculateBounds(GameObject initialItem)
        {
            void checkMesh(Mesh mesh)
            {
            }

            PropBounds bounds = PropBounds.initial();

            // Recursive depth-first walk. An object whose activeSelf is false is skipped together
            // with all of its children. An object counts only if it has both a MeshFilter and an
            // enabled MeshRenderer. Example: a child at local (0,1,0), scale 2, holding a cube
            // mesh with vertices at ±0.5, contributes y from 0 to 2.
            void process(GameObject item)
            {
                if (!item.activeSelf)
                {
                    return;
                }

                var filter = item.GetComponent<MeshFilter>();
                var renderer = item.GetComponent<MeshRenderer>();
                if (renderer != null && filter != null && renderer.enabled)
                {
                    checkMesh(filter.sharedMesh);
                    for (int i = 0; i < filter.sharedMesh.vertices.Length; i++)
                    {
                        var vertex = item.transform.TransformPoint(filter.sharedMesh.vertices[i]);
                        bounds.expand(vertex);
                    }
                }
                foreach (Transform child in item.transform)
                {
                    process(child.gameObject);
                }
            }

            // Unity's object bool conversion, so this is false when no wireframe mesh was
            // assigned.
            if (prototype.wireframeTriangleMesh)
            {
                checkMesh(prototype.wireframeTriangleMesh);
                for (int i = 0; i < prototype.wireframeTriangleMesh.vertices.Length; i++)
                {
                    var vertex = prototype.wireframeTriangleMesh.vertices[i];
                    bounds.expand(vertex);
                }
                // Returns early, so renderer geometry never widens bounds taken from the
                // wireframe.
                return bounds;
            }

            process(initialItem);

            return bounds;
        }
    }

    /// <summary>
    /// Adds slots that share one group number to the owning Builder's prototype until build()
    /// closes the group.
    /// </summary>
    private class UpgradeSlotGroupBuilder
    {
        private Builder builder;

        public UpgradeSlotGroupBuilder(Builder builder)
        {
            this.builder = builder;
        }

        /// <summary>
        /// Adds a slot tagged with the current group number; nodeIndex keeps its default of -1.
        /// </summary>
        public UpgradeSlotGroupBuilder slot(InventoryItemPrototypeId itemType, string desc = "", int quantity = 1, string upgradeName = "", ResearchId researchId = ResearchId.None, float craftSpeedMod = 1f)
        {
            builder.prototype.upgradeSlots.Add(new UpgradeSlotPrototype { itemType = itemType, desc = desc, group = builder.nextSlotGroup, itemQuantity = quantity, upgradeName = upgradeName, researchId = researchId, craftSpeedMod = craftSpeedMod });
            return this;
        }

        /// <summary>
        /// Same as slot but also records nodeIndex, as in SocketStation, which ties its one slot to
        /// node 1.
        /// </summary>
        public UpgradeSlotGroupBuilder slotWithNode(InventoryItemPrototypeId itemType, int nodeIndex, string desc = "", int quantity = 1, string upgradeName = "", ResearchId researchId = ResearchId.None, float craftSpeedMod = 1f)
        {
            builder.prototype.upgradeSlots.Add(new UpgradeSlotPrototype { itemType = itemType, desc = desc, group = builder.nextSlotGroup, itemQuantity = quantity,  upgradeName = upgradeName, researchId = researchId, nodeIndex = nodeIndex, craftSpeedMod = craftSpeedMod });
            return this;
        }

        /// <summary>
        /// Advances the group counter so the next upgrade() group gets a new number, then hands
        /// back the Builder. A group with no slots still uses up a number.
        /// </summary>
        public Builder build()
        {
            builder.nextSlotGroup++;
            return builder;
        }
    }

    /// <summary>
    /// Indexed by the numeric id value; entries are null for numbers with no built prototype, such
    /// as 0.
    /// </summary>
    public PropPrototype[] prototypes { get; private set; }

    /// <summary>
    /// Direct array lookup. An id above the highest defined value throws an index exception, and an
    /// id with no built entry returns null.
    /// </summary>
    public PropPrototype this[PropPrototypeId id] => prototypes[(int)id];

    public static PropPrototypes instance;

    /// <summary>
    /// Loads and inspects every listed prefab, so this must run where Unity's Resources and object
    /// instantiation are available.
    /// </summary>
    public PropPrototypes()
    {
        // Each Builder chain runs its own prefab checks as the array literal is evaluated, so a
        // missing or mismatched prefab stops construction. The order of the list does not matter,
        // because entries are placed by id below.
        PropPrototype[] propPrototypes = {
            // ignore 0
            new Builder(PropPrototypeId.CollectableDrone).name("Drone").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.CollectableCarbine).name("Carbine").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.CollectableRifle).name("Rifle").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.IntermediatePipeSphere).build(),
            new Builder(PropPrototypeId.FoamGen).name("Foam Generator").description("Filters FixFoam out of Flux for use in the Consolidator.").descriptiveType("Movable Machine").costs(30).build(),
            new Builder(PropPrototypeId.SourceMultiOperations).name("Aether source").descriptiveType("Machine")
                .upgrade()
                    .slot(InventoryItemPrototypeId.Socket, desc: "Adds an Aether output.", upgradeName: "Aether output")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.Socket, desc: "Adds an additional Aether output.", upgradeName: "Extra Aether output")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.Socket, desc: "Adds an additional Aether output.", upgradeName: "Extra Aether output")
                .build()
                .build(),
            new Builder(PropPrototypeId.Congealer).name("Congealer").descriptiveType("Movable Machine").description("Hardens Sludge into Chunks using Endo.").costs(InventoryItemPrototypeId.Kit,1).build(),
            new Builder(PropPrototypeId.Loom).name("Loom").descriptiveType("Movable Machine").description("Weaves Filament from Chunks and Flux.").costs(InventoryItemPrototypeId.Kit,1).build(),
            new Builder(PropPrototypeId.BioVat).name("Bio Vat").descriptiveType("Movable Machine").description("Produces Sludge from Matter. Requires Spark but does not consume it.").costs(InventoryItemPrototypeId.Kit,1).build(),            
            new Builder(PropPrototypeId.Cauldron).name("Cauldron").descriptiveType("Movable Machine").description("Combines Flux and Spark then splits it into Exo and Endo.").costs(InventoryItemPrototypeId.Kit,1).build(),
            new Builder(PropPrototypeId.Refinery).name("Refinery").descriptiveType("Movable Machine").description("A machine that converts Aether into Matter and Flux.").costs(InventoryItemPrototypeId.Kit,1).build(),
            new Builder(PropPrototypeId.Reducer).name("Reducer").descriptiveType("Movable Machine").description("Produces Gel from Sludge and Exo.").costs(InventoryItemPrototypeId.Kit,1).build(),
            new Builder(PropPrototypeId.NanitePress).costs(InventoryItemPrototypeId.Kit,1).description("Produces Nanites from Matter, Filament and Gel.").name("Nanite Press").descriptiveType("Movable Machine").build(),
            new Builder(PropPrototypeId.Fabricator).costs(50).description("Creates machine kits from Obtainum.").name("Fabricator").descriptiveType("Movable Crafting station").build(),
            new Builder(PropPrototypeId.SocketStation).costs(InventoryItemPrototypeId.Kit,1).description("Fabricates Sockets from Obtainium using Flux.").name("Socket Station").descriptiveType("Movable Crafting station")
                .upgrade()
                    .slotWithNode(InventoryItemPrototypeId.Obtainium, nodeIndex: 1, desc: "Adds a FixFoam input that lets it craft Sockets for free.", 30, upgradeName: "Free Fabrication")
                .build()
                .build(),
            new Builder(PropPrototypeId.Recycler).costs(InventoryItemPrototypeId.Kit,1).description("Breaks down Clusters into raw Obtainium using Flux.").name("Recycler").descriptiveType("Movable Crafting station").build(),
            new Builder(PropPrototypeId.TankDrainer).costs(InventoryItemPrototypeId.Kit,1).description("Drains Tanks using Flux, salvaging their contents as Clusters.").name("Tank Drainer").descriptiveType("Movable Crafting station").build(),
            new Builder(PropPrototypeId.SourceSpark).name("Spark source").descriptiveType("Machine")
                .upgrade()
                    .slot(InventoryItemPrototypeId.Socket, desc: "Adds a Spark output.", upgradeName: "Spark output")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.Socket, desc: "Adds an additional Spark output.", upgradeName: "Extra Spark output")
                .build()
                .build(),
            new Builder(PropPrototypeId.SourceFlux).build(),
            new Builder(PropPrototypeId.SourceMatter).build(),
            new Builder(PropPrototypeId.TeleportPad).name("Teleport Pad").build(),
            new Builder(PropPrototypeId.BrokenPipe).build(),
            new Builder(PropPrototypeId.PipePuzzle).build(),
            new Builder(PropPrototypeId.EndGoalSink).name("Overclocker").descriptiveType("Movable Machine").description("Takes several different fluids and creates Effort.").costs(50)
                .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Doubles the effort output of this Overclocker", upgradeName: "Power Booster")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.PlasmaCell, desc: "Doubles the effort output of this Overclocker", upgradeName: "Plasma Booster")
                .build()
                .build(),
            new Builder(PropPrototypeId.PipePassThrough).build(      ),
            new Builder(PropPrototypeId.Platform).build(),
            new Builder(PropPrototypeId.VendingMachine).costs(InventoryItemPrototypeId.Kit,1).name("Vending Machine").description("Can turn Obtainium into many useful items. New recipes are unlocked by connecting Research Nodes.").build(),
            new Builder(PropPrototypeId.ToolRack).name("Tool Rack").descriptiveType("Respawning salvage").description("A handheld tool that can be refined into Obtainium. The ship will replace it over time.").build(),
            new Builder(PropPrototypeId.CanisterRack).name("Canister Rack").descriptiveType("Respawning salvage").description("Canisters be refined into large amounts of Obtainium. The ship will replace them over time.").build(),
            new Builder(PropPrototypeId.OverheadLocker).name("Overhead Locker").descriptiveType("Respawning salvage").description("Contains equipment that can be refined into Obtainium. The ship will replace it over time.").upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.OxyRack).name("Atmo Station").descriptiveType("Respawning salvage").description("The canister can be refined into Obtainium. The ship will replace it over time. ").build(),
            new Builder(PropPrototypeId.LootablePanel).name("Maintenance Panel").descriptiveType("Respawning salvage").description("The tools inside but can be refined into Obtainium. The ship will replace them over time.").upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.DoorSingleItem).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.DoorSingleGlass).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.DoorGarageItem).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.DoorMaint).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.MaintLock).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.DoorTriplePanel).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.BoxCrate).upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.Locker).upgrade().slot(InventoryItemPrototypeId.None).build().build(),
            new Builder(PropPrototypeId.DoorHatch).upgrade().slot(InventoryItemPrototypeId.HackSpike).build().build(),
            new Builder(PropPrototypeId.SourceMulti).upgrade().slot(InventoryItemPrototypeId.PowerCell).build().upgrade().slot(InventoryItemPrototypeId.PowerCell).build().build(),
            new Builder(PropPrototypeId.SourceSmall).build(),
            new Builder(PropPrototypeId.SourceSingle).build(),
            new Builder(PropPrototypeId.CollectableGreenSlate).name("Green Slate").build(),
            new Builder(PropPrototypeId.CollectablePowerCell).name("Power Cell").build(),
            new Builder(PropPrototypeId.CollectableGeneric).name("Package").build(),
            new Builder(PropPrototypeId.CollectableOverrideModule).name("Override Module").build(),
            new Builder(PropPrototypeId.CollectableHackSpike).name("Hack Spike").build(),
            new Builder(PropPrototypeId.CollectableComponent).name("Component").build(),
            new Builder(PropPrototypeId.CollectableStruct).name("Box").build(),
            new Builder(PropPrototypeId.CollectableCart).build(),
            new Builder(PropPrototypeId.CollectableCanisterLong).name("Canister").build(),
            new Builder(PropPrototypeId.CollectableCanisterShort).name("Canister").build(),
            new Builder(PropPrototypeId.CollectableChairBacked).name("Chair").build(),
            new Builder(PropPrototypeId.CollectableChairControl).name("Chair").build(),
            new Builder(PropPrototypeId.CollectableStool).name("Stool").build(),
            new Builder(PropPrototypeId.CollectableWorkshopTable).name("Table").build(),
            new Builder(PropPrototypeId.CollectableSlideRack).name("Rack").build(),
            new Builder(PropPrototypeId.CollectableObtainiumTank).name("Tank").build(),
            new Builder(PropPrototypeId.CollectableOrbReactor).name("Reactor").build(),
            new Builder(PropPrototypeId.CollectableControlDeskSingle).name("Workstation").build(),
            new Builder(PropPrototypeId.CollectableControlDeskLong).name("Workstation").build(),
            new Builder(PropPrototypeId.CollectableScreen).name("Screen").build(),
            new Builder(PropPrototypeId.CollectableKeyboard).name("Keyboard").build(),
            new Builder(PropPrototypeId.CollectableCanisterCrate).name("Crate").build(),
            new Builder(PropPrototypeId.CollectableLocker).name("Locker").build(),
            new Builder(PropPrototypeId.CollectablePlasmaCell).name("Plasma Cell").build(),
            new Builder(PropPrototypeId.JunkObject).build(),
            new Builder(PropPrototypeId.HabPanel7).name("Contamination Sensor").build(),

            new Builder(PropPrototypeId.HabPanel1).name("Service panel").build(),
            new Builder(PropPrototypeId.HabPanel2).name("Service panel").build(),
            new Builder(PropPrototypeId.HabPanel3).name("Service panel").build(),
            new Builder(PropPrototypeId.HabPanel4).name("Service panel").build(),
            new Builder(PropPrototypeId.HabPanel5).name("Door Override").upgrade().slot(InventoryItemPrototypeId.PowerCell, upgradeName: "Door Override", researchId: ResearchId.Base).build().build(),
            new Builder(PropPrototypeId.HabPanel6).name("Service panel").build(),
            new Builder(PropPrototypeId.HabPanel8).name("Service panel").build(),
            new Builder(PropPrototypeId.PlaceableLamp).name("Lamp").costs(InventoryItemPrototypeId.LightUnit,1).build(),
            new Builder(PropPrototypeId.SubstrateMaker).name("Substrate Maker").upgrade().slot(InventoryItemPrototypeId.Obtainium, desc: "Adds an upgrade for building Overclockers.", 20, "Overclocker workshop", ResearchId.MachineModification).build().build(),
            new Builder(PropPrototypeId.LifeSupport).name("Life Support").build(),
            new Builder(PropPrototypeId.ResearchNode).name("Research Node").description("Unlocks new options when given the correct fluids and a Substrate.").costs(InventoryItemPrototypeId.Obtainium, 20)
                .upgrade()
                    .slot(InventoryItemPrototypeId.Substrate)
                .build()
                .build(),
            new Builder(PropPrototypeId.Consolidator).name("Consolidator").description("Turns FixFoam into itemized Obtainium. A power cell can be added to increase efficiency.").costs(InventoryItemPrototypeId.Kit,1)
                .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell)
                .build()
                .build(),
            new Builder(PropPrototypeId.SecretCompartment).name("Secret Compartment").build(),
            new Builder(PropPrototypeId.DoubleSlideLocker).name("Double Slide Locker").build(),
            new Builder(PropPrototypeId.PumpCapBox).name("Pump Cap Box").build(),
            new Builder(PropPrototypeId.RemovableVentGrill).name("Removable Vent Grill").build(),
            new Builder(PropPrototypeId.PanelCover2x1).name("Panel Cover").build(),
            new Builder(PropPrototypeId.PanelCover2x2).name("Panel Cover").build(),
            new Builder(PropPrototypeId.PanelCover2x3).name("Panel Cover").build(),
            new Builder(PropPrototypeId.DataPanel).name("Data Panel").description("Displays information about linked research.").upgrade().slot(InventoryItemPrototypeId.Obtainium, desc: "Provides machine recipes.", 10, upgradeName: "Data Bypass").build().build(),
            new Builder(PropPrototypeId.Workshop).name("Workshop").description("Provides a place to build a specific machine.").upgrade().slot(InventoryItemPrototypeId.Obtainium, desc: "Unlocks the workshop bench.", 10, upgradeName: "Workshop Access").build().build(),
            new Builder(PropPrototypeId.WorkshopDouble).name("Workshop").description("Provides a place to build two specific machines.").upgrade().slot(InventoryItemPrototypeId.Obtainium, desc: "Unlocks the workshop bench.", 10, upgradeName: "Workshop Access").build().build(),

            new Builder(PropPrototypeId.StackableCrate).name("Slate Crate").descriptiveType("Stackable Object").build(),
            new Builder(PropPrototypeId.UnpackerPlatform).name("Unpacker Platform").description("Crates placed on the platform will be unpacked over time, if there are outlets available.")
                .descriptiveType("Area")
                        .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Increases effort applied to this platform by 50%.", upgradeName: "Effort Amplifier")
                .build()
                        .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Distributes 5 more resources per cycle.", upgradeName: "Distribution Booster I")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Distributes 10 more resources per cycle.", upgradeName: "Distribution Booster II")
                .build()
                .upgrade()
                    .slot(InventoryItemPrototypeId.Kit, desc: "Powers on the platform. Required before it will unpack anything.", upgradeName: "Activation Core")
                .build()
                .build(),
            new Builder(PropPrototypeId.UnpackerOutlet).name("Unpacker Outlet").description("Receives output from the Unpacker Platform.")
                .descriptiveType("Movable Machine").costs(InventoryItemPrototypeId.Kit,1)
                        .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Doubles the maximum stored amount.", upgradeName: "Capacity Booster I")
                .build()
                        .upgrade()
                    .slot(InventoryItemPrototypeId.PowerCell, desc: "Doubles the maximum stored amount.", upgradeName: "Capacity Booster II")
                .build()
                        .build(),
            new Builder(PropPrototypeId.UnpackerBooster).name("Unpacker Booster").description("Increases the unpacking rate of the nearest Unpacker Platform.")
                .descriptiveType("Movable Machine").costs(InventoryItemPrototypeId.Kit,1)
                        .upgrade()
                    .slotWithNode(InventoryItemPrototypeId.PowerCell, nodeIndex: 1, desc: "Doubles the effort given by this booster.", upgradeName: "Effort Doubler I")
                .build()
                        .upgrade()
                    .slotWithNode(InventoryItemPrototypeId.PowerCell, nodeIndex: 2, desc: "Doubles the effort given by this booster.", upgradeName: "Effort Doubler II")
                .build()
                        .build(),
            new Builder(PropPrototypeId.AccessServer).name("Access Server").descriptiveType("Hackable Machine")
                .upgrade()
                .slot(InventoryItemPrototypeId.None, desc: "Allows the server to be decrypted.", 10, upgradeName: "Crack firewall")
                .build()
                .upgrade()
                .slot(InventoryItemPrototypeId.Obtainium, desc: "Allows building of Decrypters.", 10, upgradeName: "Decrypter module")
                .build()
                .upgrade()
                .slot(InventoryItemPrototypeId.Obtainium, desc: "Allows building of Keysmiths.", 10, researchId: ResearchId.Keysmith, upgradeName: "Keysmith module")
                .build()
                .build(),
            new Builder(PropPrototypeId.Decrypter).name("Decrypter").descriptiveType("Movable Machine").description("Increases the decryption rate of the nearest Access Server.").costs(InventoryItemPrototypeId.Kit,1)
                .upgrade()
                .slot(InventoryItemPrototypeId.PowerCell, desc: "Doubles the effort given by this Decrypter.", upgradeName: "Effort Doubler I")
                .build()
                .build(),
            new Builder(PropPrototypeId.Keysmith).name("Keysmith").descriptiveType("Movable Crafting Station").description("Crafts a range of items from Obtainium and Matter.").costs(InventoryItemPrototypeId.Kit, 1).build(),
            new Builder(PropPrototypeId.BigPipeSplitter).name("Big Pipe Splitter").description("Splits big pipes into multiple medium pipes").costs(10).build(),
            new Builder(PropPrototypeId.ADM1open).name("ADM1").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.ADM2open).name("ADM2").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.ADM3open).name("ADM3").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.AccessServerWreck).name("Access Server Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.AutoClaveMKII).name("AutoClave MKII").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Autopsy).name("Autopsy").descriptiveType("Machine").description("Processes the Sludge output from the BioVat into more refined organic materials.").build(),
            new Builder(PropPrototypeId.AutopsyWreck).name("Autopsy Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.BioVatWreck).name("Bio Vat Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Caluptor).name("Caluptor").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.ClusterCrate).name("Cluster Crate").build(),
            new Builder(PropPrototypeId.ClusterMolecularCentrifuge).name("Cluster Molecular Centrifuge").build(),
            new Builder(PropPrototypeId.ClusterSlides).name("Cluster Slides").build(),
            new Builder(PropPrototypeId.Clusters).name("Clusters").build(),
            new Builder(PropPrototypeId.EG).name("EG").descriptiveType("Machine").description("Produces Nanites, a highly versatile fluid used as a catalyst in advanced manufacturing processes.").build(),
            new Builder(PropPrototypeId.EGWreck).name("EG Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Enumerator).name("Enumerator").build(),
            new Builder(PropPrototypeId.Freezer).name("Freezer").descriptiveType("Machine").description("Processes the Sludge output from the BioVat into more refined organic materials.").build(),
            new Builder(PropPrototypeId.FreezerWreck).name("Freezer Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Generator).name("Generator").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.HackTurret).name("Hack Turret").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.JunkObject_3x3x3).name("Junk").build(),
            new Builder(PropPrototypeId.JunkObject_5x5x5).name("Junk").build(),
            new Builder(PropPrototypeId.KeysmithWreck).name("Keysmith Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Light).name("Light").description("Illuminates dark areas. Can be installed anywhere on a surface.").build(),
            new Builder(PropPrototypeId.MachineBooster).name("Machine Booster").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.MachineCrafter).name("Machine Crafter").build(),
            new Builder(PropPrototypeId.MachineModifier).name("Machine Modifier").build(),
            new Builder(PropPrototypeId.MolecularCentrifuge).name("Molecular Centrifuge").descriptiveType("Machine").description("Processes the Sludge output from the BioVat into more refined organic materials.").build(),
            new Builder(PropPrototypeId.MolecularCentrifugeWreck).name("Molecular Centrifuge Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.NetCrane).name("Net Crane").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.OrbPrinterWreck).name("Orb Printer Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.OrbRecyclerWreck).name("Orb Recycler Wreck").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.SentryGun).name("Sentry Gun").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.SludgeTank).name("Sludge Tank").build(),
            new Builder(PropPrototypeId.SupplyCrate).name("Supply Crate").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.Table).name("Table").descriptiveType("Salvageable Object").build(),
            new Builder(PropPrototypeId.VoidKey).name("Void Key").build(),
            new Builder(PropPrototypeId.VoidKeyMaker).name("Void Key Maker").build(),
            new Builder(PropPrototypeId.Water).name("Water").build(),
        };

        // Finds the largest numeric value among the enum's members. Example: if the highest member
        // is 7, the array below gets length 8 with slots 0 to 7.
        int maxIndex = (byte)Enum.GetValues(typeof(PropPrototypeId)).Cast<PropPrototypeId>().Select(x => (int)x).Max();

        // note, array length is index + 1
        prototypes = new PropPrototype[maxIndex + 1];
        // A second prototype with the same id finds its slot already filled and fails the
        // assertion.
        foreach (var proto in propPrototypes)
        {
            SUtil.ReleaseAssert(prototypes[(int)proto.id] == null, "");
            prototypes[(int)proto.id] = proto;
        }

        // Checks each number up to the maximum that is a defined member, so a member left out of
        // the list above fails here.
        for (byte i = 0; i <= maxIndex; i++)
        {
            if (Enum.IsDefined(typeof(PropPrototypeId), i))
            {
                // Id 0 is exempt and is the only defined id allowed to stay null.
                if (i != 0)
                {
                    SUtil.ReleaseAssert(prototypes[i] != null, "");
                }
            }
        }
    }

    /// <summary>
    /// Appends up to four labels in this order: heading, research requirement, cost and an optional
    /// description. The cost amount comes from the cost argument, not prototype.craftCost, while
    /// the currency name comes from prototype.craftCostItemId. It reads the static instance, so
    /// that field must hold a constructed table.
    /// </summary>
    public static void AddPropTooltipWithCostAndTech(TooltipElement tooltip, PropPrototypeId propId, ResearchId researchId, int cost)
    {
        var prototype = PropPrototypes.instance[propId];

        var heading = new Label{name = "heading", text = prototype.name};
        heading.AddToClassList("hudtext-large");
        tooltip.Add(heading);

        // Shows the ResearchId member name as written in the enum.
        var techText = new Label{name = "description", text = $"Requires research {researchId}"};
        techText.AddToClassList("hudtext");
        // Adds the "incorrect" style class only when the current world's research data reports
        // this research as still locked.
        if (!PiperMain.p.game.world.data.researchData.getUnlocked(researchId))
        {
            techText.AddToClassList("incorrect");
        }

        tooltip.Add(techText);

        var itemName = InventoryItemPrototypes.instance[prototype.craftCostItemId].name;
        var costText = new Label{name = "description", text = $"Costs {cost} {itemName}"};
        costText.AddToClassList("hudtext");
        tooltip.Add(costText);

        // Only a null description is skipped; an empty string still adds an empty label.
        if (prototype.description != null)
        {
            var descriptionText = new Label { name = "description", text = prototype.description };
            descriptionText.AddToClassList("hudtext");
            tooltip.Add(descriptionText);
        }
    }
}
